/*
 * These tests check the ZenneDex helpers: culture-independent number parsing, file-name splitting,
 * file replacement, time comparison within a tolerance, finding connected elements and mapping
 * label enums. Only the connected-element test needs a Revit document, which it builds with Model.
 */
using System;
using System.IO;
using Autodesk.Revit.DB;
using Xunit;
using ZenneDex.Methods;

namespace ValroRia.Tests
{
    public class ZenneDexTests
    {
        [Fact]
        public void TryParseUniversalReadsEitherSeparatorAndFallsBackToTheDefault()
        {
            // Both a comma and a dot are read as the decimal point.
            Assert.Equal(1.5, "1,5".TryParseUniversal());
            Assert.Equal(1.5, CCMath.TryParseUniversal("1.5", 0));
            Assert.Equal(-2.25, "-2,25".TryParseUniversal());
            // Text that can't be parsed gives back the supplied default.
            Assert.Equal(7, CCMath.TryParseUniversal("abc", 7));
        }

        [Fact]
        public void GetFileNameExTakesTheLastPartAfterEitherSeparator()
        {
            Assert.Equal("c.txt", @"a\b\c.txt".GetFileNameEx());
            Assert.Equal("c.txt", "a/b/c.txt".GetFileNameEx());
            // When both separators appear, only the text after the last backslash is kept, so the
            // forward slash stays in the result.
            Assert.Equal("b/c.txt", @"a\b/c.txt".GetFileNameEx());
        }

        [Fact]
        public void DeleteAndCopyReplacesTheTargetAndFailsOnAMissingSource()
        {
            string source = Path.GetTempFileName(), target = Path.GetTempFileName();
            File.WriteAllText(source, "new");
            File.WriteAllText(target, "old");
            Assert.True(Files.DeleteAndCopy(source, target));
            Assert.Equal("new", File.ReadAllText(target));
            File.Delete(source);
            // The call fails because the source is gone, yet the target is deleted too, which
            // shows the delete happens before the copy is tried.
            Assert.False(Files.DeleteAndCopy(source, target));
            Assert.False(File.Exists(target));
        }

        [Fact]
        public void CompareDatetimeHoldsAtItsToleranceInEitherOrder()
        {
            DateTime t = new DateTime(2026, 1, 1, 10, 0, 0);
            // A gap of exactly 5 seconds passes with a tolerance of 5 but fails with 4, in either
            // order, so the bound is inclusive and the same both ways.
            Assert.True(t.CompareDatetime(t.AddSeconds(5), 5));
            Assert.True(t.AddSeconds(5).CompareDatetime(t, 5));
            Assert.False(t.CompareDatetime(t.AddSeconds(5), 4));
            Assert.False(t.AddSeconds(5).CompareDatetime(t, 4));
        }

        [Fact]
        public void GetConnectedElementFindsTheNeighbourAtAJoinedEndOnly()
        {
            Model m = new Model();
            var duct = m.Duct(new XYZ(0, 0, 0), new XYZ(10, 0, 0));
            var elbow = m.Instance("Arch", new XYZ(10, 0, 0));
            m.Join(Model.Connector(duct, 1), Model.Connector(elbow, 1));
            // Only connector 1 was joined, so that end gives the fitting and the unjoined
            // connector 0 gives null.
            Assert.Equal(elbow.Id, duct.GetConnectedElement(1).Id);
            Assert.Null(duct.GetConnectedElement(0));
        }

        [Fact]
        public void LabelUtils2MapsTheLibraryEnumsAndGivesNullForOthers()
        {
            Assert.Equal(GroupTypeId.IdentityData.TypeId, LabelUtils2.GetGroup(GroupParamType.IdentityData).TypeId);
            Assert.Equal(SpecTypeId.Boolean.YesNo.TypeId, LabelUtils2.GetSpec(SpecParamType.YesNo).TypeId);
            // The value 99 has no named member here, so both mappings return null.
            Assert.Null(LabelUtils2.GetGroup((GroupParamType)99));
            Assert.Null(LabelUtils2.GetSpec((SpecParamType)99));
        }
    }
}
