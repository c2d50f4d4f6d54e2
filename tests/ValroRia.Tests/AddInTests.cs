/*
 * Checks the add-in's commands and helpers on models built with Model. Command0 must bind
 * IxvelixId to ducts and fittings, and Distribution to ducts only. Command_Distribuce then sums
 * the flow of the terminals joined to a duct into that duct's Distribution. A new IxvelixUpdater
 * for the same add-in id must give the id that unregisters the first. The ribbon icons must load
 * from the add-in's own folder, and CreateModelLine must skip lines shorter than a hundredth of a
 * foot.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Xunit;

namespace ValroRia.Tests
{
    public class AddInTests
    {
        [Fact]
        public void Command0BindsTheSharedParametersWithDistributionOnDuctsOnly()
        {
            Model m = new Model();
            Duct duct = m.Duct(new XYZ(0, 0, 0), new XYZ(10, 0, 0));
            FamilyInstance elbow = m.Instance("Arch", new XYZ(10, 0, 0));

            Assert.Equal(Result.Succeeded, new Command0().Execute(m.UIApplication));

            Assert.NotNull(duct.LookupParameter("IxvelixId"));
            Assert.NotNull(duct.LookupParameter("Distribution"));
            // The elbow is a fitting, so it gets IxvelixId but not Distribution; a null lookup
            // means the parameter is not bound to that element's category.
            Assert.NotNull(elbow.LookupParameter("IxvelixId"));
            Assert.Null(elbow.LookupParameter("Distribution"));
            // The test expects the application's shared parameter file setting to be empty once
            // Command0 has bound the parameters.
            Assert.Equal("", m.Document.Application.SharedParametersFilename);
        }

        [Fact]
        public void DistributionIsTheFlowOfTheTerminalsJoinedToTheDuct()
        {
            Model m = new Model();
            Duct supplied = m.Duct(new XYZ(0, 0, 0), new XYZ(10, 0, 0));
            Duct bare = m.Duct(new XYZ(0, 5, 0), new XYZ(10, 5, 0));
            FamilyInstance t1 = m.Instance("Supply Diffuser", new XYZ(0, 0, 0));
            FamilyInstance t2 = m.Instance("Supply Diffuser", new XYZ(10, 0, 0));
            // Both flows are set in one Edit; && stops at the first Set that returns false, so t2
            // keeps its flow of 0 if t1's Set fails.
            m.Edit(() => t1.get_Parameter(BuiltInParameter.RBS_DUCT_FLOW_PARAM).Set(0.5) && t2.get_Parameter(BuiltInParameter.RBS_DUCT_FLOW_PARAM).Set(0.25));
            m.Join(Model.Connector(supplied, 0), Model.Connector(t1, 1));
            m.Join(Model.Connector(supplied, 1), Model.Connector(t2, 1));
            // Command0 runs first because Distribuce writes Distribution, which Command0 binds.
            new Command0().Execute(m.UIApplication);

            // The first duct is reached through its changed terminal.
            new Command_Distribuce().Distribuce(m.Document, new List<ElementId> { t1.Id, bare.Id });

            // Both terminals of supplied count, t2 included though only t1 was passed: 0.5 + 0.25
            // = 0.75, to 9 places. The bare duct, joined to no terminal, keeps 0.
            Assert.Equal(0.75, supplied.LookupParameter("Distribution").AsDouble(), 9);
            Assert.Equal(0, bare.LookupParameter("Distribution").AsDouble());
        }

        [Fact]
        public void AnotherUpdaterOfTheAddInGivesTheIdThatShutdownUnregisters()
        {
            AddInId addIn = new AddInId(Guid.NewGuid());
            // There is no assertion, so the test passes only if nothing throws. The second
            // registration succeeds only if a fresh updater for the same AddInId gives the same
            // updater id, so that the unregister removed the first registration; Revit refuses to
            // register one id twice.
            UpdaterRegistry.RegisterUpdater(new IxvelixUpdater(addIn));
            UpdaterRegistry.UnregisterUpdater(new IxvelixUpdater(addIn).GetUpdaterId());
            UpdaterRegistry.RegisterUpdater(new IxvelixUpdater(addIn));
        }

        [Fact]
        public void TheRibbonIconsAreReadFromTheAddInLoadedFromItsFolder()
        {
            // As in Revit: another program's folder and configuration, and the add-in loaded from the folder that the manifest names.
            string addIn = Path.Combine(Environment.GetEnvironmentVariable("REVIT_DRIVE_C"), "ProgramData", "Autodesk", "ApplicationPlugins", "ValroRia", "ValroRia.dll");
            // ApplicationBase is the temp folder, so the add-in's dependencies can't be found
            // beside the test assemblies.
            AppDomain revit = AppDomain.CreateDomain("Revit", null, new AppDomainSetup { ApplicationBase = Path.GetTempPath() });
            try
            {
                // IconReader derives from MarshalByRefObject, so it is created in the other domain
                // and only the size string comes back.
                IconReader reader = (IconReader)revit.CreateInstanceFromAndUnwrap(typeof(IconReader).Assembly.Location, typeof(IconReader).FullName);
                foreach (string icon in new[] { "PHD_vybrani", "PHD_export", "PHD_import" })
                {
                    Assert.Equal("32x32", reader.Size(addIn, icon));
                }
            }
            finally
            {
                // Unloading in finally frees the domain, and the add-in loaded into it, even when
                // an assertion fails.
                AppDomain.Unload(revit);
            }
        }

        public class IconReader : MarshalByRefObject
        {
            public string Size(string addIn, string icon)
            {
                // The generated Resources properties are static and non-public, so they are read
                // by reflection; a missing icon ends in a NullReferenceException rather than a
                // failed assertion.
                Bitmap bitmap = (Bitmap)Assembly.LoadFrom(addIn).GetType("ValroRia.Properties.Resources").GetProperty(icon, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
                return bitmap.Width + "x" + bitmap.Height;
            }
        }

        [Fact]
        public void CreateModelLineDrawsNothingUnderOneHundredthOfAFoot()
        {
            Model m = new Model();
            // Points 0.005 ft apart are under the 0.01 ft limit and give null; the second line,
            // about 3.74 ft long, is drawn.
            Assert.Null(m.Edit(() => Command_Editace.CreateModelLine(m.Document, new XYZ(1, 1, 1), new XYZ(1.005, 1, 1))));
            ModelCurve line = m.Edit(() => Command_Editace.CreateModelLine(m.Document, new XYZ(1, 1, 1), new XYZ(2, 3, 4)));
            // End points are compared through ToString, so the check goes to the printed
            // precision, not to exact doubles.
            Assert.Equal(new XYZ(2, 3, 4).ToString(), ((LocationCurve)line.Location).Curve.GetEndPoint(1).ToString());
        }
    }
}
