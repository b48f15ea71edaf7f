/*
 * Value types that describe an image component: its display range, image memory, name and a color
 * spectrum built from ordered position/color notches, each with value equality and hashing.
 * HistogramAnalysis derives ranges from a histogram. It gives either an automatic range that cuts
 * off the brightest 0.5% of pixels or the exact lowest and highest used levels.
 */
using System;
using System.Linq;
using System.Drawing;
using sd=System.Drawing;

namespace CALTADEX.ImageKit
{
    public struct imageComponent_t
    {
        public histogramRange_t range { get; set; } // one realParameter
        public ImageMemory imageMemory { get; set; }
        public string name { get; set; }
        public colorSpectrum_t colorSpectrum { get; set; }

        /// <summary>
        /// A null name hashes like an empty string.
        /// </summary>
        public override int GetHashCode()
        {
            return range.GetHashCode() ^ (imageMemory == null ? 0 : imageMemory.GetHashCode()) ^ (name ?? "").GetHashCode() ^
                   colorSpectrum.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Image memory is compared with the == operator, not by pixel contents.
            return obj is imageComponent_t other && range.Equals(other.range) && imageMemory == other.imageMemory &&
                   name == other.name && colorSpectrum.Equals(other.colorSpectrum);
        }
    }

    public struct colorSpectrum_t
    {
        public override int GetHashCode()
        {
           // Folds the notches in order as (hash*31) XOR notch hash, so reordering changes the
           // result; null notches, as in a default struct, hash to 0.
           return notches == null ? 0 : notches.Aggregate(0, (hash, notch) => hash * 31 ^ notch.GetHashCode());
        }

        public override bool Equals(object obj)
        {
            // Null notches equal only null notches; an empty array counts as a different spectrum.
            return obj is colorSpectrum_t other &&
                   (notches == null ? other.notches == null : other.notches != null && notches.SequenceEqual(other.notches));
        }

        /// <summary>
        /// Runs from white at 0 to black at 1.
        /// </summary>
        public  static readonly  colorSpectrum_t def = new colorSpectrum_t
        {
            notches = new[]
            {
                new colorNotch_t {p = 0, c = Coloris.white},
                new colorNotch_t {p = 1, c = Coloris.black}
            }
        };

        public static colorSpectrum_t simple(Colori a, Colori b)
        {
            return new colorSpectrum_t
            {
                notches = new[]
                {
                    new colorNotch_t {p = 0, c = a},
                    new colorNotch_t {p = 1, c = b}
                }
            };
        }
        /// <summary>
        /// The one-color form starts at black.
        /// </summary>
        public static colorSpectrum_t simple(Colori b)
        {
            return new colorSpectrum_t
            {
                notches = new[]
                {
                    new colorNotch_t {p = 0, c = Coloris.black},
                    new colorNotch_t {p = 1, c = b}
                }
            };
        }

        public struct colorNotch_t
        {
            public Colori c { get; set; }
            public double p { get; set; }
        }

        public colorNotch_t[] notches { get; set; }
    }

    public struct histogramRange_t
    {
        public int hi { get; set; }
        public int lo { get; set; }
    }

    public static class HistogramAnalysis
    {
        public static histogramRange_t autoLevels(ImageMemory m)
        {
            return autoLevels(new Histogram(m));
        }

        public static histogramRange_t autoLevels(Histogram h)
        {
            // lo of -1 marks that no data has been seen; for an empty histogram it is later
            // clamped to 0 and hi stays 1.
            var hrange = new histogramRange_t {lo = -1, hi = 1};

            long total = 0;

            var n = h.PixelsRecorded*0.995; // at 99.5% of the image (excluding anomalous values at very end)

            for (int i = 0, Count = h.Size; i < Count; i++)
            {
                total += h.GetCountForIndex(i);
                if (total > 0 && hrange.lo < 0) // run up until there's data
                {
                    // Set once, at 90% of the first level that has pixels, so first data at level
                    // 100 gives lo 90.
                    hrange.lo = (int) (i*0.9); // give some black room
                }

                // hi is the first level whose cumulative count passes 99.5% of all pixels.
                if (total > n)
                {
                    {
                        hrange.hi = i;
                        break;
                    }
                }
            }

            hrange.lo = Math.Max(0, hrange.lo);

            return hrange;
        }

        public static histogramRange_t bounds(ImageMemory m)
        {
            return bounds(new Histogram(m));
        }

        /// <summary>
        /// Exact extremes of the used levels; an empty histogram gives 0 and Size minus one.
        /// </summary>
        public static histogramRange_t bounds(Histogram h)
        {
            return new histogramRange_t
            {
                lo = h.LowestPixelValue,
                hi = h.HighestPixelValue
            };
        }
    }

}
