/*
 * Builds a model line between two points in a project or family document, on a new sketch plane
 * that contains it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ValroRia
{
    public partial class Command_Editace : IExternalCommand
    {
        public static ModelCurve CreateModelLine(Document doc, XYZ p1, XYZ p2)
        {
            // Points 0.01 or less apart return null and create nothing.
            if (p1.DistanceTo(p2) > 0.01)
            {
                Line line = Line.CreateBound(p1, p2);

                XYZ normA = line.Direction;
                XYZ origin = p1;
                Plane auxPlane = Plane.CreateByNormalAndOrigin(normA, origin);
                // XVec lies in the auxiliary plane, so it is perpendicular to the line; using it
                // as the normal makes this plane contain the line.
                Plane plane = Plane.CreateByNormalAndOrigin(auxPlane.XVec, origin);
                SketchPlane sketch = SketchPlane.Create(doc, plane);
                
                if (doc.IsFamilyDocument)
                {
                    return doc.FamilyCreate.NewModelCurve(line, sketch);
                }
                
                return doc.Create.NewModelCurve(line, sketch);
            }
            
            return null;
        }
    }
}
