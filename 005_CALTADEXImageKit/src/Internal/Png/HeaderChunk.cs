/*
 * Reads and writes the 13-byte PNG header chunk: width and height as big-endian 32-bit values,
 * then five single bytes. Read accepts only color type 0, compression 0, filter 0 and interlace 0,
 * and throws otherwise. Only Read sets color type, compression, filter and interlace, so a new
 * instance writes zeros for them. BitDepth is the only format field callers can change.
 */
using System.IO;

namespace CALTADEX.ImageKit.Internal.Png {
    public class HeaderChunk : Chunk {

        public const string Name = "IHDR";

        private int _width, _height;            // 4 bytes each
        private byte _bitDepth, _colorType, _compression, _filter, _interlace;    // 8-bit unsigned integers
        /// <summary>
        /// The last offset plus one, 12 + 1 = 13; the same length is given to ChunkIntro.
        /// </summary>
        private const int _headerBytes = _offsetInterlace + 1;   // 13

        private const int _offsetWidth = 0;
        private const int _offsetHeight = 4;
        private const int _offsetBitDepth = 8;
        private const int _offsetColorType = 9;
        private const int _offsetCompression = 10;
        private const int _offsetFilter = 11;
        private const int _offsetInterlace = 12;

        public int Width {
            get {
                return _width;
            }
            set {
                _width = value;
            }
        }

        public int Height {
            get {
                return _height;
            }
            set {
                _height = value;
            }
        }

        public byte BitDepth {
            get {
                return _bitDepth;
            }
            set {
                _bitDepth = value;
            }
        }

        public override void Read(Stream input) {

            byte[] buffer = new byte[_headerBytes];

            if (input.Read(buffer, 0, _headerBytes) != _headerBytes) {
                throw new ImageLoadException("IncompleteBlock");
            }

            _width = ByteOrdering.Motorola.ToInt32(buffer, _offsetWidth);
            _height = ByteOrdering.Motorola.ToInt32(buffer, _offsetHeight);

            _bitDepth = buffer[_offsetBitDepth];
            _colorType = buffer[_offsetColorType];
            _compression = buffer[_offsetCompression];
            _filter = buffer[_offsetFilter];
            _interlace = buffer[_offsetInterlace];

            // Bit depth is not checked here; only these four fields are.
            if (_colorType != 0 || _compression != 0 || _filter != 0 || _interlace != 0) {
                throw new ImageLoadException("UnsupportedFormat");
            }
        }

        /// <summary>
        /// Writes 4 + 4 + 5 = 13 bytes, matching _headerBytes and Introduction.
        /// </summary>
        public override void Write(Stream output) {
            byte[] buffer = new byte[4];

            ByteOrdering.Motorola.ToBytes(_width, buffer);
            output.Write(buffer, 0, 4);

            ByteOrdering.Motorola.ToBytes(_height, buffer);
            output.Write(buffer, 0, 4);

            output.WriteByte(_bitDepth);
            output.WriteByte(_colorType);
            output.WriteByte(_compression);
            output.WriteByte(_filter);
            output.WriteByte(_interlace);
        }

        public override ChunkIntro Introduction {
            get {
                return new ChunkIntro(Name, _headerBytes);
            }
        }
    }
}
