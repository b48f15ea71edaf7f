/*
 * Stores images as one array per row of a generic pixel type, together with a tag set.
 * ImageMemoryX owns the rows, their byte stride for block copies to and from byte buffers, value
 * and coordinate enumerations, and unchecked access. ImageMemoryInteger adds reads that return a
 * fixed out-of-range value and writes that are dropped outside the image. ImageMemoryBinary is the
 * bool form and maps pixels to and from 0 and 1. Rows may be left unallocated at construction and
 * filled later, and FindNextRow locates the first missing one.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace CALTADEX.ImageKit
{
    public abstract class ImageMemoryX<T>
    {
        private readonly ImageTags tags = new ImageTags();
        private readonly int pixelWidth;
        private readonly int pixelHeight;
        private readonly int stride;
        /// <summary>
        /// Marshalled size of one pixel; stride is this times the width and is the byte count the
        /// block copies use.
        /// </summary>
        private readonly int bytesPerPixel;
        private T[][] imageBytes;
        internal abstract double GetPixelValueDouble(int x, int y);
        internal abstract void SetPixelValueDouble(double value, int x, int y);

        protected ImageMemoryX(int width, int height):this(width, height, true)
        {
        }

        /// <summary>
        /// With allocateAll false every row stays null until assigned, so accessors that read a row
        /// fail until then.
        /// </summary>
        protected ImageMemoryX(int width, int height, bool allocateAll)
        {
            bytesPerPixel = Marshal.SizeOf(typeof(T));
            pixelWidth = width;
            pixelHeight = height;
            stride = bytesPerPixel * pixelWidth;
            imageBytes = new T[height][];
            if (allocateAll)
            {
                for (var i = 0; i < imageBytes.Length; i++)
                {
                    imageBytes[i] = new T[width];
                }
            }
        }

        /// <summary>
        /// Copies each row array so the two images do not share row storage; the copy starts with
        /// its own empty tag set.
        /// </summary>
        protected ImageMemoryX(ImageMemoryX<T> sourceImage)
        {
            pixelWidth = sourceImage.pixelWidth;
            pixelHeight = sourceImage.pixelHeight;
            bytesPerPixel = sourceImage.bytesPerPixel;
            stride = sourceImage.stride;
            imageBytes = new T[sourceImage.Height][];
            for (int i = 0, n = imageBytes.Length; i < n; i++)
            {
                imageBytes[i] = (T[])sourceImage.imageBytes[i].Clone();
            }
        }

        internal abstract ImageMemoryX<T> Clone();

        public ImageTags Tags
        {
            get { return tags; }
        }

        /// <summary>
        /// Returns the live row array, so writes to it change the image.
        /// </summary>
        public T[] ImageRow(int y)
        {
            return imageBytes[y];
        }

        public T[][] ImageRows { get { return imageBytes; } }

        /// <summary>
        /// Lazily yields values row by row, top row first, left to right.
        /// </summary>
        public IEnumerable<T> Intensities
        {
            get
            {
                foreach (var row in ImageRows)
                {
                    foreach (var intensity in row)
                    {
                        yield return intensity;
                    }
                }
            }
        }

        public struct pixel_t<TT>
        {
            public int x { get; set; }
            public int y { get; set; }
            public TT intensity { get; set; }
        }

        /// <summary>
        /// Takes x from each row's own length and y from the row index.
        /// </summary>
        public IEnumerable<pixel_t<T>> Pixels
        {
            get
            {
                for (int j = 0, m = ImageRows.Length; j < m; j++)
                {
                    var row = ImageRows[j];
                    var w = row.Length;
                    for (int i = 0; i < w; i++)
                    {
                        yield return new pixel_t<T>{ y=j, x= i, intensity=row[i]};
                    }
                }
                yield break;
            }
        }

        public void CopyTagsFrom<TSource>(ImageMemoryX<TSource> sourceImage)
        {
            Tags.AddRange(sourceImage.Tags);
        }

        /// <summary>
        /// The buffer needs at least stride bytes, because Buffer.BlockCopy counts bytes, not
        /// elements.
        /// </summary>
        protected void LineToByteArray(int y, byte[] buffer)
        {
            Buffer.BlockCopy(imageBytes[y], 0, buffer, 0, stride);
        }

        protected void ByteArrayToLine(int y, byte[] buffer)
        {
            Buffer.BlockCopy(buffer, 0, imageBytes[y], 0, stride);
        }


        /// <summary>
        /// Swaps only the row storage; sizes and tags stay put, so both images need the same
        /// dimensions for those to remain accurate.
        /// </summary>
        internal static void SwapImageBytes(ImageMemoryX<T> first, ImageMemoryX<T> second)
        {
            var temp = first.imageBytes;
            first.imageBytes = second.imageBytes;
            second.imageBytes = temp;
        }

        /// <summary>
        /// No bounds checks beyond the array's own, so an index outside the image throws.
        /// </summary>
        internal void SetPixelValueUnchecked(T value, int x, int y)
        {
            imageBytes[y][x] = value;
        }

        public T GetPixelValueUncheckedS(int x, int y)
        {
            return imageBytes[y][x];
        }

        public void Clear(T value)
        {
            for (var i = 0; i < imageBytes.Length; i++)
            {
                var row =imageBytes[i];
                for (var j = 0; j < row.Length; j++)
                {
                    row[j] = value;
                }
            }
        }

        public int WidthStep
        {
            get { return stride; }
        }
        public int Width
        {
            get { return pixelWidth; }
        }
        public int Height
        {
            get { return pixelHeight; }
        }
        public Size Size
        {
            get { return new Size(pixelWidth, pixelHeight); }
        }
        /// <summary>
        /// Returns the index of the first null row, or Height when all rows are allocated; rows
        /// after a gap are not seen.
        /// </summary>
        protected int FindNextRow()
        {
            int y = 0;
            for (; y < Height && imageBytes[y] != null; y++)
            {
            }
            return y;
        }
    }

    public abstract class ImageMemoryInteger<T> : ImageMemoryX<T>
    {
        /// <summary>
        /// Returned by reads outside the image, so code probing past the edges gets a value instead
        /// of an index error.
        /// </summary>
        private readonly T outOfRangePixelValue;

        protected ImageMemoryInteger(int width, int height, T outOfRangePixelValue, bool allocateAll)
            : base(width, height, allocateAll)
        {
            this.outOfRangePixelValue = outOfRangePixelValue;
        }
        protected ImageMemoryInteger(int width, int height, T outOfRangePixelValue)
            : this(width, height, outOfRangePixelValue, true)
        {
        }
        protected ImageMemoryInteger(ImageMemoryInteger<T> sourceImage):base(sourceImage)
        {
            this.outOfRangePixelValue = sourceImage.OutOfRangePixelValue;
        }

        public T GetPixelValueS(Point point)
        {
            return GetPixelValueS(point.X, point.Y);
        }

        public T GetPixelValueS(int x, int y)
        {
            if (y>=0 && y<Height)
            {
                var row = ImageRow(y);
                if (x>=0 && x<row.Length)
                {
                    return row[x];
                }
            }
            return outOfRangePixelValue;
        }

        public void SetPixelValueXY(T value, int x, int y)
        {
            if (y >= 0 && y < Height)
            {
                var row = ImageRow(y); 
                if (x >= 0 && x < row.Length)
                {
                    row[x] = value;
                }
            }
         }

        public void SetPixelValueXY(T value, Point point)
        {
            SetPixelValueXY(value, point.X, point.Y);
        }

        /// <summary>
        /// Sets length pixels rightward from x; any pixel outside the image is skipped on its own.
        /// </summary>
        public void SetPixels(T value, int x, int y, int length)
        {
            for (var i = 0; i < length; i++)
            {
                SetPixelValueXY(value, x + i, y);
            }
        }

        public T OutOfRangePixelValue
        {
            get { return outOfRangePixelValue; }
        }

    }

    public sealed class ImageMemoryBinary : ImageMemoryInteger<bool>
    {
        /// <summary>
        /// The false here is the out-of-range pixel value for the three-argument base constructor,
        /// so all rows are allocated and reads outside the image return false.
        /// </summary>
        public ImageMemoryBinary(int w, int h) : base(w, h, false)
        {
        }

        /// <summary>
        /// Copies pixel by pixel through the checked accessors; tags are not copied.
        /// </summary>
        internal override ImageMemoryX<bool> Clone()
        {
            var clone = new ImageMemoryBinary(Width, Height);
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    clone.SetPixelValueXY(GetPixelValueS(x, y),x,y);
                }
            }
            return clone;
        }

        internal override double GetPixelValueDouble(int x, int y)
        {
            if (!GetPixelValueS(x,y)) return 0;
            return 1;
        }

        internal override void SetPixelValueDouble(double value, int x, int y)
        {
            // Values within double.Epsilon of zero become false and all others true, so 0.4 and -3
            // both set the pixel.
            SetPixelValueXY(Math.Abs(value) < double.Epsilon ? false : true, x,y);
        }
    }
}
