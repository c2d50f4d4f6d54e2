/*
 * Projects the duct axis origin, and a point one unit above it, along the duct direction onto a
 * planar face, giving the up direction as it lies in that face.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace ValroRia
{
    [Transaction(TransactionMode.Manual)]
    public partial class Command_Editace : IExternalCommand
    {
        private static XYZ GetZvector(Document doc, Duct duct, PlanarFace planarFace)
        {
            var ductCurve = (duct.Location as LocationCurve).Curve as Line;

            var v1 = GetPointPlanarFace(planarFace.FaceNormal, planarFace.Origin, ductCurve.Origin, ductCurve.Direction);
            var v2 = GetPointPlanarFace(planarFace.FaceNormal, planarFace.Origin, ductCurve.Origin + new XYZ(0, 0, 1), ductCurve.Direction);

            // Points this close mean the vertical offset collapses in the face plane, so no
            // direction exists and null is returned.
            if (v1.DistanceTo(v2) <= 0.0026246719160104987) return null;

            return Autodesk.Revit.DB.Line.CreateBound(v1, v2).Direction;
        }
        private static XYZ GetPointPlanarFace(XYZ planeNormal, XYZ planePoint, XYZ linePoint, XYZ lineDirection)
        {
            // d = n·(planePoint − linePoint) / n·lineDirection; a line parallel to the plane makes
            // the divisor zero.
            var d = (planeNormal.DotProduct(planePoint) - planeNormal.DotProduct(linePoint)) / planeNormal.DotProduct(lineDirection);
            
            try
            {
                return linePoint.Add(lineDirection.Multiply(d));
            }
            catch
            {
                // Falls back to the zero point when building the result throws.
                return new XYZ();
            }
        }
    }
}
