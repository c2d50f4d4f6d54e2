// Stands in for Revit, which can't be had here: opens a project document from the template, loads
// the add-in from its manifest as Revit does, and runs the commands named on the command line.
//
//   RevitHost.exe [--file PATH | --pick ID[,ID...] | COMMAND]...
//
// --file and --pick queue the answers to the next file dialog and pick; each COMMAND (a class of
// the add-in, e.g. Command_Import) runs as a click on its button would, then Idling is raised.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitStandIn;

namespace RevitHost
{
    public static class Program
    {
        private const string Manifest = @"C:\ProgramData\Autodesk\ApplicationPlugins\ValroRia\ValroRia.addin";

        public static int Main(string[] args)
        {
            Application app = new Application();
            Document doc = ProjectTemplate.Create(app);
            UIApplication uiapp = new UIApplication(app);

            XElement addIn = XDocument.Load(DriveC.Map(Manifest)).Root.Elements("AddIn").First(a => (string)a.Attribute("Type") == "Application");
            Assembly assembly = Assembly.LoadFrom(DriveC.Map((string)addIn.Element("Assembly")));
            UIControlledApplication uicapp = new UIControlledApplication(app, new AddInId(new Guid((string)addIn.Element("AddInId"))));
            IExternalApplication application = null;
            Step("create " + (string)addIn.Element("FullClassName"), () => application = (IExternalApplication)Activator.CreateInstance(assembly.GetType((string)addIn.Element("FullClassName"), true)));
            if (application != null)
            {
                Step("OnStartup", () => application.OnStartup(uicapp));
            }
            Step("DocumentOpened", () => uicapp.ControlledApplication.RaiseDocumentOpened(doc));

            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--file")
                {
                    UserAnswers.Files.Enqueue(Path.GetFullPath(args[++i]));
                }
                else if (args[i] == "--pick")
                {
                    UserAnswers.Picks.Enqueue(args[++i].Split(',').Select(int.Parse).ToArray());
                }
                else
                {
                    string name = args[i];
                    Step(name, () =>
                    {
                        IExternalCommand command = (IExternalCommand)Activator.CreateInstance(assembly.GetType("ValroRia." + name, true));
                        string message = "";
                        Result result = command.Execute(new ExternalCommandData(uiapp), ref message, new ElementSet());
                        Console.WriteLine(name + ": " + result + (message == "" ? "" : ": " + message));
                    });
                    Step("Idling", () => uicapp.RaiseIdling(uiapp));
                }
            }

            if (application != null)
            {
                Step("OnShutdown", () => application.OnShutdown(uicapp));
            }
            Print(doc);
            return 0;
        }

        /// <summary>
        /// Runs one step; as Revit does with a failing add-in, a step that throws is reported and
        /// the run goes on.
        /// </summary>
        private static void Step(string name, Action step)
        {
            try
            {
                step();
            }
            catch (Exception ex)
            {
                Exception inner = ex is TargetInvocationException ? ex.InnerException : ex;
                Console.WriteLine(name + " failed: " + inner.GetType().Name + ": " + inner.Message);
            }
        }

        /// <summary>
        /// Lists the model's elements (not their types): id, class and name; then the parameters of
        /// ducts and family instances, in Revit's internal units (feet), and what each of their
        /// connectors is joined to.
        /// </summary>
        private static void Print(Document doc)
        {
            Console.WriteLine("Elements of " + doc.Title + ":");
            foreach (Element e in new FilteredElementCollector(doc).WhereElementIsNotElementType())
            {
                Console.WriteLine(e.Id + " " + e.GetType().Name + " \"" + e.Name + "\"");
                ConnectorManager connectors = (e as MEPCurve)?.ConnectorManager ?? (e as FamilyInstance)?.MEPModel.ConnectorManager;
                if (connectors == null)
                {
                    continue;
                }
                Console.WriteLine("    " + string.Join("; ", e.Parameters.Cast<Parameter>().Select(a => a.Definition.Name + " = " + a.AsValueString())));
                foreach (Connector c in connectors.Connectors)
                {
                    Console.WriteLine("    connector " + c.Id + " at " + c.Origin + " joined to " + string.Join(", ", c.AllRefs.Select(a => a.Owner.Id + "/" + a.Id).DefaultIfEmpty("nothing")));
                }
            }
        }
    }
}
