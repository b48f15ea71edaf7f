/*
 * Immutable position of one byte of one pixel in a PNG image: a row index plus a
 * ScanLineByteLocator holding the column and the byte within the pixel. ToLeft, Above and
 * AboveLeft give the same byte of the neighbouring pixels that PNG filtering defines.
 */
namespace CALTADEX.ImageKit.Internal.Png {
    public struct ImageByteLocator {

        private readonly ScanLineByteLocator _locator;
        private readonly int _y;

        public ImageByteLocator(int x, int y, int byteIndex) {

            _locator = new ScanLineByteLocator(x, byteIndex);
            _y = y;
        }

        public int X
        {
            get
            {
                return _locator.X;
            }
        }

        public int Y {
            get {
                return _y;
            }
        }

        public int ByteIndex {
            get {
                return _locator.ByteIndex;
            }
        }

        public ScanLineByteLocator ScanLineByteLocator {
            get {
                return _locator;
            }
        }

        /// <summary>
        /// No bounds check: at x = 0 this returns x = -1, so the first column needs separate
        /// handling, as does the first row for Above.
        /// </summary>
        public ImageByteLocator ToLeft {
            get {
                return new ImageByteLocator(
                    _locator.X - 1,
                    _y,
                    _locator.ByteIndex);
            }
        }

        public ImageByteLocator Above {
            get {
                return new ImageByteLocator(
                    _locator.X,
                    _y - 1,
                    _locator.ByteIndex);
            }
        }

        public ImageByteLocator AboveLeft { 
            get {
                return new ImageByteLocator(
                    _locator.X - 1,
                    _y - 1,
                    _locator.ByteIndex);
            }
        }

        /// <summary>
        /// Equal only when row, column and byte index all match.
        /// </summary>
        public static bool operator ==(ImageByteLocator one, ImageByteLocator two) {
            return one._y == two._y && one._locator == two._locator;
        }

        public static bool operator !=(ImageByteLocator one, ImageByteLocator two) {
            return !(one == two);
        }

        public override bool Equals(object obj) {
            if (obj == null || GetType() != obj.GetType()) {
                return false;
            }

            ImageByteLocator other = (ImageByteLocator)obj;

            return (this == other);
        }

        /// <summary>
        /// XOR of the parts: (x=1, y=2) and (x=2, y=1) with byte 0 both hash to 3. Such collisions
        /// only affect hashing speed, since equality still tells them apart.
        /// </summary>
        public override int GetHashCode() {
            return _locator.GetHashCode() ^ _y.GetHashCode();
        }
    }
}
