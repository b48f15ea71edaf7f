using System.IO;
using System.Text;

namespace CALTADEX.ImageKit.Internal.Png {
    // The eight bytes that open a chunk: the data length, most significant byte first, then the
    // four-letter chunk name.
    public class ChunkIntro {

        public const int Length = 8;

        public ChunkIntro() {
        }

        public ChunkIntro(string name, int dataLength) {
            Name = name;
            DataLength = dataLength;
        }

        public string Name { get; private set; }

        public int DataLength { get; private set; }

        public byte[] NameBytes {
            get {
                return Encoding.ASCII.GetBytes(Name);
            }
        }

        public void Read(Stream input) {

            byte[] buffer = new byte[Length];

            if (input.Read(buffer, 0, Length) != Length) {
                throw new ImageLoadException("IncompleteBlock");
            }

            DataLength = ByteOrdering.Motorola.ToInt32(buffer, 0);
            Name = Encoding.ASCII.GetString(buffer, 4, 4);
        }

        public void Write(Stream output) {

            byte[] buffer = new byte[4];

            ByteOrdering.Motorola.ToBytes(DataLength, buffer);
            output.Write(buffer, 0, 4);
            output.Write(NameBytes, 0, 4);
        }
    }
}
