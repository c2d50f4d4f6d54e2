using System.Drawing;
using System.IO;

namespace ValroRia.Properties
{
    /// <summary>
    /// The ribbon icons, embedded in ValroRia.dll from Resources\*.png and read from its own
    /// manifest resource stream, so that they need no resource reader of another assembly.
    /// </summary>
    internal class Resources
    {
        internal static Bitmap PHD_export => GetBitmap("PHD_export");

        internal static Bitmap PHD_import => GetBitmap("PHD_import");

        internal static Bitmap PHD_vybrani => GetBitmap("PHD_vybrani");

        private static Bitmap GetBitmap(string name)
        {
            using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("ValroRia.Resources." + name + ".png"))
            using (Image image = Image.FromStream(stream))
            {
                // A copy, as an image read from a stream needs the stream for as long as it lives.
                return new Bitmap(image);
            }
        }
    }
}
