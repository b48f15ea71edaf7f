/*
 * Rotates an image a quarter turn clockwise and maps sizes, rectangles and points through the same
 * rotation. The reverse mappings go to the anticlockwise transform. The transform has no state, so
 * serialization writes nothing. Its name constant is what ImageTransformFactory matches when it
 * reads XML.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace CALTADEX.ImageKit.Internal
{
#pragma warning disable 1591
    [Serializable]
    public class ImageTransformRotate90Clockwise : IImageTransform
    {
        internal const string name = "Rotate90Clockwise";

        public ImageTransformRotate90Clockwise()
        {
        }
        protected ImageTransformRotate90Clockwise(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        public override ImageMemory CreateTransformed(ImageMemory image)
        {
            var sourceWidth = image.Width;
            var sourceHeight = image.Height;

            // Width and height swap, and the loop runs over source coordinates whatever its
            // variable names say: source pixel (x, y) lands at (sourceHeight - 1 - y, x). In a 4
            // by 3 source, pixel (0, 0) ends at (2, 0), the top-right corner of the 3 by 4 result.
            var destImage = new ImageMemory(image.Height, image.Width, image.Depth);
            for (int destRow = 0; destRow < sourceHeight; destRow++)
            {
                for (int destColumn = 0; destColumn < sourceWidth; destColumn++)
                {
                    var sourceRow = sourceHeight - 1 - destRow;
                    var sourceColumn = destColumn;
                    destImage.SetPixelValueUnchecked(image.GetPixelValueUncheckedS(destColumn, destRow), sourceRow, sourceColumn);
                }
            }
            destImage.CopyTagsFrom(image);
            return destImage;
        }

        internal override string Name
        {
            get { return name; }
        }

        public override Size Transform(Size size)
        {
            return new Size(size.Height, size.Width);
        }

        public override Rectangle Transform(Rectangle rectangle, Size imageSize)
        {
            // For a 10 by 8 image, rectangle (1, 2, 3, 4) with bottom 6 becomes (2, 1, 4, 3),
            // which matches the pixel mapping in CreateTransformed.
            return new Rectangle(imageSize.Height - rectangle.Bottom, rectangle.Left, rectangle.Height, rectangle.Width);
        }

        public override PointF Transform(PointF originalImagePoint, Size originalImageSize)
        {
            return new PointF(originalImageSize.Height - 1 - originalImagePoint.Y, originalImagePoint.X);
        }

        public override PointF ReverseTransform(PointF transformedPoint, Size transformedImageSize)
        {
            return new ImageTransformRotate90Anticlockwise().Transform(transformedPoint, transformedImageSize);
        }

        public override Size ReverseTransform(Size size)
        {
            return new ImageTransformRotate90Anticlockwise().Transform(size);
        }
    }
}
