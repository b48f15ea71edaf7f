/*
 * Holds four PointDouble corners in the order top-left, top-right, bottom-right, bottom-left, and
 * derives an axis-aligned bounding box from them. The corners need not form a rectangle: Left,
 * Top, Right and Bottom take the extreme coordinate over all four. Equality compares the corners
 * position by position, and Offset returns a shifted copy.
 */
using System;

namespace CALTADEX.ImageKit.Internal
{
    public struct Quadrilateral
    {
        readonly PointDouble[] corners;

        public Quadrilateral(PointDouble[] corners)
        {           
            // A null array throws NullReferenceException here rather than ArgumentException.
            if (corners.Length != 4)
                throw new ArgumentException("QuadrilateralMustHave4Corners", "corners");
            // The caller's array is kept, not copied, so later changes to it change this
            // quadrilateral.
            this.corners = corners;
        }

        public double Left
        {
            get
            {
                // Takes the minimum of all four X values, so a tilted shape still yields its
                // bounding box; e.g. corners (0,5), (5,0), (10,5), (5,10) give Left 0 and Right
                // 10.
                return Math.Min(Math.Min(TopLeft.X, BottomLeft.X), Math.Min(TopRight.X, BottomRight.X));
            }
        }

        public double Top
        {
            get
            {
                return Math.Min(Math.Min(TopLeft.Y, BottomLeft.Y), Math.Min(TopRight.Y, BottomRight.Y));
            }
        }

        public double Right
        {
            get
            {
                return Math.Max(Math.Max(TopLeft.X, BottomLeft.X), Math.Max(TopRight.X, BottomRight.X));
            }
        }

        public double Bottom
        {
            get
            {
                return Math.Max(Math.Max(TopLeft.Y, BottomLeft.Y), Math.Max(TopRight.Y, BottomRight.Y));
            }
        }

        public double Height
        {
            get
            {
                // Height and Width are bounding-box extents, not edge lengths.
                return Bottom - Top;
            }
        }

        public double Width
        {
            get
            {
                return Right - Left;
            }
        }

        /* order of points
         * TopLeft, TopRight, BottomRight, BottomLeft
         */
        public PointDouble TopLeft
        {
            get
            {
                return corners[0];
            }
        }

        public PointDouble TopRight
        {
            get
            {
                return corners[1];
            }
        }

        public PointDouble BottomLeft
        {
            get
            {
                return corners[3];
            }
        }

        public PointDouble BottomRight
        {
            get
            {
                // Index 2, not 3, follows the corner order noted above.
                return corners[2];
            }
        }

        public override bool Equals(Object obj)
        {
            if (obj == null || !(obj is Quadrilateral))
                return false;

            var that = (Quadrilateral)obj;
            // Uses PointDouble's exact ==, so the same four points listed in a rotated order are
            // unequal.
            return
                corners[0] == that.corners[0] &&
                corners[1] == that.corners[1] &&
                corners[2] == that.corners[2] &&
                corners[3] == that.corners[3];
        }

        public override int GetHashCode()
        {
            // XOR ignores order, so reordered corners hash alike even though Equals treats them as
            // different.
            return corners[0].GetHashCode() ^ corners[1].GetHashCode() ^ corners[2].GetHashCode() ^ corners[3].GetHashCode();
        }

        public static bool operator ==(Quadrilateral one, Quadrilateral two)
        {
            return one.Equals(two);
        }

        public static bool operator !=(Quadrilateral one, Quadrilateral two)
        {
            return !one.Equals(two);
        }

        public Quadrilateral Offset(PointDouble distance)
        {
            // Builds a new array, leaving the original corners untouched.
            return new Quadrilateral(
                new[]
                    {
                        corners[0].Offset(distance), corners[1].Offset(distance),
                        corners[2].Offset(distance), corners[3].Offset(distance)
                    });
        }

        public override string ToString()
        {            
            // E.g. "{0, 0}, {1, 0}, {1, 1}, {0, 1}".
            return string.Join(", ", Array.ConvertAll(corners, x => x.ToString()));
        }
    }
}
