// Stand-in for Revit's application, creation and updater types (RevitAPI.dll): only the members
// the add-in calls. The host program creates the Application and raises its events.
using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        public Application() { Create = new Creation.Application(); }

        public string SharedParametersFilename { get; set; } = "";
        public Creation.Application Create { get; }
        internal Document ActiveDocument { get; private set; }

        /// <summary>
        /// A new, empty project document, which becomes the active one.
        /// </summary>
        public Document NewProjectDocument(string templateFileName)
        {
            // The template file is not read, and only its name becomes the title; Revit builds the
            // new document from the template's contents.
            return ActiveDocument = new Document(this, Path.GetFileNameWithoutExtension(templateFileName));
        }

        /// <summary>
        /// Reads the file that SharedParametersFilename names; null when there is none.
        /// </summary>
        public DefinitionFile OpenSharedParameterFile()
        {
            string path = RevitStandIn.DriveC.Map(SharedParametersFilename);
            return File.Exists(path) ? DefinitionFile.Read(path) : null;
        }
    }

    public class ControlledApplication
    {
        internal ControlledApplication(Application application) { this.application = application; }
        internal readonly Application application;

        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
        public event EventHandler<DocumentCreatedEventArgs> DocumentCreated;

        /// <summary>
        /// Stand-in only: the host program raises the events.
        /// </summary>
        public void RaiseDocumentOpened(Document document) => DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs(document));
        public void RaiseDocumentCreated(Document document) => DocumentCreated?.Invoke(this, new DocumentCreatedEventArgs(document));
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class DocumentOpenedEventArgs : EventArgs
    {
        internal DocumentOpenedEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public class DocumentCreatedEventArgs : EventArgs
    {
        internal DocumentCreatedEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }
}

namespace Autodesk.Revit.Creation
{
    public class Application
    {
        internal Application() { }
        public InstanceBinding NewInstanceBinding(CategorySet categorySet) => new InstanceBinding(categorySet);
    }

    public abstract class ItemFactoryBase
    {
        internal readonly DB.Document document;
        internal ItemFactoryBase(DB.Document document) { this.document = document; }
        public ModelCurve NewModelCurve(Curve curve, SketchPlane sketchPlane) => new ModelCurve(document, curve, sketchPlane);
    }

    public class FamilyItemFactory : ItemFactoryBase
    {
        internal FamilyItemFactory(DB.Document document) : base(document) { }
    }

    public class Document : ItemFactoryBase
    {
        internal Document(DB.Document document) : base(document) { }

        /// <summary>
        /// structuralType is ignored here, and the instance gets the identity axes at location;
        /// Revit uses the argument to place the instance as that kind of structural element.
        /// </summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType)
        {
            Transform t = Transform.Identity;
            t.Origin = location;
            return new FamilyInstance(document, symbol, t, null);
        }

        /// <summary>
        /// An instance hosted on the face's element: its Z axis along the face normal, its X axis
        /// along referenceDirection.
        /// </summary>
        public FamilyInstance NewFamilyInstance(Face face, XYZ location, XYZ referenceDirection, FamilySymbol symbol)
        {
            // Only a planar face works here, and any other face throws an InvalidCastException;
            // Revit accepts any face.
            PlanarFace planar = (PlanarFace)face;
            XYZ z = planar.FaceNormal;
            XYZ x = referenceDirection.Subtract(z.Multiply(referenceDirection.DotProduct(z)));
            if (x.GetLength() < 1e-9) throw new ArgumentException("The reference direction is parallel to the face normal.");
            x = x.Normalize();
            return new FamilyInstance(document, symbol, new Transform { Origin = location, BasisX = x, BasisY = z.CrossProduct(x), BasisZ = z }, planar.owner);
        }
    }
}

namespace Autodesk.Revit.DB
{
    public class AddInId
    {
        public AddInId(Guid guid) { GUID = guid; }
        public Guid GUID { get; }
    }

    public class UpdaterId
    {
        public UpdaterId(AddInId addInId, Guid updaterGuid) { AddInId = addInId; UpdaterGuid = updaterGuid; }
        public AddInId AddInId { get; }
        public Guid UpdaterGuid { get; }
        internal string Key => AddInId.GUID + "/" + UpdaterGuid;
    }

    public enum ChangePriority { Annotations, DetailComponents, FloorsRoofsStructuralWalls, MEPAccessoriesFittingsSegmentsWires, MEPFixtures, MEPSystems, Rebar, RoomsSpacesZones, Structure, Views }

    public class ChangeType { }

    public class UpdaterData
    {
        private readonly Document document;
        private readonly ICollection<ElementId> added, modified;

        internal UpdaterData(Document document, ICollection<ElementId> added, ICollection<ElementId> modified)
        {
            this.document = document;
            this.added = added;
            this.modified = modified;
        }

        public Document GetDocument() => document;
        public ICollection<ElementId> GetAddedElementIds() => added;
        public ICollection<ElementId> GetModifiedElementIds() => modified;
    }

    public interface IUpdater
    {
        void Execute(UpdaterData data);
        UpdaterId GetUpdaterId();
        string GetUpdaterName();
        string GetAdditionalInformation();
        ChangePriority GetChangePriority();
    }

    /// <summary>
    /// Records the updaters, whether each is optional, and their triggers.
    /// </summary>
    public static class UpdaterRegistry
    {
        internal static readonly Dictionary<string, IUpdater> updaters = new Dictionary<string, IUpdater>();
        internal static readonly Dictionary<string, bool> optional = new Dictionary<string, bool>();
        internal static readonly List<KeyValuePair<string, ElementFilter>> triggers = new List<KeyValuePair<string, ElementFilter>>();

        public static void RegisterUpdater(IUpdater updater)
        {
            if (updaters.ContainsKey(updater.GetUpdaterId().Key)) throw new InvalidOperationException("The updater is already registered.");
            updaters[updater.GetUpdaterId().Key] = updater;
        }

        public static void SetIsUpdaterOptional(UpdaterId id, bool isOptional) => optional[Registered(id)] = isOptional;

        /// <summary>
        /// The change type is dropped, and only the filter is kept; Revit fires the updater only
        /// for the given kind of change.
        /// </summary>
        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change) => triggers.Add(new KeyValuePair<string, ElementFilter>(Registered(id), filter));

        public static void UnregisterUpdater(UpdaterId id)
        {
            string key = Registered(id);
            updaters.Remove(key);
            optional.Remove(key);
            triggers.RemoveAll(a => a.Key == key);
        }

        private static string Registered(UpdaterId id)
        {
            if (!updaters.ContainsKey(id.Key)) throw new ArgumentException("The updater is not registered.");
            return id.Key;
        }
    }
}
