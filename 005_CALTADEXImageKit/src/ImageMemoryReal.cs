using System.Xml.Serialization;
using System.IO;
using CALTADEX.ImageKit.Internal;

namespace CALTADEX.ImageKit
{
    /// <summary>
    /// ImageMemoryReal is an image whose internal datatype is double.  Use it if you need the most precise storage for
    /// representing floating point values (at the expense of four times as much space).  Up until the last moment
    /// before writing to an image file format, you should stay with real images since an ImageMemory/ImageMemory8
    /// uses integers.
    /// </summary>
    public sealed class ImageMemoryReal : ImageMemoryX<double>
    {
        public ImageMemoryReal(int width, int height)
            : base(width, height)
        {
        }

        public ImageMemoryReal(ImageMemoryX<double> sourceImage)
            : base(sourceImage)
        {
        }

        public ImageMemoryReal(ImageMemoryX<ushort> sourceImage)
            : this(sourceImage.Width, sourceImage.Height)
        {
            for (int y = 0; y < this.Height; y++)
            {
                for (int x = 0; x < this.Width; x++)
                {
                    this.SetPixelValueUnchecked(sourceImage.GetPixelValueUncheckedS(x, y), x, y);
                }
            }
        }

        internal override ImageMemoryX<double> Clone()
        {
            return new ImageMemoryReal(this);
        }

        public void AddPixelValue(double value, int x, int y)
        {
            SetPixelValueUnchecked(this.GetPixelValueUncheckedS(x, y) + value, x, y);
        }

        public double GetPixelValue(int x, int y)
        {
            return this.GetPixelValueUncheckedS(x, y);
        }

        public void SetPixelValue(double value, int x, int y)
        {
            SetPixelValueUnchecked(value, x, y);
        }


        internal override double GetPixelValueDouble(int x, int y)
        {
            return GetPixelValueUncheckedS(x, y);
        }

        internal override void SetPixelValueDouble(double value, int x, int y)
        {
            SetPixelValueUnchecked(value, x, y);
        }

        public void WriteImageBytes(Stream stream)
        {
            var line = new byte[WidthStep];
            for (int i = 0; i < Height; i++)
            {
                LineToByteArray(i, line);
                stream.Write(line, 0, WidthStep);
            }
        }

        public void ReadImageBytes(Stream stream)
        {
            var line = new byte[WidthStep];
            for (int i = 0; i < Height; i++)
            {
                if (CalibrationTable.ReadBlock(stream, line) != WidthStep)
                    throw new ImageLoadException("IncompleteBlock");
                ByteArrayToLine(i, line);
            }
        }

        public double GetPixelValueF(int x, int y)
        {
            return this.GetPixelValueUncheckedS(x, y);
        }

        public void SetPixelValueXY(double value, int x, int y)
        {
            SetPixelValueUnchecked(value, x, y);
        }
    }
}
