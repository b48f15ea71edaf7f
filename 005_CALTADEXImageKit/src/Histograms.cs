/*
 * Counts how many pixels hold each integer level, indexed directly by level, and answers
 * percentile, rank and extreme-level queries by scanning those counts. It also keeps a running sum
 * of the pixel values, which only the volume percentile reads. Add updates both with interlocked
 * operations so several threads can feed one histogram. The range percentile throws the
 * empty-histogram exception when nothing was recorded.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;

namespace CALTADEX.ImageKit
{
    public class Histogram
    {
        private readonly int[] values;
        /// <summary>
        /// Sum of recorded pixel values, not a pixel count; PixelsRecorded gives the count.
        /// </summary>
        private long totalValues;

        public Histogram(int maxValue)
        {
            values = new int[maxValue + 1];
        }

        /// <summary>
        /// Sized from the image's maximum possible value so every pixel level has a slot.
        /// </summary>
        public Histogram(ImageMemory image)
            : this((int) image.MaximumPossiblePixelValue)
        {
            for (var i = 0; i < image.Height; i++)
            {
                var row = image.ImageRow(i);
                foreach (var pixel in row)
                {
                    values[pixel]++;
                    totalValues += pixel;
                }
            }
        }

        public void Add(ushort value)
        {
            Interlocked.Increment(ref values[value]);
            Interlocked.Add(ref totalValues, value);
        }

        /// <summary>
        /// Returns the level just before the one where the running count-times-level sum first
        /// exceeds the percentile of totalValues. For counts 0, 2, 1 at levels 0, 1, 2 the total is
        /// 4; at 50 the sum reaches 2 (50%, not above) and then 4, so level 1 is returned. The
        /// fallback is returned when every recorded pixel is 0 or none were added.
        /// </summary>
        public int ValueForVolumePercentile(double percentile, int fallback)
        {
            if (totalValues == 0) { return fallback; }
            double ctv = 0;
            for (var i = 0; i < values.Length; ++i)
            {
                ctv += values[i]*Math.Max(1,i);
                if (ctv / totalValues * 100 > percentile)
                {
                    return Math.Max(0, i - 1);
                }
            }
            return values.Length - 1;
        }

        public int Size { get { return values.Length; }}

        public int PixelLevelsInUse
        {
            get { return values.Count(i => i != 0); }
        }

        /// <summary>
        /// With no pixels the ratio is NaN, no comparison succeeds and the exception is thrown
        /// after the loop.
        /// </summary>
        public int ValueForRangePercentile(double percentile)
        {
            double ptv = PixelsRecorded;

            var ctr = 0;
            for (var i = 0; i < values.Length; ++i)
            {
                ctr += values[i];
                if (ctr / ptv * 100 > percentile)
                {
                    return Math.Max(0, i - 1);
                }
            }
            if (ctr == 0) throw new HistogramEmptyException();
            return values.Length - 1;
        }

        public int LowestPixelValue
        {
            get
            {
                for (var i = 0; i < values.Length; ++i)
                {
                    if (values[i] != 0)
                    {
                        return i;
                    }
                }

                // An empty histogram reports 0 here, but Size minus one from HighestPixelValue.
                return 0;
            }
        }

        public int HighestPixelValue
        {
            get
            {
                for (var i = values.Length - 1; i >= 0; --i)
                {
                    if (values[i] != 0)
                    {
                        return i;
                    }
                }
                return values.Length - 1;
            }
        }

        public int GetCountForIndex(int index)
        {
            if (index >= values.Length) return 0;
            return values[index];
        }

        /// <summary>
        /// Recomputed by summing every slot on each access.
        /// </summary>
        public long PixelsRecorded
        {
            get
            {
                long pixelsRecorded = 0;
                Array.ForEach(values, count => pixelsRecorded += count);
                return pixelsRecorded;
            }
        }

        /// <summary>
        /// min and max are fractions of the sorted pixel ranks. Samples start at min and step by
        /// (max-min)/numberOfValues, so max itself is never sampled: 0, 1 and 4 give 0, 0.25, 0.5
        /// and 0.75. A level of 0 yields negative infinity from Math.Log.
        /// </summary>
        public double[] GetLogPercentiles(double min, double max, int numberOfValues)
        {
            // interpolate
            var results = new double[numberOfValues];
            var pixelsRecorded = PixelsRecorded - 1;
            var interval = (max-min) / numberOfValues;
            for (var i = 0; i < numberOfValues; i++)
            {
                var index = ((min + (interval * i)) * pixelsRecorded);
                results[i] = Math.Log(Interpolate(index));
            }

            return results;
        }

        /// <summary>
        /// Blends the levels at the two neighbouring whole ranks linearly, weighted by the
        /// fractional part of index.
        /// </summary>
        private double Interpolate(double index)
        {
            var floor = (int) Math.Floor(index);
            var ceil = (int) Math.Ceiling(index);
            var ceilRank = IntensityAtVolumeIndex(ceil);
            if (floor == ceil)
            {
                return ceilRank;
            }
            var floorRank = IntensityAtVolumeIndex(floor);
            return floorRank + ((ceilRank - floorRank)*((index - floor)/(ceil - floor)));
        }

        /// <summary>
        /// Maps a zero-based rank in sorted pixel order to its level by rescanning the counts;
        /// ranks past the end give the top level.
        /// </summary>
        private int IntensityAtVolumeIndex(long index)
        {
            long accumulation = 0;
            for (var i=0; i<values.Length; i++)
            {
                accumulation += values[i];
                if (index < accumulation)
                {
                    return i;
                }
            }
            return values.Length - 1;
        }
    }

    [Serializable]
    public class HistogramEmptyException : Exception
    {
        public HistogramEmptyException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public HistogramEmptyException()
        {
        }

        public HistogramEmptyException(string message) : base(message)
        {
        }

        protected HistogramEmptyException(SerializationInfo info, StreamingContext context):base(info,context)
        {
        }
    }
}
