// Part of the host program that stands in for Revit: the project template, holding what the
// add-in looks for in a real project. The tests build their documents with it too.
using System;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace RevitHost
{
    public static class ProjectTemplate
    {
        // 250 mm, the fittings' starting diameter, in feet.
        private const double D = 250 / 304.8;

        /// <summary>
        /// A new project document, active in app: a level, a 3D view, a round and a rectangular
        /// duct type, the Supply Air system type, and the add-in's family symbols with their
        /// connectors (origin and outward direction, in the family's axes) and parameters.
        /// </summary>
        public static Document Create(Application app)
        {
            Document doc = app.NewProjectDocument("Project1.rte");
            using (Transaction t = new Transaction(doc, "Template"))
            {
                t.Start();
                new Level(doc, "Level 1", 0);
                new View3D(doc, "{3D}");
                new DuctType(doc, "Round Duct", ConnectorProfileType.Round);
                new DuctType(doc, "Rectangular Duct", ConnectorProfileType.Rectangular);
                new MechanicalSystemType(doc, "Supply Air");
                Symbol(doc, "Void", BuiltInCategory.OST_GenericModel, PartType.Undefined, new[] { "DEPTH", "Width", "Void Offset" });
                foreach (string arch in new[] { "Arch", "Arch Segmental" })
                {
                    FamilySymbol symbol = Symbol(doc, arch, BuiltInCategory.OST_DuctFitting, PartType.Elbow,
                        new[] { "Profile - Vertical Offset", "Void Offset1", "Void Offset2", "Steering Angle" },
                        new XYZ(0, 0, 0), -XYZ.BasisX, new XYZ(D, D, 0), XYZ.BasisY);
                    symbol.DeclareParameter("FILLET RADIUS", BuiltInParameter.INVALID, D);
                    symbol.DeclareParameter("ANGLE", BuiltInParameter.INVALID, Math.PI / 2);
                    symbol.DeclareParameter("Number of Segments", BuiltInParameter.INVALID, 5);
                }
                Symbol(doc, "Reducer", BuiltInCategory.OST_DuctFitting, PartType.Transition,
                    new[] { "Profile - Vertical Offset", "Profile - Horizontal Offset", "LENGTH", "Void Offset1", "Void Offset2", "Steering Angle" },
                    new XYZ(0, 0, 0), -XYZ.BasisX, new XYZ(D, 0, 0), XYZ.BasisX);
                Symbol(doc, "Adapter", BuiltInCategory.OST_DuctFitting, PartType.TapAdjustable,
                    new[] { "Void Offset1", "Void Offset2" },
                    new XYZ(0, 0, 0), -XYZ.BasisZ, new XYZ(0, 0, D), XYZ.BasisZ);
                Symbol(doc, "Pants", BuiltInCategory.OST_DuctFitting, PartType.Pants,
                    new[] { "LENGTH", "Profile 2 - Horizontal Offset", "Profile 2 - Vertical Offset", "Profile 3 - Horizontal Offset", "Profile 3 - Vertical Offset", "Void Offset1", "Void Offset2", "Void Offset3", "Steering Angle" },
                    new XYZ(0, 0, 0), -XYZ.BasisX, new XYZ(2 * D, D, 0), XYZ.BasisX, new XYZ(2 * D, -D, 0), XYZ.BasisX);
                Symbol(doc, "Combi", BuiltInCategory.OST_DuctFitting, PartType.Wye,
                    new[] { "Profile 1 - Vertical Offset", "Profile 2 - Vertical Offset", "Void Offset1", "Void Offset2", "Void Offset3", "Steering Angle" },
                    new XYZ(0, 0, 0), -XYZ.BasisX, new XYZ(2 * D, 0, 0), XYZ.BasisX, new XYZ(D, D, 0), XYZ.BasisY);
                Symbol(doc, "Connection", BuiltInCategory.OST_DuctFitting, PartType.Union,
                    new[] { "Void Offset1", "Void Offset2" },
                    new XYZ(0, 0, 0), -XYZ.BasisX, new XYZ(0, 0, 0), XYZ.BasisX);
                Symbol(doc, "Supply Diffuser", BuiltInCategory.OST_DuctTerminal, PartType.Undefined, new string[0], new XYZ(0, 0, 0), XYZ.BasisZ)
                    .DeclareParameter("Flow", BuiltInParameter.RBS_DUCT_FLOW_PARAM, 0.0);
                t.Commit();
            }
            return doc;
        }

        /// <summary>
        /// A symbol whose instances get the length parameters (0 ft), and a round connector for
        /// each pair of points and directions, sized by "DUCT_DIAMETER", "DUCT_DIAMETER 2" and on;
        /// a fitting also gets those diameters and its integer "Void" switch.
        /// </summary>
        private static FamilySymbol Symbol(Document doc, string name, BuiltInCategory category, PartType partType, string[] parameters, params XYZ[] connectors)
        {
            FamilySymbol symbol = new FamilySymbol(doc, name, category, partType);
            foreach (string parameter in parameters)
            {
                symbol.DeclareParameter(parameter, BuiltInParameter.INVALID, 0.0);
            }
            for (int i = 0; i < connectors.Length / 2; i++)
            {
                string diameter = i == 0 ? "DUCT_DIAMETER" : "DUCT_DIAMETER " + (i + 1);
                if (category == BuiltInCategory.OST_DuctFitting)
                {
                    symbol.DeclareParameter(diameter, BuiltInParameter.INVALID, D);
                }
                symbol.DeclareConnector(connectors[2 * i], connectors[2 * i + 1], ConnectorProfileType.Round, D, 0, 0, diameter);
            }
            if (category == BuiltInCategory.OST_DuctFitting)
            {
                symbol.DeclareParameter("Void", BuiltInParameter.INVALID, 0);
            }
            return symbol;
        }
    }
}
