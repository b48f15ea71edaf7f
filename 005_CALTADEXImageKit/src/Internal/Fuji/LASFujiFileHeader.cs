/*
 * Reads and writes the header of files whose type line is "CCD_IMAGE_FILE". It keeps only the
 * name, bit depth, size, two date fields, reader type and comment, and discards the other lines.
 * It applies no calibration: Calibrate returns the raw value and both resolutions are reported as
 * 1. Writing emits as many lines as reading consumes, with each discarded line written back empty.
 */
using System.IO;
using System.Drawing;

namespace CALTADEX.ImageKit.Internal.Fuji {
    internal class LASFujiFileHeader : FujiFileHeader {

        private const string LasImageHeader = "CCD_IMAGE_FILE";

        private string origName;
        // int 3 (unused)
        // int 4 (unused)
        // int 5 (unused)
        private uint grad;
        private uint width;
        private uint height;
        // int 10 (unused)
        // int 12 (unused)
        // int 12a has some definition
        // char 12b
        // char 12c
        private uint dateTime2;
        private string dateTime1;
        // char 13
        // int 15 (unused)
        // char 16 (unused)
        private string readerType;
        // char 18
        // char 18b

        public static bool IsCorrectType(string fileHeader) {
            return LasImageHeader == fileHeader;
        }

        /// <summary>
        /// Field order must match WriteFujiHeaderData line for line. Skipped lines are thrown away,
        /// so their content is lost when the header is rewritten.
        /// </summary>
        protected override void ReadFujiHeaderData(TextReader reader) {

            ReadNextLine(reader, out origName);

            reader.ReadLine();  // 3
            reader.ReadLine();  // 4
            reader.ReadLine();  // 5

            ReadNextLine(reader, out grad);
            ReadNextLine(reader, out width);
            ReadNextLine(reader, out height);

            reader.ReadLine();  // 10
            reader.ReadLine();  // 12

            ReadNextLine(reader, out dateTime1);
            // Parsed as a number, so a non-numeric line here throws during reading.
            ReadNextLine(reader, out dateTime2);

            reader.ReadLine();  // 15
            ReadNextLine(reader, out readerType);

            string comment;
            ReadNextLine(reader, out comment);
            ParseComment(comment);
        }

        protected override string FileHeaderString {
            get {
                return LasImageHeader;
            }
        }

        /// <summary>
        /// Width and height come from imageSize rather than the values read, so the header follows
        /// the image actually written.
        /// </summary>
        protected override void WriteFujiHeaderData(TextWriter writer, Size imageSize) {

            writer.WriteLine(origName);
            writer.WriteLine();
            writer.WriteLine();
            writer.WriteLine();
            writer.WriteLine(grad);

            writer.WriteLine(imageSize.Width);
            writer.WriteLine(imageSize.Height);

            writer.WriteLine();
            writer.WriteLine();

            writer.WriteLine(dateTime1);
            writer.WriteLine(dateTime2);

            writer.WriteLine();
            writer.WriteLine(readerType);

            string comment = GenerateComment();
            writer.WriteLine(comment);
        }

        /// <summary>
        /// Fixed at 1 because no resolution is read from this header.
        /// </summary>
        public override uint ResolutionX {
            get {
                return 1;
            }
        }

        public override uint ResolutionY {
            get {
                return 1;
            }
        }

        internal override uint Width
        {
            get
            {
                return width;
            }
        }

        internal override uint Height
        {
            get
            {
                return height;
            }
        }

        public override uint BitsPerPixel {
            get {
                return grad;
            }
        }

        /// <summary>
        /// Identity: a raw value of 1000 calibrates to 1000.0.
        /// </summary>
        public override double Calibrate(int raw) {
            return raw;
        }
    }
}
