// Stand-in for Revit's geometry types (RevitAPI.dll): only the members the add-in calls, computed
// for real. Lengths are in feet, Revit's internal unit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        public XYZ() : this(0, 0, 0) { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ Zero => new XYZ();
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);

        public XYZ Add(XYZ o) => new XYZ(X + o.X, Y + o.Y, Z + o.Z);
        public XYZ Subtract(XYZ o) => new XYZ(X - o.X, Y - o.Y, Z - o.Z);
        public XYZ Multiply(double k) => new XYZ(X * k, Y * k, Z * k);
        public XYZ Divide(double k) => new XYZ(X / k, Y / k, Z / k);
        public XYZ Negate() => Multiply(-1);
        public double DotProduct(XYZ o) => X * o.X + Y * o.Y + Z * o.Z;
        public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);
        public double GetLength() => Math.Sqrt(DotProduct(this));
        public XYZ Normalize() => Divide(GetLength());
        public double DistanceTo(XYZ o) => Subtract(o).GetLength();

        /// <summary>
        /// The angle from this vector to right, both projected on the plane of normal, turning
        /// counterclockwise about normal, in [0, 2π).
        /// </summary>
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            XYZ n = normal.Normalize();
            XYZ a = Subtract(n.Multiply(DotProduct(n)));
            XYZ b = right.Subtract(n.Multiply(right.DotProduct(n)));
            double angle = Math.Atan2(n.DotProduct(a.CrossProduct(b)), a.DotProduct(b));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public static XYZ operator +(XYZ a, XYZ b) => a.Add(b);
        public static XYZ operator -(XYZ a, XYZ b) => a.Subtract(b);
        public static XYZ operator -(XYZ a) => a.Negate();
        public static XYZ operator *(XYZ a, double k) => a.Multiply(k);
        public static XYZ operator *(double k, XYZ a) => a.Multiply(k);
        public static XYZ operator /(XYZ a, double k) => a.Divide(k);

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F9}, {1:F9}, {2:F9})", X, Y, Z);
        }
    }

    public class UV
    {
        public UV() { }
        public UV(double u, double v) { U = u; V = v; }
        public double U { get; }
        public double V { get; }
        public static UV operator +(UV a, UV b) => new UV(a.U + b.U, a.V + b.V);
        public static UV operator /(UV a, double k) => new UV(a.U / k, a.V / k);
    }

    public class BoundingBoxUV
    {
        public UV Min { get; set; }
        public UV Max { get; set; }
    }

    public class Transform
    {
        public static Transform Identity => new Transform { Origin = XYZ.Zero, BasisX = XYZ.BasisX, BasisY = XYZ.BasisY, BasisZ = XYZ.BasisZ };

        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }

        public XYZ OfVector(XYZ v) => BasisX.Multiply(v.X).Add(BasisY.Multiply(v.Y)).Add(BasisZ.Multiply(v.Z));
        public XYZ OfPoint(XYZ p) => Origin.Add(OfVector(p));

        /// <summary>
        /// Turns a vector by angle about the unit axis (Rodrigues' formula).
        /// </summary>
        internal static XYZ Rotate(XYZ v, XYZ axis, double angle)
        {
            XYZ k = axis.Normalize();
            return v.Multiply(Math.Cos(angle)).Add(k.CrossProduct(v).Multiply(Math.Sin(angle))).Add(k.Multiply(k.DotProduct(v) * (1 - Math.Cos(angle))));
        }
    }

    public abstract class GeometryObject
    {
        public ElementId GraphicsStyleId { get; internal set; } = ElementId.InvalidElementId;
    }

    public abstract class Curve : GeometryObject
    {
        public abstract XYZ GetEndPoint(int index);
        public abstract double Distance(XYZ point);
        public abstract IList<XYZ> Tessellate();
    }

    public class Line : Curve
    {
        private bool bound;

        public XYZ Origin { get; private set; }
        public XYZ Direction { get; private set; }
        public double Length { get; private set; }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            double length = endpoint1.DistanceTo(endpoint2);
            // Revit refuses lines shorter than its short-curve tolerance, about 0.0026 ft, while
            // this stub accepts any length from 1e-9 ft up.
            if (length < 1e-9) throw new ArgumentException("The points are too close to make a line.");
            return new Line { bound = true, Origin = endpoint1, Direction = endpoint2.Subtract(endpoint1).Divide(length), Length = length };
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction)
        {
            return new Line { Origin = origin, Direction = direction.Normalize() };
        }

        public override XYZ GetEndPoint(int index)
        {
            if (!bound) throw new InvalidOperationException("An unbound line has no end points.");
            return index == 0 ? Origin : Origin.Add(Direction.Multiply(Length));
        }

        public override double Distance(XYZ point)
        {
            double t = point.Subtract(Origin).DotProduct(Direction);
            if (bound) t = Math.Max(0, Math.Min(Length, t));
            return point.DistanceTo(Origin.Add(Direction.Multiply(t)));
        }

        public override IList<XYZ> Tessellate() => new List<XYZ> { GetEndPoint(0), GetEndPoint(1) };
    }

    public class Plane
    {
        public XYZ Origin { get; private set; }
        public XYZ Normal { get; private set; }
        public XYZ XVec { get; private set; }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            XYZ n = normal.Normalize();
            XYZ other = Math.Abs(n.Z) < 0.9 ? XYZ.BasisZ : XYZ.BasisX;
            XYZ x = other.CrossProduct(n).Normalize();
            return new Plane { Origin = origin, Normal = n, XVec = x };
        }
    }

    public class Edge : GeometryObject
    {
        private readonly Curve curve;
        internal Edge(Curve curve) { this.curve = curve; }
        public Curve AsCurve() => curve;
    }

    public class EdgeArray : IEnumerable
    {
        internal readonly List<Edge> edges = new List<Edge>();
        public IEnumerator GetEnumerator() => edges.GetEnumerator();
    }

    public class EdgeArrayArray : IEnumerable
    {
        internal readonly List<EdgeArray> loops = new List<EdgeArray>();
        public IEnumerator GetEnumerator() => loops.GetEnumerator();
    }

    public abstract class Face : GeometryObject
    {
        public double Area { get; internal set; }
        public EdgeArrayArray EdgeLoops { get; } = new EdgeArrayArray();
        public abstract XYZ Evaluate(UV point);
        public abstract BoundingBoxUV GetBoundingBox();
    }

    /// <summary>
    /// A flat face; the stand-in makes round ones (the ends of a round duct): the centre is Origin
    /// and the UV box spans the radius.
    /// </summary>
    public class PlanarFace : Face
    {
        internal Element owner;
        internal double radius;

        public XYZ Origin { get; internal set; }
        public XYZ FaceNormal { get; internal set; }
        public XYZ XVector { get; internal set; }
        public XYZ YVector { get; internal set; }

        public override XYZ Evaluate(UV point) => Origin.Add(XVector.Multiply(point.U)).Add(YVector.Multiply(point.V));

        public override BoundingBoxUV GetBoundingBox() => new BoundingBoxUV { Min = new UV(-radius, -radius), Max = new UV(radius, radius) };
    }

    public class FaceArray : IEnumerable
    {
        internal readonly List<Face> faces = new List<Face>();
        public IEnumerator GetEnumerator() => faces.GetEnumerator();
    }

    public class Solid : GeometryObject
    {
        public FaceArray Faces { get; } = new FaceArray();
        public double SurfaceArea { get; internal set; }
    }

    public class GeometryInstance : GeometryObject
    {
        public GeometryElement SymbolGeometry { get; internal set; } = new GeometryElement();
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        internal readonly List<GeometryObject> objects = new List<GeometryObject>();
        public IEnumerator<GeometryObject> GetEnumerator() => objects.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => objects.GetEnumerator();
    }

    public class Options
    {
        public bool ComputeReferences { get; set; }
    }
}
