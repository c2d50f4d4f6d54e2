// Stand-in for Revit's document model (RevitAPI.dll): an in-memory document of elements, with
// the members the add-in calls. Elements are made by the host program, a test or the add-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    public class ElementId
    {
        public ElementId(int id) { IntegerValue = id; }
        public int IntegerValue { get; }
        public static ElementId InvalidElementId => new ElementId(-1);
        public override bool Equals(object obj) => obj is ElementId other && other.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
        public override string ToString() => IntegerValue.ToString();
    }

    /// <summary>
    /// Revit's own category numbers.
    /// </summary>
    public enum BuiltInCategory
    {
        OST_GenericModel = -2000151,
        OST_DuctCurves = -2008000,
        OST_DuctFitting = -2008010,
        OST_DuctTerminal = -2008013,
        OST_DuctAccessory = -2008016
    }

    public class Category
    {
        internal Category(BuiltInCategory bic) { Id = new ElementId((int)bic); Name = bic.ToString(); }
        public ElementId Id { get; }
        public string Name { get; }
        /// <summary>
        /// Fixed at true for every category, whereas in Revit some categories do not allow bound
        /// parameters.
        /// </summary>
        public bool AllowsBoundParameters => true;
    }

    public class Categories : IEnumerable
    {
        /// <summary>
        /// Only the five categories of BuiltInCategory exist here, whereas Revit's settings hold
        /// its full category list.
        /// </summary>
        internal readonly List<Category> list = Enum.GetValues(typeof(BuiltInCategory)).Cast<BuiltInCategory>().Select(a => new Category(a)).ToList();
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    public class Settings
    {
        public Categories Categories { get; } = new Categories();
    }

    public class CategorySet : IEnumerable
    {
        internal readonly List<Category> list = new List<Category>();
        public bool Insert(Category category)
        {
            if (list.Any(a => a.Id.Equals(category.Id))) return false;
            list.Add(category);
            return true;
        }
        public bool Contains(Category category) => category != null && list.Any(a => a.Id.Equals(category.Id));
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    public class ElementSet : IEnumerable
    {
        internal readonly List<Element> list = new List<Element>();
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    public class Element
    {
        internal readonly List<Parameter> ownParameters = new List<Parameter>();
        private readonly Dictionary<string, Parameter> boundParameters = new Dictionary<string, Parameter>();
        private string name;

        /// <summary>
        /// Adds the element to the document; as in Revit, only inside a transaction.
        /// </summary>
        protected Element(Document document)
        {
            Document = document;
            document.Add(this);
        }

        public ElementId Id { get; internal set; }
        public Document Document { get; }
        public virtual string Name { get => name; set => name = value; }
        public Category Category { get; internal set; }
        public Location Location { get; internal set; }

        /// <summary>
        /// The element's own parameters, then the shared and project parameters that the
        /// document binds to its category.
        /// </summary>
        public ParameterSet Parameters
        {
            get
            {
                ParameterSet set = new ParameterSet();
                set.list.AddRange(ownParameters);
                foreach (KeyValuePair<Definition, ElementBinding> binding in Document.ParameterBindings.map)
                {
                    if (!binding.Value.Categories.Contains(Category)) continue;
                    if (!boundParameters.TryGetValue(binding.Key.Name, out Parameter p))
                    {
                        p = new Parameter(this, new InternalDefinition(binding.Key.Name, BuiltInParameter.INVALID, binding.Key.dataType));
                        boundParameters[binding.Key.Name] = p;
                    }
                    set.list.Add(p);
                }
                return set;
            }
        }

        public Parameter LookupParameter(string name) => Parameters.list.FirstOrDefault(a => a.Definition.Name == name);

        public Parameter get_Parameter(BuiltInParameter parameterId) => Parameters.list.FirstOrDefault(a => ((InternalDefinition)a.Definition).BuiltInParameter == parameterId);

        /// <summary>
        /// The options are ignored and the result is always empty, whereas Revit returns the
        /// element's geometry.
        /// </summary>
        public virtual GeometryElement get_Geometry(Options options) => new GeometryElement();

        public static ChangeType GetChangeTypeAny() => new ChangeType();

        internal Parameter AddParameter(string name, BuiltInParameter bip, object value, Func<object> computed = null)
        {
            Parameter p = new Parameter(this, new InternalDefinition(name, bip, null), value, computed);
            ownParameters.Add(p);
            return p;
        }
    }

    public class ElementType : Element
    {
        protected ElementType(Document document, string name) : base(document) { Name = name; }
    }

    public abstract class Location { }

    public class LocationPoint : Location
    {
        public XYZ Point { get; internal set; }
    }

    public class LocationCurve : Location
    {
        public Curve Curve { get; internal set; }
    }

    public class Level : Element
    {
        public Level(Document document, string name, double elevation) : base(document) { Name = name; Elevation = elevation; }
        public double Elevation { get; }
    }

    public class View : Element
    {
        internal readonly List<ElementId> hidden = new List<ElementId>();
        public View(Document document, string name) : base(document) { Name = name; }
        public bool IsTemplate { get; internal set; }
        public void HideElements(ICollection<ElementId> elementIdSet)
        {
            if (elementIdSet.Count == 0) throw new ArgumentException("No elements to hide.");
            Document.Modifying();
            hidden.AddRange(elementIdSet);
        }
    }

    public class View3D : View
    {
        public View3D(Document document, string name) : base(document, name) { }
    }

    public class SketchPlane : Element
    {
        private SketchPlane(Document document, Plane plane) : base(document) { Plane = plane; }
        public Plane Plane { get; }
        public static SketchPlane Create(Document document, Plane plane) => new SketchPlane(document, plane);
    }

    public class ModelCurve : Element
    {
        internal ModelCurve(Document document, Curve curve, SketchPlane sketchPlane) : base(document)
        {
            Plane plane = sketchPlane.Plane;
            // A model curve must lie in its sketch plane.
            foreach (XYZ p in curve.Tessellate())
            {
                if (Math.Abs(p.Subtract(plane.Origin).DotProduct(plane.Normal)) > 1e-6) throw new ArgumentException("The curve does not lie in the sketch plane.");
            }
            Location = new LocationCurve { Curve = curve };
        }
    }

    public class Reference
    {
        public Reference(Element element) { ElementId = element.Id; }
        public ElementId ElementId { get; }
    }

    public class ReferenceWithContext
    {
        public double Proximity { get; internal set; }
    }

    public enum FindReferenceTarget { All }

    /// <summary>
    /// Ray casting is not modelled: FindNearest finds nothing.
    /// </summary>
    public class ReferenceIntersector
    {
        public ReferenceIntersector(ElementId targetElementId, FindReferenceTarget targetType, View3D view3d) { }
        public ReferenceWithContext FindNearest(XYZ origin, XYZ direction) => null;
    }

    public abstract class ElementFilter
    {
        internal abstract bool Passes(Element element);
    }

    public class ElementClassFilter : ElementFilter
    {
        private readonly Type type;
        public ElementClassFilter(Type type) { this.type = type; }
        internal override bool Passes(Element element) => type.IsInstanceOfType(element);
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> elements;

        public FilteredElementCollector(Document document) { elements = document.elements.Values.ToList(); }
        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            View view = (View)document.GetElement(viewId);
            // Only element types and elements hidden with HideElements are left out. Revit keeps
            // only what the view can show, so elements outside its crop or range drop out there
            // but stay here.
            elements = elements.Where(a => !(a is ElementType) && !view.hidden.Contains(a.Id));
        }

        public FilteredElementCollector OfClass(Type type) => WherePasses(new ElementClassFilter(type));
        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            elements = elements.Where(a => a.Category != null && a.Category.Id.IntegerValue == (int)category);
            return this;
        }
        public FilteredElementCollector WhereElementIsNotElementType()
        {
            elements = elements.Where(a => !(a is ElementType));
            return this;
        }
        public FilteredElementCollector WhereElementIsElementType()
        {
            elements = elements.Where(a => a is ElementType);
            return this;
        }
        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            elements = elements.Where(filter.Passes);
            return this;
        }
        /// <summary>
        /// Iterating without any filter gives every element here; Revit throws for a collector that
        /// has no filter applied.
        /// </summary>
        public IList<Element> ToElements() => elements.ToList();
        public IEnumerator<Element> GetEnumerator() => elements.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public enum TransactionStatus { Uninitialized, Started, Committed, RolledBack }

    public class Transaction : IDisposable
    {
        private readonly Document document;
        private TransactionStatus status;

        public Transaction(Document document, string name) { this.document = document; }

        public TransactionStatus Start()
        {
            if (document.openTransactions > 0) throw new InvalidOperationException("A transaction is already open in this document.");
            document.openTransactions++;
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Commit()
        {
            if (status != TransactionStatus.Started) throw new InvalidOperationException("The transaction has not been started.");
            document.openTransactions--;
            return status = TransactionStatus.Committed;
        }

        /// <summary>
        /// Revit rolls back a transaction that is disposed while it is still open; the stand-in
        /// only closes it.
        /// </summary>
        public void Dispose()
        {
            if (status == TransactionStatus.Started)
            {
                document.openTransactions--;
                status = TransactionStatus.RolledBack;
            }
        }
    }

    public class SaveOptions { }

    public class SaveAsOptions
    {
        public bool OverwriteExistingFile { get; set; }
    }

    public class ModelPath
    {
        internal string path;
    }

    public static class ModelPathUtils
    {
        public static string ConvertModelPathToUserVisiblePath(ModelPath path) => path.path;
    }

    public static class ElementTransformUtils
    {
        /// <summary>
        /// Turns a family instance (its location point, axes and so its connectors) about the
        /// axis by angle radians.
        /// </summary>
        public static void RotateElement(Document document, ElementId elementId, Line axis, double angle)
        {
            document.Modifying();
            // Only family instances are moved here, and any other element stays where it is
            // without an error; Revit rotates any element that can be rotated.
            if (!(document.GetElement(elementId) is FamilyInstance fi)) return;
            LocationPoint location = (LocationPoint)fi.Location;
            location.Point = axis.Origin.Add(Transform.Rotate(location.Point.Subtract(axis.Origin), axis.Direction, angle));
            Transform t = fi.transform;
            fi.transform = new Transform { Origin = location.Point, BasisX = Transform.Rotate(t.BasisX, axis.Direction, angle), BasisY = Transform.Rotate(t.BasisY, axis.Direction, angle), BasisZ = Transform.Rotate(t.BasisZ, axis.Direction, angle) };
        }
    }

    public class Document
    {
        internal readonly SortedDictionary<int, Element> elements = new SortedDictionary<int, Element>();
        internal int openTransactions;
        private int nextId = 100000;

        internal Document(Application application, string title)
        {
            Application = application;
            Title = title;
            Create = new Creation.Document(this);
            FamilyCreate = new Creation.FamilyItemFactory(this);
            ParameterBindings = new BindingMap(this);
        }

        public Application Application { get; }
        public string Title { get; }
        public string PathName { get; private set; } = "";
        /// <summary>
        /// Fixed at false, because this stub has no family documents.
        /// </summary>
        public bool IsFamilyDocument => false;
        public Settings Settings { get; } = new Settings();
        public BindingMap ParameterBindings { get; }
        public Creation.Document Create { get; }
        public Creation.FamilyItemFactory FamilyCreate { get; }
        /// <summary>
        /// The first view in id order that is not a template. In Revit, the active view is the one
        /// open in the user interface.
        /// </summary>
        public View ActiveView => elements.Values.OfType<View>().FirstOrDefault(a => !a.IsTemplate);

        public Element GetElement(ElementId id) => id != null && elements.TryGetValue(id.IntegerValue, out Element e) ? e : null;
        public Element GetElement(Reference reference) => GetElement(reference.ElementId);

        public ICollection<ElementId> Delete(ElementId elementId) => Delete(new List<ElementId> { elementId });

        /// <summary>
        /// Deletes the elements, the instances they host and their connections.
        /// </summary>
        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            Modifying();
            List<ElementId> deleted = new List<ElementId>();
            foreach (ElementId id in elementIds)
            {
                Element e = GetElement(id);
                if (e == null) continue;
                elements.Remove(id.IntegerValue);
                deleted.Add(id);
                foreach (Connector c in Connector.Of(e))
                {
                    foreach (Connector other in c.refs) other.refs.Remove(c);
                    c.refs.Clear();
                }
                deleted.AddRange(Delete(elements.Values.OfType<FamilyInstance>().Where(a => a.Host == e).Select(a => a.Id).ToList()));
            }
            return deleted;
        }

        public void Save(SaveOptions options)
        {
            if (PathName == "") throw new InvalidOperationException("The document has never been saved.");
            // Only the title text is written to the file, not a model.
            System.IO.File.WriteAllText(PathName, Title);
        }

        public void SaveAs(string filepath, SaveAsOptions options)
        {
            if (System.IO.File.Exists(filepath) && !options.OverwriteExistingFile) throw new InvalidOperationException("The file already exists.");
            PathName = filepath;
            Save(new SaveOptions());
        }

        internal void Modifying()
        {
            if (openTransactions == 0) throw new InvalidOperationException("Attempt to modify the model outside of a transaction.");
        }

        internal Category CategoryOf(BuiltInCategory category) => Settings.Categories.list.First(a => a.Id.IntegerValue == (int)category);

        internal void Add(Element element)
        {
            Modifying();
            element.Id = new ElementId(nextId++);
            elements[element.Id.IntegerValue] = element;
        }
    }
}
