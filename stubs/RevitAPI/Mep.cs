// Stand-in for Revit's MEP model (RevitAPI.dll): ducts, family symbols and instances, and the
// connectors that join them, with the members the add-in calls. The host program or a test
// declares what each family symbol's instances get (DeclareConnector, DeclareParameter).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Mechanical;

namespace Autodesk.Revit.DB
{
    public enum ConnectorType { End }

    public enum ConnectorProfileType { Round, Rectangular }

    public enum PartType { Undefined, Elbow, Transition, Pants, Wye, TapAdjustable, TapPerpendicular, Union, Cap }

    public class ConnectorSet : IEnumerable<Connector>
    {
        internal readonly List<Connector> list;
        internal ConnectorSet(IEnumerable<Connector> connectors) { list = connectors.ToList(); }
        public IEnumerator<Connector> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ConnectorManager
    {
        internal readonly List<Connector> list = new List<Connector>();
        public ConnectorSet Connectors => new ConnectorSet(list);
    }

    public class Connector
    {
        internal readonly List<Connector> refs = new List<Connector>();
        private readonly Func<Transform> frame;
        private readonly Func<double> radius, width, height;

        internal Connector(Element owner, int id, ConnectorProfileType shape, Func<Transform> frame, Func<double> radius, Func<double> width, Func<double> height)
        {
            Owner = owner;
            Id = id;
            Shape = shape;
            this.frame = frame;
            this.radius = radius;
            this.width = width;
            this.height = height;
        }

        public int Id { get; }
        public Element Owner { get; }
        public ConnectorProfileType Shape { get; }
        /// <summary>
        /// Every connector reports End in this stub, while Revit also gives other connector types,
        /// such as Curve.
        /// </summary>
        public ConnectorType ConnectorType => ConnectorType.End;
        public Transform CoordinateSystem => frame();
        public XYZ Origin => frame().Origin;
        public double Radius => radius();
        public double Width => width();
        public double Height => height();
        public bool IsConnected => refs.Count > 0;
        public ConnectorSet AllRefs => new ConnectorSet(refs);

        /// <summary>
        /// The air flow of the owner (its RBS_DUCT_FLOW_PARAM), in cubic feet per second.
        /// </summary>
        public double Flow => Owner.get_Parameter(BuiltInParameter.RBS_DUCT_FLOW_PARAM)?.AsDouble() ?? 0;

        /// <summary>
        /// A duct's system, or the system of the first duct this connector is joined to.
        /// </summary>
        public MEPSystem MEPSystem => (Owner as MEPCurve)?.MEPSystem ?? refs.Select(a => a.Owner).OfType<MEPCurve>().FirstOrDefault()?.MEPSystem;

        public void ConnectTo(Connector connector)
        {
            Owner.Document.Modifying();
            if (refs.Contains(connector) || connector.Owner == Owner) throw new InvalidOperationException("The connectors cannot be joined.");
            refs.Add(connector);
            connector.refs.Add(this);
        }

        internal static IEnumerable<Connector> Of(Element element)
        {
            ConnectorManager manager = (element as MEPCurve)?.ConnectorManager ?? (element as FamilyInstance)?.MEPModel.ConnectorManager;
            return manager?.list ?? new List<Connector>();
        }

        /// <summary>
        /// A connector's frame at origin: BasisZ points out of the element, BasisY up where it
        /// can (the height of a rectangular end), BasisX across (its width).
        /// </summary>
        internal static Transform Frame(XYZ origin, XYZ outward)
        {
            XYZ z = outward.Normalize();
            XYZ x = (Math.Abs(z.Z) < 0.9 ? XYZ.BasisZ : XYZ.BasisX).CrossProduct(z).Normalize();
            return new Transform { Origin = origin, BasisX = x, BasisY = z.CrossProduct(x), BasisZ = z };
        }
    }

    public class MEPModel
    {
        internal MEPModel(PartType partType) { PartType = partType; }
        public ConnectorManager ConnectorManager { get; } = new ConnectorManager();
        public PartType PartType { get; }
    }

    public abstract class MEPSystem : Element
    {
        protected MEPSystem(Document document) : base(document) { }
    }

    public abstract class MEPCurve : Element
    {
        protected MEPCurve(Document document) : base(document) { }
        public ConnectorManager ConnectorManager { get; } = new ConnectorManager();
        public abstract MEPSystem MEPSystem { get; }
        public double Diameter => get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM)?.AsDouble() ?? 0;
        public double Width => get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM)?.AsDouble() ?? 0;
        public double Height => get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM)?.AsDouble() ?? 0;
    }

    public class FamilySymbol : ElementType
    {
        internal readonly List<Action<FamilyInstance>> declarations = new List<Action<FamilyInstance>>();
        private int connectorCount;

        public FamilySymbol(Document document, string name, BuiltInCategory category, PartType partType) : base(document, name)
        {
            Category = document.CategoryOf(category);
            PartType = partType;
        }

        public PartType PartType { get; }
        public bool IsActive { get; private set; }

        public void Activate()
        {
            Document.Modifying();
            IsActive = true;
        }

        /// <summary>
        /// Stand-in only: each instance gets a connector at origin facing out along direction (in
        /// the family's own axes), numbered from 1 in the order declared; a round one takes its
        /// diameter from the instance's parameter of that name when there is one.
        /// </summary>
        public void DeclareConnector(XYZ origin, XYZ direction, ConnectorProfileType shape, double diameter, double width, double height, string diameterParameter)
        {
            int id = ++connectorCount;
            declarations.Add(fi => fi.MEPModel.ConnectorManager.list.Add(new Connector(fi, id, shape,
                () => Connector.Frame(fi.transform.OfPoint(origin), fi.transform.OfVector(direction)),
                () => (fi.LookupParameter(diameterParameter ?? "")?.AsDouble() ?? diameter) / 2, () => width, () => height)));
        }

        /// <summary>
        /// Stand-in only: each instance gets this parameter with this starting value (a double,
        /// int or string); bip is INVALID for a family parameter.
        /// </summary>
        public void DeclareParameter(string name, BuiltInParameter bip, object value)
        {
            declarations.Add(fi => fi.AddParameter(name, bip, value));
        }
    }

    public class FamilyInstance : Element
    {
        internal Transform transform;

        internal FamilyInstance(Document document, FamilySymbol symbol, Transform transform, Element host) : base(document)
        {
            if (!symbol.IsActive) throw new ArgumentException("The symbol is not active.");
            Symbol = symbol;
            Category = symbol.Category;
            Host = host;
            this.transform = transform;
            Location = new LocationPoint { Point = transform.Origin };
            int category = symbol.Category.Id.IntegerValue;
            MEPModel = category == (int)BuiltInCategory.OST_DuctFitting || category == (int)BuiltInCategory.OST_DuctAccessory ? new MechanicalFitting(symbol.PartType) : new MEPModel(symbol.PartType);
            AddParameter("System Classification", BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM, null,
                () => ((MechanicalSystem)MEPModel.ConnectorManager.list.Select(a => a.MEPSystem).FirstOrDefault(a => a != null))?.SystemType.Name ?? "");
            foreach (Action<FamilyInstance> declaration in symbol.declarations) declaration(this);
        }

        public FamilySymbol Symbol { get; }
        public Element Host { get; }
        public MEPModel MEPModel { get; }
        public override string Name { get => Symbol.Name; set { } }
        public XYZ FacingOrientation => transform.BasisY;

        public Transform GetTransform() => new Transform { Origin = ((LocationPoint)Location).Point, BasisX = transform.BasisX, BasisY = transform.BasisY, BasisZ = transform.BasisZ };
        public Transform GetTotalTransform() => GetTransform();

        public override GeometryElement get_Geometry(Options options)
        {
            // Every instance gets one empty GeometryInstance here, whatever the options ask for,
            // while Revit returns the family's real geometry. This stub gives no solids, faces or
            // edges.
            GeometryElement geometry = new GeometryElement();
            geometry.objects.Add(new GeometryInstance());
            return geometry;
        }
    }

    public class MechanicalFitting : MEPModel
    {
        internal MechanicalFitting(PartType partType) : base(partType) { }
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class DuctType : ElementType
    {
        public DuctType(Document document, string name, ConnectorProfileType shape) : base(document, name) { Shape = shape; }
        public ConnectorProfileType Shape { get; }
    }

    public class MechanicalSystemType : ElementType
    {
        public MechanicalSystemType(Document document, string name) : base(document, name) { }
    }

    /// <summary>
    /// The stand-in keeps one system for each system type in a document.
    /// </summary>
    public class MechanicalSystem : MEPSystem
    {
        internal MechanicalSystem(Document document, MechanicalSystemType systemType) : base(document)
        {
            SystemType = systemType;
            Name = systemType.Name + " 1";
        }
        internal MechanicalSystemType SystemType { get; }
    }

    public class Duct : MEPCurve
    {
        private readonly MechanicalSystem system;

        private Duct(Document document, MechanicalSystemType systemType, DuctType ductType, Level level, XYZ start, XYZ end) : base(document)
        {
            Name = ductType.Name;
            Category = document.CategoryOf(BuiltInCategory.OST_DuctCurves);
            Location = new LocationCurve { Curve = Line.CreateBound(start, end) };
            system = new FilteredElementCollector(document).OfClass(typeof(MechanicalSystem)).Cast<MechanicalSystem>().FirstOrDefault(a => a.SystemType == systemType)
                ?? new MechanicalSystem(document, systemType);
            Shape = ductType.Shape;
            if (Shape == ConnectorProfileType.Round)
            {
                AddParameter("Diameter", BuiltInParameter.RBS_CURVE_DIAMETER_PARAM, 1.0);
                AddParameter("Inside Diameter", BuiltInParameter.RBS_PIPE_INNER_DIAM_PARAM, null, () => Diameter);
            }
            else
            {
                AddParameter("Width", BuiltInParameter.RBS_CURVE_WIDTH_PARAM, 1.0);
                AddParameter("Height", BuiltInParameter.RBS_CURVE_HEIGHT_PARAM, 1.0);
            }
            AddParameter("Length", BuiltInParameter.CURVE_ELEM_LENGTH, null, () => Line.Length);
            AddParameter("Offset", BuiltInParameter.RBS_OFFSET_PARAM, null, () => Line.Origin.Z - level.Elevation);
            AddParameter("Flow", BuiltInParameter.RBS_DUCT_FLOW_PARAM, 0.0);
            AddParameter("System Classification", BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM, null, () => systemType.Name);
            ConnectorManager.list.Add(new Connector(this, 0, Shape, () => Connector.Frame(Line.GetEndPoint(0), Line.Direction.Negate()), () => Diameter / 2, () => Width, () => Height));
            ConnectorManager.list.Add(new Connector(this, 1, Shape, () => Connector.Frame(Line.GetEndPoint(1), Line.Direction), () => Diameter / 2, () => Width, () => Height));
        }

        internal ConnectorProfileType Shape { get; }
        private Line Line => (Line)((LocationCurve)Location).Curve;
        public override MEPSystem MEPSystem => system;

        public static Duct Create(Document document, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            return new Duct(document, (MechanicalSystemType)document.GetElement(systemTypeId), (DuctType)document.GetElement(ductTypeId), (Level)document.GetElement(levelId), startPoint, endPoint);
        }

        /// <summary>
        /// A solid whose planar faces are the duct's two ends.
        /// </summary>
        public override GeometryElement get_Geometry(Options options)
        {
            double r = Shape == ConnectorProfileType.Round ? Diameter / 2 : Width / 2;
            double area = Shape == ConnectorProfileType.Round ? Math.PI * r * r : Width * Height;
            // SurfaceArea here counts only the two end areas, and only end faces are added, unlike
            // a Revit duct solid, which also has its side faces. For a round duct of diameter 1
            // ft, SurfaceArea is 2 × π × 0.5² ≈ 1.571.
            Solid solid = new Solid { SurfaceArea = 2 * area };
            foreach (Connector c in ConnectorManager.list)
            {
                Transform f = c.CoordinateSystem;
                solid.Faces.faces.Add(new PlanarFace { owner = this, radius = r, Area = area, Origin = f.Origin, FaceNormal = f.BasisZ, XVector = f.BasisX, YVector = f.BasisY, GraphicsStyleId = new ElementId(0) });
            }
            GeometryElement geometry = new GeometryElement();
            geometry.objects.Add(solid);
            return geometry;
        }
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    /// <summary>
    /// The add-in names this namespace and uses nothing from it.
    /// </summary>
    internal class Pipe { }
}

namespace Autodesk.Revit.DB.Analysis
{
    /// <summary>
    /// The add-in names this namespace and uses nothing from it.
    /// </summary>
    internal class AnalysisDisplayStyle { }
}
