/*
 * Greyscale image that stores one byte per pixel on the integer image base. It adds a
 * bounds-checked bitwise-OR write and double conversions that clamp to the byte range.
 */
using System.Xml.Serialization;

namespace CALTADEX.ImageKit
{
    /// <summary>
    /// Monochrome Greyscale image, where each pixel uses one byte.
    /// </summary>
    public sealed class ImageMemory8 : ImageMemoryInteger<byte>
    {
        /// <summary>
        /// With no out-of-range value given, 255 is used.
        /// </summary>
        public ImageMemory8(int width, int height)
            : this(width, height, 255)
        {
        }

        public ImageMemory8(int width, int height, byte outOfRangePixelValue)
            : base(width, height, outOfRangePixelValue)
        {
        }

        public ImageMemory8(ImageMemoryInteger<byte> sourceImage)
            : base(sourceImage)
        {
        }


        internal override ImageMemoryX<byte> Clone()
        {
            return new ImageMemory8(this);
        }

        public void OrPixelValueXY(byte set, int x, int y)
        {
            // Coordinates outside the image are ignored rather than written. Inside the image, the
            // bits of set are ORed in, so 0x0F on 0xF0 gives 0xFF.
            if (x >= 0 && y >= 0 && x < this.Width && y < this.Height)
            {
                this.SetPixelValueUnchecked((byte)(GetPixelValueUncheckedS(x, y) | set), x, y);
            }
        }

        internal override double GetPixelValueDouble(int x, int y)
        {
            return GetPixelValueUncheckedS(x, y);
        }

        internal override void SetPixelValueDouble(double value, int x, int y)
        {
            byte saturatedValue;
            // Values are clamped to the range 0 to 255 and truncated, so 3.9 stores 3 and -5
            // stores 0.
            if (value > 255)
                saturatedValue = 255;
            else if (value < 0)
                saturatedValue = 0;
            else
                saturatedValue = (byte)value;
            SetPixelValueUnchecked(saturatedValue, x, y);
        }
    }
}
