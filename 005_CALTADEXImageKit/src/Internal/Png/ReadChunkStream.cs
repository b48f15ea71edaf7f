using System;
using System.IO;

namespace CALTADEX.ImageKit.Internal.Png {
    // Reads the data of one chunk, whose intro has been read already, and no further. Once the
    // last data byte is read the chunk's CRC is passed over, so the input stands at the next chunk.
    public class ReadChunkStream : Stream {

        private readonly Stream input;
        private int remaining;

        public ReadChunkStream(Stream input, ChunkIntro intro) {
            this.input = input;
            remaining = intro.DataLength;
            SkipCrcAtEnd();
        }

        public override int Read(byte[] buffer, int offset, int count) {

            if (remaining <= 0) {
                return 0;
            }

            int read = input.Read(buffer, offset, Math.Min(count, remaining));

            if (read == 0) {
                throw new ImageLoadException("IncompleteBlock");
            }

            remaining -= read;
            SkipCrcAtEnd();
            return read;
        }

        private void SkipCrcAtEnd() {
            if (remaining == 0) {
                input.Read(new byte[4], 0, 4);
                remaining = -1;
            }
        }

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return false; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
        public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
    }
}
