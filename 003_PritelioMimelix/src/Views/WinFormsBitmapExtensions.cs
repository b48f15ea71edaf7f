/*
 * Converts System.Drawing bitmaps into WPF BitmapSource objects through a GDI bitmap handle.
 * ToOpaqueImageSource first makes every palette colour fully opaque on a copy, then reuses
 * ToImageSource.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Pritelio.Mimelix.Views
{
    public static class WinFormsBitmapExtensions
    {
        public static BitmapSource ToImageSource(this Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }

            // GetHbitmap creates a new GDI bitmap handle that the caller owns and must release.
            var hBitmap = bitmap.GetHbitmap();

            var source = Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap,
                    IntPtr.Zero,
                    System.Windows.Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());

            // Released after CreateBitmapSourceFromHBitmap has read it; otherwise each call would
            // leave one GDI object behind.
            TL.NativeMethods.DeleteObject(hBitmap);

            return source;
        }

        public static BitmapSource ToOpaqueImageSource(this Bitmap bitmap)
        {
            // Works on a clone, disposed at the end, so the caller's bitmap and palette stay
            // unchanged.
            using (var forceTransparentColorsOpaqueBitmap = (Bitmap)bitmap.Clone())
            {
                // Palette returns a copy, so the edits only take effect when it is assigned back
                // below.
                var palette = forceTransparentColorsOpaqueBitmap.Palette;
                for (int i = 0; i < palette.Entries.Length; i++)
                {
                    var oldColor = palette.Entries[i];
                    // Keeps RGB and sets alpha to 255, e.g. (0, 10, 20, 30) becomes (255, 10, 20,
                    // 30).
                    var newColor = Color.FromArgb(255, oldColor);
                    palette.Entries[i] = newColor;
                }
                forceTransparentColorsOpaqueBitmap.Palette = palette;

                return forceTransparentColorsOpaqueBitmap.ToImageSource();
            }
        }
    }
}
