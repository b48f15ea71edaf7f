/*
 * Point helpers: a squared distance whose squares are taken as doubles, and a rectangle's center
 * found by integer-averaging opposite edges, which truncates, so left 0 and right 5 give 2.
 */
using sd=System.Drawing;

namespace Pritelio.Mimelix.Views
{
    public static class Geometry
    {
        public static double SquaredDistance(sd.Point one, sd.Point two)
        {
            double diffx = one.X - two.X;
            double diffy = one.Y - two.Y;
            return diffx*diffx + diffy*diffy;
        }

        public static sd.Point Center(sd.Rectangle rectangle)
        {
            var midX = (rectangle.Right + rectangle.Left)/2;
            var midY = (rectangle.Top + rectangle.Bottom)/2;
            return new sd.Point(midX,midY);
        }

    }
}
