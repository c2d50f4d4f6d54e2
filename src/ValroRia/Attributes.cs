/*
 * Extension methods that read geometry and connectivity from Revit ducts and fittings and
 * translate between Czech labels and numeric code strings. The connector helpers walk each
 * connector's AllRefs to find the elements joined to a duct or fitting. GetTvar classifies a duct
 * or connector end into a short code. ToNumber turns a label into its code for a chosen table, and
 * TypToText and ToText map codes back to labels. Code-producing methods and the PlusNewLine
 * overloads end every result with Environment.NewLine, while the reverse lookups return bare text.
 * The only shared state is App.dict, which FromDictionary reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.DB.Mechanical;

namespace ValroRia
{
    /// <summary>
    /// Stateless static class, so every method can be called as an extension on Revit elements,
    /// connectors, strings and numbers without any setup.
    /// </summary>
    public static class Attributes
    {
        /// <summary>
        /// Returns the string form of the value stored under s in the shared App.dict; the key must
        /// match exactly as stored.
        /// </summary>
        public static string FromDictionary(this string s)
        {
            return App.dict[s].ToString();
        }

        /// <summary>
        /// Returns the first element joined to this connector that is neither the connector's own
        /// owner nor a MechanicalSystem, or null when there is none.
        /// </summary>
        public static Element GetOtherOwner(this Connector c)
        {
            Element Owner = c.Owner;
            // AllRefs can hold connectors of the owner itself and of the logical system as well as
            // physical neighbours, so each entry is filtered before it is returned.
            foreach (Connector ot in c.AllRefs)
            {
                // Owners are compared by Id.IntegerValue rather than by reference, because the
                // same element can come back as different wrapper objects.
                if (ot.Owner.Id.IntegerValue != Owner.Id.IntegerValue && !(ot.Owner is MechanicalSystem))
                {
                    return ot.Owner;
                }
            }
            // Reached when the connector is unconnected or is linked only to its own owner or to a
            // mechanical system.
            return null;
        }

        /// <summary>
        /// Gives one representative point per element: the insertion point for a family instance,
        /// the start point for a duct, and the origin for anything else.
        /// </summary>
        public static XYZ GetLocation0(this Element e)
        {
            if (e is FamilyInstance)
            {
                // Assumes the family instance is point-based; its Location is read as a
                // LocationPoint.
                return (((e as FamilyInstance).Location as LocationPoint).Point);
            }
            else
            {
                if (e is Duct)
                {
                    // GetEndPoint(0) is the start of the duct's location curve, so this is the
                    // duct's first end and not its midpoint.
                    return ((e as Duct).Location as LocationCurve).Curve.GetEndPoint(0);
                }
                else
                {
                    // A new XYZ() is (0, 0, 0), so the origin here also stands for element types
                    // this method does not handle.
                    return new XYZ();
                }
            }
        }

        /// <summary>
        /// Collects the owners of every connector joined to a fitting or duct, returning null for
        /// other element types. The list is not filtered, so it can include the element itself, a
        /// MechanicalSystem, and the same neighbour more than once.
        /// </summary>
        public static List<Element> OwnersOfConnectors(this Element e)
        {
            List<Element> owners = new List<Element>();
            if (e is FamilyInstance)
            {
                var FI = e as FamilyInstance;
                // Only family instances whose MEPModel is a MechanicalFitting are handled. Sorting
                // by connector Id keeps the output order the same between calls, so callers can
                // rely on positions in the list.
                foreach (Connector c in (FI.MEPModel as MechanicalFitting).ConnectorManager.Connectors.Cast<Connector>().ToList().OrderBy(a => a.Id))
                {
                    // Every reference is added as it comes. A connector with two references
                    // contributes two owners, and an unconnected connector contributes none.
                    foreach (Connector cc in c.AllRefs)
                    {
                        owners.Add(cc.Owner);
                    }
                }
                return owners;
            }
            else
            {
                if (e is Duct)
                {
                    Duct d = e as Duct;
                    // Ducts expose their ConnectorManager directly. The same Id ordering is
                    // applied, so the two branches return owners in the same order rule.
                    foreach (Connector c in d.ConnectorManager.Connectors.Cast<Connector>().ToList().OrderBy(a => a.Id))
                    {
                        foreach (Connector cc in c.AllRefs)
                        {
                            owners.Add(cc.Owner);
                        }
                    }
                    return owners;
                }
                else
                {
                    // Null here, unlike the empty list returned for an unconnected fitting or
                    // duct, tells the caller that the element kind is not handled.
                    return null;
                }
            }
        }

        /// <summary>
        /// Appends the platform newline so that values can be joined into line-per-value text.
        /// </summary>
        public static string PlusNewLine(this string s)
        {
            return (s + System.Environment.NewLine);
        }

        /// <summary>
        /// Uses the current culture when converting the integer to text.
        /// </summary>
        public static string PlusNewLine(this int s)
        {
            return (s.ToString() + System.Environment.NewLine);
        }

        /// <summary>
        /// double.ToString() follows the current culture, so the decimal separator depends on the
        /// culture of the running thread. Example: 0.5 becomes "0,5" under a comma-decimal culture.
        /// </summary>
        public static string PlusNewLine(this double s)
        {
            return (s.ToString() + System.Environment.NewLine);
        }

        /// <summary>
        /// Classifies a duct into a code line: "6" for a non-round profile; for a round profile,
        /// "1" with no Void on it, and "2" or "7" with a Void depending on its offset. The
        /// instances list passed in is modified, because everything not named "Void" is removed
        /// from it.
        /// </summary>
        public static string GetTvar(this Duct d, List<FamilyInstance> instances)
        {
            // Takes the first connector of type End and uses its Shape as the duct's profile.
            // First requires at least one End connector to exist.
            Connector c = d.ConnectorManager.Connectors.Cast<Connector>().ToList().FindAll(a => a.ConnectorType == ConnectorType.End).First();
            if(c.Shape == ConnectorProfileType.Round)
            {
                // RemoveAll works on the caller's list, so after this call the list holds only
                // "Void" instances.
                instances.RemoveAll(a => a.Name != "Void");
                // With no Void instances left anywhere, the duct cannot have one hosted on it, so
                // it gets the plain code.
                if(instances.Count() == 0)
                {
                    return ("1" + System.Environment.NewLine);
                }
                // Picks the first remaining Void whose host has the same integer Id as this duct.
                // Any other Voids in the list are ignored.
                FamilyInstance instance = instances.FirstOrDefault(a => a.Host.Id.IntegerValue == d.Id.IntegerValue);

                if(instance != null)
                {
                    // The parameter filter keeps only "Void Offset" entries whose BuiltInParameter
                    // is INVALID, which means non-built-in parameters, so a built-in parameter
                    // with the same display name is ignored. The 0.001 tolerance is in Revit
                    // internal units (feet). Example: Diameter 0.5 gives radius 0.25, an offset of
                    // 0.2505 differs by 0.0005 and yields "2", while 0.26 yields "7". If no such
                    // parameter exists, the offset is unknown and the Void counts as "7".
                    Parameter offset = instance.Parameters.Cast<Parameter>().ToList().FindAll(a => a.Definition.Name == "Void Offset")
                        .FirstOrDefault(a => (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID);
                    if(offset != null && Math.Abs(offset.AsDouble() - d.Diameter / 2) < 0.001)
                    {
                        return ("2" + System.Environment.NewLine);
                    }
                    // Reached when the Void has no such offset parameter or its offset differs
                    // from the radius by 0.001 or more.
                    return "7" + System.Environment.NewLine;
                }
                else
                {
                    // The list held Voids, but none was hosted on this duct.
                    return "1" + System.Environment.NewLine;
                }
            }
            else
            {
                // Every profile other than Round, including rectangular and oval, gets this code.
                return ("6" + System.Environment.NewLine);
            }
        }

        /// <summary>
        /// Classifies one connector of a family instance. A rectangular connector gives "6". A
        /// round connector whose "Void" parameter is not 1, or does not exist, gives "1". A round
        /// connector with Void set to 1 is judged by its "Void Offset" parameters. Any other shape
        /// gives "N/A", so an oval connector is not treated as it is in the duct overload, which
        /// returns "6".
        /// </summary>
        public static string GetTvar(this FamilyInstance fi, Connector c)
        {
            // The integer 6 is concatenated as text, giving the same "6" line as the string form
            // used elsewhere.
            if (c.Shape == ConnectorProfileType.Rectangular)
            {
                return (6 + System.Environment.NewLine);
            }
            if (c.Shape == ConnectorProfileType.Round)
            {
                // LookupParameter returns the first parameter with this name. The null check comes
                // first, because AsInteger would otherwise be called on nothing.
                if (fi.LookupParameter("Void") != null)
                {
                    if (fi.LookupParameter("Void").AsInteger() == 1)
                    {
                        // All three offsets are taken only from non-built-in parameters, as in the
                        // duct overload. Only "Void Offset" is compared with a size; "Void
                        // Offset1" and "Void Offset2" are checked only for existence.
                        Parameter p = fi.Parameters.Cast<Parameter>().ToList().FindAll(a => a.Definition.Name == "Void Offset")
                        .FirstOrDefault(a => (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID);
                        Parameter p1 = fi.Parameters.Cast<Parameter>().ToList().FindAll(a => a.Definition.Name == "Void Offset1")
                        .FirstOrDefault(a => (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID);
                        Parameter p2 = fi.Parameters.Cast<Parameter>().ToList().FindAll(a => a.Definition.Name == "Void Offset2")
                        .FirstOrDefault(a => (a.Definition as InternalDefinition).BuiltInParameter == BuiltInParameter.INVALID);
                        // The offset is compared with the connector radius directly. Example:
                        // radius 0.25 and an offset of 0.2504 differ by 0.0004 and give "2"; an
                        // offset of 0.3 gives "7".
                        if(p != null)
                        {
                            if(Math.Abs(p.AsDouble() - c.Radius) < 0.001)
                            {
                                return ("2" + System.Environment.NewLine);
                            }
                            else
                            {
                                return ("7" + System.Environment.NewLine);
                            }
                        }
                        else
                        {
                            // Without a main "Void Offset", either numbered offset is enough to
                            // give "7".
                            if(p1 != null || p2 != null)
                            {
                                return ("7" + System.Environment.NewLine);
                            }
                            else
                            {
                                // Void is enabled but none of the three offset parameters exists,
                                // so no code can be chosen.
                                return "N/A" + System.Environment.NewLine;
                            }
                        }
                    }
                    else
                    {
                        // The "Void" parameter exists but is not 1, so the connector is treated as
                        // having no void.
                        return ("1" + System.Environment.NewLine);
                    }
                }
                else
                {
                    return ("1" + System.Environment.NewLine);
                }
            }
            else
            {
                // Round and Rectangular are handled above, so this covers every other
                // ConnectorProfileType, such as Oval.
                return ("N/A" + System.Environment.NewLine);
            }
        }

        /// <summary>
        /// Maps a Czech label to its code string within the table named by informace, and appends a
        /// newline. The match is exact and case-sensitive, so a label with extra spaces or other
        /// diacritics gives "N/A". An unknown table name also gives "N/A". Example: "Průměr 1" with
        /// "Obecné" returns "00225" followed by a newline.
        /// </summary>
        public static string ToNumber(this string s, string informace)
        {
            // The "Typ" table is the exact inverse of TypToText. Each branch returns, so only one
            // table is ever consulted.
            if(informace == "Typ")
            {
                switch(s)
                {
                    case "Přímý kus":
                        return "1" + System.Environment.NewLine;
                    case "Přechod":
                        return "2" + System.Environment.NewLine;
                    case "Oblouk":
                        return "3" + System.Environment.NewLine;
                    case "AdIn":
                        return "4" + System.Environment.NewLine;
                    case "AdOut":
                        return "5" + System.Environment.NewLine;
                    case "Začátek":
                        return "6" + System.Environment.NewLine;
                    case "Kalhoty":
                        return "7" + System.Environment.NewLine;
                    case "Klapka membrány":
                        return "8" + System.Environment.NewLine;
                    case "Uzavírací klapka":
                        return "9" + System.Environment.NewLine;
                    case "Adjustable":
                        return "10" + System.Environment.NewLine;
                    case "Kombi tvarovka":
                        return "11" + System.Environment.NewLine;
                    case "Vyrovnávač hvězda":
                        return "12" + System.Environment.NewLine;
                    case "Nástavec":
                        return "13" + System.Environment.NewLine;
                    case "Oblouk segmentovaný":
                        return "14" + System.Environment.NewLine;
                    case "Kombi tvarovka oblouk":
                        return "15" + System.Environment.NewLine;
                    case "Spojení - rozdělení":
                        return "16" + System.Environment.NewLine;
                    default:
                        return "N/A" + System.Environment.NewLine;
                }
            }
            // Codes are kept as strings, so leading zeros matter: "001", "0010" and "00100" are
            // three different codes here. Some codes also appear in the "Systém" table with other
            // meanings, so the table name is required to decode a code.
            if(informace == "Obecné")
            {
                switch(s)
                {
                    case "XYZ počátek":
                        return "001" + System.Environment.NewLine;
                    case "XYZ konec":
                        return "002" + System.Environment.NewLine;
                    case "Typ":
                        return "0010" + System.Environment.NewLine;
                    case "Unikátní číslo dílu":
                        return "0020" + System.Environment.NewLine;
                    case "Číslo nástavce":
                        return "0025" + System.Environment.NewLine;
                    case "Číslo dílu":
                        return "0030" + System.Environment.NewLine;
                    case "Číslo systému":
                        return "0040" + System.Environment.NewLine;
                    case "Typ systému":
                        return "0045" + System.Environment.NewLine;
                    case "Úhel":
                        return "0050" + System.Environment.NewLine;
                    case "Tvar 1":
                        return "00100" + System.Environment.NewLine;
                    case "Rozměr A 1":
                        return "00101" + System.Environment.NewLine;
                    case "Rozměr B 1":
                        return "00102" + System.Environment.NewLine;
                    case "Tvar 2":
                        return "00103" + System.Environment.NewLine;
                    case "Rozměr A 2":
                        return "00104" + System.Environment.NewLine;
                    case "Rozměr B 2":
                        return "00105" + System.Environment.NewLine;
                    case "Tvar 3":
                        return "00106" + System.Environment.NewLine;
                    case "Rozměr A 3":
                        return "00107" + System.Environment.NewLine;
                    case "Rozměr B 3":
                        return "00108" + System.Environment.NewLine;
                    case "Tvar 4":
                        return "00109" + System.Environment.NewLine;
                    case "Rozměr A 4":
                        return "00110" + System.Environment.NewLine;
                    case "Rozměr B 4":
                        return "00111" + System.Environment.NewLine;
                    case "Tvar 5":
                        return "00112" + System.Environment.NewLine;
                    case "Rozměr A 5":
                        return "00113" + System.Environment.NewLine;
                    case "Rozměr B 5":
                        return "00114" + System.Environment.NewLine;
                    case "Počet segmentů":
                        return "00130" + System.Environment.NewLine;
                    case "Poloměr oblouku":
                        return "00131" + System.Environment.NewLine;
                    case "Úhel oblouku":
                        return "00132" + System.Environment.NewLine;
                    case "Natočení v projektu":
                        return "00133" + System.Environment.NewLine;
                    case "Poloměr oblouku 1":
                        return "00134" + System.Environment.NewLine;
                    case "Poloměr oblouku 2":
                        return "00135" + System.Environment.NewLine;
                    case "Poloměr oblouku 3":
                        return "00136" + System.Environment.NewLine;
                    case "Úhel napojení nástavce":
                        return "00180" + System.Environment.NewLine;
                    case "Reálná vzdálenost nástavce":
                        return "00185" + System.Environment.NewLine;
                    case "Vyosení horizontální 1":
                        return "00210" + System.Environment.NewLine;
                    case "Vyosení vertikální 1":
                        return "00220" + System.Environment.NewLine;
                    case "Průměr 1":
                        return "00225" + System.Environment.NewLine;
                    case "Šířka 1":
                        return "00226" + System.Environment.NewLine;
                    case "Výška 1":
                        return "00227" + System.Environment.NewLine;
                    case "Vyosení horizontální 2":
                        return "00230" + System.Environment.NewLine;
                    case "Vzdálenost adaptéru od počátku potrubí":
                        return "00231" + System.Environment.NewLine;
                    case "Vyosení vertikální 2":
                        return "00240" + System.Environment.NewLine;
                    case "Průměr 2":
                        return "00245" + System.Environment.NewLine;
                    case "Vyosení horizontální 3":
                        return "00250" + System.Environment.NewLine;
                    case "Vyosení vertikální 3":
                        return "00260" + System.Environment.NewLine;
                    case "Průměr 3":
                        return "00265" + System.Environment.NewLine;
                    case "Vyosení horizontální 4":
                        return "00270" + System.Environment.NewLine;
                    case "Vyosení vertikální 4":
                        return "00280" + System.Environment.NewLine;
                    case "Průměr 4":
                        return "00285" + System.Environment.NewLine;
                    case "Vyosení horizontální 5":
                        return "00290" + System.Environment.NewLine;
                    case "Vyosení vertikální 5":
                        return "00300" + System.Environment.NewLine;
                    case "Průměr 5":
                        return "00305" + System.Environment.NewLine;
                    case "Délka":
                        return "00401" + System.Environment.NewLine;
                    case "Přívod":
                        return "00510" + System.Environment.NewLine;
                    case "Odvod":
                        return "00520" + System.Environment.NewLine;
                    case "Distribuce":
                        return "00530" + System.Environment.NewLine;
                    case "Připojení typ 1":
                        return "001010" + System.Environment.NewLine;
                    case "Připojený díl 1":
                        return "001020" + System.Environment.NewLine;
                    case "Připojení lokace 1":
                        return "001030" + System.Environment.NewLine;
                    case "Připojení typ 2":
                        return "001110" + System.Environment.NewLine;
                    case "Připojený díl 2":
                        return "001120" + System.Environment.NewLine;
                    case "Připojení lokace 2":
                        return "001130" + System.Environment.NewLine;
                    case "Připojení typ 3":
                        return "001210" + System.Environment.NewLine;
                    case "Připojený díl 3":
                        return "001220" + System.Environment.NewLine;
                    case "Připojení lokace 3":
                        return "001230" + System.Environment.NewLine;
                    case "Připojení typ 4":
                        return "001310" + System.Environment.NewLine;
                    case "Připojený díl 4":
                        return "001320" + System.Environment.NewLine;
                    case "Připojení lokace 4":
                        return "001330" + System.Environment.NewLine;
                    case "Připojení typ 5":
                        return "001410" + System.Environment.NewLine;
                    case "Připojený díl 5":
                        return "001420" + System.Environment.NewLine;
                    case "Připojení lokace 5":
                        return "001430" + System.Environment.NewLine;
                    case "Vybrání":
                        return "002000" + System.Environment.NewLine;
                    case "Vybrání - odsazení":
                        return "002010" + System.Environment.NewLine;
                    case "Vybrání - odsazení 2":
                        return "002015" + System.Environment.NewLine;
                    case "Vybrání - úhel":
                        return "002020" + System.Environment.NewLine;
                    case "Vybrání - odsazení 3":
                        return "002030" + System.Environment.NewLine;
                    case "Vybrání - odsazení 4":
                        return "002040" + System.Environment.NewLine;
                    case "Vybrání - odsazení 5":
                        return "002050" + System.Environment.NewLine;
                    case "Vybrání - úhel 2":
                        return "002060" + System.Environment.NewLine;
                    default:
                        return "N/A" + System.Environment.NewLine;
                }
            }
            // These are the same codes that the GetTvar overloads produce, so a GetTvar result can
            // be looked up here once its newline is removed.
            if(informace == "Tvar")
            {
                switch(s)
                {
                    case "Kruh":
                        return "1" + System.Environment.NewLine;
                    case "Půlkruh":
                        return "2" + System.Environment.NewLine;
                    case "Čtvrtkruh":
                        return "3" + System.Environment.NewLine;
                    case "Výseč":
                        return "4" + System.Environment.NewLine;
                    case "Úseč":
                        return "5" + System.Environment.NewLine;
                    case "Čtyřhran":
                        return "6" + System.Environment.NewLine;
                    case "Vybrání":
                        return "7" + System.Environment.NewLine;
                    default:
                        return "N/A" + System.Environment.NewLine;
                }
            }
            // This table reuses codes from "Obecné": "00100" means "Lokace X" here but "Tvar 1"
            // there, and "00180" also appears in both.
            if(informace == "Systém")
            {
                switch (s)
                {
                    case "Lokace X":
                        return "00100" + Environment.NewLine;
                    case "Lokace Y":
                        return "00110" + Environment.NewLine;
                    case "Lokace Z":
                        return "00120" + Environment.NewLine;
                    case "Úhel - natočení vůči BasisX":
                        return "00170" + Environment.NewLine;
                    case "Úhel - natočení vůči BasisZ":
                        return "00180" + Environment.NewLine;
                    case "Tlak":
                        return "00500" + Environment.NewLine;
                    default:
                        return "N/A" + Environment.NewLine;
                }
            }
            else
            {
                // Any informace other than the four table names ends here. This branch belongs to
                // the "Systém" check, but every earlier table has already returned.
                return ("N/A" + System.Environment.NewLine);
            }
        }

        /// <summary>
        /// Inverse of the "Typ" table in ToNumber, but without the newline. A value taken from
        /// ToNumber must have Environment.NewLine removed first, or it matches no case and gives
        /// "N/A".
        /// </summary>
        public static string TypToText(this string s)
        {
            switch (s)
            {
                case "1":
                    return "Přímý kus";
                case "2":
                    return "Přechod";
                case "3":
                    return "Oblouk";
                case "4":
                    return "AdIn";
                case "5":
                    return "AdOut";
                case "6":
                    return "Začátek";
                case "7":
                    return "Kalhoty";
                case "8":
                    return "Klapka membrány";
                case "9":
                    return "Uzavírací klapka";
                case "10":
                    return "Adjustable";
                case "11":
                    return "Kombi tvarovka";
                case "12":
                    return "Vyrovnávač hvězda";
                case "13":
                    return "Nástavec";
                case "14":
                    return "Oblouk segmentovaný";
                case "15":
                    return "Kombi tvarovka oblouk";
                case "16":
                    return "Spojení - rozdělení";
                default:
                    return "N/A";
            }
        }

        /// <summary>
        /// Inverse of the "Obecné", "Tvar" and "Systém" tables of ToNumber. It returns bare labels
        /// with no newline and has no "Typ" table, which TypToText covers. Input must be the code
        /// alone: "00225" gives "Průměr 1", but "00225" followed by a newline gives "N/A".
        /// </summary>
        public static string ToText(this string s, string informace)
        {
            // Exact string comparison keeps "0010" and "00100" distinct, so this table decodes
            // codes with leading zeros intact.
            if (informace == "Obecné")
            {
                switch (s)
                {
                    case "001":
                        return "XYZ počátek";
                    case "002":
                        return "XYZ konec";
                    case "0010":
                        return "Typ";
                    case "0020":
                        return "Unikátní číslo dílu";
                    case "0025":
                        return "Číslo nástavce";
                    case "0030":
                        return "Číslo dílu";
                    case "0040":
                        return "Číslo systému";
                    case "0045":
                        return "Typ systému";
                    case "0050":
                        return "Úhel";
                    case "00100":
                        return "Tvar 1";
                    case "00101":
                        return "Rozměr A 1";
                    case "00102":
                        return "Rozměr B 1";
                    case "00103":
                        return "Tvar 2";
                    case "00104":
                        return "Rozměr A 2";
                    case "00105":
                        return "Rozměr B 2";
                    case "00106":
                        return "Tvar 3";
                    case "00107":
                        return "Rozměr A 3";
                    case "00108":
                        return "Rozměr B 3";
                    case "00109":
                        return "Tvar 4";
                    case "00110":
                        return "Rozměr A 4";
                    case "00111":
                        return "Rozměr B 4";
                    case "00112":
                        return "Tvar 5";
                    case "00113":
                        return "Rozměr A 5";
                    case "00114":
                        return "Rozměr B 5";
                    case "00130":
                        return "Počet segmentů";
                    case "00131":
                        return "Poloměr oblouku";
                    case "00132":
                        return "Úhel oblouku";
                    case "00133":
                        return "Natočení v projektu";
                    case "00134":
                        return "Poloměr oblouku 1";
                    case "00135":
                        return "Poloměr oblouku 2";
                    case "00136":
                        return "Poloměr oblouku 3";
                    case "00180":
                        return "Úhel napojení nástavce";
                    case "00185":
                        return "Reálná vzdálenost nástavce";
                    case "00210":
                        return "Vyosení horizontální 1";
                    case "00220":
                        return "Vyosení vertikální 1";
                    case "00225":
                        return "Průměr 1";
                    case "00226":
                        return "Šířka 1";
                    case "00227":
                        return "Výška 1";
                    case "00230":
                        return "Vyosení horizontální 2";
                    case "00231":
                        return "Vzdálenost adaptéru od počátku potrubí";
                    case "00240":
                        return "Vyosení vertikální 2";
                    case "00245":
                        return "Průměr 2";
                    case "00250":
                        return "Vyosení horizontální 3";
                    case "00260":
                        return "Vyosení vertikální 3";
                    case "00265":
                        return "Průměr 3";
                    case "00270":
                        return "Vyosení horizontální 4";
                    case "00280":
                        return "Vyosení vertikální 4";
                    case "00285":
                        return "Průměr 4";
                    case "00290":
                        return "Vyosení horizontální 5";
                    case "00300":
                        return "Vyosení vertikální 5";
                    case "00305":
                        return "Průměr 5";
                    case "00401":
                        return "Délka";
                    case "00510":
                        return "Přívod";
                    case "00520":
                        return "Odvod";
                    case "00530":
                        return "Distribuce";
                    case "001010":
                        return "Připojení typ 1";
                    case "001020":
                        return "Připojený díl 1";
                    case "001030":
                        return "Připojení lokace 1";
                    case "001110":
                        return "Připojení typ 2";
                    case "001120":
                        return "Připojený díl 2";
                    case "001130":
                        return "Připojení lokace 2";
                    case "001210":
                        return "Připojení typ 3";
                    case "001220":
                        return "Připojený díl 3";
                    case "001230":
                        return "Připojení lokace 3";
                    case "001310":
                        return "Připojení typ 4";
                    case "001320":
                        return "Připojený díl 4";
                    case "001330":
                        return "Připojení lokace 4";
                    case "001410":
                        return "Připojení typ 5";
                    case "001420":
                        return "Připojený díl 5";
                    case "001430":
                        return "Připojení lokace 5";
                    case "002000":
                        return "Vybrání";
                    case "002010":
                        return "Vybrání - odsazení";
                    case "002015":
                        return "Vybrání - odsazení 2";
                    case "002020":
                        return "Vybrání - úhel";
                    case "002030":
                        return "Vybrání - odsazení 3";
                    case "002040":
                        return "Vybrání - odsazení 4";
                    case "002050":
                        return "Vybrání - odsazení 5";
                    case "002060":
                        return "Vybrání - úhel 2";
                    default:
                        return "N/A";
                }
            }
            if (informace == "Tvar")
            {
                switch (s)
                {
                    case "1":
                        return "Kruh";
                    case "2":
                        return "Půlkruh";
                    case "3":
                        return "Čtvrtkruh";
                    case "4":
                        return "Výseč";
                    case "5":
                        return "Úseč";
                    case "6":
                        return "Čtyřhran";
                    case "7":
                        return "Vybrání";
                    default:
                        return "N/A";
                }
            }
            // The same code can decode differently in each table: "00100" gives "Lokace X" here
            // but "Tvar 1" under "Obecné".
            if (informace == "Systém")
            {
                switch (s)
                {
                    case "00100":
                        return "Lokace X";
                    case "00110":
                        return "Lokace Y";
                    case "00120":
                        return "Lokace Z";
                    case "00170":
                        return "Úhel - natočení vůči BasisX";
                    case "00180":
                        return "Úhel - natočení vůči BasisZ";
                    case "00500":
                        return "Tlak";
                    default:
                        return "N/A";
                }
            }
            // Any table name other than the three handled above, including "Typ", falls through to
            // "N/A".
            return "N/A";
        }
    }
}
