using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Autodesk.Inventor.InvAIRLookResources.Util
{
    /// <summary>Visibility exchanged with the host for a data driven ribbon item (the values of UpdateUIUtil's kVisible/kInitial).</summary>
    public enum DataUIRequest
    {
        Hide = 0,
        Show = 1,
        UnSpecified = 2
    }

    /// <summary>GDI interop for the bitmaps and icons the host hands over by handle.</summary>
    public static class InvUtil
    {
        // null for a null handle: a host without an image for the item hands over IntPtr.Zero
        public static BitmapSource GetBitmapSourceFromHBitmap(IntPtr hBitmap)
        {
            if (hBitmap == IntPtr.Zero)
                return null;
            return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        public static void DeleteGdiObject(IntPtr hObject)
        {
            DeleteObject(hObject);
        }

        public static void DestroyIcon(IntPtr hIcon)
        {
            NativeDestroyIcon(hIcon);
        }

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        [DllImport("user32.dll", EntryPoint = "DestroyIcon")]
        private static extern bool NativeDestroyIcon(IntPtr hIcon);
    }
}
