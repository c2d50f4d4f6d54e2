/*
 * Checks the export helpers on small models. These are the code tables that turn names into codes
 * and back, and the code GetTvar gives for a duct and for one connector of a fitting. They also
 * cover the walk order of OrderedList, the signed offset of a tap in millimetres, writing
 * IxvelixId once it is bound, and the encryption round trip. Most answers end with a new line, so
 * expected strings are built with NL, and round trips trim it before mapping back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Xunit;

namespace ValroRia.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// Environment.NewLine is used so that expectations match the line endings the code writes
        /// on this platform.
        /// </summary>
        private static readonly string NL = Environment.NewLine;

        [Fact]
        public void CodeTablesRoundTripAndAnUnknownNameGivesNA()
        {
            foreach (string name in new[] { "XYZ počátek", "Typ", "Rozměr A 1", "Vyosení vertikální 3", "Připojený díl 5", "Vybrání - úhel 2" })
            {
                // ToNumber gives the code with a trailing new line, which TrimEnd removes before
                // ToText maps the code back to the same name in the same table.
                Assert.Equal(name, name.ToNumber("Obecné").TrimEnd().ToText("Obecné"));
            }
            // The Typ table is read back through TypToText rather than ToText.
            Assert.Equal("Oblouk segmentovaný", "Oblouk segmentovaný".ToNumber("Typ").TrimEnd().TypToText());
            Assert.Equal("Čtyřhran", "Čtyřhran".ToNumber("Tvar").TrimEnd().ToText("Tvar"));
            Assert.Equal("Lokace Z", "Lokace Z".ToNumber("Systém").TrimEnd().ToText("Systém"));
            // A name missing from the table gives N/A with a new line from ToNumber. A code
            // missing from it gives N/A with no new line from ToText.
            Assert.Equal("N/A" + NL, "Arch".ToNumber("Typ"));
            Assert.Equal("N/A", "0010".ToText("Typ"));
        }

        [Fact]
        public void GetTvarOfADuctTellsRoundFromAVoidAtTheRadiusFromOtherOffsetsAndRectangular()
        {
            Model m = new Model();
            Duct duct = m.Duct(new XYZ(0, 0, 0), new XYZ(10, 0, 0));
            // A round duct with no voids gives 1.
            Assert.Equal("1" + NL, duct.GetTvar(new List<FamilyInstance>()));
            PlanarFace face = duct.get_Geometry(new Options()).OfType<Solid>().First().Faces.OfType<PlanarFace>().First();
            // The void goes on the first planar face of the duct's solid, at that face's origin.
            // The symbol is activated first, because NewFamilyInstance needs an active symbol.
            FamilyInstance vo = m.Edit(() =>
            {
                FamilySymbol symbol = m.Type<FamilySymbol>(a => a.Name == "Void");
                symbol.Activate();
                return m.Document.Create.NewFamilyInstance(face, face.Origin, XYZ.BasisY, symbol);
            });
            // An offset of the radius plus 0.0005 ft still gives 2, while the radius plus 0.01 ft
            // gives 7, so the tolerance lies between these two values.
            m.Edit(() => vo.LookupParameter("Void Offset").Set(duct.Diameter / 2 + 0.0005));
            Assert.Equal("2" + NL, duct.GetTvar(new List<FamilyInstance> { vo }));
            m.Edit(() => vo.LookupParameter("Void Offset").Set(duct.Diameter / 2 + 0.01));
            Assert.Equal("7" + NL, duct.GetTvar(new List<FamilyInstance> { vo }));
            // A rectangular duct gives 6 whatever voids are passed.
            Assert.Equal("6" + NL, m.Duct(new XYZ(0, 5, 0), new XYZ(10, 5, 0), true).GetTvar(new List<FamilyInstance> { vo }));

            // A Void from a family without the "Void Offset" parameter: its offset is unknown.
            Duct other = m.Duct(new XYZ(0, 10, 0), new XYZ(10, 10, 0));
            PlanarFace otherFace = other.get_Geometry(new Options()).OfType<Solid>().First().Faces.OfType<PlanarFace>().First();
            FamilyInstance bare = m.Edit(() =>
            {
                FamilySymbol symbol = new FamilySymbol(m.Document, "Void", BuiltInCategory.OST_GenericModel, PartType.Undefined);
                symbol.Activate();
                return m.Document.Create.NewFamilyInstance(otherFace, otherFace.Origin, XYZ.BasisY, symbol);
            });
            // Without that parameter the answer is 7, the same as for an offset away from the
            // radius.
            Assert.Equal("7" + NL, other.GetTvar(new List<FamilyInstance> { bare }));
        }

        [Fact]
        public void GetTvarOfAFittingEndEndsEachAnswerWithANewLine()
        {
            Model m = new Model();
            FamilySymbol cap = m.Edit(() =>
            {
                FamilySymbol s = new FamilySymbol(m.Document, "Cap", BuiltInCategory.OST_DuctFitting, PartType.Cap);
                // Connector 1 is round and 0.5 ft across; connector 2 is rectangular, 0.5 by 0.4
                // ft; Void is switched on.
                s.DeclareConnector(new XYZ(0, 0, 0), -XYZ.BasisX, ConnectorProfileType.Round, 0.5, 0, 0, null);
                s.DeclareConnector(new XYZ(1, 0, 0), XYZ.BasisX, ConnectorProfileType.Rectangular, 0, 0.5, 0.4, null);
                s.DeclareParameter("Void", BuiltInParameter.INVALID, 1);
                return s;
            });
            FamilyInstance fi = m.Instance("Cap", new XYZ(0, 0, 0));
            // With Void on but no Void Offset parameter, the round end gives N/A and the
            // rectangular end gives 6.
            Assert.Equal("N/A" + NL, fi.GetTvar(Model.Connector(fi, 1)));
            Assert.Equal("6" + NL, fi.GetTvar(Model.Connector(fi, 2)));
            m.Edit(() => { cap.DeclareParameter("Void Offset", BuiltInParameter.INVALID, 0.25); return 0; });
            // A new instance is placed after Void Offset is declared. Its 0.25 ft equals half the
            // 0.5 ft diameter, so the round end gives 2.
            fi = m.Instance("Cap", new XYZ(0, 0, 0));
            Assert.Equal("2" + NL, fi.GetTvar(Model.Connector(fi, 1)));
            FamilyInstance elbow = m.Instance("Arch", new XYZ(5, 0, 0));
            // The Arch elbow gives 1 with Void at 0 and 7 once Void is set to 1; it has no
            // parameter named Void Offset.
            Assert.Equal("1" + NL, elbow.GetTvar(Model.Connector(elbow, 1)));
            m.Edit(() => elbow.LookupParameter("Void").Set(1));
            Assert.Equal("7" + NL, elbow.GetTvar(Model.Connector(elbow, 1)));
        }

        [Fact]
        public void OrderedListWalksFromTheStartAndJumpsBackFromADeadEnd()
        {
            Model m = new Model();
            Duct main = m.Duct(new XYZ(-10, 0, 0), new XYZ(0, 0, 0));
            FamilyInstance pants = m.Instance("Pants", new XYZ(0, 0, 0));
            Duct branch2 = m.Duct(Model.Connector(pants, 2).Origin, new XYZ(10, 1, 0));
            Duct branch3 = m.Duct(Model.Connector(pants, 3).Origin, new XYZ(10, -1, 0));
            m.Join(Model.Connector(main, 1), Model.Connector(pants, 1));
            m.Join(Model.Connector(pants, 2), Model.Connector(branch2, 0));
            m.Join(Model.Connector(pants, 3), Model.Connector(branch3, 0));

            // The elements are passed in reverse, so the order must come from the joins. The walk
            // goes main, then pants, then branch2 on connector 2 to its dead end, then back to
            // pants for branch3 on connector 3.
            List<Element> ordered = Command_Export.OrderedList(new List<Element> { branch3, branch2, pants, main }, main);

            Assert.Equal(new[] { main.Id, pants.Id, branch2.Id, branch3.Id }, ordered.Select(a => a.Id));
        }

        [Fact]
        public void GetRealOffsetIsPositiveAboveTheDuctAndNegativeBelow()
        {
            Model m = new Model();
            Duct duct = m.Duct(new XYZ(0, 0, 0), new XYZ(10, 0, 0));
            m.Edit(() =>
            {
                FamilySymbol s = new FamilySymbol(m.Document, "Tap", BuiltInCategory.OST_DuctFitting, PartType.TapPerpendicular);
                s.DeclareConnector(new XYZ(0, 0, 0), -XYZ.BasisY, ConnectorProfileType.Round, 0.5, 0, 0, null);
                return s;
            });
            // The tap sits 0.3 ft above the duct's axis: 0.3 × 304.8 = 91.44 mm. The same distance
            // below gives -91.44, checked to 5 places.
            Assert.Equal(91.44, new Command_Export().GetRealOffset(m.Instance("Tap", new XYZ(5, 1, 0.3)), duct, m.Document), 5);
            Assert.Equal(-91.44, new Command_Export().GetRealOffset(m.Instance("Tap", new XYZ(5, 1, -0.3)), duct, m.Document), 5);
        }

        [Fact]
        public void InsertValueToIDParameterWritesTheIdOnceCreateAllHasBoundIt()
        {
            Model m = new Model();
            Duct duct = m.Duct(new XYZ(0, 0, 0), new XYZ(10, 0, 0));
            Command_Export export = new Command_Export();
            // Before CreateAll has bound IxvelixId the write returns false; CreateAll itself needs
            // no value and no element.
            Assert.False(export.InsertValueToIDParameter("a1b2c3", m.Document, duct, "InsertValue"));
            Assert.True(export.InsertValueToIDParameter(null, m.Document, null, "CreateAll"));
            Assert.True(export.InsertValueToIDParameter("a1b2c3", m.Document, duct, "InsertValue"));
            Assert.Equal("a1b2c3", duct.LookupParameter("IxvelixId").AsString());
        }

        [Fact]
        public void CryptingEncryptsAFileAndDecryptsItBack()
        {
            string plain = Path.GetTempFileName(), encrypted = Path.GetTempFileName(), decrypted = Path.GetTempFileName();
            File.WriteAllText(plain, "$system" + NL + NL + "0010" + NL + "0" + NL);
            // The plain text is a $system header, a blank line, a code and a value, as in an
            // export file. The encrypted file must not show the header, and the decrypted bytes
            // must match the plain ones exactly, line endings included.
            Crypting.EncryptFile(plain, encrypted, "Crypting");
            Assert.DoesNotContain("$system", File.ReadAllText(encrypted));
            Crypting.DecryptFile(encrypted, decrypted, "Crypting");
            Assert.Equal(File.ReadAllBytes(plain), File.ReadAllBytes(decrypted));
        }
    }
}
