using System;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ZenneDex.Methods
{
    /// <summary>
    /// Helpers for ribbon icons and panels.
    /// </summary>
    public static class Images
    {
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// return the BitmapSource icon from the selected Bitmap
        /// </summary>
        public static BitmapSource Bitmap2BitmapSource(System.Drawing.Bitmap bitmap, int size)
        {
            // The BitmapSource holds its own copy, so the HBITMAP from GetHbitmap is released.
            IntPtr hBitmap = bitmap.GetHbitmap();
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(size, size));
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }

        /// <summary>
        /// Get ONE GIVEN PANEL from defined tab name and panel name
        /// </summary>
        public static RibbonPanel GetPanel(UIControlledApplication a, string tabName, string panelName)
        {
            // attempt to create a new tab
            try
            {
                // Throws when the tab already exists; that is expected and ignored so the call can
                // repeat.
                a.CreateRibbonTab(tabName);
            }
            catch { }


            // get the panel in the tab (if it's already been created)

            var panel = a.GetRibbonPanels(tabName).Where(pb => pb.Name == panelName).FirstOrDefault();
            if (panel != null)
            {
                return panel;
            }

            // if the panel doesn't exist, create it
            try
            {
                panel = a.CreateRibbonPanel(tabName, panelName);
            }
            catch { }
            // Null if the panel could not be created.
            return panel;
        }
    }
}
