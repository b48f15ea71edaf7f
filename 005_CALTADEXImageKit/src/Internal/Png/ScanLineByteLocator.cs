/*
 * Immutable pair of a column and a byte within the pixel, used to address one byte in a ScanLine.
 * Equality compares both parts.
 */
namespace CALTADEX.ImageKit.Internal.Png {
    public struct ScanLineByteLocator {

        private readonly int x;
        private readonly int byteIndex;

        public ScanLineByteLocator(int x, int byteIndex) {
            this.x = x;
            this.byteIndex = byteIndex;
        }

        public int X {
            get {
                return x;
            }
        }

        public int ByteIndex {
            get {
                return byteIndex;
            }
        }

        public static bool operator ==(ScanLineByteLocator one, ScanLineByteLocator two) {
            return one.x == two.x && one.byteIndex == two.byteIndex;
        }

        public static bool operator !=(ScanLineByteLocator one, ScanLineByteLocator two) {
            return !(one == two);
        }

        public override bool Equals(object obj) {
            if (obj == null || GetType() != obj.GetType()) {
                return false;
            }

            var other = (ScanLineByteLocator)obj;

            return (this == other);
        }

        /// <summary>
        /// XOR hash: (1,2) and (2,1) both give 3, a collision that Equals still tells apart.
        /// </summary>
        public override int GetHashCode() {
            return x.GetHashCode() ^ byteIndex.GetHashCode();
        }
    }
}
