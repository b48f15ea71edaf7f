/*
 * Maps each raw pixel level to a calibrated double. Default tables are identity maps, and the 256-
 * and 65536-level ones share static arrays. SetLevel copies a default table before its first
 * write, so those shared arrays are never changed. Tables serialize as an int count followed by
 * that many doubles in BitConverter's machine byte order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CALTADEX.ImageKit.Internal
{
    public sealed class CalibrationTable : ICloneable
    {
        double[] calibrated;
        bool defaultTable;
        /// <summary>
        /// Starts at double.MinValue so the first inversion uses the table's own maximum; later
        /// inversions keep the largest value seen.
        /// </summary>
        double maximumCalibrationValue = double.MinValue;

        private CalibrationTable()
        {
        }

        /// <summary>
        /// Tables built here, as by the reader or by Clone, are not default tables.
        /// </summary>
        private CalibrationTable(double[] calibrated)
        {
            this.calibrated = calibrated;
        }

        public CalibrationTable(int levels)
        {
            defaultTable = true;
            // These two sizes reuse the shared static arrays, which is why defaultTable must stay
            // true until EnsurePersonalTable copies them.
            if (levels == eightBitCalibration.Length)
            {
                this.calibrated = eightBitCalibration;
            }
            else if (levels == sixteenBitCalibration.Length)
            {
                this.calibrated = sixteenBitCalibration;
            }
            else
            {
                this.calibrated = DefaultCalibration(levels);
            }
        }

        public CalibrationTable(int levels, CalibrationFunction function)
        {
            this.calibrated = new double[levels];
            for (int i = 0; i < levels; ++i)
            {
                this.calibrated[i] = function(i);
            }
        }

        static readonly double[] eightBitCalibration = DefaultCalibration(256);
        static readonly double[] sixteenBitCalibration = DefaultCalibration(65536);

        static double[] DefaultCalibration(int levels)
        {
            double[] c = new double[levels];
            for (var i = 0; i < levels; i++)
                c[i] = i;
            return c;
        }

        public double Calibrate(int raw)
        {
            // There is no range check: a raw value outside 0..Levels-1 throws
            // IndexOutOfRangeException.
            return calibrated[raw];
        }

        public int Levels
        {
            get
            {
                return calibrated.Length;
            }
        }

        public bool IsDefault
        {
            get
            {
                return defaultTable;
            }
        }

        public void PixelValuesInverted()
        {
            // Identity tables are left unchanged.
            if (defaultTable)
                return; // Don't do anything to the default calibration
            this.maximumCalibrationValue = Math.Max(this.maximumCalibrationValue, this.calibrated.Max());
            // Each value is subtracted from the maximum and the array is then reversed, e.g. [0,
            // 2, 5] becomes [5, 3, 0] and then [0, 3, 5].
            for (var i = 0; i < this.calibrated.Length; ++i)
                this.calibrated[i] = this.maximumCalibrationValue - this.calibrated[i];
            Array.Reverse(this.calibrated);
        }

        public void SetLevel(int level, double value)
        {
            // A default table is swapped for a fresh identity copy before writing, so the shared
            // arrays stay untouched.
            this.EnsurePersonalTable();
            this.calibrated[level] = value;
        }

        private void EnsurePersonalTable()
        {
            if (this.defaultTable)
            {
                this.calibrated = DefaultCalibration(this.Levels);
                this.defaultTable = false;
            }
        }

        #region ICloneable Members

        public object Clone()
        {
            // A default clone is another default table, so it shares the static array again for
            // 256 or 65536 levels.
            if (this.defaultTable)
                return new CalibrationTable(Levels);
            // The array is copied, while maximumCalibrationValue starts over at double.MinValue in
            // the clone.
            return new CalibrationTable
            {
                calibrated = (double[])calibrated.Clone(),
            };
        }

        #endregion

        public void WriteCalibrationTable(Stream stream)
        {
            // The count is written first; ReadCalibrationTable expects exactly this layout in the
            // same byte order.
            var bytes = BitConverter.GetBytes(calibrated.Length);
            stream.Write(bytes, 0, bytes.Length);
            foreach (var d in calibrated)
            {
                bytes = BitConverter.GetBytes(d);
                stream.Write(bytes, 0, bytes.Length);
            }
        }

        public static CalibrationTable ReadCalibrationTable(Stream stream)
        {
            var b4 = new byte[sizeof(int)];
            ReadBlock(stream, b4);
            var length = BitConverter.ToInt32(b4, 0);
            // A negative count is rejected as corrupt data.
            if (length < 0)
            {
                throw new ImageLoadException("CorruptData");
            }

            // Initial capacity is capped at 65536, so a huge count field does not allocate up
            // front; the list grows only as doubles actually arrive.
            var d = new List<double>(Math.Min(length, sixteenBitCalibration.Length));
            var b = new byte[8];
            for (var i = 0; i < length; ++i)
            {
                if (ReadBlock(stream, b) != b.Length)
                {
                    throw new ImageLoadException("IncompleteBlock");
                }

                d.Add(BitConverter.ToDouble(b, 0));
            }

            return new CalibrationTable(d.ToArray());
        }

        /// <summary>
        /// Loops because Stream.Read may return fewer bytes than requested. It stops at end of
        /// stream and returns the total, so callers can detect a short block.
        /// </summary>
        internal static int ReadBlock(Stream stream, byte[] buffer)
        {
            var total = 0;
            while (total < buffer.Length)
            {
                var read = stream.Read(buffer, total, buffer.Length - total);
                if (read <= 0)
                {
                    break;
                }

                total += read;
            }

            return total;
        }
    }
}
