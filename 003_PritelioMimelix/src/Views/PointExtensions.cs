/*
 * Converts points between WPF Point, System.Drawing.Point and PointDouble, and tests whether a
 * pointer has moved past the system drag threshold.
 */
using System;
using System.Windows;
using CALTADEX.ImageKit.Internal;

namespace Pritelio.Mimelix.Views
{
    public static class PointExtensions
    {
        public static Point ToWpfPoint(this System.Drawing.Point point)
        {
            return new Point(point.X, point.Y);
        }

        public static System.Drawing.Point ToWinFormsPoint(this Point point)
        {
            // The casts truncate toward zero, so 2.9 becomes 2 and -2.9 becomes -2.
            return new System.Drawing.Point((int)point.X, (int)point.Y);
        }

        public static Point ToWpfPoint(this PointDouble point)
        {
            return new Point(point.X, point.Y);
        }

        public static PointDouble ToPointDouble(this Point point)
        {
            return new PointDouble(point.X, point.Y);
        }

        public static Point OffsetCopy(this Point original, double x, double y)
        {
            return new Point(original.X + x, original.Y + y);
        }

        public static bool HasMovedOutsideOfBounceArea(
            this Point oldPosition, Point currentPosition)
        {
            // A Rect built from two points is normalised, so its width and height are the absolute
            // differences whichever way the pointer moved.
            var boxBetweenOldAndCurrent = new Rect(oldPosition, currentPosition);
            // Reaching the threshold on either axis counts as having moved. With a horizontal
            // threshold of 4, moving from x 10 to x 14 qualifies.
            return (boxBetweenOldAndCurrent.Width >= SystemParameters.MinimumHorizontalDragDistance)
                || (boxBetweenOldAndCurrent.Height >= SystemParameters.MinimumVerticalDragDistance);
        }

        public static bool HasMovedOutsideOfBounceArea(
            this System.Drawing.Point oldPosition, System.Drawing.Point currentPosition)
        {
            // Applies the same test to integer points, using absolute differences.
            return (Math.Abs(oldPosition.X - currentPosition.X) >= SystemParameters.MinimumHorizontalDragDistance)
                || (Math.Abs(oldPosition.Y - currentPosition.Y) >= SystemParameters.MinimumVerticalDragDistance);
        }
    }
}
