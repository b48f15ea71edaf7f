/*
 * Turns 16-bit grey images into 8-bit indexed bitmaps. Every path follows the same steps: create
 * the bitmap, set a 256-entry palette, and build a 65536-entry table that maps each raw pixel
 * value to a palette index. The pixels are then filled row by row in parallel. Raw, range-scaled
 * and volume-scaled conversions differ only in the PaletteScalingInfo and palette they use. Both
 * palettes run from white at index 0 towards black at 255, so higher pixel values draw darker.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Threading.Tasks;

namespace CALTADEX.ImageKit.Internal
{
    public static class BitmapConversion
    {
        public static Bitmap ToRawBitmap(ImageMemory image)
        {
            var bitmap = CreateBitmap(image.Width, image.Height);
            SetUnoptimizedPalette(bitmap);
            // The whole possible range maps linearly, from 0 up to the image's maximum possible
            // pixel value.
            var lookupTable = GenerateLookupTable(new PaletteScalingInfo(0, image.MaximumPossiblePixelValue));
            DrawIntoBitmap(image, bitmap, lookupTable);
            return bitmap;
        }

        public static Bitmap ToUnflatteringBitmap(ImageMemory image)
        {
            var bitmap = CreateBitmap(image.Width, image.Height);
            SetUnoptimizedPalette(bitmap);
            var lookupTable = GenerateLookupTable(PaletteScalingInfo.CalculateScalingByRange(image, 0.005, Rectangle.Empty));
            DrawIntoBitmap(image, bitmap, lookupTable);
            return bitmap;
        }

        public static PaletteScalingInfo DisplayScaling(ImageMemory image)
        {
            return DisplayScaling(image, 0);
        }

        public static PaletteScalingInfo DisplayScaling(ImageMemory image, int contrast)
        {
            const double defaultTarget = 0.005;
            // The target grows in steps of ten per contrast level, e.g. contrast 0 gives 0.005 *
            // 10 = 0.05 and contrast 2 gives 0.005 * 30 = 0.15.
            var contrastTarget = (contrast + 1) * 10;
            return PaletteScalingInfo.CalculateScalingByVolume(image, defaultTarget * contrastTarget, Rectangle.Empty);
        }

        public static Bitmap ToDisplayBitmap(ImageMemory image)
        {
            return ToDisplayBitmap(image, PaletteOptimizationSettings.Default);
        }

        public static Bitmap ToDisplayBitmap(ImageMemory image, PaletteOptimizationSettings optimizationSettings)
        {
            return ToDisplayBitmap(image, DisplayScaling(image), optimizationSettings);
        }

        public static Bitmap ToDisplayBitmap(IEnumerable<IImageTile> tiles, Rectangle tilesArea, PaletteScalingInfo scaling, int localBackgroundLevel)
        {
            return ToDisplayBitmap(tiles, tilesArea, scaling, localBackgroundLevel, PaletteOptimizationSettings.Default);
        }

        public static Bitmap ToDisplayBitmap(IEnumerable<IImageTile> tiles, Rectangle tilesArea, PaletteScalingInfo scaling, int localBackgroundLevel, PaletteOptimizationSettings optimizationSettings)
        {
            // The bitmap covers tilesArea, and each tile draws itself relative to
            // tilesArea.Location, using the shared table and the local background level.
            var bitmap = CreateBitmap(tilesArea.Width, tilesArea.Height);
            SetOptimizedPalette(bitmap, optimizationSettings);
            var lookupTable = GenerateLookupTable(scaling);
            foreach (var tile in tiles)
            {
                tile.DrawIntoBitmap(bitmap, tilesArea.Location, lookupTable, localBackgroundLevel);
            }

            return bitmap;
        }

        public static Bitmap ToDisplayBitmap(ImageMemory image, PaletteScalingInfo paletteScalingInfo)
        {
            return ToDisplayBitmap(image, paletteScalingInfo, PaletteOptimizationSettings.Default);
        }

        public static Bitmap ToDisplayBitmap(ImageMemory image, PaletteScalingInfo paletteScalingInfo, PaletteOptimizationSettings optimizationSettings)
        {
            var bitmap = CreateBitmap(image.Width, image.Height);
            SetOptimizedPalette(bitmap, optimizationSettings);
            var lookupTable = GenerateLookupTable(paletteScalingInfo);
            DrawIntoBitmap(image, bitmap, lookupTable);
            return bitmap;
        }

        private static void SetUnoptimizedPalette(Image bitmap)
        {
            // Bitmap.Palette returns a copy, so edits take effect only when the palette is
            // assigned back below.
            var palette = bitmap.Palette;
            for (int i = 0; i < 256; i++)
            {
                // The palette is inverted: index 0 is white (255, 255, 255) and index 255 is
                // black.
                palette.Entries[255 - i] = Color.FromArgb(i, i, i);
            }
            bitmap.Palette = palette;
        }

        private static void SetOptimizedPalette(Image bitmap, PaletteOptimizationSettings optimizationSettings)
        {
            var gain = optimizationSettings.A;
            var slope = optimizationSettings.B;
            var shift = optimizationSettings.C;
            var palette = bitmap.Palette;

            for (int i = 0; i < 256; i++)
            {
                // Each entry is a clamped quadratic of 255 - i, so with A = 0, B = 1 and C = 0
                // this yields the same inverted ramp as the unoptimized palette.
                var grey = CalculateGreyLevel(255 - i, gain, slope, shift);
                palette.Entries[i] = Color.FromArgb(grey, grey, grey);
            }

            bitmap.Palette = palette;
        }

        public static byte[] GenerateLookupTable(PaletteScalingInfo paletteScalingInfo)
        {
            var table = new byte[65536];
            var lowerLimit = paletteScalingInfo.LowerLimit;
            var upperLimit = paletteScalingInfo.UpperLimit;
            var scaleFactor = paletteScalingInfo.ScaleFactor;
            for (int i = 0; i < 65536; i++)
            {
                // Values at or below the lower limit map to index 0 and values at or above the
                // upper limit map to 255, so both ends saturate.
                if (i <= lowerLimit)
                {
                    table[i] = 0;
                }
                else if (i >= upperLimit)
                {
                    table[i] = 255;
                }
                else
                {
                    // Linear step, truncated by the byte cast; e.g. a lower limit of 1000 and a
                    // ScaleFactor of 0.1275 send pixel 2000 to 127.
                    table[i] = (byte)((i - lowerLimit) * scaleFactor);
                }
            }

            return table;
        }

        static int CalculateGreyLevel(int greyLevel, double a, double b, double c)
        {
            // Clamps the polynomial to 0..255: Math.Min caps it before the int cast and Math.Max
            // raises negatives to 0.
            return Math.Max(0, (int)Math.Min(a * (greyLevel * greyLevel) + b * greyLevel + c, 255));
        }

        public static Image ToThumbnailBitmap(Image image, Size actualSize, Size maxSize)
        {
            var size = Nipl.CalculateThumbnailSize(actualSize, maxSize);
            // GetThumbnailImage requires an abort delegate, and Callback always returns false.
            return image.GetThumbnailImage(size.Width, size.Height, Callback, IntPtr.Zero);
        }

        static bool Callback()
        {
            return false;
        }

        static unsafe void DrawIntoBitmap(ImageMemory image, Bitmap bitmap, byte[] pixelLevelToPaletteIndex)
        {
            // The lock covers image.Size, which matches the bitmap because every caller creates
            // the bitmap from the image's own width and height.
            var data = bitmap.LockBits(new Rectangle(Point.Empty, image.Size), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
            try
            {
                var stride = data.Stride;
                var basePointer = data.Scan0;
                // Each iteration writes only its own row, so the parallel rows never overlap.
                Parallel.For(0, image.Height, y =>
                {
                    // Rows are addressed by Stride rather than Width because GDI+ pads each row to
                    // a multiple of four bytes.
                    var pointer = (byte*)basePointer.ToPointer() + y * stride;
                    for (int x = 0; x < image.Width; x++)
                    {
                        byte pixel = pixelLevelToPaletteIndex[image.GetPixelValueS(x, y)];
                        pointer[x] = pixel;
                    }
                });
            }
            finally
            {
                // Unlocking in finally keeps the bitmap usable even if a lookup throws partway
                // through a row.
                bitmap.UnlockBits(data);
            }
        }

        static Bitmap CreateBitmap(int width, int height)
        {
            try
            {
                return new Bitmap(width, height, PixelFormat.Format8bppIndexed);
            }
            catch (ArgumentException ex)
            {
                // The Bitmap constructor's ArgumentException, raised for example for very large or
                // zero sizes, is rethrown as ImageLoadException.
                throw new ImageLoadException(string.Format(CultureInfo.CurrentCulture, "OutOfMemory", width, height), ex);
            }
        }
    }
}
