/*
 * Presents a sequence of streams as one forward-only, read-only stream. Read fills the caller's
 * buffer from the current source and moves to the next source whenever one returns zero bytes,
 * until the sequence runs out. Seeking, writing, SetLength and Length throw, while Position counts
 * the bytes returned so far.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace CALTADEX.ImageKit.Internal
{
    /// <summary>
    /// This class allows enumeration of multiple streams as a single read-only stream.
    /// Such a stream is often useful for processing the contents of PNG/TIFF files tarbed in chunks.
    /// The source streams need to read-only and support reading sequentially.
    /// </summary>
    public class
        ReadConcatenatedStream : Stream
    {
        private readonly IEnumerator<Stream> currentStream;
        private bool end;
        private int position;
     
        public ReadConcatenatedStream(IEnumerable<Stream> baseStreams)
        {
            currentStream = baseStreams.GetEnumerator();
            // Moves to the first source at construction, so an empty sequence starts already at
            // its end.
            NextStream();
        }

        private void NextStream()
        {
            end = !currentStream.MoveNext();
        }

        public override void Flush()
        {
           
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // This local shadows the field and counts only the bytes delivered in this call.
            int position = 0;
            int remaining = count;

            // Loops so one call can span a source boundary; e.g. asking for 10 bytes with 4 left
            // in one source and 20 in the next returns 10.
            while (!end && remaining != 0)
            {
                var read = currentStream.Current.Read(buffer, offset + position, remaining);                   
                position += read;
                remaining -= read;

                // Only a zero-byte read advances to the next source; a short read just loops again
                // on the same one.
                if (read == 0)
                    NextStream();
            }

            this.position += position;

            // Returns 0 only when every source is exhausted or count is 0.
            return position;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException();
        }    

        public override bool CanRead
        {
            get
            {
                return true;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return false;
            }
        }

        public override long Length
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public override long Position
        {
            get
            {
                return position;
            }
            set
            {
                throw new NotSupportedException();
            }
        }
    }
}
