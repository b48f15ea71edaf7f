/*
 * An immutable pair of double coordinates. It can be built from a GDI+ Point or PointF, serialized
 * under the names x and y, and rounded back to an integer Point. Points compare exactly and can be
 * shifted or subtracted.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace CALTADEX.ImageKit.Internal
{
    [Serializable]
    public struct PointDouble : ISerializable
    {
        readonly double x, y;

        public PointDouble(PointF point)
        {
            x = point.X;
            y = point.Y;
        }

        public PointDouble(Point point)
        {
            x = point.X;
            y = point.Y;
        }

        public PointDouble(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        private PointDouble(SerializationInfo info, StreamingContext context)
        {
            // These names must match the ones GetObjectData writes.
            x = info.GetDouble("x");
            y = info.GetDouble("y");
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("x", x);
            info.AddValue("y", y);
        }

        public Point ToPoint()
        {
            // Rounds halves upward: 2.5 becomes 3 and -2.5 becomes -2, unlike Math.Round's default
            // banker's rounding.
            return new Point((int)Math.Floor(X + 0.5), (int)Math.Floor(Y + 0.5));
        }

        public static PointDouble Empty
        {
            get
            {
                return new PointDouble(0.0, 0.0);
            }
        }

        public double X
        {
            get
            {
                return x;
            }
        }

        public double Y
        {
            get
            {
                return y;
            }
        }

        public override bool Equals(Object obj)
        {
            if (obj == null || !(obj is PointDouble))
                return false;

            var that = (PointDouble) obj;
            // An exact double comparison, so 0.1+0.2 does not equal 0.3, and NaN coordinates never
            // compare equal.
            return this.x == that.x && this.y == that.y;
        }

        public override int GetHashCode()
        {
            // XOR makes (a,b) and (b,a) hash alike, and any point with x equal to y hashes to 0.
            return x.GetHashCode() ^ y.GetHashCode();
        }

        public static bool operator ==(PointDouble one, PointDouble two)
        {          
            return one.Equals(two);
        }

        public static bool operator !=(PointDouble one, PointDouble two)
        {
            return !one.Equals(two);
        }

        public PointDouble Minus(PointDouble point)
        {
            return new PointDouble(X - point.X, Y - point.Y);
        }

        public PointDouble Offset(PointDouble distance)
        {
            return new PointDouble(x + distance.X, y + distance.Y);
        }

        public override string ToString()
        {
            // Invariant culture keeps '.' as the decimal separator; doubled braces print literal
            // braces, e.g. {1.5, 2}.
            return string.Format(CultureInfo.InvariantCulture, "{{{0}, {1}}}", x, y);
        }
    }
}
