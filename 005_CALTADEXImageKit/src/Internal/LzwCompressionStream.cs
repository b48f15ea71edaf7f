using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace CALTADEX.ImageKit.Internal
{
    /// <summary>
    /// Decodes TIFF's LZW compression: codes of 9 to 12 bits, most significant bit first, with
    /// 256 clearing the table and 257 ending the data; the code width grows one code early.
    /// </summary>
    public class LzwCompressionStream : Stream
    {
        private const int clearCode = 256;
        private const int endCode = 257;

        private readonly Stream input;
        private readonly List<byte[]> table = new List<byte[]>();
        private byte[] pending = new byte[0];
        private int pendingPosition;
        private byte[] previous;
        private int codeWidth;
        private int bitBuffer;
        private int bitCount;
        private bool ended;

        public LzwCompressionStream(Stream input, CompressionMode mode)
        {
            this.input = input;
            ResetTable();
        }

        private void ResetTable()
        {
            table.Clear();
            for (int i = 0; i < 258; i++)
            {
                table.Add(new[] { (byte)i });
            }
            codeWidth = 9;
            previous = null;
        }

        private int ReadCode()
        {
            while (bitCount < codeWidth)
            {
                int next = input.ReadByte();
                if (next < 0)
                {
                    return endCode;
                }
                bitBuffer = (bitBuffer << 8) | next;
                bitCount += 8;
            }
            bitCount -= codeWidth;
            return (bitBuffer >> bitCount) & ((1 << codeWidth) - 1);
        }

        private byte[] DecodeNext()
        {
            int code = ReadCode();
            if (code == clearCode)
            {
                ResetTable();
                code = ReadCode();
            }
            if (code == endCode)
            {
                ended = true;
                return null;
            }

            byte[] entry;
            if (code < table.Count)
            {
                entry = table[code];
            }
            else if (code == table.Count && previous != null)
            {
                entry = Append(previous, previous[0]);
            }
            else
            {
                throw new ImageLoadException("CorruptData");
            }

            if (previous != null && table.Count < 4096)
            {
                table.Add(Append(previous, entry[0]));
            }
            previous = entry;
            if (table.Count + 1 >= (1 << codeWidth) && codeWidth < 12)
            {
                codeWidth++;
            }
            return entry;
        }

        private static byte[] Append(byte[] start, byte last)
        {
            var result = new byte[start.Length + 1];
            Array.Copy(start, result, start.Length);
            result[start.Length] = last;
            return result;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int written = 0;
            while (written < count)
            {
                if (pendingPosition == pending.Length)
                {
                    pending = ended ? null : DecodeNext();
                    pendingPosition = 0;
                    if (pending == null)
                    {
                        pending = new byte[0];
                        break;
                    }
                }
                int length = Math.Min(count - written, pending.Length - pendingPosition);
                Array.Copy(pending, pendingPosition, buffer, offset + written, length);
                pendingPosition += length;
                written += length;
            }
            return written;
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
