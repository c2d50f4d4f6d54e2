/*
 * Turns a coordinate string such as "(1.5, -2, 3)" into a Revit XYZ point, and declares a simple
 * pair type holding two connectors.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Linq;
using System.Windows.Forms;

namespace ValroRia

{
    [TransactionAttribute(TransactionMode.Manual)]
    public partial class Command_Import : IExternalCommand
    {
        public static string cesta = "";

        public XYZ getLocationFromString(string xyz)
        {
            // Parentheses and all whitespace are stripped so that splitting on commas leaves
            // exactly the bare number tokens.
            xyz = xyz.Replace("(", "").Replace(")", "");
            string strpom = "";
            foreach (char c in xyz)
            {
                if (!Char.IsWhiteSpace(c))
                {
                    strpom += c;
                }
            }
            // Commas separate components, so decimals must use "."; fewer than three parts throws
            // an index error below.
            string[] xyz_list = strpom.Split(',');

            double x;
            double y;
            double z;

            // Any "-" in a token makes the result negative: "-2.5" becomes "2,5" before parsing,
            // and the parsed value is multiplied by -1.
            x = xyz_list[0].Contains("-") ? -1 * ZenneDex.Methods.CCMath.TryParseUniversal(xyz_list[0].Replace("-", "").Replace(".", ","), 0) : ZenneDex.Methods.CCMath.TryParseUniversal(xyz_list[0].Replace(".", ","), 0);
            y = xyz_list[1].Contains("-") ? -1 * ZenneDex.Methods.CCMath.TryParseUniversal(xyz_list[1].Replace("-", "").Replace(".", ","), 0) : ZenneDex.Methods.CCMath.TryParseUniversal(xyz_list[1].Replace(".", ","), 0);
            z = xyz_list[2].Contains("-") ? -1 * ZenneDex.Methods.CCMath.TryParseUniversal(xyz_list[2].Replace("-", "").Replace(".", ","), 0) : ZenneDex.Methods.CCMath.TryParseUniversal(xyz_list[2].Replace(".", ","), 0);


            return new XYZ(x, y, z);
        }

        /// <summary>
        /// Only pairs two connectors; no logic is attached.
        /// </summary>
        public class ConnectorsTogether
        {
            public Connector con1 { get; set; }
            public Connector con2 { get; set; }
        }
    }
}
