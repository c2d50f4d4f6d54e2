/*
 * Asks for a file, decrypts it to a temporary file and reads its lines. It splits the lines into
 * systems, each holding part blocks. Inside one transaction it creates a duct or family instance
 * for each part of each system. It then joins parts that name one another as connected, and
 * reports the part types it found no family for. GetValue reads attribute values, GetSymbol picks
 * family symbols by name, and GetConnectors gives the connectors that the joining step pairs up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using ZenneDex.Methods;

namespace ValroRia
{
    public partial class Command_Import : IExternalCommand
    {
        /// <summary>
        /// Imports a file written by the export (or by Ixvelix Air Tailor 2): each "$part" becomes a
        /// duct or a fitting, and the parts that the file names as connected are joined.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Needs an open document in the active UI; the file's parts are created in it.
            Document doc = commandData.Application.ActiveUIDocument.Document;

            FileOpenDialog filedialog = new FileOpenDialog("txt files (*.txt)|*.txt|All files (*.*)|*.*");
            if (filedialog.Show() != ItemSelectionDialogResult.Confirmed)
            {
                return Result.Cancelled;
            }
            // The path is kept in the field cesta and is used in every message below.
            cesta = ModelPathUtils.ConvertModelPathToUserVisiblePath(filedialog.GetSelectedModelPath());

            string[] lines;
            // The decrypted text goes to a fresh temporary file; the finally block deletes it
            // whether decryption or reading succeeded or threw, so lines must be read before
            // leaving the try.
            string pathDecrypted = Path.GetTempFileName();
            try
            {
                Crypting.DecryptFile(cesta, pathDecrypted, "Crypting");
                lines = File.ReadAllLines(pathDecrypted);
            }
            catch (Exception ex)
            {
                message = "The file " + cesta + " could not be decrypted: " + ex.Message;
                return Result.Failed;
            }
            finally
            {
                Files.DeleteIfExist(pathDecrypted);
            }

            // Each "$system" line starts a system and each "$part" line a part of the last one; a
            // block holds the non-empty lines up to the next marker. The "$system" added at the end
            // only closes the last block.
            List<SystemAndParts> systems = new List<SystemAndParts>();
            string marker = null;
            List<string> block = new List<string>();
            // Lines before the first marker are dropped because marker is still null. A "$part"
            // block before any "$system" is dropped because systems is empty. The appended
            // "$system" flushes the last real block, and its own empty block is never stored.
            foreach (string line in lines.Select(a => a.Trim()).Where(a => a != "").Concat(new[] { "$system" }))
            {
                if (line != "$system" && line != "$part")
                {
                    block.Add(line);
                    continue;
                }
                if (marker == "$system")
                {
                    systems.Add(new SystemAndParts { systemInfo = block.ToArray(), partInfo = new List<string[]>() });
                }
                else if (marker == "$part" && systems.Count != 0)
                {
                    systems.Last().partInfo.Add(block.ToArray());
                }
                marker = line;
                block = new List<string>();
            }
            // All is true on an empty list, so a file with no "$system" at all also ends here.
            if (systems.All(a => a.partInfo.Count == 0))
            {
                message = "The file " + cesta + " holds no part.";
                return Result.Failed;
            }

            // The first level the collector returns hosts every duct; First throws if the project
            // has no level.
            Level level = new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().First();
            List<DuctType> ductTypes = new FilteredElementCollector(doc).OfClass(typeof(DuctType)).Cast<DuctType>().ToList();
            List<MechanicalSystemType> systemTypes = new FilteredElementCollector(doc).OfClass(typeof(MechanicalSystemType)).Cast<MechanicalSystemType>().ToList();
            List<FamilySymbol> symbols = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().ToList();
            // The symbols for these three common types are looked up once into fields and reused
            // for every part below.
            symbolOblouk = GetSymbol(symbols, "Oblouk");
            symbolRedukce = GetSymbol(symbols, "Přechod");
            symbolNastavec = GetSymbol(symbols, "Nástavec");
            List<string> notMade = new List<string>();

            using (Transaction t = new Transaction(doc, "Import"))
            {
                t.Start();
                foreach (SystemAndParts system in systems)
                {
                    // The parts made in this system, by their "Číslo dílu".
                    Dictionary<string, Element> parts = new Dictionary<string, Element>();
                    foreach (string[] part in system.partInfo)
                    {
                        string typ = GetValue(part, "Typ").TypToText();
                        XYZ start = getLocationFromString(GetValue(part, "XYZ počátek"));
                        Element made;
                        if (typ == "Přímý kus")
                        {
                            // Shape 6 is rectangular: A is its height and B its width; a round duct
                            // has its radius in A. Sizes are in millimetres.
                            bool rectangular = GetValue(part, "Tvar 1") == "6";
                            // Takes the first duct type whose shape agrees with the flag, so a
                            // part that is not shape 6 takes any non-rectangular type.
                            DuctType ductType = ductTypes.FirstOrDefault(a => (a.Shape == ConnectorProfileType.Rectangular) == rectangular);
                            if (ductType == null)
                            {
                                notMade.Add(GetValue(part, "Číslo dílu") + " " + typ);
                                continue;
                            }
                            // Falls back to the project's first mechanical system type when no
                            // type has the part's name.
                            MechanicalSystemType systemType = systemTypes.FirstOrDefault(a => a.Name == GetValue(part, "Typ systému")) ?? systemTypes.First();
                            Duct duct = Duct.Create(doc, systemType.Id, ductType.Id, level.Id, start, getLocationFromString(GetValue(part, "XYZ konec")));
                            // 0 is passed as the fallback for the size text.
                            double a1 = CCMath.TryParseUniversal(GetValue(part, "Rozměr A 1"), 0);
                            if (rectangular)
                            {
                                // Revit stores lengths in feet and one foot is 304.8 mm, so 500 mm
                                // becomes 500 / 304.8 ≈ 1.640.
                                duct.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM).Set(a1 / 304.8);
                                duct.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM).Set(CCMath.TryParseUniversal(GetValue(part, "Rozměr B 1"), 0) / 304.8);
                            }
                            else
                            {
                                // A holds the radius, so it is doubled: A = 100 mm gives a
                                // diameter of 200 / 304.8 ≈ 0.656 ft.
                                duct.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM).Set(2 * a1 / 304.8);
                            }
                            made = duct;
                        }
                        else
                        {
                            // Types other than the three cached ones are searched through
                            // GetSymbol on every part.
                            FamilySymbol symbol = typ == "Oblouk" ? symbolOblouk : typ == "Přechod" ? symbolRedukce : typ == "Nástavec" ? symbolNastavec : GetSymbol(symbols, typ);
                            if (symbol == null)
                            {
                                notMade.Add(GetValue(part, "Číslo dílu") + " " + typ);
                                continue;
                            }
                            // A symbol must be active before an instance of it can be placed.
                            if (!symbol.IsActive)
                            {
                                symbol.Activate();
                            }
                            FamilyInstance fi = doc.Create.NewFamilyInstance(start, symbol, StructuralType.NonStructural);
                            // Counts the part's lines that ToText("Obecné") maps to a text
                            // starting with "Tvar ", one per connector shape given.
                            int numberOfConnectors = part.Count(a => a.ToText("Obecné").StartsWith("Tvar "));
                            // Only "Kalhoty" parts and types starting with "Kombi" get
                            // SetConnectionParameters; other fittings keep the symbol's own values
                            // and are placed only at the start point.
                            if (typ == "Kalhoty")
                            {
                                SetConnectionParameters(fi, part.ToList(), numberOfConnectors, "Kalhoty");
                            }
                            else if (typ.StartsWith("Kombi"))
                            {
                                SetConnectionParameters(fi, part.ToList(), numberOfConnectors, "Kombi");
                            }
                            made = fi;
                        }
                        // Parts are keyed by number for the joining pass; a later part with the
                        // same number replaces the earlier one.
                        parts[GetValue(part, "Číslo dílu")] = made;
                    }

                    // Each pair of neighbours is joined once, at their nearest free connectors.
                    List<string> joined = new List<string>();
                    foreach (string[] part in system.partInfo)
                    {
                        string number = GetValue(part, "Číslo dílu");
                        // A part can name up to five neighbours, in attributes "Připojený díl 1"
                        // to "Připojený díl 5".
                        for (int n = 1; n <= 5; n++)
                        {
                            string other = GetValue(part, "Připojený díl " + n);
                            // Skips absent or self links, links to parts that were not made, and
                            // pairs already joined from the other side. If part 3 lists 4, "3-4"
                            // is stored; when part 4 then lists 3, "3-4" is found and the join is
                            // skipped.
                            if (other == null || other == number || !parts.ContainsKey(number) || !parts.ContainsKey(other) || joined.Contains(other + "-" + number))
                            {
                                continue;
                            }
                            joined.Add(number + "-" + other);
                            // Tries every pair of free connectors, one from each part, and keeps
                            // the closest pair. The result is null when either part has no free
                            // connector.
                            ConnectorsTogether together = (from Connector c1 in GetConnectors(parts[number])
                                                           where !c1.IsConnected
                                                           from Connector c2 in GetConnectors(parts[other])
                                                           where !c2.IsConnected
                                                           orderby c1.Origin.DistanceTo(c2.Origin)
                                                           select new ConnectorsTogether { con1 = c1, con2 = c2 }).FirstOrDefault();
                            together?.con1.ConnectTo(together.con2);
                        }
                    }
                }
                // One commit covers all systems. If an exception leaves the transaction
                // uncommitted, disposing it rolls everything back.
                t.Commit();
            }

            // Missing families do not fail the command; the message lists the skipped parts as
            // number and type.
            if (notMade.Count != 0)
            {
                message = "Not made, the project has no family for: " + string.Join(", ", notMade);
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// The value line after the line of the attribute's code, or null when the part lacks it.
        /// </summary>
        private static string GetValue(string[] part, string attribute)
        {
            // A part block is a run of attribute-code lines, each followed by its value line. This
            // takes the first line that ToText("Obecné") maps to the attribute, and returns null
            // when none matches or that line is the last in the block.
            int i = Array.FindIndex(part, a => a.ToText("Obecné") == attribute);
            return i >= 0 && i + 1 < part.Length ? part[i + 1] : null;
        }

        /// <summary>
        /// The family symbol for a part type, found by the names the export maps back to it.
        /// </summary>
        private static FamilySymbol GetSymbol(List<FamilySymbol> symbols, string typ)
        {
            // "Oblouk" excludes names with "Arch Segmental" because those also contain "Arch". Any
            // other type must match a symbol name exactly.
            switch (typ)
            {
                case "Oblouk":
                    return symbols.FirstOrDefault(a => a.Name.Contains("Arch") && !a.Name.Contains("Arch Segmental"));
                case "Oblouk segmentovaný":
                    return symbols.FirstOrDefault(a => a.Name.Contains("Arch Segmental"));
                case "Přechod":
                    return symbols.FirstOrDefault(a => a.Name.Contains("Reducer"));
                case "Nástavec":
                    return symbols.FirstOrDefault(a => a.Name.Contains("Adapter"));
                case "Kalhoty":
                    return symbols.FirstOrDefault(a => a.Name.Contains("Pants"));
                case "Kombi tvarovka":
                case "Kombi tvarovka oblouk":
                    return symbols.FirstOrDefault(a => a.Name.Contains("Combi"));
                case "Spojení - rozdělení":
                    return symbols.FirstOrDefault(a => a.Name.Contains("Connection"));
                default:
                    return symbols.FirstOrDefault(a => a.Name == typ);
            }
        }

        /// <summary>
        /// Ducts hold their connector manager directly; family instances hold it through their MEP
        /// model. Only these two element kinds are stored in parts.
        /// </summary>
        private static IEnumerable<Connector> GetConnectors(Element e)
        {
            return e is Duct ? (e as Duct).ConnectorManager.Connectors.Cast<Connector>() : (e as FamilyInstance).MEPModel.ConnectorManager.Connectors.Cast<Connector>();
        }
    }

    /// <summary>
    /// One "$system" block: systemInfo keeps its own lines, and partInfo keeps one line array for
    /// each "$part" block after it.
    /// </summary>
    public class SystemAndParts
    {
        public string[] systemInfo { get; set; }
        public List<string[]> partInfo { get; set; }
    }
}
