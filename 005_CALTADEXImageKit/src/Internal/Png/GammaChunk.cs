/*
 * Reads and writes a PNG gamma chunk, whose four-byte big-endian body holds gamma times 100000;
 * Value divides by that factor to recover gamma.
 */
using System.IO;

namespace CALTADEX.ImageKit.Internal.Png {
    public class GammaChunk : Chunk {

        public const string Name = "gAMA";
        private uint _gamma;
        private const float _factor = 100000.0f;

        public GammaChunk(float gamma) {

            // Stored as fixed point and truncated by the cast; a gamma of 0.5 becomes 50000.
            _gamma = (uint)(gamma * _factor);
        }

        public override void Read(Stream input) {

            byte[] buffer = new byte[4];

            // A single short read throws rather than retrying.
            if (input.Read(buffer, 0, buffer.Length) != buffer.Length) {
                throw new ImageLoadException("IncompleteBlock");
            }

            _gamma = ByteOrdering.Motorola.ToUInt32(buffer, 0);
        }

        public float Value {
            get {
                return _gamma / _factor;
            }
        }

        public override void Write(Stream output) {

            byte[] buffer = new byte[4];

            ByteOrdering.Motorola.ToBytes(_gamma, buffer);
            output.Write(buffer, 0, 4);
        }

        public override ChunkIntro Introduction {
            get {
                return new ChunkIntro(Name, 4);
            }
        }
    }
}
