/*
 * Revit add-in entry point: at startup it loads a localization resource dictionary, builds one
 * ribbon panel with three command buttons and their icons, hooks document and idling events, and
 * registers an optional updater triggered by any change to ducts or family instances. Each newly
 * created or opened document runs Command0 at once. The static changedIds list is polled by the
 * Idling handler, which runs Command_Distribuce whenever the list is non-empty and then replaces
 * it with an empty list. OnShutdown unregisters the updater by its id.
 */
using Autodesk.Revit.UI;
using ValroRia;
using System;
using Autodesk.Revit.DB;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using ValroRia.Properties;
using System.Windows;
using Autodesk.Revit.DB.Mechanical;

namespace ValroRia
{
    class App : IExternalApplication
    {
        /// <summary>
        /// Shared process-wide list of element ids; the Idling handler treats any entry as a signal
        /// to run Command_Distribuce and then swaps in a new empty list, so ids present before that
        /// run are dropped even if the command fails.
        /// </summary>
        public static List<ElementId> changedIds = new List<ElementId>();
        public static Dictionary<int, string> lang = new Dictionary<int, string>();
        public static ResourceDictionary dict = new ResourceDictionary();

        public static bool b = false;

        public static void SetLanguageDictionary()
        {
            dict.Source = new Uri(@"C:\ProgramData\Autodesk\ApplicationPlugins\ValroRia\EvteDex_localization_EN.xaml", UriKind.RelativeOrAbsolute);
        }
        public Result OnStartup(UIControlledApplication a)
        {
            SetLanguageDictionary();
            RibbonPanel ribbonPanel = a.CreateRibbonPanel("ValroRia");
            a.ControlledApplication.DocumentOpened += ControlledApplication_DocumentOpened;
            a.ControlledApplication.DocumentCreated += ControlledApplication_DocumentCreated;
            a.Idling += A_Idling;
            // The last argument must be the full type name of a command class inside the assembly
            // at Assembly.GetExecutingAssembly().Location, since Revit loads the command from that
            // file by name when the button is clicked.
            PushButtonData editaceButtonData = new PushButtonData("IxvelixCreateVybrani", "Create circle segment", Assembly.GetExecutingAssembly().Location, "ValroRia.Command_Editace");
            PushButtonData exportButtonData = new PushButtonData("IxvelixExport", "Export", Assembly.GetExecutingAssembly().Location, "ValroRia.Command_Export");
            PushButtonData importButtonData = new PushButtonData("IxvelixImport", "Import", Assembly.GetExecutingAssembly().Location, "ValroRia.Command_Import");



            PushButton editaceButton = ribbonPanel.AddItem(editaceButtonData) as PushButton;
            editaceButton.ToolTip = "Creates the special FamilyInstance which is hosted on the Circular Duct and crops the Circular Duct to create Circular Segment Duct.";
            PushButton exportButton = ribbonPanel.AddItem(exportButtonData) as PushButton;
            exportButton.ToolTip = "Export the selected MEP systems to the specified .txt file. This file is then used in Ixvelix Air Tailor 2 to import the systems.";
            PushButton importButton = ribbonPanel.AddItem(importButtonData) as PushButton;
            importButton.ToolTip = "Import the selected .txt file which was produced from Ixvelix Air Tailor 2.";




            // The library's conversion releases each icon's HBITMAP once it is copied.
            editaceButton.LargeImage = ZenneDex.Methods.Images.Bitmap2BitmapSource(Resources.PHD_vybrani, 32);
            exportButton.LargeImage = ZenneDex.Methods.Images.Bitmap2BitmapSource(Resources.PHD_export, 32);
            importButton.LargeImage = ZenneDex.Methods.Images.Bitmap2BitmapSource(Resources.PHD_import, 32);



            // Optional registration lets a document carrying this updater's data open without the
            // add-in and without Revit's missing-updater warning.
            IxvelixUpdater updater = new IxvelixUpdater(a.ActiveAddInId);
            UpdaterRegistry.RegisterUpdater(updater);
            UpdaterRegistry.SetIsUpdaterOptional(updater.GetUpdaterId(), true);
            ElementClassFilter ductFilter = new ElementClassFilter(typeof(Duct));
            ElementClassFilter familyInstanceFilter = new ElementClassFilter(typeof(FamilyInstance));
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), ductFilter, Element.GetChangeTypeAny());
            UpdaterRegistry.AddTrigger(updater.GetUpdaterId(), familyInstanceFilter, Element.GetChangeTypeAny());

            return Result.Succeeded;
        }

        private void ControlledApplication_DocumentCreated(object sender, Autodesk.Revit.DB.Events.DocumentCreatedEventArgs e)
        {
            Command0 c = new Command0();
            c.Execute(new UIApplication(e.Document.Application));
        }

        /// <summary>
        /// Runs whenever Revit is idle; the checks skip the work when no document is active or the
        /// active one is a family document, so Command_Distribuce only runs in project documents.
        /// </summary>
        private void A_Idling(object sender, Autodesk.Revit.UI.Events.IdlingEventArgs e)
        {
            if ((sender as UIApplication)?.ActiveUIDocument != null)
            {
                if ((sender as UIApplication)?.ActiveUIDocument.Document != null)
                {
                    if ((sender as UIApplication)?.ActiveUIDocument.Document.IsFamilyDocument == false)
                    {
                        // Any pending id triggers one Command_Distribuce run; the list is replaced
                        // by a new empty list on both success and failure, so a throwing command
                        // is not retried on the next idle cycle.
                        if (changedIds.Count() >= 1)
                        {
                            try
                            {
                                Command_Distribuce c = new Command_Distribuce();
                                c.Execute(sender as UIApplication);
                                changedIds = new List<ElementId>();
                            }
                            catch
                            {
                                changedIds = new List<ElementId>();
                            }
                        }

                    }
                }

            }
        }
        private void ControlledApplication_DocumentOpened(object sender, Autodesk.Revit.DB.Events.DocumentOpenedEventArgs e)
        {
            Command0 c = new Command0();
            c.Execute(new UIApplication(e.Document.Application));
        }

        public Result OnShutdown(UIControlledApplication a)
        {
            // A new updater instance is built only to obtain the updater id to unregister; the
            // instance registered in OnStartup is not kept.
            IxvelixUpdater updater = new IxvelixUpdater(a.ActiveAddInId);
            UpdaterRegistry.UnregisterUpdater(updater.GetUpdaterId());
            return Result.Succeeded;
        }
    }

}
