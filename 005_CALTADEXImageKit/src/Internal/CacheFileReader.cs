/*
 * Reads the cache-file format, which uses PNG's chunk layout with its own signature. Rows are read
 * without the byte swap that PngWriter applies, and an extra clBR chunk restores the image's
 * calibration table.
 */
using System.IO;
using CALTADEX.ImageKit.Internal.Png;

namespace CALTADEX.ImageKit.Internal
{
    public class CacheFileReader : PngReader
    {
        public static ImageMemory Read(Stream imageStream, ImageLoadSkipSections skip)
        {
            var reader = new CacheFileReader();
            return reader.LoadPng(imageStream, skip);
        }

        protected override void ReadSignature(Stream input)
        {
            CacheFileSignature.Read(input);
        }

        protected override void ReadScanLine(ScanLine scanLine, Stream scanLineStream)
        {
            // Rows are read as stored, with no byte-order swap.
            scanLine.Read(scanLineStream);
        }

        protected override void ProcessUnrecognizedChunk(Stream input, ChunkIntro header)
        {
            // A clBR chunk, read through a stream bounded by its header, replaces the image's
            // calibration; every other unknown chunk goes to the base reader.
            if (header.Name == "clBR")
            {
                var chunk = new CalibrationChunk();
                chunk.Read(new ReadChunkStream(input, header));
                ImageMemory.Calibration = chunk.Calibration;
            }
            else
            {
                base.ProcessUnrecognizedChunk(input, header);
            }
        }
    }
}
