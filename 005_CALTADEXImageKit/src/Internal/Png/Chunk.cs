using System.IO;

namespace CALTADEX.ImageKit.Internal.Png {
    public abstract class Chunk {

        public abstract void Read(Stream input);

        public abstract void Write(Stream output);

        public abstract ChunkIntro Introduction { get; }
    }
}
