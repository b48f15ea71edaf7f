/*
 * Decodes a PNG stream into an ImageMemory. It checks the signature and reads the IHDR chunk, then
 * joins all IDAT chunk data into one stream. After checking the two-byte zlib header, it inflates
 * that stream one scan line per row and undoes each line's filter. Chunks met while searching go
 * to ProcessUnrecognizedChunk, which by default seeks past them. Signature, scan-line and chunk
 * handling are virtual for subclasses, and a hash is computed unless the caller asks to skip it.
 */
using System.IO;
using System.IO.Compression;
using CALTADEX.ImageKit.Internal.Png;

namespace CALTADEX.ImageKit.Internal
{
    public class PngReader
    {
        public static ImageMemory Read(Stream imageStream, ImageLoadSkipSections skip)
        {
            var loader = new PngReader();
            return loader.LoadPng(imageStream, skip);
        }

        private HeaderChunk headerChunk;
        private ImageMemory imageMemory;

        protected ImageMemory LoadPng(Stream input, ImageLoadSkipSections skip)
        {
            ReadHeader(input);

            // Only a bit depth of 8 keeps 8 bits per pixel; every other depth is stored as 16.
            var bitsPerPixel = (ImageMemoryDepth)(headerChunk.BitDepth == 8 ? 8 : 16); 
            imageMemory = new ImageMemory(headerChunk.Width, headerChunk.Height, bitsPerPixel);
            // Relies on headerChunk set by ReadHeader, and continues reading the input from where
            // the header search stopped.
            ReadIntoBitmapBits(imageMemory, input);

            if ((skip & ImageLoadSkipSections.Hash) == 0)
                imageMemory.ComputeHash();
            return imageMemory;
        }

        protected ImageMemory ImageMemory
        {
            get
            { return imageMemory; }
        }

        void ReadHeader(Stream input)
        {
            ReadSignature(input);
            Stream headerStream = FindChunkStream(input, "IHDR");
            headerChunk = new HeaderChunk();
            headerChunk.Read(headerStream);
        }

        protected virtual void ReadSignature(Stream input)
        {
           Signature.Read(input);
        }

        void ReadIntoBitmapBits(ImageMemory imageMemory, Stream input)
        {
            var filter = new Filter(imageMemory);
            var scanLine = new ScanLine(headerChunk.Width, imageMemory.BytesPerPixel);
            using (Stream scanLineStream = ScanlineStream(input))
            {
                for (int line = 0; line < headerChunk.Height; line++)
                {
                    ReadScanLine(scanLine, scanLineStream);
                    filter.ReconstituteLine(scanLine, line);
                }
            }
        }

        protected virtual void ReadScanLine(ScanLine scanLine, Stream scanLineStream)
        {
            scanLine.Read(scanLineStream);
            // PNG stores 16-bit samples most significant byte first, so each line's byte order is
            // swapped after reading.
            scanLine.SwapByteOrder();
        }

        System.Collections.Generic.IEnumerable<Stream> DataChunkStreams(Stream input)
        {
            Stream stream;
            // Yields IDAT chunks lazily, one search per request, until FindChunkStream returns
            // null after IEND.
            while ((stream = FindChunkStream(input, "IDAT")) != null)
                yield return stream;
        }

        Stream ScanlineStream(Stream input)
        {
            const string errorMessage = "InvalidCompression";

            var concatenatedStream = new ReadConcatenatedStream(DataChunkStreams(input));
            int data0 = concatenatedStream.ReadByte();
            int data1 = concatenatedStream.ReadByte();

            // E.g. header bytes 0x78 0x9C: method 8, window exponent 7+8 = 15, and 0x789C = 30876
            // = 31*996, so the check passes.
            int cm = data0 & 0x0F, // Compression Method
                cinfo = data0 / 16 + 8, // Compression Info
                validCheckBits = (data0 * 0x0100 + data1) % 31; // Valid Check Bits

            if (cm != 8 || cinfo > 15 || validCheckBits != 0)
                throw new ImageLoadException(errorMessage);

            // DeflateStream takes raw deflate data, which is why the two zlib header bytes are
            // consumed above first.
            return new DeflateStream(concatenatedStream, CompressionMode.Decompress);
        }

        Stream FindChunkStream(Stream input, string name)
        {
            var chunkIntro = new ChunkIntro();
            do
            {
                chunkIntro.Read(input);

                if (chunkIntro.Name == name)
                    return new ReadChunkStream(input, chunkIntro);
  
                // Any chunk not sought, IEND included, is handed on before the loop tests for
                // IEND.
                ProcessUnrecognizedChunk(input, chunkIntro);

            } while (chunkIntro.Name != "IEND");

            // Reached only after IEND, which ends the IDAT enumeration.
            return null;
        }

        protected virtual void ProcessUnrecognizedChunk(Stream input, ChunkIntro header)
        {
            SkipChunk(input, header);
        }

        static void SkipChunk(Stream input, ChunkIntro header)
        {
            // Skips the chunk data plus the 4-byte CRC that follows every PNG chunk.
            input.Seek(header.DataLength + 4, SeekOrigin.Current);
        }
    }
}
