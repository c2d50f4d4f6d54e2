/*
 * Copies the dimensions of an imported duct fitting onto the Revit family instance that represents
 * it. SetConnectionParameters receives a flat list of label/value strings and finds each value as
 * the item right after its label. It parses that value, divides it by 304.8 to turn millimetres
 * into Revit's internal feet, and writes it to a named instance parameter. The fitting kind string
 * and the connector count decide which labels are read and which parameters are written. Only
 * "Kalhoty" with 3 to 5 connectors and "Kombi" with 2 to 4 connectors return true; every other
 * combination returns false without writing to the instance.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using ZenneDex.Methods;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ValroRia
{
    public partial class Command_Import : IExternalCommand
    {
        /// <summary>
        /// Nastavení parametrů na připojení podle typu fitinku.
        /// </summary>
        /// <param name="fi">Rodinná instance fitinku</param>
        /// <param name="partInfo">List s parametry fitinku</param>
        /// <param name="numberOfConnectors">Počet připojení</param>
        /// <param name="s">Typ fitinku</param>
        public bool SetConnectionParameters(FamilyInstance fi, List<string> partInfo, int numberOfConnectors, string s)
        {
            // In this kind, each connector after the first gets a horizontal offset, a vertical
            // offset and a diameter, and the whole fitting gets one length. The length is read
            // before the connector count is checked, so its lookup runs (and can throw) even when
            // the count is not 3, 4 or 5 and the method ends by returning false.
            if (s == "Kalhoty")
            {
                // Lookup pattern used for every value: find the first item whose ToText("Obecné")
                // result equals the label, take its index and read the next item. For example,
                // with partInfo = ["Délka", "500", …] the label sits at index 0 and "500" is read
                // from index 1. If no item matches, FirstOrDefault yields null and IndexOf(null)
                // gives -1 unless the list holds a null, so index 0 is read instead. If the label
                // is the last item, the +1 index throws ArgumentOutOfRangeException.
                string len = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Délka")) + 1];

                // Offset labels are numbered from 1, but they are written to profiles starting at
                // 2: offset label k goes to "Profile k+1". Diameter labels match connector numbers
                // directly.
                if (numberOfConnectors == 3)
                {
                    // All strings are collected before any parameter is written, so a lookup
                    // failure throws before the instance is changed.
                    string horOff2 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení horizontální 1")) + 1];
                    string horOff3 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení horizontální 2")) + 1];
                    string vertOff2 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení vertikální 1")) + 1];
                    string vertOff3 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení vertikální 2")) + 1];

                    string d1 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Průměr 1")) + 1];
                    string d2 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Průměr 2")) + 1];
                    string d3 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Průměr 3")) + 1];

                    // 304.8 is the number of millimetres in one foot. An offset of "150" becomes
                    // 150 / 304.8 ≈ 0.492 ft. LookupParameter returns null when the family has no
                    // parameter with that name, and the following Set then throws
                    // NullReferenceException. Any parameters already set stay set.
                    fi.LookupParameter("Profile 2 - Horizontal Offset").Set(CCMath.TryParseUniversal(horOff2, 0) / 304.8);
                    fi.LookupParameter("Profile 3 - Horizontal Offset").Set(CCMath.TryParseUniversal(horOff3, 0) / 304.8);
                    fi.LookupParameter("Profile 2 - Vertical Offset").Set(CCMath.TryParseUniversal(vertOff2, 0) / 304.8);
                    fi.LookupParameter("Profile 3 - Vertical Offset").Set(CCMath.TryParseUniversal(vertOff3, 0) / 304.8);

                    // The first connector's diameter parameter has no number suffix; the second
                    // and later ones carry the connector number.
                    fi.LookupParameter("DUCT_DIAMETER").Set(CCMath.TryParseUniversal(d1, 0) / 304.8);
                    fi.LookupParameter("DUCT_DIAMETER 2").Set(CCMath.TryParseUniversal(d2, 0) / 304.8);
                    fi.LookupParameter("DUCT_DIAMETER 3").Set(CCMath.TryParseUniversal(d3, 0) / 304.8);

                    // The bool returned by each Set call is ignored, so true is returned as soon
                    // as every call has run without throwing.
                    fi.LookupParameter("LENGTH").Set(CCMath.TryParseUniversal(len, 0) / 304.8);
                    return true;
                }
                // Same scheme as the three-connector case, plus profile 4 and "Průměr 4". Here
                // horizontal and vertical offsets are written per profile instead of grouped, but
                // each parameter is written once, so the order does not change the result.
                if (numberOfConnectors == 4)
                {
                    string horOff2 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení horizontální 1")) + 1];
                    string horOff3 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení horizontální 2")) + 1];
                    string horOff4 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení horizontální 3")) + 1];
                    string vertOff2 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení vertikální 1")) + 1];
                    string vertOff3 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení vertikální 2")) + 1];
                    string vertOff4 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení vertikální 3")) + 1];

                    string d1 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Průměr 1")) + 1];
                    string d2 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Průměr 2")) + 1];
                    string d3 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Průměr 3")) + 1];
                    string d4 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Průměr 4")) + 1];

                    fi.LookupParameter("Profile 2 - Horizontal Offset").Set(CCMath.TryParseUniversal(horOff2, 0) / 304.8);
                    fi.LookupParameter("Profile 2 - Vertical Offset").Set(CCMath.TryParseUniversal(vertOff2, 0) / 304.8);

                    fi.LookupParameter("Profile 3 - Horizontal Offset").Set(CCMath.TryParseUniversal(horOff3, 0) / 304.8);
                    fi.LookupParameter("Profile 3 - Vertical Offset").Set(CCMath.TryParseUniversal(vertOff3, 0) / 304.8);

                    fi.LookupParameter("Profile 4 - Horizontal Offset").Set(CCMath.TryParseUniversal(horOff4, 0) / 304.8);
                    fi.LookupParameter("Profile 4 - Vertical Offset").Set(CCMath.TryParseUniversal(vertOff4, 0) / 304.8);

                    fi.LookupParameter("DUCT_DIAMETER").Set(CCMath.TryParseUniversal(d1, 0) / 304.8);
                    fi.LookupParameter("DUCT_DIAMETER 2").Set(CCMath.TryParseUniversal(d2, 0) / 304.8);
                    fi.LookupParameter("DUCT_DIAMETER 3").Set(CCMath.TryParseUniversal(d3, 0) / 304.8);
                    fi.LookupParameter("DUCT_DIAMETER 4").Set(CCMath.TryParseUniversal(d4, 0) / 304.8);

                    fi.LookupParameter("LENGTH").Set(CCMath.TryParseUniversal(len, 0) / 304.8);
                    return true;
                }
                // Five connectors extend the scheme to offset labels 4 → profile 5 and "Průměr 5";
                // the family must expose every one of these parameters.
                if (numberOfConnectors == 5)
                {
                    string horOff2 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení horizontální 1")) + 1];
                    string horOff3 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení horizontální 2")) + 1];
                    string horOff4 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení horizontální 3")) + 1];
                    string horOff5 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení horizontální 4")) + 1];
                    string vertOff2 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení vertikální 1")) + 1];
                    string vertOff3 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení vertikální 2")) + 1];
                    string vertOff4 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení vertikální 3")) + 1];
                    string vertOff5 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení vertikální 4")) + 1];

                    string d1 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Průměr 1")) + 1];
                    string d2 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Průměr 2")) + 1];
                    string d3 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Průměr 3")) + 1];
                    string d4 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Průměr 4")) + 1];
                    string d5 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Průměr 5")) + 1];

                    fi.LookupParameter("Profile 2 - Horizontal Offset").Set(CCMath.TryParseUniversal(horOff2, 0) / 304.8);
                    fi.LookupParameter("Profile 3 - Horizontal Offset").Set(CCMath.TryParseUniversal(horOff3, 0) / 304.8);
                    fi.LookupParameter("Profile 4 - Horizontal Offset").Set(CCMath.TryParseUniversal(horOff4, 0) / 304.8);
                    fi.LookupParameter("Profile 5 - Horizontal Offset").Set(CCMath.TryParseUniversal(horOff5, 0) / 304.8);

                    fi.LookupParameter("Profile 2 - Vertical Offset").Set(CCMath.TryParseUniversal(vertOff2, 0) / 304.8);
                    fi.LookupParameter("Profile 3 - Vertical Offset").Set(CCMath.TryParseUniversal(vertOff3, 0) / 304.8);
                    fi.LookupParameter("Profile 4 - Vertical Offset").Set(CCMath.TryParseUniversal(vertOff4, 0) / 304.8);
                    fi.LookupParameter("Profile 5 - Vertical Offset").Set(CCMath.TryParseUniversal(vertOff5, 0) / 304.8);

                    fi.LookupParameter("DUCT_DIAMETER").Set(CCMath.TryParseUniversal(d1, 0) / 304.8);
                    fi.LookupParameter("DUCT_DIAMETER 2").Set(CCMath.TryParseUniversal(d2, 0) / 304.8);
                    fi.LookupParameter("DUCT_DIAMETER 3").Set(CCMath.TryParseUniversal(d3, 0) / 304.8);
                    fi.LookupParameter("DUCT_DIAMETER 4").Set(CCMath.TryParseUniversal(d4, 0) / 304.8);
                    fi.LookupParameter("DUCT_DIAMETER 5").Set(CCMath.TryParseUniversal(d5, 0) / 304.8);

                    fi.LookupParameter("LENGTH").Set(CCMath.TryParseUniversal(len, 0) / 304.8);
                    return true;
                }
            }
            else if (s == "Kombi")
            {
                // The shape of the two ends is detected from which parameters the family has, not
                // from partInfo. The checks run in order round–round, rectangular–rectangular,
                // rectangular–round. A family that has both DUCT_DIAMETER parameters therefore
                // always takes the first branch, even if it also has height and width.
                if (numberOfConnectors == 2)
                {
                    if (fi.LookupParameter("DUCT_DIAMETER") != null && fi.LookupParameter("DUCT_DIAMETER 2") != null)
                    {
                        string vertOff2 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení vertikální 1")) + 1];

                        string d1 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Průměr 1")) + 1];
                        string d2 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Průměr 2")) + 1];

                        // Two-connector families use one unnumbered "Profile - Vertical Offset"
                        // parameter, fed from the "Vyosení vertikální 1" label.
                        fi.LookupParameter("Profile - Vertical Offset").Set(CCMath.TryParseUniversal(vertOff2, 0) / 304.8);

                        fi.LookupParameter("DUCT_DIAMETER").Set(CCMath.TryParseUniversal(d1, 0) / 304.8);
                        fi.LookupParameter("DUCT_DIAMETER 2").Set(CCMath.TryParseUniversal(d2, 0) / 304.8);
                    }
                    else if (fi.LookupParameter("DUCT_HEIGHT") != null && fi.LookupParameter("DUCT_WIDTH") != null && fi.LookupParameter("DUCT_HEIGHT 2") != null && fi.LookupParameter("DUCT_WIDTH 2") != null)
                    {
                        // In the rectangular–rectangular case, label "Rozměr A n" is written to
                        // DUCT_HEIGHT and "Rozměr B n" to DUCT_WIDTH, with the suffix " 2" for the
                        // second connector.
                        string vertOff2 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení vertikální 1")) + 1];

                        string d1a = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Rozměr A 1")) + 1];
                        string d1b = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Rozměr B 1")) + 1];
                        string d2a = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Rozměr A 2")) + 1];
                        string d2b = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Rozměr B 2")) + 1];

                        fi.LookupParameter("Profile - Vertical Offset").Set(CCMath.TryParseUniversal(vertOff2, 0) / 304.8);

                        fi.LookupParameter("DUCT_HEIGHT").Set(CCMath.TryParseUniversal(d1a, 0) / 304.8);
                        fi.LookupParameter("DUCT_HEIGHT 2").Set(CCMath.TryParseUniversal(d2a, 0) / 304.8);
                        fi.LookupParameter("DUCT_WIDTH").Set(CCMath.TryParseUniversal(d1b, 0) / 304.8);
                        fi.LookupParameter("DUCT_WIDTH 2").Set(CCMath.TryParseUniversal(d2b, 0) / 304.8);
                    }
                    else if (fi.LookupParameter("DUCT_HEIGHT") != null && fi.LookupParameter("DUCT_WIDTH") != null && fi.LookupParameter("DUCT_DIAMETER 2") != null)
                    {
                        // In the rectangular-to-round case, the first end is read from "Výška 1"
                        // and "Šířka 1" rather than the "Rozměr" labels, and the round end from
                        // "Průměr 2".
                        string vertOff2 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení vertikální 1")) + 1];

                        string d2 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Průměr 2")) + 1];

                        string d1a = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Výška 1")) + 1];
                        string d1b = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Šířka 1")) + 1];

                        fi.LookupParameter("Profile - Vertical Offset").Set(CCMath.TryParseUniversal(vertOff2, 0) / 304.8);

                        fi.LookupParameter("DUCT_HEIGHT").Set(CCMath.TryParseUniversal(d1a, 0) / 304.8);
                        fi.LookupParameter("DUCT_WIDTH").Set(CCMath.TryParseUniversal(d1b, 0) / 304.8);
                        fi.LookupParameter("DUCT_DIAMETER 2").Set(CCMath.TryParseUniversal(d2, 0) / 304.8);
                    }
                    // True is returned even when none of the three parameter sets was found and
                    // nothing was written.
                    return true;
                }
                // Both the round ("Průměr 1") and the rectangular ("Výška 1", "Šířka 1")
                // candidates for the first connector are read up front. Only the pair chosen below
                // is used, but a failed lookup of either one still throws.
                if (numberOfConnectors == 3)
                {
                    string vertOff2 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení vertikální 1")) + 1];
                    string vertOff3 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení vertikální 2")) + 1];

                    string d1 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Průměr 1")) + 1];
                    string d2 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Průměr 2")) + 1];
                    string d3 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Průměr 3")) + 1];

                    string d1a = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Výška 1")) + 1];
                    string d1b = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Šířka 1")) + 1];

                    try
                    {
                        // The first connector is treated as rectangular whenever DUCT_DIAMETER is
                        // absent. The empty catch swallows any exception, for example a
                        // NullReferenceException when DUCT_HEIGHT or DUCT_WIDTH is also missing,
                        // so the remaining writes still run. If DUCT_HEIGHT is set before
                        // DUCT_WIDTH fails, the height keeps its new value.
                        if (fi.LookupParameter("DUCT_DIAMETER") == null)
                        {
                            fi.LookupParameter("DUCT_HEIGHT").Set(CCMath.TryParseUniversal(d1a, 0) / 304.8);
                            fi.LookupParameter("DUCT_WIDTH").Set(CCMath.TryParseUniversal(d1b, 0) / 304.8);
                        }
                        else
                        {
                            fi.LookupParameter("DUCT_DIAMETER").Set(CCMath.TryParseUniversal(d1, 0) / 304.8);
                        }
                    }
                    catch
                    {
                    }
                    // Here the offset numbering differs from the other branches: label 1 goes to
                    // "Profile 1" and label 2 to "Profile 2". These writes are outside the try
                    // block, so a missing parameter throws to the caller.
                    fi.LookupParameter("Profile 1 - Vertical Offset").Set(CCMath.TryParseUniversal(vertOff2, 0) / 304.8);
                    fi.LookupParameter("Profile 2 - Vertical Offset").Set(CCMath.TryParseUniversal(vertOff3, 0) / 304.8);
                    fi.LookupParameter("DUCT_DIAMETER 2").Set(CCMath.TryParseUniversal(d2, 0) / 304.8);
                    fi.LookupParameter("DUCT_DIAMETER 3").Set(CCMath.TryParseUniversal(d3, 0) / 304.8);
                    return true;
                }
                // Four connectors: vertical offsets go to profiles 2 to 4, but only profile 4 also
                // receives a horizontal offset, from label "Vyosení horizontální 3". Unlike the
                // three-connector Kombi case, a length is also written.
                if (numberOfConnectors == 4)
                {
                    string vertOff2 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení vertikální 1")) + 1];
                    string vertOff3 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení vertikální 2")) + 1];
                    string vertOff4 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení vertikální 3")) + 1];
                    string horOff4 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Vyosení horizontální 3")) + 1];

                    string d1 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Průměr 1")) + 1];
                    string d2 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Průměr 2")) + 1];
                    string d3 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Průměr 3")) + 1];
                    string d4 = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Průměr 4")) + 1];

                    string len = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Délka")) + 1];
                    string d1a = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Výška 1")) + 1];
                    string d1b = partInfo[partInfo.IndexOf(partInfo.FirstOrDefault(a => a.ToText("Obecné") == "Šířka 1")) + 1];

                    // As in the three-connector case, this block picks round or rectangular for
                    // the first connector and ignores any failure while setting it.
                    try
                    {
                        if (fi.LookupParameter("DUCT_DIAMETER") == null)
                        {
                            fi.LookupParameter("DUCT_HEIGHT").Set(CCMath.TryParseUniversal(d1a, 0) / 304.8);
                            fi.LookupParameter("DUCT_WIDTH").Set(CCMath.TryParseUniversal(d1b, 0) / 304.8);
                        }
                        else
                        {
                            fi.LookupParameter("DUCT_DIAMETER").Set(CCMath.TryParseUniversal(d1, 0) / 304.8);
                        }
                    }
                    catch
                    {
                    }

                    // LENGTH and all later writes are outside the try block, so a family without
                    // any of them throws after the first connector has already been set.
                    fi.LookupParameter("LENGTH").Set(CCMath.TryParseUniversal(len, 0) / 304.8);

                    fi.LookupParameter("Profile 2 - Vertical Offset").Set(CCMath.TryParseUniversal(vertOff2, 0) / 304.8);
                    fi.LookupParameter("Profile 3 - Vertical Offset").Set(CCMath.TryParseUniversal(vertOff3, 0) / 304.8);
                    fi.LookupParameter("Profile 4 - Vertical Offset").Set(CCMath.TryParseUniversal(vertOff4, 0) / 304.8);
                    fi.LookupParameter("Profile 4 - Horizontal Offset").Set(CCMath.TryParseUniversal(horOff4, 0) / 304.8);

                    // Connectors 2 to 4 are always written as round diameters; there is no
                    // rectangular alternative for them in this branch.
                    fi.LookupParameter("DUCT_DIAMETER 2").Set(CCMath.TryParseUniversal(d2, 0) / 304.8);
                    fi.LookupParameter("DUCT_DIAMETER 3").Set(CCMath.TryParseUniversal(d3, 0) / 304.8);
                    fi.LookupParameter("DUCT_DIAMETER 4").Set(CCMath.TryParseUniversal(d4, 0) / 304.8);
                    return true;
                }
            }
            // Reached for any kind other than "Kalhoty" or "Kombi", or for a connector count
            // without a branch, such as 2 for "Kalhoty" or 5 for "Kombi". The caller can use false
            // to tell that nothing was applied.
            return false;
        }
    }
}
