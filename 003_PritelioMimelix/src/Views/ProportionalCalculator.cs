/*
 * Maps between absolute coordinates and fractions of a reference rectangle. Each ProportionTo
 * method undoes the matching ToProportion method, and rectangles are mapped by converting their
 * location and size separately.
 */
using System.Windows;

namespace Pritelio.Mimelix.Views
{
    public static class ProportionalCalculator
    {
        /// <summary>
        /// For relativeTo (10, 20, 100, 50), the point (60, 45) maps to (0.5, 0.5). A zero width or
        /// height gives an infinite or NaN result through double division.
        /// </summary>
        public static Point PointToProportion(Point coordinates, Rect relativeTo)
        {
            return new Point(
                (coordinates.X - relativeTo.Left) / relativeTo.Width,
                (coordinates.Y - relativeTo.Top) / relativeTo.Height);
        }

        public static Size SizeToProportion(Size size, Rect relativeTo)
        {
            // Sizes are only scaled, never offset, because a size has no origin.
            return new Size(size.Width / relativeTo.Width, size.Height / relativeTo.Height);
        }

        public static Rect RectangleToProportion(Rect rectangle, Rect relativeTo)
        {
            return new Rect(
                PointToProportion(rectangle.Location, relativeTo),
                SizeToProportion(rectangle.Size, relativeTo));
        }

        public static Point ProportionToPoint(Point proportionalCoordinates, Rect relativeTo)
        {
            // The inverse of PointToProportion: with the same rectangle, (0.5, 0.5) maps back to
            // (60, 45).
            return new Point(
               relativeTo.Left + (relativeTo.Width * proportionalCoordinates.X),
               relativeTo.Top + (relativeTo.Height * proportionalCoordinates.Y));
        }

        public static Size ProportionToSize(Size proportionalSize, Rect relativeTo)
        {
            return new Size(proportionalSize.Width * relativeTo.Width, proportionalSize.Height * relativeTo.Height);
        }

        public static Rect ProportionToRectangle(Rect proportionalRectangle, Rect relativeTo)
        {
            return new Rect(
                ProportionToPoint(proportionalRectangle.Location, relativeTo),
                ProportionToSize(proportionalRectangle.Size, relativeTo));
        }
    }
}
