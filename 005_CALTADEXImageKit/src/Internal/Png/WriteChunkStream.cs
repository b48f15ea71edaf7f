using System;
using System.IO;
using ICSharpCode.SharpZipLib.Checksum;

namespace CALTADEX.ImageKit.Internal.Png {
    // Writes one chunk: the intro at once, then the data written to this stream; Flush ends the
    // chunk with the CRC of its name and data.
    public class WriteChunkStream : Stream {

        private readonly Stream output;
        private readonly Crc32 crc = new Crc32();
        private bool ended;

        public WriteChunkStream(Stream output, ChunkIntro intro) {
            this.output = output;
            intro.Write(output);
            crc.Update(new ArraySegment<byte>(intro.NameBytes));
        }

        public override void Write(byte[] buffer, int offset, int count) {
            output.Write(buffer, offset, count);
            crc.Update(new ArraySegment<byte>(buffer, offset, count));
        }

        public override void Flush() {
            if (!ended) {
                byte[] crcBytes = new byte[4];
                ByteOrdering.Motorola.ToBytes((uint)crc.Value, crcBytes);
                output.Write(crcBytes, 0, 4);
                ended = true;
            }
            output.Flush();
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
