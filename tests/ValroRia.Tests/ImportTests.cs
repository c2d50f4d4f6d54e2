using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using RevitStandIn;
using Xunit;

namespace ValroRia.Tests
{
    public class ImportTests
    {
        private static Result Import(Model m, string file, out string message)
        {
            // The shared answer queue is cleared first, so no answer left by an earlier run is
            // taken. With a null file the queue stays empty and the dialog is cancelled.
            UserAnswers.Files.Clear();
            if (file != null)
            {
                UserAnswers.Files.Enqueue(file);
            }
            message = "";
            return new Command_Import().Execute(new ExternalCommandData(m.UIApplication), ref message, new ElementSet());
        }

        private static string Encrypted(string text)
        {
            string plain = Path.GetTempFileName(), encrypted = Path.GetTempFileName();
            File.WriteAllText(plain, text);
            // Import reads files encrypted as the export writes them, so the test text goes
            // through the same EncryptFile with the same third argument.
            Crypting.EncryptFile(plain, encrypted, "Crypting");
            return encrypted;
        }

        /// <summary>
        /// A "$part" block as the export writes it, from pairs of names and values.
        /// </summary>
        private static string Part(string typ, params string[] pairs)
        {
            // Each ToNumber code ends with a new line, so every field takes two lines: the name's
            // code, then the value. Typ comes first, and its value is itself a code from the Typ
            // table.
            string text = "$part" + Environment.NewLine + Environment.NewLine + "Typ".ToNumber("Obecné") + typ.ToNumber("Typ");
            for (int i = 0; i < pairs.Length; i += 2)
            {
                text += pairs[i].ToNumber("Obecné") + pairs[i + 1] + Environment.NewLine;
            }
            // A blank line closes the block.
            return text + Environment.NewLine;
        }

        [Fact]
        public void ImportMakesSizesAndJoinsADuctAnElbowAndADuct()
        {
            Model m = new Model();
            string example = Path.Combine(Model.Root, "examples", "duct-elbow-duct.txt");

            Assert.Equal(Result.Succeeded, Import(m, Encrypted(File.ReadAllText(example)), out string message));

            Duct round = m.Type<Duct>(a => a.Name == "Round Duct");
            Duct rectangular = m.Type<Duct>(a => a.Name == "Rectangular Duct");
            FamilyInstance elbow = m.Type<FamilyInstance>(a => a.Name == "Arch");
            Assert.Equal(250 * Model.Mm, round.Diameter, 9);
            Assert.Equal(400 * Model.Mm, rectangular.Width, 9);
            Assert.Equal(200 * Model.Mm, rectangular.Height, 9);
            // The elbow lands at (10, 0, 3) in feet.
            Assert.Equal("(10.000000000, 0.000000000, 3.000000000)", ((LocationPoint)elbow.Location).Point.ToString());
            Assert.Equal(elbow.Id, Model.Connector(round, 1).AllRefs.Single().Owner.Id);
            Assert.Equal(rectangular.Id, Model.Connector(elbow, 2).AllRefs.Single().Owner.Id);
            // The round duct's connector 0 stays open: only the joins the file names are made.
            Assert.False(Model.Connector(round, 0).IsConnected);
            Assert.Equal("", message);
        }

        [Fact]
        public void ImportSetsThePantsThroughTheirConnectionsAndNamesPartsItCannotMake()
        {
            Model m = new Model();
            string text = "$system" + Environment.NewLine
                + Part("Kalhoty", "XYZ počátek", "(1, 2, 3)", "Číslo dílu", "1", "Tvar 1", "1", "Tvar 2", "1", "Tvar 3", "1", "Délka", "900",
                    "Průměr 1", "400", "Průměr 2", "300", "Průměr 3", "200", "Vyosení horizontální 1", "50", "Vyosení vertikální 2", "-25")
                + Part("Začátek", "XYZ počátek", "(0, 0, 0)", "Číslo dílu", "2");

            Assert.Equal(Result.Succeeded, Import(m, Encrypted(text), out string message));

            FamilyInstance pants = m.Type<FamilyInstance>(a => a.Name == "Pants");
            // The Délka of 900 mm gives LENGTH. Průměr 2 of 300 mm goes to DUCT_DIAMETER 2, and
            // Průměr 3 of 200 mm gives connector 3 a radius of 100 mm.
            Assert.Equal(900 * Model.Mm, pants.LookupParameter("LENGTH").AsDouble(), 9);
            Assert.Equal(300 * Model.Mm, pants.LookupParameter("DUCT_DIAMETER 2").AsDouble(), 9);
            Assert.Equal(100 * Model.Mm, Model.Connector(pants, 3).Radius, 9);
            // Offsets shift up by one: Vyosení horizontální 1 of 50 lands on Profile 2 -
            // Horizontal Offset, and Vyosení vertikální 2 of -25 on Profile 3 - Vertical Offset.
            Assert.Equal(50 * Model.Mm, pants.LookupParameter("Profile 2 - Horizontal Offset").AsDouble(), 9);
            Assert.Equal(-25 * Model.Mm, pants.LookupParameter("Profile 3 - Vertical Offset").AsDouble(), 9);
            // The Začátek part, number 2, is not made; the message names it by its number and
            // type.
            Assert.Contains("2 Začátek", message);
        }

        [Fact]
        public void ImportStopsOnACancelledDialogAFileItCannotDecryptOrOneWithNoPart()
        {
            Model m = new Model();
            Assert.Equal(Result.Cancelled, Import(m, null, out string message));

            string plain = Path.GetTempFileName();
            // Plain text with \n endings that was never encrypted must fail at decryption.
            File.WriteAllText(plain, "$system\n$part\n");
            Assert.Equal(Result.Failed, Import(m, plain, out message));
            Assert.Contains("could not be decrypted", message);

            // This file decrypts but has no $part block, so the import fails and no duct or other
            // MEP curve is left in the model.
            Assert.Equal(Result.Failed, Import(m, Encrypted("$system\n0010\n0\n"), out message));
            Assert.Contains("holds no part", message);
            Assert.Empty(new FilteredElementCollector(m.Document).OfClass(typeof(MEPCurve)));
        }
    }
}
