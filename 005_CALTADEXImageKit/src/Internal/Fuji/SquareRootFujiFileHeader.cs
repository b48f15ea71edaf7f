/*
 * Shared reader and writer for the FLAR and BASR header layouts. Here the size sits in lines
 * prefixed "H,PN=" and "H,RN=", after a block that each subclass handles itself. Reading takes
 * fourteen fixed lines up to and including the comment, then calls ReadFLARvBASRVariableBit for
 * the block. It then skips each prefix and parses the number that follows it. Writing mirrors that
 * order exactly and emits blank lines where reading discards, so the line count is preserved.
 * resX, bpp, sensitivity and latitude are protected because the subclasses' Calibrate uses them.
 */
using System.IO;

namespace CALTADEX.ImageKit.Internal.Fuji {
    internal abstract class SquareRootFujiFileHeader : FujiFileHeader {

        private const string WidthPrefix = "H,PN=";
        private const string HeightPrefix = "H,RN=";

        private string origName;       // line 1
        // line 2 (unused)
        protected uint resX;            // line 3
        private uint resY;              // line 4
        protected uint bpp;             // line 5
        // line 6 (unused)
        // line 7 (unused)
        protected uint sensitivity;     // line 8
        protected uint latitude;        // line 9
        private string dateTime1;       // line 10
        private string dateTime2;       // line 11
        // line 12 (unused)
        private string scannerType;     // line 13
        // line 14 has the [sic- comment

        private uint width;          // line 19
        private uint height;         // line 20
        // lines 21 and 22 has different formats for FLA and BAS, FLAR and BASR

        protected abstract void ReadFLARvBASRVariableBit(TextReader reader);
        protected abstract void WriteFLARvBASRVariableBit(TextWriter writer);

        /// <summary>
        /// The order here must match WriteFujiHeaderData, including the calls into the subclass
        /// block.
        /// </summary>
        protected override void ReadFujiHeaderData(TextReader reader) {

            ReadNextLine(reader, out origName);

            reader.ReadLine();  // 2

            ReadNextLine(reader, out resX);
            ReadNextLine(reader, out resY);
            ReadNextLine(reader, out bpp);

            reader.ReadLine();  // 6
            reader.ReadLine();  // 7

            ReadNextLine(reader, out sensitivity);
            ReadNextLine(reader, out latitude);
            ReadNextLine(reader, out dateTime1);
            ReadNextLine(reader, out dateTime2);

            reader.ReadLine();  // 12
            ReadNextLine(reader, out scannerType);

            string comment;
            ReadNextLine(reader, out comment);
            ParseComment(comment);

            // variable: lines 15-18

            ReadFLARvBASRVariableBit(reader);

            // lines 19 and 20 are specific
            ReadPast(reader, WidthPrefix);
            // At end of input this parses as 0 rather than failing.
            ReadNextLine(reader, out width);

            ReadPast(reader, HeightPrefix);
            ReadNextLine(reader, out height);
        }

        /// <summary>
        /// The size written comes from imageSize, not from the width and height read.
        /// </summary>
        protected override void WriteFujiHeaderData(TextWriter writer, System.Drawing.Size imageSize) {

            writer.WriteLine(origName);
            writer.WriteLine();
            writer.WriteLine(resX);
            writer.WriteLine(resY);
            writer.WriteLine(bpp);
            writer.WriteLine();
            writer.WriteLine();

            writer.WriteLine(sensitivity);
            writer.WriteLine(latitude);
            writer.WriteLine(dateTime1);
            writer.WriteLine(dateTime2);

            writer.WriteLine();
            writer.WriteLine(scannerType);

            string comment = GenerateComment();
            writer.WriteLine(comment);

            // Sits between the comment and the size lines, matching the order used when reading.
            WriteFLARvBASRVariableBit(writer);

            writer.Write(WidthPrefix);
            writer.WriteLine(imageSize.Width);

            writer.Write(HeightPrefix);
            writer.WriteLine(imageSize.Height);
        }

        /// <summary>
        /// Consumes prefix.Length characters without checking them, so the line must start with
        /// exactly that prefix. For "H,PN=2000", five characters are skipped and ReadNextLine then
        /// parses "2000".
        /// </summary>
        private static void ReadPast(TextReader reader, string prefix) {
            for (int i = 0; i < prefix.Length; i += 1) {
                reader.Read();
            }
        }

        public override uint ResolutionX {
            get {
                return resX;
            }
        }

        public override uint ResolutionY {
            get {
                return resY;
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
                return bpp;
            }
        }
    }
}
