/*
 * Writes an image to a stream as PNG in a fixed order: signature, header chunk, one image-data
 * chunk, end chunk, then a flush. The image data is produced row by row: each row is filtered,
 * byte-swapped and written into a level-1 deflate stream. That stream fills an in-memory buffer,
 * because the data chunk's intro needs the compressed length before any of its bytes can be
 * written.
 */
using System.IO;
using System.Runtime.CompilerServices;
using CALTADEX.ImageKit.Internal.Png;
using ICSharpCode.SharpZipLib.Zip.Compression;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace CALTADEX.ImageKit
{
    public static class PngWriter
    {
        public static void Write(ImageMemory imageMemory, Stream stream)
        {
            WriteSignature(stream);
            WriteHeader(imageMemory, stream);
            WriteData(imageMemory, stream);
            WriteEnd(imageMemory, stream);
            stream.Flush();
        }

        //// png chunk data
        static void WriteData(ImageMemory imageMemory, Stream stream)
        {
            // Compressed output is gathered here first so that its exact length is known when the
            // IDAT chunk intro is built.
            var resultByteStream = new MemoryStream();
            // http://zlib.net/zlib_tech.html
            // http://www.codeproject.com/Articles/90352/NET-Framework-4-Ultimate-zlib-Wrapper
            // http://zlib.net/ 
            // use 1 for dips which should get bigger. use 9 for big images which may get smaller.
            // predictors become less important or even impossible with higher level
            // http://www.w3.org/TR/PNG/
            var deflater = new Deflater(1, false);
            var deflateStream = new DeflaterOutputStream(resultByteStream, deflater);
            WriteImageData(imageMemory, deflateStream);
            // Finish pushes the deflater's remaining output into resultByteStream; without it the
            // length read below would be short and the data truncated.
            deflateStream.Finish();
            deflateStream.Flush();
            // The length is taken before Close, while resultByteStream is still open.
            var datalength = (int)resultByteStream.Length;
            deflateStream.Close();
            // GetBuffer returns the whole internal array, which can be longer than the data, so
            // only datalength bytes are written from it.
            var buffer = resultByteStream.GetBuffer();

            var dataChunkHeader = new ChunkIntro("IDAT", datalength);
            using (var imageDataStream = new WriteChunkStream(stream, dataChunkHeader))
            {
                imageDataStream.Write(buffer, 0, datalength);
                resultByteStream.Close();
                imageDataStream.Flush();
            }
        }

        static void WriteImageData(ImageMemory imageMemory, Stream deflateStream)
        {
            for (int y = 0; y < imageMemory.Height; y++)
            {
                WriteScanlineData(imageMemory, deflateStream, y);
            }
        }

        static void WriteScanlineData(ImageMemory imageMemory, Stream deflateStream, int y)
        {
            // A fresh Filter is built for every row from the same image.
            Filter filter = new Filter(imageMemory);
            ScanLine scanLine = filter.FilterLine(y);
            WriteScanLine(imageMemory, scanLine, deflateStream);
        }

        static void WriteScanLine(ImageMemory imageMemory, ScanLine scanLine, Stream stream)
        {
            // The row's byte order is swapped before writing because PNG stores multi-byte samples
            // most significant byte first.
            scanLine.SwapByteOrder();
            scanLine.Write(stream);
        }

        //// png chunks
        static void WriteEnd(ImageMemory imageMemory, Stream stream)
        {
            EndChunk endChunk = new EndChunk();
            var wr = new WriteChunkStream(stream, endChunk.Introduction);
            endChunk.Write(wr);
            wr.Flush();
        }

        static void WriteHeader(ImageMemory imageMemory, Stream stream)
        {
            HeaderChunk headerChunk = new HeaderChunk();
            headerChunk.Width = imageMemory.Width;
            headerChunk.Height = imageMemory.Height;
            // The image depth is written as the PNG bit depth, so it must fit in a byte.
            headerChunk.BitDepth = (byte)imageMemory.Depth;
            var wr = new WriteChunkStream(stream, headerChunk.Introduction);
            headerChunk.Write(wr);
            wr.Flush();
        }

        static void WriteSignature(Stream stream)
        {
            Signature.Write(stream);
        }
    }
}
