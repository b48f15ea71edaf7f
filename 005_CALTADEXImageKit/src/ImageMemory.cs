/*
 * Holds a greyscale image whose pixels are ushort values, capped at 255 for EightBit depth and
 * 65535 otherwise, along with a calibration table that maps raw values to intensities and an
 * optional digest of the pixel data. Constructors set the depth and maximum value first and then
 * build the default calibration table from that maximum, so the order in the main constructor
 * matters. SubArea and PaddedImage build new images and copy whole rows through SetPixelData, and
 * Resize chains the two. The stream and raw-buffer methods turn rows into bytes, using one byte
 * per pixel at eight-bit depth and WidthStep bytes per row otherwise.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using CALTADEX.ImageKit.Internal;
using System.Drawing;
using System.IO;

namespace CALTADEX.ImageKit
{
    /// <summary>
    /// ImageMemory is a specialized subclass of ImageMemoryInteger that allows you to represent greyscale images
    /// that use ushort as their internal datatype, in preparation for export to a file or other source.
    /// </summary>
    public sealed class ImageMemory : ImageMemoryInteger<ushort>
    {
        /// <summary>
        /// This returns the maximum pixel value for images that have the same depth and bands as this image.  It does not
        /// depend on the maximum pixel value in _this instance_ of the image (which can never exceed maximumPossiblePixelValue).
        /// </summary>
        private readonly ushort maximumPossiblePixelValue;
        /// <summary>
        /// Depth the image was created with; the copy constructor carries it over together with the
        /// maximum value.
        /// </summary>
        private readonly ImageMemoryDepth iplDepth;
        /// <summary>
        /// Text form of the pixel digest written by ComputeHash; it stays null until then unless it
        /// is copied from a source image, and MD5Hash throws while it is null.
        /// </summary>
        private string hash;
        private CalibrationTable calibration;

        public ImageMemory(int width, int height, ImageMemoryDepth depth, ushort outOfRangePixelValue, bool allocateAll) : base(width, height, outOfRangePixelValue, allocateAll)
        {
            // The maximum must be set before SetDefaultCalibration runs, because the default table
            // is sized from it: 255 for EightBit, 65535 for any other depth.
            maximumPossiblePixelValue = depth == ImageMemoryDepth.EightBit ? (ushort)byte.MaxValue : ushort.MaxValue;
            iplDepth = depth;

            SetDefaultCalibration();
        }

        public ImageMemory(int width, int height, ImageMemoryDepth depth, ushort outOfRangePixelValue)
            : this(width, height, depth, outOfRangePixelValue, true)
        {
        }

        /// <summary>
        /// With no out-of-range value given, the depth's maximum is used, for example 255 for
        /// EightBit.
        /// </summary>
        public ImageMemory(int width, int height, ImageMemoryDepth depth)
            : this(width, height, depth, depth == ImageMemoryDepth.EightBit ? (ushort)byte.MaxValue : ushort.MaxValue, true)
        {
        }

        public ImageMemory(int width, int height, ImageMemoryDepth depth, bool allocateAll)
            : this(width, height, depth, depth == ImageMemoryDepth.EightBit ? (ushort)byte.MaxValue : ushort.MaxValue, allocateAll)
        {
        }

        /// <summary>
        /// Each byte is copied unchanged into an eight-bit image, so a source value of 200 stays
        /// 200.
        /// </summary>
        public ImageMemory(ImageMemoryX<byte> sourceImage)
            : this(sourceImage.Width, sourceImage.Height, ImageMemoryDepth.EightBit)
        {
            Nipl.UserProcess<byte, ushort>(sourceImage, this, x => x);
        }

        public ImageMemory(ImageMemory sourceImage)
            : base(sourceImage)
        {
            // Copies the maximum, any computed hash and the depth; the calibration goes through
            // CopyCalibration, which stores the result of Clone rather than the source's
            // reference.
            this.maximumPossiblePixelValue = sourceImage.maximumPossiblePixelValue;
            this.hash = sourceImage.hash;

            if (sourceImage.Calibration != null)
                this.CopyCalibration(sourceImage);
            else
                SetDefaultCalibration();

            this.iplDepth = sourceImage.iplDepth;
        }


        private void SetDefaultCalibration()
        {
            // One entry per possible raw value, so 256 entries at eight-bit depth and 65536
            // otherwise.
            calibration = new CalibrationTable(maximumPossiblePixelValue + 1);
        }

        internal override ImageMemoryX<ushort> Clone()
        {
            return new ImageMemory(this);
        }


        public ushort MaximumPossiblePixelValue
        {
            get { return maximumPossiblePixelValue; }
        }

        public ImageMemoryDepth Depth
        {
            get { return iplDepth; }
        }

        public int BytesPerPixel
        {
            get
            {
                // Eight-bit images report 1 and deeper ones report 2. The check uses the maximum
                // value rather than the depth enum.
                if (maximumPossiblePixelValue > byte.MaxValue)
                    return 2;
                else
                    return 1;
            }
        }

        internal void ComputeHash()
        {
            using (var sha = new SHA1CryptoServiceProvider())
            {
                // Each row is hashed as Width*2 bytes, two per ushort pixel, whatever the depth.
                var rowData = new byte[this.Width * 2];
                // All rows except the last go through TransformBlock, and the last is passed to
                // TransformFinalBlock so the digest is finished exactly once.
                for (int row = 0; row < this.Height - 1; row++)
                {
                    this.LineToByteArray(row, rowData);
                    sha.TransformBlock(rowData, 0, rowData.Length, rowData, 0);
                }
                this.LineToByteArray(this.Height - 1, rowData);
                sha.TransformFinalBlock(rowData, 0, rowData.Length);
                // The digest bytes are decoded as UTF-8 text and kept as the string that MD5Hash
                // returns.
                hash = Encoding.UTF8.GetString(sha.Hash);
            }
        }

        public void RecalculateHash()
        {
            // The pixel setters in this class do not update the stored hash, so call this after
            // edits for MD5Hash to reflect them.
            ComputeHash();
        }

        public void SetPixelByte(int x, int y, int byteIndex, byte value)
        {
            ushort current = this.GetPixelValueUncheckedS(x, y);
            // Index 0 replaces the low byte and any other index replaces the high byte: with pixel
            // 0x1234 and value 0xAB, index 0 gives 0x12AB and index 1 gives 0xAB34.
            if (byteIndex == 0)
            {
                this.SetPixelValueUnchecked((ushort)((current & 0xFF00) | value), x, y);
            }
            else
            {
                this.SetPixelValueUnchecked((ushort)((current & 0x00FF) | (value << 8)), x, y);
            }
        }

        public byte GetPixelByte(int x, int y, int byteIndex)
        {
            ushort current = this.GetPixelValueUncheckedS(x, y);
            // Mirrors SetPixelByte: index 0 reads the low byte and any other index the high byte,
            // so 0x1234 yields 0x34 or 0x12.
            if (byteIndex == 0)
            {
                return (byte)(current & 0x00FF);
            }
            else
            {
                return (byte)((current & 0xFF00) >> 8);
            }
        }

        public ImageMemory Resize(Rectangle area)
        {
            // Only the size of area is used; its X and Y are ignored. Padding is added on the
            // right and bottom, and cropping keeps the top-left corner. An image that already has
            // the requested size is returned as this same instance, not as a copy.
            ImageMemory newImage = this;
            if (area.Width > this.Width)
            {
                newImage = newImage.PaddedImage(0, 0, area.Width - this.Width, 0);
            }
            else if (area.Width < this.Width)
            {
                newImage = newImage.SubArea(new Rectangle(0, 0, area.Width, this.Height));
            }

            // Width is handled first, so the height step works on the widened or narrowed image: a
            // 100x50 image resized to 120x40 is padded to 120x50 and then cropped to 120x40.
            if (area.Height > this.Height)
            {
                newImage = newImage.PaddedImage(0, 0, 0, area.Height - this.Height);
            }
            else if (area.Height < this.Height)
            {
                newImage = newImage.SubArea(new Rectangle(0, 0, newImage.Width, area.Height));
            }

            return newImage;
        }

        public ImageMemory SubArea(int x, int y, int w, int h)
        {
            return SubArea(new Rectangle(x, y, w, h));
        }

        public ImageMemory SubArea(Rectangle area)
        {
            Rectangle originalRectangle = new Rectangle(0, 0, this.Width, this.Height);
            // An empty rectangle selects the whole image, and any other rectangle is clipped to
            // the bounds, so (90,40,20,20) on a 100x50 image becomes (90,40,10,10).
            if (area.IsEmpty)
            {
                area = originalRectangle;
            }
            else
            {
                area.Intersect(originalRectangle);
            }

            int left = area.Left;
            int top = area.Top;
            int subRectangleHeight = area.Height;
            int subRectangleWidth = area.Width;

            var subAreaImage = new ImageMemory(subRectangleWidth, subRectangleHeight, this.Depth);
            for (int row = 0; row < subRectangleHeight; row++)
            {
                int currentRow = row + top;
                // Each output row gets subRectangleWidth pixels copied from column left of source
                // row top+row.
                subAreaImage.SetPixelData(0, row, subRectangleWidth, this.ImageRow(currentRow), left);
            }
            return subAreaImage;
        }


        /// <summary>
        /// This copies this image to a new image that has a surface area larger (or equal to)
        /// the original image's surface area.
        /// </summary>
        public ImageMemory PaddedImage(int paddingLeft, int paddingTop,
        int paddingRight, int paddingBottom)
        {
            // The new image keeps this depth and grows by the padding on each side.
            ImageMemory destinationImage = new ImageMemory(paddingLeft + paddingRight + this.Width, paddingTop + paddingBottom + this.Height, this.Depth);
            // Padding pixels get a fill value computed from the depth enum's integer value as two
            // to that power times 0.1, truncated to ushort.
            destinationImage.Clear((ushort)(Math.Pow(2.0, (int)this.Depth) * 0.1));

            for (int sourceRow = 0; sourceRow < this.Height; sourceRow++)
            {
                ushort[] line = this.ImageRow(sourceRow);
                // Source rows are placed at offset (paddingLeft, paddingTop), so the fill value
                // remains only in the padding.
                destinationImage.SetPixelData(paddingLeft, sourceRow + paddingTop, this.Width, line, 0);
            }
            return destinationImage;
        }

        public string MD5Hash
        {
            get
            {
                if (this.hash == null)
                    throw new InvalidOperationException("NoHashCalculated");
                return this.hash;
            }
        }

        public CalibrationTable Calibration
        {
            get
            {
                return calibration;
            }

            set
            {
                // Assigning null restores a fresh default table instead of storing null.
                if (value != null)
                    calibration = value;
                else
                    SetDefaultCalibration();
            }
        }

        public void CopyCalibration(ImageMemory source)
        {
            // Stores a clone of the source's table rather than its reference.
            calibration = (CalibrationTable)source.calibration.Clone();
        }

        /// <param name="areaOfImage">This should be smaller than the size of the source, else bugs may abound.</param>
        public void GetPixelsRaw(Rectangle areaOfImage, byte[] pixels, byte[] palette)
        {
            // pixels must hold at least one byte per pixel of the area, and palette needs an entry
            // for every pixel value that occurs there. Output is written row by row starting at
            // index 0.
            int top = areaOfImage.Top;
            int bottom = areaOfImage.Bottom;
            int left = areaOfImage.Left;
            int right = areaOfImage.Right;
            int destinationLocation = 0;
            for (int y = top; y < bottom; y++)
            {
                for (int x = left; x < right; x++)
                {
                    ushort current = this.GetPixelValueS(x, y);
                    pixels[destinationLocation++] = palette[current];
                }
            }
        }

        /// <param name="areaOfImage">This should be smaller than the size of the source, else bugs may abound.</param>
        public void GetPixelsRaw(Rectangle areaOfImage, byte[] pixels)
        {
            // Writes two bytes per pixel, low byte first: a value of 0x1234 is stored as 0x34 then
            // 0x12, so pixels needs twice the area's pixel count.
            int top = areaOfImage.Top;
            int bottom = areaOfImage.Bottom;
            int left = areaOfImage.Left;
            int right = areaOfImage.Right;
            int destinationLocation = 0;
            for (int y = top; y < bottom; y++)
            {
                for (int x = left; x < right; x++)
                {
                    ushort current = this.GetPixelValueS(x, y);
                    pixels[destinationLocation++] = (byte)(current & 0xFF);
                    pixels[destinationLocation++] = (byte)(current / 0x100);
                }
            }
        }

        public void Invert()
        {
            // Each value p becomes maximum minus p; for example, 200 becomes 55 at eight-bit
            // depth. PixelValuesInverted is then called on the calibration table.
            Nipl.UserProcess(this, p => (ushort)(maximumPossiblePixelValue - p));
            if (this.calibration != null)
                this.calibration.PixelValuesInverted();
        }

        public double GetIntensity(int x, int y)
        {
            // Returns the calibrated intensity of the raw value when a table is present, and the
            // raw value itself otherwise.
            if (this.calibration != null)
            {
                return this.calibration.Calibrate(GetPixelValueS(x, y));
            }
            else
            {
                return GetPixelValueS(x, y);
            }
        }

        /// <summary>
        /// Read image data from a stream.
        /// </summary>
        public void ReadImageBytes(Stream stream)
        {
            // Eight-bit images read Width bytes per row, one per pixel. Deeper images read
            // WidthStep bytes per row, which ByteArrayToLine turns into pixels. A short read on
            // any row throws ImageLoadException, and rows read before it stay filled.
            if (maximumPossiblePixelValue <= byte.MaxValue)
            {
                var line = new byte[Width];
                for (int i = 0; i < Height; i++)
                {
                    if (CalibrationTable.ReadBlock(stream, line) != Width)
                        throw new ImageLoadException("IncompleteBlock");
                    for (int j = 0; j < Width; j++)
                        SetPixelValueUnchecked(line[j], j, i);
                }
            }
            else
            {
                var line = new byte[WidthStep];
                for (int i = 0; i < Height; i++)
                {
                    if (CalibrationTable.ReadBlock(stream, line) != WidthStep)
                        throw new ImageLoadException("IncompleteBlock");
                    ByteArrayToLine(i, line);
                }
            }
        }

        /// <summary>
        /// Write image data to a stream.
        /// </summary>
        public void WriteImageBytes(Stream stream)
        {
            // Mirrors ReadImageBytes: one truncated byte per pixel at eight-bit depth, and
            // otherwise WidthStep bytes per row from LineToByteArray.
            if (maximumPossiblePixelValue <= byte.MaxValue)
            {
                var line = new byte[Width];
                for (int i = 0; i < Height; i++)
                {
                    for (int j = 0; j < Width; j++)
                    {
                        line[j] = (byte)GetPixelValueUncheckedS(j, i);
                    }
                    stream.Write(line, 0, this.Width);
                }
            }
            else
            {
                var convert = new byte[WidthStep];
                for (int i = 0; i < Height; i++)
                {
                    this.LineToByteArray(i, convert);
                    stream.Write(convert, 0, WidthStep);
                }
            }
        }


        public void SetPixelData(int destinationLeft, int destinationRow, int width, ushort[] source, int sourceLeft)
        {
            // Buffer.BlockCopy counts bytes, so the pixel offsets and the width are doubled for
            // two-byte ushort values. The destination is the array returned by ImageRow.
            Buffer.BlockCopy(source, sourceLeft * 2, ImageRow(destinationRow), destinationLeft * 2, width * 2);
        }

        internal override double GetPixelValueDouble(int x, int y)
        {
            return GetPixelValueUncheckedS(x, y);
        }

        internal override void SetPixelValueDouble(double value, int x, int y)
        {
            ushort saturatedValue;
            // Clamps to the range from 0 to the maximum and truncates fractions: 12.7 stores 12,
            // and 300 on an eight-bit image stores 255.
            if (value > this.maximumPossiblePixelValue)
                saturatedValue = this.maximumPossiblePixelValue;
            else if (value < 0)
                saturatedValue = 0;
            else
                saturatedValue = (ushort)value;
            SetPixelValueUnchecked(saturatedValue, x, y);
        }

        internal ushort GetPixelValueAtOffsetS(int offset)
        {
            // Offsets run row by row: with Width 100, offset 250 maps to x 50, y 2.
            int x = offset % this.Width;
            int y = offset / this.Width;
            return GetPixelValueS(x, y);
        }

        public void SetPixelValueIndex(int offset, ushort value)
        {
            // Uses the same row-major split as GetPixelValueAtOffsetS, then writes through
            // SetPixelValueXY.
            int x = offset % this.Width;
            int y = offset / this.Width;
            SetPixelValueXY(value, x, y);
        }

    }
}
