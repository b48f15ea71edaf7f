/*
 * Converts rectangles between WPF doubles and System.Drawing integers, and centres one integer
 * rectangle within another.
 */
using System;
using System.Windows;

namespace Pritelio.Mimelix.Views
{
    public static class RectExtensions
    {
        public static System.Drawing.Rectangle ToWinFormsRect(this Rect rect)
        {
            // Each field is rounded on its own with Math.Round's default to-even midpoint rule, so
            // 2.5 becomes 2 and 3.5 becomes 4.
            return new System.Drawing.Rectangle(
                (int) Math.Round(rect.Left),
                (int) Math.Round(rect.Top),
                (int) Math.Round(rect.Width),
                (int) Math.Round(rect.Height));
        }

        public static Rect ToWpfRect(this System.Drawing.Rectangle rect)
        {
            return new Rect(rect.Left, rect.Top, rect.Width, rect.Height);
        }

        public static System.Drawing.Point CenterPoint(this System.Drawing.Rectangle rect)
        {
            // X adds half the width as a double and then truncates, while Y uses integer division.
            // For (0, 0, 5, 5) both give 2.
            return new System.Drawing.Point(
                (int) (rect.X + (rect.Width/2.0)), rect.Y + rect.Height/2);
        }

        public static System.Drawing.Rectangle CenterIn(
            this System.Drawing.Rectangle movingRect, System.Drawing.Rectangle containingRect)
        {
            var movingCenter = movingRect.CenterPoint();
            var containingCenter = containingRect.CenterPoint();
            // Rectangle is a struct, so r is a copy and the caller's movingRect is left unchanged.
            // Moving (0, 0, 10, 10) into (0, 0, 100, 50) offsets the centre (5, 5) to (50, 25), a
            // shift of (45, 20).
            var r = movingRect;
            r.Offset(containingCenter.X - movingCenter.X, containingCenter.Y - movingCenter.Y);
            return r;
        }

        public static bool IsCollapsed(this Rect rect)
        {
            // The comparison is exact, and Rect.Empty has a negative-infinity size, so Rect.Empty
            // does not count as collapsed.
            return (rect.Width == 0.0) || (rect.Height == 0.0);
        }
    }
}
