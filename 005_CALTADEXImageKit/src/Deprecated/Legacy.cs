/*
 * Defines a lo/hi contrast-level pair and an image component record that holds those levels, image
 * memory, a name and a color spectrum. The extension methods get automatic levels from
 * HistogramAnalysis.autoLevels and copy its lo and hi into the level struct. Levels change only by
 * copying through withHi and withLo.
 */
using System;
using System.Linq;
using CALTADEX.ImageKit;

namespace Deprecated
{
    public struct ImageComponentContrastLevels
    {
        public int hi { get; set; }
        public int lo { get; set; }
        /// <summary>
        /// Covers 0 to 65535, the full 16-bit pixel range.
        /// </summary>
        public static readonly ImageComponentContrastLevels fullRange = new ImageComponentContrastLevels
        {
            lo = 0,
            hi = 0xffff
        };

        /// <summary>
        /// Returns a copy with only hi replaced; the receiver keeps its old levels, so the result
        /// must be assigned.
        /// </summary>
        public ImageComponentContrastLevels withHi(int p)
        {
            return new ImageComponentContrastLevels
            {
                lo = lo,
                hi = p
            };
        }

        public ImageComponentContrastLevels withLo(int p)
        {
            return new ImageComponentContrastLevels
            {
                lo = p,
                hi = hi
            };
        }
    }

    public struct ImageComponent
    {
        public ImageComponentContrastLevels rp { get; set; } // one realParameter
        public ImageMemory imageMemory { get; set; }
        public string name { get; set; }
        public colorSpectrum_t display { get; set; }

        /// <summary>
        /// Placeholder component with no image memory, full contrast range and a black-to-cyan
        /// spectrum.
        /// </summary>
        public static readonly ImageComponent nullComponent
            = new ImageComponent
            {
                rp = ImageComponentContrastLevels.fullRange,
                imageMemory = null,
                name = "n/a",
                display = colorSpectrum_t.simple(Coloris.black, Coloris.cyan)
            };
    }

    public static class HistogramExtensions
    {

        /// <summary>
        /// Builds a fresh histogram over every pixel on each call.
        /// </summary>
        public static ImageComponentContrastLevels autoLevels(this ImageMemory m)
        {
            return autoLevels(new Histogram(m));
        }

        public static ImageComponentContrastLevels autoLevels(this Histogram h)
        {
            var hrange = HistogramAnalysis.autoLevels(h);
            return new ImageComponentContrastLevels { lo = hrange.lo, hi = hrange.hi };
        }
    }
}
