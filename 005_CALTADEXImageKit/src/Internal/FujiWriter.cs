/*
 * Saves an image in Fuji form as an ASCII text header plus a raw pixel stream. The header object
 * must already be in the image's tags, as FujiReader leaves it. Its software, key and hash fields
 * are refreshed from the current tags before it is written. Eight-bit images are written as raw
 * bytes, and wider ones as big-endian 16-bit values.
 */
using System;
using System.IO;
using System.Text;
using CALTADEX.ImageKit.Internal.Fuji;

namespace CALTADEX.ImageKit.Internal
{
    /// <summary>
    /// Responsible for saving images to Fuji format.
    /// </summary>
    public static class FujiWriter
    {
        /// <summary>
        /// Writes the header.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="stream">The stream.</param>
        public static void WriteHeader(ImageMemoryX<UInt16> image, Stream stream)
        {
            // Without the header tag there is nothing to write, so saving stops with an
            // ImageSaveException.
            object wrapper = image.Tags.Get<FujiFileHeader>(CustomTags.FujiFileHeader);

            if (wrapper == null)
            {
                throw new ImageSaveException("NoFujiHeaderInformation");
            }
            
            // Disposing the StreamWriter flushes and closes the header stream, so the caller
            // cannot reuse that stream after this call.
            using (StreamWriter streamWriter = new StreamWriter(stream, Encoding.ASCII))
            {
                FujiFileHeader fujiFileHeader = (FujiFileHeader)wrapper;
                // The tag values overwrite the stored header fields, null included, so edits to
                // these tags reach the saved header.
                fujiFileHeader.Software = image.Tags.Get(CustomTags.Software);
                fujiFileHeader.OriginalImageKey = image.Tags.Get(CustomTags.OriginalImageKey);
                fujiFileHeader.OriginalImageHash = image.Tags.Get(CustomTags.OriginalImageHash);

                fujiFileHeader.WriteFujiHeader(streamWriter, image.Size);
            }
        }

        /// <summary>
        /// Writes the specified image.
        /// </summary>
        /// <param name="image">The image.</param>
        /// <param name="headerStream">The header stream.</param>
        /// <param name="imageStream">The image stream.</param>
        public static void Write(ImageMemory image, Stream headerStream, Stream imageStream)
        {
            WriteHeader(image, headerStream);
            if (image.Depth == ImageMemoryDepth.EightBit)
            {
                image.WriteImageBytes(imageStream);
                return;
            }
            WriteWordImageData(image, imageStream);
        }

        /// <summary>
        /// Pixels go out row by row, two bytes each with the high byte first, which is the order
        /// FujiReader reads them in.
        /// </summary>
        private static void WriteWordImageData(ImageMemory image, Stream imageStream)
        {
            byte[] bytesTmp = new byte[2];
            int rows = image.Height;
            int columns = image.Width;

            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < columns; col++)
                {
                    var pixelValue = image.GetPixelValueUncheckedS(col, row);
                    ByteOrdering.Motorola.ToBytes(pixelValue, bytesTmp);
                    imageStream.Write(bytesTmp, 0, 2);
                }
            }
        }
    }
}
