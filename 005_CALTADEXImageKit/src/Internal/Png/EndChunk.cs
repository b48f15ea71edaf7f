using System.IO;

namespace CALTADEX.ImageKit.Internal.Png {
    public class EndChunk : Chunk {

        public const string Name = "IEND";

        public override void Read(Stream input) {
        }

        public override void Write(Stream output) {
        }

        public override ChunkIntro Introduction {
            get {
                return new ChunkIntro(Name, 0);
            }
        }
    }
}
