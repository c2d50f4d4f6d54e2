/*
 * Sets up a Revit project from the host's project template so tests can work on a real document.
 * The static constructor finds the checkout root and points REVIT_DRIVE_C at its drive_c folder,
 * unless that variable is already set. Each Model instance opens its own document. The helpers
 * send every change through Edit, which wraps it in a single committed transaction. Type and
 * Connector look up elements and connectors with First, so a lookup that matches nothing throws
 * instead of returning null.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Xunit;

// The stand-in's user answers and registries are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValroRia.Tests
{
    /// <summary>
    /// A project from the host program's template, and the few edits the tests make in it.
    /// </summary>
    public class Model
    {
        /// <summary>
        /// Revit stores lengths in feet, so multiplying millimetres by this gives feet; for
        /// example, 304.8 * Mm is 1.0.
        /// </summary>
        public const double Mm = 1 / 304.8;

        static Model()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the test binaries' folder until it reaches the folder that holds
            // ValroRia.sln.
            while (!File.Exists(Path.Combine(dir.FullName, "ValroRia.sln")))
            {
                dir = dir.Parent;
            }
            Root = dir.FullName;
            // The add-in's files are on the stand-in's drive C:, which the build fills in the checkout.
            if (Environment.GetEnvironmentVariable("REVIT_DRIVE_C") == null)
            {
                Environment.SetEnvironmentVariable("REVIT_DRIVE_C", Path.Combine(Root, "drive_c"));
            }
        }

        /// <summary>
        /// The checkout's root folder.
        /// </summary>
        public static string Root { get; }

        public Model()
        {
            Document = RevitHost.ProjectTemplate.Create(new Application());
            UIApplication = new UIApplication(Document.Application);
        }

        public Document Document { get; }
        public UIApplication UIApplication { get; }

        /// <summary>
        /// Commits only after edit returns, so if the delegate throws, the transaction is disposed
        /// without being committed.
        /// </summary>
        public T Edit<T>(Func<T> edit)
        {
            using (Transaction t = new Transaction(Document, "Test"))
            {
                t.Start();
                T result = edit();
                t.Commit();
                return result;
            }
        }

        public Duct Duct(XYZ start, XYZ end, bool rectangular = false)
        {
            // Uses the first mechanical system type and the first level, plus the first duct type
            // whose rectangular shape matches the flag; with the default false, that is the first
            // non-rectangular type.
            return Edit(() => Autodesk.Revit.DB.Mechanical.Duct.Create(Document, Type<MechanicalSystemType>(a => true).Id,
                Type<DuctType>(a => (a.Shape == ConnectorProfileType.Rectangular) == rectangular).Id, Type<Level>(a => true).Id, start, end));
        }

        public FamilyInstance Instance(string symbol, XYZ at)
        {
            return Edit(() =>
            {
                FamilySymbol s = Type<FamilySymbol>(a => a.Name == symbol);
                // A family symbol must be active before an instance of it can be placed.
                s.Activate();
                return Document.Create.NewFamilyInstance(at, s, StructuralType.NonStructural);
            });
        }

        public void Join(Connector a, Connector b)
        {
            // Returns 0 only because Edit needs a result type.
            Edit(() => { a.ConnectTo(b); return 0; });
        }

        public T Type<T>(Func<T, bool> which) where T : Element
        {
            // First throws when no element of type T matches the predicate.
            return new FilteredElementCollector(Document).OfClass(typeof(T)).Cast<T>().First(which);
        }

        public static Connector Connector(Element e, int id)
        {
            // Duct-like curves have their own connector manager, while anything else is treated as
            // a family instance and read through its MEP model.
            ConnectorManager cm = e is MEPCurve ? (e as MEPCurve).ConnectorManager : (e as FamilyInstance).MEPModel.ConnectorManager;
            return cm.Connectors.Cast<Connector>().First(a => a.Id == id);
        }
    }
}
