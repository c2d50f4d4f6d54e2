// Stand-in for Revit's user interface types (RevitAPIUI.dll): only the members the add-in calls.
// The ribbon is recorded; dialogs and picks take the answers given beforehand in
// RevitStandIn.UserAnswers, and with none they are cancelled, as when the user presses Esc.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual, ReadOnly }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; }
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result { Succeeded, Failed, Cancelled }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class ExternalCommandData
    {
        /// <summary>
        /// Stand-in only: the host program hands a command its application.
        /// </summary>
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        public UIApplication(Autodesk.Revit.ApplicationServices.Application application) { Application = application; }
        public Autodesk.Revit.ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument => Application.ActiveDocument == null ? null : new UIDocument(Application.ActiveDocument);
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; Selection = new Selection.Selection(document); }
        public Document Document { get; }
        public Selection.Selection Selection { get; }
        public View ActiveView => Document.ActiveView;
        /// <summary>
        /// ShowElements does nothing in this stub, while Revit moves the view to show the given
        /// elements.
        /// </summary>
        public void ShowElements(ICollection<ElementId> elementIds) { }
        /// <summary>
        /// RefreshActiveView does nothing here; Revit redraws the active view.
        /// </summary>
        public void RefreshActiveView() { }
        /// <summary>
        /// Only the active view is returned here, while Revit returns every open view of the
        /// document.
        /// </summary>
        public IList<UIView> GetOpenUIViews() => new List<UIView> { new UIView(ActiveView.Id) };
    }

    public class UIView
    {
        internal UIView(ElementId viewId) { ViewId = viewId; }
        public ElementId ViewId { get; }
    }

    public class UIControlledApplication
    {
        private readonly List<KeyValuePair<string, RibbonPanel>> panels = new List<KeyValuePair<string, RibbonPanel>>();
        private readonly List<string> tabs = new List<string>();

        /// <summary>
        /// Stand-in only: the host program makes one for each add-in it loads.
        /// </summary>
        public UIControlledApplication(Autodesk.Revit.ApplicationServices.Application application, AddInId addInId)
        {
            ControlledApplication = new ControlledApplication(application);
            ActiveAddInId = addInId;
        }

        public ControlledApplication ControlledApplication { get; }
        public AddInId ActiveAddInId { get; }
        public event EventHandler<IdlingEventArgs> Idling;

        /// <summary>
        /// Stand-in only: the host program raises Idling, sent by the UIApplication.
        /// </summary>
        public void RaiseIdling(UIApplication sender) => Idling?.Invoke(sender, new IdlingEventArgs());

        public RibbonPanel CreateRibbonPanel(string panelName) => CreateRibbonPanel("Add-Ins", panelName);

        /// <summary>
        /// Unlike Revit, which throws ArgumentException when tabName names no existing tab, this
        /// stub files the panel under any tab name, created or not.
        /// </summary>
        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            if (panels.Any(a => a.Key == tabName && a.Value.Name == panelName)) throw new ArgumentException("A panel of this name already exists.");
            RibbonPanel panel = new RibbonPanel(panelName);
            panels.Add(new KeyValuePair<string, RibbonPanel>(tabName, panel));
            return panel;
        }

        public void CreateRibbonTab(string tabName)
        {
            if (tabs.Contains(tabName)) throw new ArgumentException("A tab of this name already exists.");
            tabs.Add(tabName);
        }

        public List<RibbonPanel> GetRibbonPanels(string tabName) => panels.Where(a => a.Key == tabName).Select(a => a.Value).ToList();
    }

    public class RibbonPanel
    {
        internal readonly List<RibbonItem> items = new List<RibbonItem>();
        internal RibbonPanel(string name) { Name = name; }
        public string Name { get; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            // Only PushButtonData is taken here: any other item data, which Revit accepts, fails
            // this cast with InvalidCastException.
            RibbonItem item = new PushButton((PushButtonData)itemData);
            items.Add(item);
            return item;
        }
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name) { Name = name; }
        public string Name { get; }
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name)
        {
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }
        public string Text { get; }
        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public abstract class RibbonItem
    {
        public string ToolTip { get; set; }
    }

    public class PushButton : RibbonItem
    {
        internal PushButton(PushButtonData data) { Data = data; }
        internal PushButtonData Data { get; }
        public System.Windows.Media.ImageSource LargeImage { get; set; }
    }

    public enum ItemSelectionDialogResult { Confirmed, Canceled }

    public abstract class FileDialog
    {
        private ModelPath selected;
        protected FileDialog(string filter) { Filter = filter; }
        public string Filter { get; }
        public string Title { get; set; }

        public ItemSelectionDialogResult Show()
        {
            if (RevitStandIn.UserAnswers.Files.Count == 0) return ItemSelectionDialogResult.Canceled;
            selected = new ModelPath { path = RevitStandIn.UserAnswers.Files.Dequeue() };
            return ItemSelectionDialogResult.Confirmed;
        }

        public ModelPath GetSelectedModelPath() => selected;
    }

    public class FileSaveDialog : FileDialog
    {
        public FileSaveDialog(string filter) : base(filter) { }
    }

    public class FileOpenDialog : FileDialog
    {
        public FileOpenDialog(string filter) : base(filter) { }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Element }

    public class Selection
    {
        private readonly Document document;
        private static readonly Dictionary<Document, List<ElementId>> selected = new Dictionary<Document, List<ElementId>>();

        internal Selection(Document document) { this.document = document; }

        public ICollection<ElementId> GetElementIds() => selected.TryGetValue(document, out List<ElementId> ids) ? ids.ToList() : new List<ElementId>();
        public void SetElementIds(ICollection<ElementId> elementIds) => selected[document] = elementIds.ToList();

        /// <summary>
        /// The pick takes the first id of the next queued answer and drops the rest of that answer;
        /// in Revit the user picks exactly one element.
        /// </summary>
        public Reference PickObject(ObjectType objectType) => PickObjects(objectType).First();

        public IList<Reference> PickObjects(ObjectType objectType)
        {
            if (RevitStandIn.UserAnswers.Picks.Count == 0) throw new OperationCanceledException("The user cancelled the pick.");
            return RevitStandIn.UserAnswers.Picks.Dequeue().Select(a => new Reference(document.GetElement(new ElementId(a)))).ToList();
        }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs { }
}
