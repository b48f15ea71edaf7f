/*
 * Grows a rectangle for zooming out: the width doubles but is at least 2. One method doubles the
 * height and the other triples it, both centred vertically.
 */
using System;
using System.Windows;

namespace Pritelio.Mimelix.Views
{
    public static class RectangleExtensions
    {
        public static Rect ZoomOutToDoubleSizeWithMinimum(this Rect original)
        {
            // For a width of 1 or more, the left shift is half the width, so the result is centred
            // horizontally. A zero-width rect at left 5 becomes left 4.5, width 2.
            var leftShift = Math.Max(0.5*original.Width, 0.5);
            var newWidth = Math.Max(2*original.Width, 2.0);
            return new Rect(
                original.Left - leftShift, 
                original.Top - 0.5 * original.Height,
                newWidth, 2 * original.Height);
        }

        /// <summary>
        /// Top moves up by one full height and the height triples. For example, top 10 and height 4
        /// give top 6 and height 12.
        /// </summary>
        public static Rect ZoomOutToBiggerSizeWithMinimum(this Rect original)
        {
            var leftShift = Math.Max(0.5 * original.Width, 0.5);
            var newWidth = Math.Max(2 * original.Width, 2.0);
            return new Rect(
                original.Left - leftShift,
                original.Top - original.Height,
                newWidth, 3 * original.Height);
        }
    }
}
