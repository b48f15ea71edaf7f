using System;
using System.Drawing;

namespace CALTADEX.ImageKit.Internal
{
    /// <summary>
    /// A crop area given as fractions of the image's width and height, so that it fits an image
    /// of any size.
    /// </summary>
    [Serializable]
    public class ScalableCropRectangle
    {
        public ScalableCropRectangle(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public double X { get; }
        public double Y { get; }
        public double Width { get; }
        public double Height { get; }

        public Rectangle Crop(Rectangle imageRectangle)
        {
            return new Rectangle(
                imageRectangle.X + (int)(imageRectangle.Width * X),
                imageRectangle.Y + (int)(imageRectangle.Height * Y),
                (int)(imageRectangle.Width * Width),
                (int)(imageRectangle.Height * Height));
        }
    }
}
