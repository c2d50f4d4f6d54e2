/*
 * Exports the duct systems of the active Revit document to an encrypted text file: a "$system"
 * header for each system, followed by one "$part" block per duct and mechanical fitting. Execute
 * drives the whole run. It first prepares the model (Command0, hiding voids and deleting unhosted
 * ones, binding shared parameters, removing virtual terminals) and then groups ducts and fittings
 * by their MEPSystem id. For each system the user picks a starting element, and OrderedList,
 * helped by GetNextElement, walks the connectors from it to fix the part order. Part numbers and
 * the references between connected parts follow that order. All text is appended to the shared
 * output field, and each written part also gets its random id stored in its "IxvelixId" parameter.
 * At the end the text is encrypted to the chosen path and the voids are hidden again.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB.Events;
using System.Windows;
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace ValroRia
{
    /// <summary>
    /// Manual mode means Revit opens no transaction for the command. Every model change here
    /// (hiding, deleting, binding and setting parameters) runs in a transaction that this class
    /// starts and commits itself.
    /// </summary>
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    public class Command_Export : IExternalCommand
    {
        /// <summary>
        /// Holds the whole export text. It is built by concatenation across all systems and parts
        /// and written to disk once, after the last system; nothing inside Execute clears it.
        /// </summary>
        public string output = "";
        /// <summary>
        /// Set from the save dialog to the user-visible path of the file that receives the
        /// encrypted text.
        /// </summary>
        public string path = "";
        /// <summary>
        /// First filled with one entry per duct, so a system appears once for each of its ducts. It
        /// is then reduced to one entry per system id before export.
        /// </summary>
        public List<DuctingSystem> systems = new List<DuctingSystem>();
        public static string log = "";



        /// <summary>
        /// One system to export: the integer value of its MEPSystem element id, plus its ducts
        /// followed by its fittings, in the order the collectors returned them.
        /// </summary>
        public class DuctingSystem
        {
            public int systemId { get; set; }
            public List<Element> elements { get; set; }
        }

        /// <summary>
        /// Returns Cancelled when the save dialog is dismissed and Succeeded when the file was
        /// written, even if every system was skipped at the pick prompt. A skipped system writes
        /// nothing and does not advance num, so the system numbers in the file stay consecutive
        /// among exported systems.
        /// </summary>
        public Result Execute(Autodesk.Revit.UI.ExternalCommandData commandData, ref string message, ElementSet elementSet)
        {
            UIApplication uiapp = commandData.Application;
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Application app = uiapp.Application;
            Document doc = uidoc.Document;


            // Command0 runs against the same UI application before anything is collected, so any
            // model change it makes is already in place for every step below.
            new Command0().Execute(uiapp);

            // Voids here are family instances whose name is exactly "Void". The same
            // hide-and-delete block runs again after the file is written.
            using (Transaction t = new Transaction(doc, "HideVoids"))
            {
                t.Start();
                List<FamilyInstance> voids = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList().FindAll(a => a.Name == "Void");
                // An exception from hiding is swallowed, so the unhosted voids are still deleted
                // and the transaction still commits.
                try
                {
                    uidoc.ActiveView.HideElements(voids.Select(a => a.Id).ToList());
                }
                catch
                {
                }
                // Only voids without a host are deleted. Hosted ones stay, because each duct's
                // recess data is found later by matching a void's Host id to the duct.
                List<FamilyInstance> toDelete = voids.FindAll(a => a.Host == null);
                foreach (var del in toDelete)
                {
                    doc.Delete(del.Id);
                }

                t.Commit();
            }

            // The language dictionary must be filled before the first FromDictionary lookup. That
            // lookup is the transaction name used by DeleteVirtualVyustky a few lines below, so
            // this check has to come first.
            if(App.dict.Values.Count == 0)
            {
                App.dict = new System.Windows.ResourceDictionary();
                App.SetLanguageDictionary();
            }

            List<Duct> ducts = new FilteredElementCollector(doc).OfClass(typeof(Duct)).Cast<Duct>().ToList();
            // Duct fittings and duct accessories, chosen by category id, are the candidates for
            // each system's fitting list below.
            List<FamilyInstance> fittings = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList().FindAll(a => a.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctFitting || a.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctAccessory);
            // Voids are collected again after the first transaction, so the ones it deleted are
            // not included. Once the unhosted ones are removed, every entry has a Host, which the
            // Host.Id lookups at the recess step rely on.
            List<FamilyInstance> voids2 = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList().FindAll(a => a.Name == "Void");
            voids2.RemoveAll(a => a.Host == null);
            // Duct terminals are collected only so that the virtual ones can be deleted on the
            // next lines.
            List<FamilyInstance> terminalToVoid = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList().FindAll(a => a.Category.Id.IntegerValue == (int)BuiltInCategory.OST_DuctTerminal);
            
            // Terminals whose name contains "Virtual _Circular" are deleted in one transaction
            // before any system is gathered. Deleted, they cannot turn up as connected elements
            // during ordering.
            DeleteVirtualVyustky(doc, terminalToVoid.FindAll(a => a.Name.Contains("Virtual _Circular")));
            // Binds the shared parameters to the duct, duct accessory and duct fitting categories
            // before any part id is set. This action ignores the guid and element arguments, and
            // the result is not checked.
            InsertValueToIDParameter(null, doc, null, "CreateAll");

            // Each duct adds an entry for its whole system, so a system with n ducts is added n
            // times. The duplicates are removed after the loop. A duct with no MEPSystem belongs to
            // no system to export, so it is left out.
            ducts.RemoveAll(a => a.MEPSystem == null);
            foreach (var d in ducts)
            {
                // Finds all ducts that share d's system, compared by the integer value of the
                // system id.
                List<Element> ductList = ducts.FindAll(a => a.MEPSystem.Id.IntegerValue == d.MEPSystem.Id.IntegerValue).Cast<Element>().ToList();
                // A fitting belongs to the system of its first enumerated connector. Fittings
                // whose first connector has no system are filtered out first, because the second
                // filter reads that system's Id.
                List<Element> fittingsList = fittings.FindAll(a => a.MEPModel.ConnectorManager.Connectors.Cast<Connector>().FirstOrDefault().MEPSystem != null).FindAll(a => a.MEPModel.ConnectorManager.Connectors.Cast<Connector>().FirstOrDefault().MEPSystem.Id.IntegerValue == d.MEPSystem.Id.IntegerValue).Cast<Element>().ToList();
                List<Element> ductingSystem = new List<Element>();
                ductingSystem.AddRange(ductList);
                ductingSystem.AddRange(fittingsList);
                systems.Add(new DuctingSystem { systemId = d.MEPSystem.Id.IntegerValue, elements = ductingSystem });
            }

            // Keeps the first entry for each system id. All entries of one system hold the same
            // elements, so nothing is lost, and systems keep the order in which their first duct
            // was met.
            systems = systems.GroupBy(a => a.systemId).Select(a => a.First()).ToList();
            // System number written to the file. It is advanced only after a system has been
            // exported, starting from 1.
            int num = 1;

            foreach (var system in systems)
            {
                // The system is framed in the view, selected and redrawn, so the user can see
                // which system the prompt refers to before the modal message box blocks.
                uidoc.ShowElements(system.elements.Select(a => a.Id).ToList());

                uidoc.Selection.SetElementIds(system.elements.Select(a => a.Id).ToList());

                uidoc.RefreshActiveView();

                Element firstElement = null;

                // OK leads to a pick of the starting element; Cancel skips this system with a
                // warning and writes nothing for it.
                if (MessageBox.Show(Attributes.FromDictionary("L16"), Attributes.FromDictionary("L15"), MessageBoxButton.OKCancel, MessageBoxImage.Information, MessageBoxResult.OK) == MessageBoxResult.OK)
                {
                    Reference selRef = null;
                    // Escape during the pick throws; it is taken as no pick, so only this system is
                    // skipped.
                    try
                    {
                        selRef = uidoc.Selection.PickObject(ObjectType.Element);
                    }
                    catch
                    {
                    }

                    if (selRef == null)
                    {
                        MessageBox.Show(Attributes.FromDictionary("L17"), Attributes.FromDictionary("L3"), MessageBoxButton.OK, MessageBoxImage.Error);
                        continue;
                    }
                    else
                    {
                        // The picked element starts the part ordering and supplies the location,
                        // angles and flow written in the system header.
                        firstElement = doc.GetElement(selRef);
                    }
                }
                else
                {
                    MessageBox.Show(Attributes.FromDictionary("L18"), Attributes.FromDictionary("L3"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    continue;
                }

                // One progress bar per system. Its maximum is the number of parts to write, Plus
                // is called once per part, and it is closed when the system is done.
                CustomProgressBar bar = new CustomProgressBar();
                bar.Show();
                // The system's name is read from the element whose id is the stored system id.
                bar.textUpdate(Attributes.FromDictionary("L19") +" " + doc.GetElement(new ElementId(system.systemId)).Name);

                // Ordering starts at the picked element and follows connectors; OrderedList
                // explains how dead ends are bridged.
                List<Element> elements = OrderedList(system.elements, firstElement);
                // Family instances that are not mechanical fittings are not written as parts, so
                // they are left out, and each part's index here stays its part number p - 1.
                elements.RemoveAll(a => a is FamilyInstance && !((a as FamilyInstance).MEPModel is MechanicalFitting));

                bar.SetMax(elements.Count());

                // System header: the "$system" marker, then label and value pairs. Each value is
                // preceded by an Attributes.ToNumber call taking a label and a group name, and the
                // part blocks follow the same pattern.
                output += Attributes.PlusNewLine(Attributes.PlusNewLine("$system"));
                output += Attributes.ToNumber("Typ", "Obecné");
                output += Attributes.PlusNewLine("0");
                output += Attributes.ToNumber("Unikátní číslo dílu", "Obecné");
                // Random id: a GUID's hex digits with the hyphens removed, cut to the first 10
                // characters. The system id is written only here and is stored on no element.
                output += Attributes.PlusNewLine(Guid.NewGuid().ToString().Replace("-", "").Substring(0, 10));
                output += Attributes.ToNumber("Číslo systému", "Obecné");
                output += Attributes.PlusNewLine(num);
                output += Attributes.ToNumber("Lokace X", "Systém");
                // Coordinates come from GetLocation0 and are rounded to five decimal places,
                // without the 304.8 factor that the part dimensions use.
                output += Attributes.PlusNewLine(Math.Round(Attributes.GetLocation0(firstElement).X, 5));
                output += Attributes.ToNumber("Lokace Y", "Systém");
                output += Attributes.PlusNewLine(Math.Round(Attributes.GetLocation0(firstElement).Y, 5));
                output += Attributes.ToNumber("Lokace Z", "Systém");
                output += Attributes.PlusNewLine(Math.Round(Attributes.GetLocation0(firstElement).Z, 5));
                output += Attributes.ToNumber("Úhel - natočení vůči BasisX", "Systém");
                // The picked element is a duct or a fitting, whose connectors are on its MEPModel.
                // The connector used is the one nearest the element's location point. Its BasisZ
                // angle from X about Z is in [0, 2π). Subtracting π and converting gives degrees in
                // [-180, 180). For example, an angle of π is written as 0.
                ConnectorManager firstConnectors = firstElement is MEPCurve ? (firstElement as MEPCurve).ConnectorManager : (firstElement as FamilyInstance).MEPModel.ConnectorManager;
                output += Attributes.PlusNewLine((((firstConnectors.Connectors.Cast<Connector>().OrderBy(a => a.Origin.DistanceTo(Attributes.GetLocation0(firstElement)))).FirstOrDefault().CoordinateSystem.BasisZ.AngleOnPlaneTo(XYZ.BasisX, XYZ.BasisZ) - Math.PI) * 180) / Math.PI);
                output += Attributes.ToNumber("Úhel - natočení vůči BasisZ", "Systém");
                // Second angle: the same connector's BasisZ measured against global Z about global
                // Y, in degrees with no offset, so it lies in [0, 360).
                output += Attributes.PlusNewLine((((firstConnectors.Connectors.Cast<Connector>().OrderBy(a => a.Origin.DistanceTo(Attributes.GetLocation0(firstElement)))).FirstOrDefault().CoordinateSystem.BasisZ.AngleOnPlaneTo(XYZ.BasisZ, XYZ.BasisY)) * 180) / Math.PI);
                output += Attributes.ToNumber("Tlak", "Systém");
                // This field always carries the constant 1.
                output += Attributes.PlusNewLine("1");
                output += Attributes.ToNumber("Přívod", "Obecné");
                // Flow is taken from the picked element, or from its first connector where it has
                // no flow parameter, and written in L/s, as Distribution is: 1 ft³/s is
                // 28.316846592 L/s.
                output += Attributes.PlusNewLine((firstElement.get_Parameter(BuiltInParameter.RBS_DUCT_FLOW_PARAM)?.AsDouble() ?? firstConnectors.Connectors.Cast<Connector>().OrderBy(a => a.Id).First().Flow) * 28.316846592);

                // Blank lines end the header; every part block ends the same way.
                output += Attributes.PlusNewLine(Attributes.PlusNewLine(""));



                // Part numbers start at 1 and follow the order produced by OrderedList, so the
                // first part written is the picked element whenever it is kept.
                int p = 1;

                foreach (Element element in elements)
                {
                    Duct d0 = element as Duct;
                    if (d0 != null)
                    {

                        // Any exception in a duct's block shows a warning with the duct's id and
                        // name, and the loop moves on to the next element. Text appended before
                        // the exception stays in output.
                        try
                        {
                            string dId;
                            dId = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 10);

                            // The same id goes to the duct's "IxvelixId" parameter in its own
                            // transaction. A false result, for example when the duct has no such
                            // parameter, is ignored.
                            InsertValueToIDParameter(dId, doc, element, "InsertValue");

                            //create part
                            List<Connector> connectors = d0.ConnectorManager.Connectors.Cast<Connector>().ToList();

                            // A second copy, filtered to End connectors and sorted by Id, gives
                            // the start point ([0]) and the end point ([1]). A duct with fewer
                            // than two End connectors throws on the index and falls into the
                            // catch.
                            List<Connector> ductConnectors = d0.ConnectorManager.Connectors.Cast<Connector>().ToList();

                            ductConnectors.RemoveAll(a => a.ConnectorType != ConnectorType.End);
                            ductConnectors = ductConnectors.OrderBy(a => a.Id).ToList();



                            output += Attributes.PlusNewLine(Attributes.PlusNewLine("$part"));

                            output += Attributes.ToNumber("XYZ počátek", "Obecné");
                            output += Attributes.PlusNewLine(ductConnectors[0].Origin.ToString());
                            output += Attributes.ToNumber("XYZ konec", "Obecné");
                            output += Attributes.PlusNewLine(ductConnectors[1].Origin.ToString());
                            output += Attributes.ToNumber("Typ", "Obecné");
                            output += Attributes.ToNumber("Přímý kus", "Typ");
                            output += Attributes.ToNumber("Unikátní číslo dílu", "Obecné");
                            output += dId + System.Environment.NewLine;
                            output += Attributes.ToNumber("Číslo dílu", "Obecné");
                            output += Attributes.PlusNewLine(p);
                            output += Attributes.ToNumber("Číslo systému", "Obecné");
                            output += Attributes.PlusNewLine(num);
                            output += Attributes.ToNumber("Typ systému", "Obecné");
                            // The classification is written as Revit's display string for the
                            // parameter.
                            output += Attributes.PlusNewLine(element.get_Parameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM).AsValueString());


                            output += Attributes.ToNumber("Tvar 1", "Obecné");
                            // The shape is taken from the first End connector. Round ducts write
                            // the radius in millimetres as both A and B: a diameter of 1 ft gives
                            // 0.5 × 304.8 = 152.4, written as 152 by Convert.ToInt32.
                            if (ductConnectors.First().Shape == ConnectorProfileType.Round)
                            {
                                output += Attributes.GetTvar(d0, voids2);
                                output += Attributes.ToNumber("Rozměr A 1", "Obecné");
                                output += Attributes.PlusNewLine(Convert.ToInt32((d0.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM).AsDouble() / 2) * 304.8));
                                output += Attributes.ToNumber("Rozměr B 1", "Obecné");
                                output += Attributes.PlusNewLine(Convert.ToInt32((d0.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM).AsDouble() / 2) * 304.8));
                            }
                            else
                            {
                                // Rectangular ducts write the height as A and the width as B, both
                                // in whole millimetres.
                                output += Attributes.GetTvar(d0, voids2);
                                output += Attributes.ToNumber("Rozměr A 1", "Obecné");
                                output += Attributes.PlusNewLine(Convert.ToInt32(d0.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM).AsDouble() * 304.8));
                                output += Attributes.ToNumber("Rozměr B 1", "Obecné");
                                output += Attributes.PlusNewLine(Convert.ToInt32(d0.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM).AsDouble() * 304.8));
                            }
                            output += Attributes.ToNumber("Délka", "Obecné");
                            // Length in whole millimetres; Convert.ToInt32 rounds to the nearest
                            // integer, with halves going to the even one.
                            output += Attributes.PlusNewLine(Convert.ToInt32(d0.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH).AsDouble() * 304.8));

                            output += Attributes.ToNumber("Přívod", "Obecné");
                            // The two flow fields are the flows at the start and end End
                            // connectors, converted to L/s.
                            output += Attributes.PlusNewLine(ductConnectors[0].Flow * 28.316846592);


                            output += Attributes.ToNumber("Odvod", "Obecné");
                            output += Attributes.PlusNewLine(ductConnectors[1].Flow * 28.316846592);

                            output += Attributes.ToNumber("Distribuce", "Obecné");
                            // Distribution is the shared parameter that
                            // VytvoritProjektovyParametrZTXT binds to duct curves only. Its
                            // display string is written with the "L/s" text removed. A duct
                            // without it throws here and ends in the catch.
                            output += Attributes.PlusNewLine(d0.LookupParameter("Distribution").AsValueString().Replace("L/s", ""));

                            // t numbers every connector with a non-zero Id, in Id order. It
                            // advances even when nothing is written, so the number in each label
                            // stays tied to the connector's position.
                            int t = 1;
                            foreach (Connector connector in connectors.FindAll(a => a.Id != 0).OrderBy(a => a.Id).ToList()) {
                                // GetOtherOwner gives the element on the other side of this
                                // connector. A connector with no other owner, or whose owner is a
                                // system, writes nothing.
                                Element refElement = Attributes.GetOtherOwner(connector);
                                if (refElement != null && !(refElement is MechanicalSystem))
                                {
                                    output += Attributes.ToNumber("Připojení typ " + t.ToString(), "Obecné");
                                    output += (refElement as Duct) != null ? Attributes.ToNumber("Přímý kus", "Typ") : Attributes.ToNumber((refElement as FamilyInstance).Name, "Typ");
                                    output += Attributes.ToNumber("Připojený díl " + t.ToString(), "Obecné");
                                    // The connected part number is the owner's index in this
                                    // system's ordered list plus 1. An owner that is not in the
                                    // list gives -1 + 1 = 0.
                                    output += Attributes.PlusNewLine((elements.Select(a => a.Id.IntegerValue)).ToList().IndexOf(refElement.Id.IntegerValue)+1);
                                    output += Attributes.ToNumber("Připojení lokace " + t.ToString(), "Obecné");
                                    // For ducts the connection location is t itself; the fitting
                                    // branch writes the far connector's Id + 1 instead.
                                    output += Attributes.PlusNewLine(t);
                                }
                                t++;
                            }


                            // The recess block is written only when a hosted void has this duct as
                            // its host. The first such void in voids2 is used.
                            if (voids2.FirstOrDefault(a => a.Host.Id.IntegerValue == d0.Id.IntegerValue) != null)
                            {
                                FamilyInstance ductVoid = voids2.FirstOrDefault(a => a.Host.Id.IntegerValue == d0.Id.IntegerValue);
                                output += Attributes.ToNumber("Vybrání", "Obecné");
                                output += Attributes.PlusNewLine("true");
                                // Only a user-defined "Void Offset" parameter is read, which means
                                // one whose BuiltInParameter is INVALID. Built-in parameters with
                                // the same display name are skipped. A void without one has no
                                // offset to write.
                                Parameter voidOffset = ductVoid.Parameters.Cast<Parameter>().ToList().FindAll(a => a.Definition.Name == "Void Offset").FirstOrDefault((a => (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID));
                                if (voidOffset != null)
                                {
                                    output += Attributes.ToNumber("Vybrání - odsazení", "Obecné");
                                    // The offset is converted to millimetres but not rounded.
                                    output += Attributes.PlusNewLine(voidOffset.AsDouble() * 304.8);
                                }
                                output += Attributes.ToNumber("Vybrání - úhel", "Obecné");
                                Transform trans = ductVoid.GetTransform();
                                // Angle of the void's X axis to global Z, measured about the
                                // void's own Z axis, in radians.
                                double angle = trans.BasisX.AngleOnPlaneTo(XYZ.BasisZ, trans.BasisZ);
                                // AngleOnPlaneTo yields [0, 2π), so the written angle lies in [0,
                                // 360) degrees; a quarter turn gives 90.
                                output += Attributes.PlusNewLine(angle * 180/Math.PI);

                            }
                            output += Attributes.PlusNewLine(Attributes.PlusNewLine(""));
                        }
                        catch
                        {
                            MessageBox.Show(Attributes.FromDictionary("L20") + " " + d0.Id.IntegerValue.ToString() + " - " + d0.Name, Attributes.FromDictionary("L2"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        }

                    }

                    // A duct is never a FamilyInstance, so at most one of the two branches runs
                    // for an element.
                    FamilyInstance fi = element as FamilyInstance;
                    if (fi != null)
                    {
                        if(!(fi.MEPModel is MechanicalFitting))
                            {
                                continue;
                            }
                        // Same id scheme as for ducts; the id is written to the file and to the
                        // fitting's "IxvelixId" parameter.
                        string fiId = Guid.NewGuid().ToString().Replace("-", "").Substring(0, 10);

                        InsertValueToIDParameter(fiId, doc, element, "InsertValue");

                        bool Arch = false;

                        //create part
                        MechanicalFitting mechanicalFitting = fi.MEPModel as MechanicalFitting;
                        // Sorting by Id fixes the connector roles used below: [0] is the inlet for
                        // the flows and the default start point, the last one gives the end point,
                        // and all the others are summed as outflow.
                        List<Connector> fitConnectors = mechanicalFitting.ConnectorManager.Connectors.Cast<Connector>().ToList();
                        fitConnectors = fitConnectors.OrderBy(a => a.Id).ToList();

                        output += Attributes.PlusNewLine(Attributes.PlusNewLine("$part"));
                        //start and end Points
                        if (fi.Name.Contains("Combi"))
                        {
                            output += Attributes.ToNumber("XYZ počátek", "Obecné");
                            output += Attributes.PlusNewLine(((fi.Location as LocationPoint).Point).ToString());
                        }
                        else
                        {
                            output += Attributes.ToNumber("XYZ počátek", "Obecné");
                            output += Attributes.PlusNewLine((fitConnectors[0].Origin).ToString());
                        }

                        output += Attributes.ToNumber("XYZ konec", "Obecné");
                        output += Attributes.PlusNewLine((fitConnectors.Last().Origin).ToString());
                        output += Attributes.ToNumber("Typ", "Obecné");

                        // The name tests run in order. "Pants" wins over every later match, "Arch
                        // Segmental" is tested before "Arch" so segmental arcs get their own type
                        // and set Arch, and "Reducer" is tested before "Arch". A name that matches
                        // none is written as the instance name itself.
                        if (fi.Name.Contains("Pants"))
                        {
                            output += Attributes.ToNumber("Kalhoty", "Typ");
                        }
                        else if (fi.Name.Contains("Combi"))
                        {
                            // A Combi fitting with exactly two connectors gets the arc variant;
                            // any other connector count gets the plain one.
                            if(fitConnectors.Count() == 2)
                            {
                                output += Attributes.ToNumber("Kombi tvarovka oblouk", "Typ");
                            }
                            else
                            {
                                output += Attributes.ToNumber("Kombi tvarovka", "Typ");
                            }
                            
                        }
                        else if (fi.Name.Contains("Arch Segmental"))
                        {
                            output += Attributes.ToNumber("Oblouk segmentovaný", "Typ");
                            Arch = true;
                        }
                        else if (fi.Name.Contains("Reducer"))
                        {
                            output += Attributes.ToNumber("Přechod", "Typ");
                        }
                        else if (fi.Name.Contains("Arch"))
                        {
                            output += Attributes.ToNumber("Oblouk", "Typ");
                        }
                        else if (fi.Name.Contains("Adapter"))
                        {
                            output += Attributes.ToNumber("Nástavec", "Typ");
                        }
                        else if (fi.Name.Contains("Connection"))
                        {
                            output += Attributes.ToNumber("Spojení - rozdělení", "Typ");
                        }
                        else
                        {
                            output += Attributes.ToNumber((fi.Name), "Typ");
                        }

                        output += Attributes.ToNumber("Unikátní číslo dílu", "Obecné");
                        output += fiId + System.Environment.NewLine;
                        output += Attributes.ToNumber("Číslo dílu", "Obecné");
                        output += Attributes.PlusNewLine(p);
                        output += Attributes.ToNumber("Číslo systému", "Obecné");
                        output += Attributes.PlusNewLine(num);
                        output += Attributes.ToNumber("Typ systému", "Obecné");
                        output += Attributes.PlusNewLine(fi.get_Parameter(BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM).AsValueString());
                        // g numbers the shape and size fields per connector, starting at 1 for the
                        // first connector in Id order.
                        int g = 1;
                        foreach (var fitConnector in fitConnectors)
                        {
                            output += Attributes.ToNumber(("Tvar " + g.ToString()), "Obecné");

                            // Round connectors write the radius in millimetres as both A and B,
                            // unrounded, whereas the duct branch rounds to whole numbers.
                            if (fitConnector.Shape == ConnectorProfileType.Round)
                            {
                                output += Attributes.GetTvar(fi, fitConnector);
                                output += Attributes.ToNumber(("Rozměr A " + g.ToString()), "Obecné");
                                output += Attributes.PlusNewLine(fitConnector.Radius * 304.8);
                                output += Attributes.ToNumber(("Rozměr B " + g.ToString()), "Obecné");
                                output += Attributes.PlusNewLine(fitConnector.Radius * 304.8);
                                g++;

                            }
                            else
                            {
                                // Rectangular connectors write the width as A and the height as B,
                                // the reverse of the duct branch, which puts the height in A.
                                output += Attributes.GetTvar(fi, fitConnector);
                                output += Attributes.ToNumber(("Rozměr A " + g.ToString()), "Obecné");
                                output += Attributes.PlusNewLine(fitConnector.Width * 304.8);
                                output += Attributes.ToNumber(("Rozměr B " + g.ToString()), "Obecné");
                                output += Attributes.PlusNewLine(fitConnector.Height * 304.8);
                                g++;
                            }

                        }

                        //write only used parameters
                        switch (mechanicalFitting.PartType)
                        {
                            // Only elbows, transitions, pants, wyes, taps and unions write extra
                            // fields here; any other part type goes straight on to the flow
                            // fields.
                            case PartType.Elbow:
                                // Offset and diameters are written only for elbows whose family
                                // has "Profile - Vertical Offset". Each diameter has its own try,
                                // so a missing one does not stop the fields after it.
                                if (fi.LookupParameter("Profile - Vertical Offset") != null)
                                {
                                    output += Attributes.ToNumber("Vyosení vertikální 1", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile - Vertical Offset").AsDouble() * 304.8));
                                    try
                                    {
                                        output += Attributes.ToNumber("Průměr 1", "Obecné");
                                        output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER").AsDouble() * 304.8));
                                    }
                                    catch
                                    {

                                    }
                                    try
                                    {
                                        output += Attributes.ToNumber("Průměr 2", "Obecné");
                                        output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER 2").AsDouble() * 304.8));
                                    }
                                    catch
                                    {

                                    }
                                }
                                // The segment count is written only for names that contain "Arch
                                // Segmental".
                                if (Arch)
                                {
                                    output += Attributes.ToNumber("Počet segmentů", "Obecné");
                                    output += Attributes.PlusNewLine(fi.LookupParameter("Number of Segments").AsInteger());
                                }
                                output += Attributes.ToNumber("Poloměr oblouku", "Obecné");
                                // A missing fillet radius writes an empty value, so the label is
                                // still followed by a line.
                                output += (fi.LookupParameter("FILLET RADIUS") != null) ? Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("FILLET RADIUS").AsDouble() * 304.8)) : Attributes.PlusNewLine("");
                                output += Attributes.ToNumber("Úhel oblouku", "Obecné");
                                // The arc angle goes from radians to whole degrees with
                                // Math.Round, which rounds halves to even; 1.5708 rad gives 90.
                                output += Attributes.PlusNewLine(Math.Round(fi.LookupParameter("ANGLE").AsDouble() * 180 / Math.PI));
                                output += Attributes.ToNumber("Natočení v projektu", "Obecné");
                                // Rotation is the facing direction's angle from -X about global Z,
                                // in whole degrees. Facing -X gives 0, and values near a full turn
                                // round up to 360.
                                output += Attributes.PlusNewLine(Convert.ToInt32(fi.FacingOrientation.AngleOnPlaneTo(-XYZ.BasisX, XYZ.BasisZ) * 180 / Math.PI));
                                break;
                            // Transitions read the family's profile offsets. When a parameter is
                            // missing and the read throws, they fall back to the bottom and top
                            // reference offsets. Each break sits inside the try or the catch, so
                            // the case ends on either path.
                            case PartType.Transition:
                                output += Attributes.ToNumber("Vyosení vertikální 1", "Obecné");
                                try
                                {
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile - Vertical Offset").AsDouble() * 304.8));
                                }
                                catch
                                {
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.get_Parameter(BuiltInParameter.RBS_REFERENCE_OFFSET_BOTTOM).AsDouble() * 304.8));
                                }
                                    output += Attributes.ToNumber("Vyosení horizontální 1", "Obecné");
                                try
                                {
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile - Horizontal Offset").AsDouble() * 304.8));
                                    break;
                                }
                                catch
                                {
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.get_Parameter(BuiltInParameter.RBS_REFERENCE_OFFSET_TOP).AsDouble() * 304.8));
                                    break;
                                }
                                
                            // Rotation for pants, wyes and unions is the negated angle of the
                            // first connector's BasisZ from -X about global Z. A BasisZ of +X
                            // gives π, which is written as -180.
                            case PartType.Pants:
                                output += Attributes.ToNumber("Natočení v projektu", "Obecné");
                                
                                var mainC = fitConnectors.OrderBy(a => a.Id).ToList().First();
                                output += Attributes.PlusNewLine(Convert.ToInt32(-(mainC.CoordinateSystem.BasisZ.AngleOnPlaneTo(-XYZ.BasisX, XYZ.BasisZ) * (180 / Math.PI))));
                                
                                output += Attributes.ToNumber("Délka", "Obecné");
                                output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("LENGTH").AsDouble() * 304.8));

                                // The connector count decides how much is read: with n connectors,
                                // profiles 2 to n give offsets 1 to n-1, and diameters 1 to n are
                                // written. Pants with any other count write only the rotation and
                                // the length.
                                if (fitConnectors.Count == 3)
                                {
                                    output += Attributes.ToNumber("Vyosení vertikální 1", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 2 - Vertical Offset").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Vyosení horizontální 1", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 2 - Horizontal Offset").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Vyosení vertikální 2", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 3 - Vertical Offset").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Vyosení horizontální 2", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 3 - Horizontal Offset").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Průměr 1", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Průměr 2", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER 2").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Průměr 3", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER 3").AsDouble() * 304.8));

                                }
                                else if (fitConnectors.Count == 4)
                                {
                                    output += Attributes.ToNumber("Vyosení vertikální 1", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 2 - Vertical Offset").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Vyosení horizontální 1", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 2 - Horizontal Offset").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Vyosení vertikální 2", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 3 - Vertical Offset").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Vyosení horizontální 2", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 3 - Horizontal Offset").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Vyosení vertikální 3", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 4 - Vertical Offset").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Vyosení horizontální 3", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 4 - Horizontal Offset").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Průměr 1", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Průměr 2", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER 2").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Průměr 3", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER 3").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Průměr 4", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER 4").AsDouble() * 304.8));

                                }
                                else if (fitConnectors.Count == 5)
                                {
                                    output += Attributes.ToNumber("Vyosení vertikální 1", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 2 - Vertical Offset").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Vyosení horizontální 1", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 2 - Horizontal Offset").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Vyosení vertikální 2", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 3 - Vertical Offset").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Vyosení horizontální 2", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 3 - Horizontal Offset").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Vyosení vertikální 3", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 4 - Vertical Offset").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Vyosení horizontální 3", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 4 - Horizontal Offset").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Vyosení vertikální 4", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 5 - Vertical Offset").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Vyosení horizontální 4", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 5 - Horizontal Offset").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Průměr 1", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Průměr 2", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER 2").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Průměr 3", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER 3").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Průměr 4", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER 4").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Průměr 5", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER 5").AsDouble() * 304.8));
                                }

                                break;
                            // Wyes write the same rotation as pants, then fields chosen by
                            // connector count. The counts 2, 3 and 4 each read a different set of
                            // parameters; any other count writes only the rotation.
                            case PartType.Wye:
                                output += Attributes.ToNumber("Natočení v projektu", "Obecné");

                                var mainC1 = fitConnectors.OrderBy(a => a.Id).ToList().First();
                                output += Attributes.PlusNewLine(Convert.ToInt32(-(mainC1.CoordinateSystem.BasisZ.AngleOnPlaneTo(-XYZ.BasisX, XYZ.BasisZ) * (180 / Math.PI))));


                                // With two connectors, fields are written only if the family has
                                // "Profile - Vertical Offset". Then "DUCT_WIDTH" marks a
                                // rectangular main, written as height and width; otherwise
                                // diameters are read, each in its own try.
                                if (fitConnectors.Count == 2)
                                {
                                    if (fi.LookupParameter("Profile - Vertical Offset") != null)
                                    {
                                        output += Attributes.ToNumber("Vyosení vertikální 1", "Obecné");
                                        output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile - Vertical Offset").AsDouble() * 304.8));

                                        if (fi.LookupParameter("DUCT_WIDTH") != null)
                                        {
                                            output += Attributes.ToNumber("Výška 1", "Obecné");
                                            output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_HEIGHT").AsDouble() * 304.8));
                                            output += Attributes.ToNumber("Šířka 1", "Obecné");
                                            output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_WIDTH").AsDouble() * 304.8));
                                            output += Attributes.ToNumber("Průměr 2", "Obecné");
                                            output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER 2").AsDouble() * 304.8));

                                        }
                                        else
                                        {
                                            try
                                            {
                                                output += Attributes.ToNumber("Průměr 1", "Obecné");
                                                output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER").AsDouble() * 304.8));
                                            }
                                            catch
                                            {

                                            }
                                            try
                                            {
                                                output += Attributes.ToNumber("Průměr 2", "Obecné");
                                                output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER 2").AsDouble() * 304.8));
                                            }
                                            catch
                                            {

                                            }
                                        }
                                        
                                    }
                                }
                                else if (fitConnectors.Count == 3)
                                {
                                    // Three-connector wyes read the "Profile 1" and "Profile 2"
                                    // offsets. The four-connector case instead reads profiles 2 to
                                    // 4 and adds a horizontal offset and the length.
                                    output += Attributes.ToNumber("Vyosení vertikální 1", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 1 - Vertical Offset").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Vyosení vertikální 2", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 2 - Vertical Offset").AsDouble() * 304.8));
                                    if (fi.LookupParameter("DUCT_WIDTH") != null)
                                    {
                                        output += Attributes.ToNumber("Výška 1", "Obecné");
                                        output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_HEIGHT").AsDouble() * 304.8));
                                        output += Attributes.ToNumber("Šířka 1", "Obecné");
                                        output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_WIDTH").AsDouble() * 304.8));
                                    }
                                    else
                                    {
                                        output += Attributes.ToNumber("Průměr 1", "Obecné");
                                        output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER").AsDouble() * 304.8));
                                    }

                                    output += Attributes.ToNumber("Průměr 2", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER 2").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Průměr 3", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER 3").AsDouble() * 304.8));
                                }
                                else if (fitConnectors.Count == 4)
                                {
                                    output += Attributes.ToNumber("Vyosení vertikální 1", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 2 - Vertical Offset").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Vyosení vertikální 2", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 3 - Vertical Offset").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Vyosení vertikální 3", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 4 - Vertical Offset").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Vyosení horizontální 3", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Profile 4 - Horizontal Offset").AsDouble() * 304.8));
                                    if (fi.LookupParameter("DUCT_WIDTH") != null)
                                    {
                                        output += Attributes.ToNumber("Výška 1", "Obecné");
                                        output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_HEIGHT").AsDouble() * 304.8));
                                        output += Attributes.ToNumber("Šířka 1", "Obecné");
                                        output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_WIDTH").AsDouble() * 304.8));
                                    }
                                    else
                                    {
                                        output += Attributes.ToNumber("Průměr 1", "Obecné");
                                        output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER").AsDouble() * 304.8));
                                    }

                                    output += Attributes.ToNumber("Průměr 2", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER 2").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Průměr 3", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER 3").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Průměr 4", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("DUCT_DIAMETER 4").AsDouble() * 304.8));
                                    output += Attributes.ToNumber("Délka", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("LENGTH").AsDouble() * 304.8));
                                }
                                break;
                            // For taps, the host duct is chosen among the non-system elements
                            // connected to any tap connector. The branch connector is then
                            // measured against that duct by a ray test and by GetRealOffset.
                            case PartType.TapAdjustable:
                            case PartType.TapPerpendicular:
                                List<Connector> typeConnectors = mechanicalFitting.ConnectorManager.Connectors.Cast<Connector>().ToList();
                                List<Element> ductRefs = new List<Element>();
                                foreach (var tc in typeConnectors)
                                {
                                    foreach(var tcr in tc.AllRefs)
                                    {
                                        if (!(tcr.Owner is MechanicalSystem))
                                        {
                                            ductRefs.Add(tcr.Owner);
                                        }
                                    }
                                }
                                Duct hostDuct = null;
                                foreach (var r in ductRefs)
                                {
                                    var dc = (r as Duct);
                                    if (dc != null)
                                    {
                                        // The duct's direction in plan is compared with the BasisZ
                                        // of the first enumerated tap connector.
                                        XYZ vc = ((((dc.Location as LocationCurve).Curve as Line).Direction));
                                        XYZ v0 = typeConnectors[0].CoordinateSystem.BasisZ;
                                        // AngleOnPlaneTo lies in [0, 2π), so a small value in any
                                        // of the three tests means the connector points along or
                                        // against the duct in plan. For example, an angle of 3.1
                                        // rad gives angleTest0 ≈ 0.04.
                                        double angleTest0 = Math.Abs(v0.AngleOnPlaneTo(vc, XYZ.BasisZ) - Math.PI);
                                        double angleTest = Math.Abs(v0.AngleOnPlaneTo(vc, XYZ.BasisZ) - Math.PI * 2);
                                        double angleTest2 = Math.Abs(v0.AngleOnPlaneTo(vc, XYZ.BasisZ));


                                        // The first duct for which every difference exceeds 0.2 rad
                                        // (about 11.5°), so one not in line with the tap, is taken
                                        // as the host. Where none is, as for a tap whose direction
                                        // has no part on the XY plane, the first duct stays the
                                        // host, because hostDuct is used without a null check
                                        // below.
                                        if (angleTest0 > 0.2 && angleTest > 0.2 && angleTest2 > 0.2)
                                        {
                                            hostDuct = dc;
                                            break;
                                        }
                                        if (hostDuct == null)
                                        {
                                            hostDuct = dc;
                                        }


                                    }
                                }

                                // cOnDuct is the tap connector joined to the host duct. cTypeConn
                                // is the first other one, the branch whose angle and offset are
                                // measured.
                                Connector cOnDuct = typeConnectors.FirstOrDefault(a => a.AllRefs.Cast<Connector>().ToList().FindAll(aa => aa.Owner.Id.IntegerValue == hostDuct.Id.IntegerValue).Count() != 0);
                                {
                                    Connector cTypeConn = typeConnectors.FirstOrDefault(a => a.Id != cOnDuct.Id);
                                    XYZ oTypeConn = cTypeConn.Origin;
                                    // height is half the branch connector's vertical size: the
                                    // radius for round connectors and half the height otherwise.
                                    // startPoint lies that far below the connector's origin along
                                    // global Z.
                                    double height = 0;
                                    if (cTypeConn.Shape == ConnectorProfileType.Round)
                                    {
                                        height = cTypeConn.Radius;
                                    }
                                    else
                                    {
                                        height = (cTypeConn.Height / 2);
                                    }

                                    XYZ startPoint = new XYZ(oTypeConn.X, oTypeConn.Y, oTypeConn.Z - height);

                                    // The ray test needs a 3D view. The first non-template one
                                    // found is used, and only the host duct can be hit.
                                    List<View3D> activeDocView3D = new FilteredElementCollector(doc).OfClass(typeof(View3D)).Cast<View3D>().ToList();
                                    activeDocView3D.RemoveAll(a => a.IsTemplate);
                                    ReferenceIntersector refIntersector = new ReferenceIntersector(hostDuct.Id, FindReferenceTarget.All, activeDocView3D[0]);

                                    // The ray is cast against the branch's BasisZ first, and along
                                    // it when that misses. Proximity is the distance from
                                    // startPoint to the hit; 0 is kept when both rays miss.
                                    ReferenceWithContext nearbyRef = refIntersector.FindNearest(startPoint, cTypeConn.CoordinateSystem.BasisZ.Negate());
                                    double realOffsetTest = 0;
                                    if (nearbyRef == null)
                                    {
                                        nearbyRef = refIntersector.FindNearest(startPoint, cTypeConn.CoordinateSystem.BasisZ);
                                    }
                                    if (nearbyRef != null)
                                    {
                                        realOffsetTest = nearbyRef.Proximity;
                                    }
                                    else
                                    {
                                        realOffsetTest = 0;
                                    }

                                    output += Attributes.ToNumber("Úhel napojení nástavce", "Obecné");
                                    // Angle of the branch direction from global Z, measured about
                                    // the duct-side connector's BasisZ, in degrees.
                                    output += Attributes.PlusNewLine((cTypeConn.CoordinateSystem.BasisZ.AngleOnPlaneTo(XYZ.BasisZ, cOnDuct.CoordinateSystem.BasisZ) * 180) / Math.PI);
                                    output += Attributes.ToNumber("Reálná vzdálenost nástavce", "Obecné");
                                    output += Attributes.PlusNewLine(Math.Round(realOffsetTest * 304.8, 5));
                                    output += Attributes.ToNumber("Vyosení vertikální 1", "Obecné");
                                    try
                                    {
                                        // GetRealOffset already returns millimetres rounded to
                                        // five decimal places, so its value is written as it is.
                                        double realOffset = GetRealOffset(fi, hostDuct, doc);

                                        output += Attributes.PlusNewLine(realOffset);
                                        // Distance along the duct by Pythagoras. The distance from
                                        // the duct line's Origin to the duct-side connector is the
                                        // hypotenuse and the ray distance is the other leg: 5 ft
                                        // and 3 ft give 4 ft, written as 1219.
                                        double xOffset = Math.Sqrt(Math.Pow(cOnDuct.Origin.DistanceTo(((hostDuct.Location as LocationCurve).Curve as Line).Origin), 2) - Math.Pow(realOffsetTest, 2));
                                        output += Attributes.ToNumber("Vzdálenost adaptéru od počátku potrubí", "Obecné");
                                        output += Attributes.PlusNewLine(Convert.ToInt32(Math.Round(xOffset * 304.8, 5)));
                                    }

                                    catch
                                    {
                                        // Fallback when the block above throws: the offset is the
                                        // tap's host offset minus the duct's offset, in whole
                                        // millimetres, and the ray distance is written as the
                                        // distance along the duct.
                                        double typeOffset = fi.get_Parameter(BuiltInParameter.INSTANCE_FREE_HOST_OFFSET_PARAM).AsDouble();
                                        double ductOffset = hostDuct.get_Parameter(BuiltInParameter.RBS_OFFSET_PARAM).AsDouble();
                                        double resultOffset = typeOffset - ductOffset;

                                        output += Attributes.PlusNewLine(Convert.ToInt32((resultOffset) * 304.8));
                                        output += Attributes.ToNumber("Vzdálenost adaptéru od počátku potrubí", "Obecné");
                                        output += Attributes.PlusNewLine(Convert.ToInt32(Math.Round(realOffsetTest * 304.8, 5)));
                                    }

                                    // The braces after cOnDuct only scope the locals; this break
                                    // ends both tap cases.
                                    break;
                                }
                            case PartType.Union:
                                output += Attributes.ToNumber("Natočení v projektu", "Obecné");
                                var mainC2 = fitConnectors.OrderBy(a => a.Id).ToList().First();
                                output += Attributes.PlusNewLine(Convert.ToInt32(-(mainC2.CoordinateSystem.BasisZ.AngleOnPlaneTo(-XYZ.BasisX, XYZ.BasisZ) * (180 / Math.PI))));

                                break;
                        }

                        // Flow fields for every mechanical fitting: inflow at connector [0],
                        // outflow as the sum of the others, and distribution as their difference.
                        // For 0.5 ft³/s in with 0.2 and 0.3 out, both flows are 14.158 L/s and
                        // distribution is 0.
                        output += Attributes.ToNumber("Přívod", "Obecné");

                        
                        output += Attributes.PlusNewLine((fitConnectors[0]).Flow * 28.316846592);
                        output += Attributes.ToNumber("Odvod", "Obecné");
                        double f0 = 0;
                        for (int x = 0; x < fitConnectors.Count(); x++)
                        {
                            if (x != 0)
                            {
                                f0 += fitConnectors[x].Flow;
                            }
                        }
                        output += Attributes.PlusNewLine(f0 * 28.316846592);

                        output += Attributes.ToNumber("Distribuce", "Obecné");
                        output += Attributes.PlusNewLine(((fitConnectors[0].Flow) - f0) * 28.316846592);


                        // Unlike the duct branch, connections here are numbered over all
                        // connectors in Id order, including the one with Id 0.
                        int t = 1;
                        foreach (Connector connector in fitConnectors.OrderBy(a => a.Id).ToList())
                        {
                            Element refElement = Attributes.GetOtherOwner(connector);
                            if (refElement != null && !(refElement is MechanicalSystem))
                            {
                                output += Attributes.ToNumber("Připojení typ " + t.ToString(), "Obecné");
                                output += (refElement as Duct) != null ? Attributes.ToNumber("Přímý kus", "Typ") : Attributes.ToNumber((refElement as FamilyInstance).Name, "Typ");
                                output += Attributes.ToNumber("Připojený díl " + t.ToString(), "Obecné");
                                output += Attributes.PlusNewLine((elements.Select(a => a.Id.IntegerValue)).ToList().IndexOf(refElement.Id.IntegerValue)+1);
                                output += Attributes.ToNumber("Připojení lokace " + t.ToString(), "Obecné");
                                // The location is the Id + 1 of the first non-system connector
                                // this connector refers to, so a partner connector with Id 0 gives
                                // 1.
                                output += Attributes.PlusNewLine((connector.AllRefs.Cast<Connector>().FirstOrDefault(a => !(a.Owner is MechanicalSystem) )).Id + 1);
                            }
                            t++;
                        }
                        // The recess fields depend on the family's "Void" parameter. The value 1
                        // writes the recess data, any other value writes "false", and a family
                        // without the parameter writes no recess field.
                        if (fi.LookupParameter("Void") != null)
                        {
                            if (fi.LookupParameter("Void").AsInteger() == 1)
                            {
                                output += Attributes.ToNumber("Vybrání", "Obecné");
                                output += Attributes.PlusNewLine("true");
                                // A single user-defined "Void Offset", meaning one whose
                                // BuiltInParameter is INVALID, gives one offset. Otherwise "Void
                                // Offset1" and "Void Offset2" are read, and 3 to 5 are written
                                // only when present.
                                if ((fi.Parameters.Cast<Parameter>().ToList().FindAll(a => a.Definition.Name == "Void Offset").FirstOrDefault((a => (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID))) != null)
                                {
                                    output += Attributes.ToNumber("Vybrání - odsazení", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32((fi.Parameters.Cast<Parameter>().ToList().FindAll(a => a.Definition.Name == "Void Offset").FirstOrDefault((a => (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID)).AsDouble() * 304.8)));
                                }
                                else
                                {
                                    output += Attributes.ToNumber("Vybrání - odsazení", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32(((fi.Parameters.Cast<Parameter>().ToList().FindAll((a => a.Definition.Name == "Void Offset1"))).FirstOrDefault((a => (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID)).AsDouble() * 304.8)));
                                    output += Attributes.ToNumber("Vybrání - odsazení 2", "Obecné");
                                    output += Attributes.PlusNewLine(Convert.ToInt32((((fi.Parameters.Cast<Parameter>().ToList().FindAll((a => a.Definition.Name == "Void Offset2"))).FirstOrDefault((a => (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID)).AsDouble()) * 304.8)));
                                    if (((fi.Parameters.Cast<Parameter>().ToList().FindAll(a => a.Definition.Name == "Void Offset3")).FirstOrDefault(a => (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID)) != null)
                                    {
                                        output += Attributes.ToNumber("Vybrání - odsazení 3", "Obecné");
                                        output += Attributes.PlusNewLine(Convert.ToInt32(((fi.Parameters.Cast<Parameter>().ToList().FindAll(a => a.Definition.Name == "Void Offset3")).FirstOrDefault(a => (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID)).AsDouble() * 304.8));
                                    }
                                    if (((fi.Parameters.Cast<Parameter>().ToList().FindAll(a => a.Definition.Name == "Void Offset4")).FirstOrDefault(a => (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID)) != null)
                                    {
                                        output += Attributes.ToNumber("Vybrání - odsazení 4", "Obecné");
                                        output += Attributes.PlusNewLine(Convert.ToInt32(((fi.Parameters.Cast<Parameter>().ToList().FindAll(a => a.Definition.Name == "Void Offset4")).FirstOrDefault(a => (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID)).AsDouble() * 304.8));
                                    }
                                    if (((fi.Parameters.Cast<Parameter>().ToList().FindAll(a => a.Definition.Name == "Void Offset5")).FirstOrDefault(a => (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID)) != null)
                                    {
                                        output += Attributes.ToNumber("Vybrání - odsazení 5", "Obecné");
                                        output += Attributes.PlusNewLine(Convert.ToInt32(((fi.Parameters.Cast<Parameter>().ToList().FindAll(a => a.Definition.Name == "Void Offset5")).FirstOrDefault(a => (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID)).AsDouble() * 304.8));
                                    }
                                }

                                output += Attributes.ToNumber("Vybrání - úhel", "Obecné");
                                // A missing "Steering Angle" makes the read throw, and 0 is
                                // written; otherwise the angle is written in whole degrees.
                                try
                                {
                                    output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Steering Angle").AsDouble()*(180/Math.PI)));
                                }
                                catch
                                {
                                    output += Attributes.PlusNewLine("0");
                                }
                                // A second angle is written only when the family has "Steering
                                // Angle 4".
                                if(fi.LookupParameter("Steering Angle 4") != null)
                                {
                                    output += Attributes.ToNumber("Vybrání - úhel 2", "Obecné");
                                    try
                                    {
                                        output += Attributes.PlusNewLine(Convert.ToInt32(fi.LookupParameter("Steering Angle 4").AsDouble() * (180 / Math.PI)));
                                    }
                                    catch
                                    {
                                        output += Attributes.PlusNewLine("0");
                                    }
                                }

                            }
                            else
                            {
                                output += Attributes.ToNumber("Vybrání", "Obecné");
                                output += Attributes.PlusNewLine("false");
                            }
                        }
                        output += Attributes.PlusNewLine(Attributes.PlusNewLine(""));
                    }
                    // Both run for every element, including a duct whose block failed. That keeps
                    // p equal to the list positions that connection references use.
                    p++;
                    bar.Plus();
                }
                bar.Close();
                // The next exported system gets the next number.
                num++;
            }

            // Revit's save dialog; the filter offers .txt files and all files.
            FileSaveDialog filedialog = new FileSaveDialog("txt files (*.txt)|*.txt|All files (*.*)|*.*");
            filedialog.Title = Attributes.FromDictionary("L21");
            if (filedialog.Show() == ItemSelectionDialogResult.Confirmed)
            {
                // The selected model path is turned into an ordinary file system path.
                path = ModelPathUtils.ConvertModelPathToUserVisiblePath(filedialog.GetSelectedModelPath());

                // The plain text goes to a "_preEncrypted" sibling first, named from the chosen
                // path without its extension, so it is never the chosen file itself. The encrypted
                // file is then written to the chosen path, and the plain copy is deleted. Failure
                // to delete it is ignored.
                string pathPreEnc = Path.ChangeExtension(path, null) + "_preEncrypted.txt";
                // File.Create replaces any existing file of that name.
                using (StreamWriter sw = new StreamWriter(File.Create(pathPreEnc)))
                {
                    sw.Write(output);
                    sw.Close();
                }

                // Encrypts the plain file into the chosen path; the third argument is passed as it
                // is.
                Crypting.EncryptFile(pathPreEnc, path, "Crypting");

                // The success message is shown before the plain copy is deleted, so that copy
                // exists until the message box is closed.
                MessageBox.Show(Attributes.FromDictionary("L22"), Attributes.FromDictionary("L1"), MessageBoxButton.OK, MessageBoxImage.Information);
                try
                {
                    File.Delete(pathPreEnc);
                }
                catch
                {

                }
            }
            else
            {
                // Without a chosen file the command ends here: the text is not written and the
                // voids are not hidden a second time.
                MessageBox.Show(Attributes.FromDictionary("L23"), Attributes.FromDictionary("L3"), MessageBoxButton.OK, MessageBoxImage.Error);
                return Result.Cancelled;

            }

            // After writing, voids are hidden again and unhosted ones deleted, with the same steps
            // as before the export.
            using (Transaction t = new Transaction(doc, "HideVoids"))
            {
                t.Start();
                List<FamilyInstance> voids = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList().FindAll(a => a.Name == "Void");
                try
                {
                    uidoc.ActiveView.HideElements(voids.Select(a => a.Id).ToList());
                }
                catch
                {
                }
                List<FamilyInstance> toDelete = voids.FindAll(a => a.Host == null);
                foreach (var del in toDelete)
                {
                    doc.Delete(del.Id);
                }

                t.Commit();
            }

            return Result.Succeeded;
        }
        
        /// <summary>
        /// Deletes all the given instances by id in one transaction named from the language
        /// dictionary, and returns true once it commits. An exception from the deletion is not
        /// caught here.
        /// </summary>
        public  bool DeleteVirtualVyustky(Document doc, List<FamilyInstance> toDelete)
        {
            using (Transaction t = new Transaction(doc, Attributes.FromDictionary("L44")))
            {
                t.Start();
                    doc.Delete(toDelete.Select(a=> a.Id).ToList());
                t.Commit();
            }
            return true;
        }
        /// <summary>
        /// Signed offset of a tap from the duct axis, in millimetres rounded to five decimal
        /// places. It takes the fitting connector nearest the duct line and casts a ray from its
        /// origin along its BasisZ. The ray is cut with the plane through the duct's start point
        /// whose normal is the duct connector's BasisX. The hit point's distance to the duct line
        /// is returned, negative when that point lies below the start point.
        /// </summary>
        public double GetRealOffset(FamilyInstance fi, Duct d, Document doc)
        {
            List<Connector> fcons = (fi.MEPModel as MechanicalFitting).ConnectorManager.Connectors.Cast<Connector>().ToList();

            var ductLine = (d.Location as LocationCurve).Curve as Line;

            // OrderByDescending followed by Last gives the connector with the smallest distance to
            // the duct line.
            Connector fitCon = fcons.OrderByDescending(a => ductLine.Distance(a.Origin)).ToList().Last();


            XYZ p0 = ductLine.GetEndPoint(0);
            // The plane normal comes from the BasisX of the first enumerated duct connector.
            Connector ductConnector = (d.ConnectorManager.Connectors.Cast<Connector>().FirstOrDefault());
            XYZ planeNormal = ductConnector.CoordinateSystem.BasisX;
            XYZ p1 = fitCon.Origin;
            XYZ vc = fitCon.CoordinateSystem.BasisZ;

            // A ray exactly parallel to the plane never crosses it, so 0 is returned; only an
            // exact zero dot product is caught here.
            if (planeNormal.DotProduct(vc) == 0)
            {
                return 0;
            }

            // The ray from p1 along vc meets the plane through p0 with normal planeNormal. For example,
            // with normal (0,0,1), p0.Z = 0, p1.Z = 2 and vc = (0,0,-1), distOnDir is 2, so p2.Z
            // is 0.
            double distOnDir = (planeNormal.DotProduct(p0) - planeNormal.DotProduct(p1)) / planeNormal.DotProduct(vc);

            XYZ p2 = p1.Add(vc.Multiply(distOnDir));

            double distance = Math.Round(ductLine.Distance(p2) * 304.8, 5);
            if (p2.Z < p0.Z)
            {
                return -distance;
            }
            else
            {
                return distance;
            }

        }


        /// <summary>
        /// With "InsertValue", sets e's "IxvelixId" parameter to guid in its own transaction. Any
        /// exception, such as a missing parameter, disposes the transaction without commit and
        /// returns false. With "CreateAll", binds the shared parameters to the duct categories. Any
        /// other action returns false and changes nothing.
        /// </summary>
        public bool InsertValueToIDParameter(string guid, Document doc, Element e, string action)
        {
            if (action == "InsertValue")
            {
                try
                {
                    using (Transaction t = new Transaction(doc, "InsertValuesToIdParameters"))
                    {
                        t.Start();
                        e.LookupParameter("IxvelixId").Set(guid);
                        t.Commit();
                    }

                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else if (action == "CreateAll")
            {
                try
                {
                    // Only the categories of ducts, duct accessories and duct fittings are put in
                    // the set passed on for binding.
                    CategorySet cats = new CategorySet();

                    foreach (Autodesk.Revit.DB.Category c in doc.Settings.Categories)
                    {
                        if (c.Id.IntegerValue == (int)BuiltInCategory.OST_DuctCurves || c.Id.IntegerValue == (int)BuiltInCategory.OST_DuctAccessory || c.Id.IntegerValue == (int)BuiltInCategory.OST_DuctFitting)
                        {
                            cats.Insert(c);
                        }
                    }

                    using (Transaction t = new Transaction(doc, "InsertValuesToIdParameters"))
                    {
                        t.Start();
                        // Binding has to happen inside an open transaction. The returned bool is
                        // not checked, so only an exception makes this action return false.
                        VytvoritProjektovyParametrZTXT(doc.Application, "AllParameters", cats, BuiltInParameterGroup.PG_IDENTITY_DATA, true);
                        t.Commit();
                    }
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

        }


        /// <summary>
        /// Finds the next element along the network from e. Connectors are scanned in Id order, and
        /// for each one its AllRefs. The first End connector that belongs to another element, is
        /// connected, and whose owner is not yet in usedIds wins. e is added to usedIds whether or
        /// not a next element is found, so usedIds marks the elements already left behind.
        /// </summary>
        public static Element GetNextElement(Element e, ref List<int> usedIds)
        {
            // A null e returns null and leaves usedIds unchanged, which is how OrderedList keeps
            // stepping after a dead end that had no jump target.
            if (e != null)
            {
                var duct = e as Duct;
                if (duct != null)
                {
                    foreach (var connector in (duct.ConnectorManager.Connectors.Cast<Connector>().ToList())
                                                .OrderBy(a => a.Id).ToList())
                    {
                        foreach (Connector refConnector in connector.AllRefs)
                        {
                            // Only End connectors on another element are followed; refs back to
                            // e's own connectors are rejected.
                            if (refConnector.ConnectorType == ConnectorType.End && refConnector.Owner.Id.IntegerValue != duct.Id.IntegerValue)
                            {
                                if (!usedIds.Contains(refConnector.Owner.Id.IntegerValue) && refConnector.IsConnected)
                                {
                                    usedIds.Add(duct.Id.IntegerValue);
                                    return refConnector.Owner;
                                }
                            }
                        }
                    }
                }
                else
                {
                    FamilyInstance fitting = e as FamilyInstance;
                    if (fitting != null)
                    {
                        // Family instances that are not mechanical fittings return null without
                        // being marked as used.
                        if (!(fitting.MEPModel is MechanicalFitting))
                        {
                            return null;
                        }

                        foreach (var connector in (fitting.MEPModel.ConnectorManager.Connectors.Cast<Connector>().ToList())
                                                    .OrderBy(a => a.Id).ToList())
                        {
                            foreach (Connector refConnector in connector.AllRefs)
                            {
                                if (refConnector.ConnectorType == ConnectorType.End && refConnector.Owner.Id.IntegerValue != fitting.Id.IntegerValue)
                                {
                                    if (!usedIds.Contains(refConnector.Owner.Id.IntegerValue) && refConnector.IsConnected)
                                    {
                                        usedIds.Add(fitting.Id.IntegerValue);
                                        return refConnector.Owner;
                                    }
                                }
                            }
                        }
                    }
                }
                // Dead end: e is marked as used before null is returned, so OrderedList drops it
                // from its working copy and it cannot be chosen again as a jump target.
                usedIds.Add(e.Id.IntegerValue);

            }
            return null;
        }

        /// <summary>
        /// Orders a system's parts as a walk from firstElement. Each step follows GetNextElement.
        /// At a dead end, used elements are dropped from a working copy, and the first remaining
        /// element connected to a used one, tried in usedIds order, becomes the next. Steps are
        /// capped at elements.Count, so the result has at most that count plus one. Elements
        /// reached through connectors are added whether or not they are in the input list. For duct
        /// A, elbow B and duct C picked at A, the steps give B, then C, then a dead end, so the
        /// result is A, B, C.
        /// </summary>
        public static List<Element> OrderedList(List<Element> elements, Element firstElement)
        {
            List<Element> outList = new List<Element>();


            var currentElement = firstElement;

            List<int> usedIds = new List<int>();

            outList.Add(currentElement);

            var eCount = elements.Count();

            // Working copy used only for the jump search, so the caller's list is not changed.
            List<Element> workingElements = new List<Element>(elements);

            for (int i = 0; i < eCount; i++)
            {

                currentElement = GetNextElement(currentElement, ref usedIds);
                if (currentElement != null)
                {
                    outList.Add(currentElement);
                }
                else
                {
                    // When the working copy is already empty no jump is possible, so the walk
                    // stops early.
                    if (workingElements.Count() != 0)
                    {
                        workingElements.RemoveAll(a => usedIds.Contains(a.Id.IntegerValue));
                    }
                    else
                    {
                        break;
                    }

                    foreach (int used in usedIds)
                    {
                        // OwnersOfConnectors gives the elements a candidate is connected to. The
                        // first candidate touching the current used id is appended, marked as used
                        // and made current, so the next step continues from it.
                        Element found = workingElements.FirstOrDefault(a => Attributes.OwnersOfConnectors(a).Select(x => x.Id.IntegerValue).Contains(used));
                        if (found != null)
                        {
                            outList.Add(found);
                            currentElement = found;
                            usedIds.Add(found.Id.IntegerValue);
                            break;
                        }
                    }

                }
            }

            return outList;
        }


        /// <summary>
        /// Binds every definition in the first group of a fixed shared parameter file to the active
        /// UI document as an instance parameter. Definitions whose name contains "Distribution" go
        /// to the duct curve category only. All others go to every given category that allows bound
        /// parameters. The name and inst arguments are not read.
        /// </summary>
        public static bool VytvoritProjektovyParametrZTXT(Application app, string name, CategorySet cats, BuiltInParameterGroup group, bool inst)
        {
            CategorySet instCats = new CategorySet();
            foreach (Category cat in cats) {
              if (cat.AllowsBoundParameters)
                  instCats.Insert(cat);
            }

            CategorySet airCats = new CategorySet();
            foreach (Category cat in cats)
            {
                if (cat.Id.IntegerValue == (int)BuiltInCategory.OST_DuctCurves && cat.AllowsBoundParameters)
                    airCats.Insert(cat);
            }

            // The application's current shared parameter file setting is saved, so it can be put
            // back after the fixed file has been read.
            string currentPath = app.SharedParametersFilename;
            string path = "C:\\ProgramData\\Autodesk\\ApplicationPlugins\\ValroRia\\Ixvelix_SharedParameters.txt";

            app.SharedParametersFilename = path;
            bool alright = true;
            // The finally puts the setting back even when the file is missing or a binding throws.
            try
            {
                DefinitionFile sharedParameterFile = app.OpenSharedParameterFile();
                // Only the first group in the file is read; definitions in any other group are not
                // bound.
                DefinitionGroup group0 = sharedParameterFile.Groups.FirstOrDefault();

                foreach (ExternalDefinition def in group0.Definitions)
                {
                    if (def.Name.Contains("Distribution")){
                        Binding binding = app.Create.NewInstanceBinding(airCats);
                        // The binding goes to the active UI document, which is why this method
                        // takes the application rather than a document.
                        if (!new UIApplication(app).ActiveUIDocument.Document.ParameterBindings.Insert(def, binding, group))
                        {
                            alright = false;
                        }
                        else
                        {
                            alright = true;
                        }

                    }
                    else
                    {
                        Binding binding = app.Create.NewInstanceBinding(instCats);
                        if (!new UIApplication(app).ActiveUIDocument.Document.ParameterBindings.Insert(def, binding, group))
                        {
                            alright = false;
                        }
                        else
                        {
                            alright = true;
                        }
                    }

                }
            }
            finally
            {
                app.SharedParametersFilename = currentPath;
            }
            return alright;
        }
    }
}
