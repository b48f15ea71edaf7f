/*
 * Holds one intensity-calibration sample: a measured raw pixel value, the standard's calibrated
 * value, the sample's proportion along the standard line, and an optional rectangle where it was
 * sampled on the image. It can be built empty, or parsed from a 26-byte record inside a tag byte
 * array. A rectangle with any negative edge means "no position", which IsOnImage reports.
 */
using System;
using System.Drawing;


namespace CALTADEX.ImageKit.Internal
{



    public class CIntensityCalibrationSamplePoint : ICloneable
    {

        /// <summary>
        /// Pixel edges of the sample area; -1 in any edge marks the sample as having no image
        /// position.
        /// </summary>
        public struct SamplePointRect
        {
            public int Top;
            public int Left;
            public int Right;
            public int Bottom;



            public Point CenterPoint()
            {
                // Integer division truncates, so Left 3 and Right 6 give a centre X of 4.
                return new Point((Left + Right) / 2, (Top + Bottom) / 2);
            }
        }

        const int NLD_INTEN_CAL_CURVE_POINT_FLAGS_HAS_POS = 2;

        const double INTEN_CAL_SAMPLE_POINT_PROPORTION_DEFAULT = -1.0;

        public double m_rawValue;// value of pixel in original image  

        public double m_calibValue;// intensity of standard

        public double m_proportionAlongLine;// position of actual measured pixel as proportion along standard line

        public SamplePointRect m_tifSampleArea;

        /// <summary>
        /// Only Top is set to -1, which is enough to make IsOnImage false; the values stay zero and
        /// the proportion is marked unknown.
        /// </summary>
        public CIntensityCalibrationSamplePoint()
        {
            this.m_tifSampleArea.Top = -1;
            this.m_proportionAlongLine = INTEN_CAL_SAMPLE_POINT_PROPORTION_DEFAULT;
        }


        /// <summary>
        /// Record layout from startIndex: raw double at +0, calibrated double at +8, 16-bit flags
        /// at +16, then Top, Left, Right, Bottom as 16-bit values at +18 to +24. BitConverter uses
        /// the machine's byte order.
        /// </summary>
        public CIntensityCalibrationSamplePoint(byte[] tagData, int startIndex)
        {
            //parse data
            m_tifSampleArea = new SamplePointRect()
            {
                Top = -1,
                Right = -1,
                Bottom = -1,
                Left = -1
            };

            m_rawValue = INTEN_CAL_SAMPLE_POINT_PROPORTION_DEFAULT;

            m_calibValue = INTEN_CAL_SAMPLE_POINT_PROPORTION_DEFAULT;

            m_proportionAlongLine = INTEN_CAL_SAMPLE_POINT_PROPORTION_DEFAULT;

            m_rawValue = BitConverter.ToDouble(tagData, startIndex);

            m_calibValue = BitConverter.ToDouble(tagData, startIndex + 8);

            ushort flags = BitConverter.ToUInt16(tagData, startIndex + 16);

            // Edges are read only when the has-position bit is set; otherwise all four stay -1.
            if ((flags & NLD_INTEN_CAL_CURVE_POINT_FLAGS_HAS_POS) != 0)
            {
                m_tifSampleArea.Top = BitConverter.ToInt16(tagData, startIndex + 18);
                m_tifSampleArea.Left = BitConverter.ToInt16(tagData, startIndex + 20);
                m_tifSampleArea.Right = BitConverter.ToInt16(tagData, startIndex + 22);
                m_tifSampleArea.Bottom = BitConverter.ToInt16(tagData, startIndex + 24);

            }
            else
            {
                m_tifSampleArea.Top = -1;
                m_tifSampleArea.Left = -1;
                m_tifSampleArea.Right = -1;
                m_tifSampleArea.Bottom = -1;
            }
        }

        /// <summary>
        /// MemberwiseClone copies the rectangle struct by value, so the clone's area can be changed
        /// without touching this one.
        /// </summary>
        public object Clone()
        {
            return base.MemberwiseClone();
        }

        /// <summary>
        /// All four edges must be non-negative, so one missing edge makes the whole point
        /// off-image.
        /// </summary>
        public bool IsOnImage()
        {
            return
               m_tifSampleArea.Left >= 0 &&
               m_tifSampleArea.Right >= 0 &&
               m_tifSampleArea.Top >= 0 && 
               m_tifSampleArea.Bottom >= 0;
        }

        public Point GetCentrePoint()
        {
            return m_tifSampleArea.CenterPoint();
        }

    }
}
