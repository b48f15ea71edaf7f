/*
 * Holds a lower and an upper pixel-value limit and turns them into a 65536-entry lookup table. The
 * table maps 16-bit pixel values to palette bytes, from 255 at or below the lower limit down to 0
 * at or above the upper. The limits come from one of four sources: a fixed range, the union of two
 * ranges, or a histogram of a sample rectangle cut at range or volume percentiles. For the
 * histogram cases, a noise tolerance sets those percentiles.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace CALTADEX.ImageKit.Internal
{
    public class PaletteScalingInfo
    {
        public PaletteScalingInfo(double lowerLimit, double upperLimit)
        {
            this.lowerLimit = lowerLimit;
            this.upperLimit = upperLimit;
        }

        public static PaletteScalingInfo Empty
        {
            get
            {
                return empty;
            }
        }

        /// <summary>
        /// Takes the smaller lower limit and the larger upper limit, reading upper limits through
        /// UnroundedUpperLimit so a non-positive upper counts as 1.
        /// </summary>
        public static PaletteScalingInfo Union(PaletteScalingInfo first, PaletteScalingInfo second)
        {
            return new PaletteScalingInfo(Math.Min(first.LowerLimit, second.LowerLimit),
                                          Math.Max(first.UnroundedUpperLimit, second.UnroundedUpperLimit));
        }

        public static PaletteScalingInfo FromHistogramVolume(Histogram histogram, double lowerPercentile, double upperPercentile)
        {
            int lower = histogram.ValueForVolumePercentile(lowerPercentile, 0);
            int upper = histogram.ValueForVolumePercentile(upperPercentile, UInt16.MaxValue);
            return new PaletteScalingInfo(lower, upper);
        }

        // Returns the lowest pixel value of the scaled range.
        public int LowerLimit
        {
            get
            {
                return (int)lowerLimit;
            }
        }

        // Returns the highest pixel value of the scaled range.
        public int UpperLimit
        {
            get
            {
                return (int)upperLimit;
            }
        }

        // Returns the unrounded upper limit, or 1 when it is not positive.
        public double UnroundedUpperLimit
        {
            get
            {                
                return (upperLimit > 0) ? upperLimit : 1.0d;
            }
        }

        public double ScaleFactor
        {
            get
            {
                // Palette steps per unit of pixel value; e.g. limits 0 and 1020 give 255/1020 =
                // 0.25. Equal limits divide by zero and give infinity.
                return PaletteColorCount / (upperLimit - lowerLimit);
            }
        }

        private const int PaletteColorCount = 255;

        private readonly double lowerLimit;
        private readonly double upperLimit;

        /// <summary>
        /// With lower Int32.MaxValue and upper Int32.MinValue, a Union with any range keeps that
        /// range's lower limit, and the negative upper here reads as 1.
        /// </summary>
        private static readonly PaletteScalingInfo empty = new PaletteScalingInfo(Int32.MaxValue, Int32.MinValue);

        public static PaletteScalingInfo CalculateScalingByRange(ImageMemory image, double noiseTolerance, System.Drawing.Rectangle sampleArea)
        {
            Histogram histogram = HistogramForArea(image, sampleArea);
            // With no pixels recorded, for instance when the sample area misses the image, Empty
            // is returned instead of limits.
            if (histogram.PixelsRecorded == 0)
                return PaletteScalingInfo.Empty;

            // noiseTolerance is a fraction; e.g. 0.01 gives 1, so the 1st and 99th percentiles are
            // read.
            double photoDensity = 100.0*noiseTolerance;

            // A negative lower result is clamped to 0, while a negative upper result below falls
            // back to the histogram's HighestPixelValue.
            int lowerByByRange = Math.Max(0, histogram.ValueForRangePercentile(photoDensity));

            int upperByByRange = histogram.ValueForRangePercentile(100.0 - photoDensity);
            if (upperByByRange < 0)
                upperByByRange = histogram.HighestPixelValue;

            return new PaletteScalingInfo(lowerByByRange, upperByByRange);
        }

        public static PaletteScalingInfo CalculateScalingByVolume(ImageMemory image, double noiseTolerance, System.Drawing.Rectangle sampleArea)
        {
            Histogram histogram = HistogramForArea(image, sampleArea);
            if (histogram.PixelsRecorded == 0)
                return PaletteScalingInfo.Empty;

            double photoDensity = 100.0*noiseTolerance;
            int lower = Math.Max(0, histogram.ValueForVolumePercentile(photoDensity, 0));

            int upper = histogram.ValueForVolumePercentile(100.0 - photoDensity, UInt16.MaxValue);
            if (upper < 0)
                upper = histogram.HighestPixelValue;

            return new PaletteScalingInfo(lower, upper);
        }

        public static Histogram HistogramForArea(ImageMemory image, System.Drawing.Rectangle sampleArea)
        {
            // Clips the requested rectangle to the image; an empty rectangle means the whole
            // image.
            var fullArea = new System.Drawing.Rectangle(Point.Empty, image.Size);
            if (sampleArea.IsEmpty)
                sampleArea = fullArea;
            else
                sampleArea.Intersect(fullArea);

            int top = sampleArea.Top, bottom = sampleArea.Bottom,
                sampleAreaLeft = sampleArea.Left, sampleAreaRight = sampleArea.Right;

            var histogram = new Histogram((int) image.MaximumPossiblePixelValue);
            // Rows are processed in parallel, so histogram.Add is called from several threads at
            // once.
            Parallel.For(top, bottom, (y) =>
                {
                    for (int x = sampleAreaLeft; x < sampleAreaRight; x++)
                        histogram.Add(image.GetPixelValueUncheckedS(x, y));
                });

            return histogram;
        }

        public static PaletteScalingInfo DefaultScaling(ImageMemory image)
        {
            // Spans 0 up to the image's MaximumPossiblePixelValue.
            return new PaletteScalingInfo(0, image.MaximumPossiblePixelValue);
        }

        public byte[] GenerateLookupTable()
        {
            // One byte per possible 16-bit value, indexed directly by the pixel. The white loop
            // runs after the black one, so if the limits overlap, values at or below the lower
            // limit end up 255.
            var lut = new byte[UInt16.MaxValue + 1];
            double scaleFactor = ScaleFactor;

            // Anything from the upper limit up, including overflow values, should get pure black
            for (int i = UpperLimit; i <= UInt16.MaxValue; i++)
                lut[i] = 0;

            // Anything below or equal to the lower limit should get pure white
            for (int i = 0; i <= lowerLimit; i++)
                lut[i] = 255;

            // Map the remaining values linearly between 255.0 and 0.0
            for (int i = LowerLimit + 1; i < UpperLimit; i++)
            {
                // E.g. limits 0 and 1020: pixel 510 has offset 510, so 255 - 510*0.25 = 127.5,
                // which the cast truncates to 127.
                int offset = i - LowerLimit;
                lut[i] = (byte) (PaletteColorCount - offset*scaleFactor);
            }

            return lut;    
        }
    }
}
