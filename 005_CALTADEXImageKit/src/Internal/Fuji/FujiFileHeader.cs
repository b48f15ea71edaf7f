/*
 * Base for the text headers of Fuji image files, which hold one field per line. ReadFujiHeader
 * calls the subclass's ReadFujiHeaderData and then keeps whatever is left in the reader as
 * trailing text. WriteFujiHeader emits the subclass's FileHeaderString line, then the subclass
 * fields, then that trailing text unchanged. The type line is not read here, so the reader must
 * already be past it when ReadFujiHeader is called. Subclasses route their comment line through
 * ParseComment on reading and GenerateComment on writing, which share the software, hash and key
 * fields.
 */
using System;
using System.IO;
using System.Globalization;
using System.Drawing;

namespace CALTADEX.ImageKit.Internal.Fuji {

    internal abstract class FujiFileHeader {

        /// <summary>
        /// Everything after the parsed fields, stored verbatim so writing can reproduce it.
        /// </summary>
        private string trailingLines;
        private string software;
        private string originalImageHash;
        private string originalImageKey;

        public abstract double Calibrate(int raw);

        public abstract uint ResolutionX {
            get;
        }

        public abstract uint ResolutionY {
            get;
        }

        internal abstract uint Width
        {
            get;
        }

        internal abstract uint Height
        {
            get;
        }

        public abstract uint BitsPerPixel {
            get;
        }

        protected abstract void ReadFujiHeaderData(TextReader reader);

        protected abstract void WriteFujiHeaderData(TextWriter writer, Size imageSize);

        protected abstract string FileHeaderString {
            get;
        }

        public void ReadFujiHeader(TextReader reader) {
            ReadFujiHeaderData(reader);
            trailingLines = reader.ReadToEnd();
        }

        public void WriteFujiHeader(TextWriter writer, Size imageSize) {
            writer.WriteLine(FileHeaderString);
            WriteFujiHeaderData(writer, imageSize);
            writer.Write(trailingLines);
        }

        protected static void ReadNextLine(TextReader reader, out string line) {
            line = reader.ReadLine();
        }

        protected static void ReadNextLine(TextReader reader, out uint value) {

            // Parses the line as an invariant-culture double and then casts it, so "300.0" becomes
            // 300 and fractions are truncated. A null line at end of input yields 0, and an
            // unparsable line throws.
            value = (uint)Convert.ToDouble(reader.ReadLine(), CultureInfo.InvariantCulture);
        }

        const string tagStart = "[sic-";
        const string tagEnd = "]";

        private static bool IsValidStringIndex(int n) {
            return -1 < n;
        }

        /// <summary>
        /// Splits the comment at "[sic-". Example: "abc[sic-" followed by 64 characters and "]"
        /// sets software to "abc", the hash to the first 32 characters and the key to the last 32.
        /// With no closing bracket, or with data that is not exactly 64 characters, only software
        /// is set.
        /// </summary>
        protected void ParseComment(string comment) {

            int startIndex = comment.IndexOf(tagStart, StringComparison.Ordinal);

            if (IsValidStringIndex(startIndex)) {

                software = comment.Substring(0, startIndex);

                int endIndex = comment.IndexOf(tagEnd, startIndex, StringComparison.Ordinal);

                if (IsValidStringIndex(endIndex)) {

                    int dataStartIndex = startIndex + tagStart.Length;
                    int dataLength = endIndex - dataStartIndex;

                    if ((32 + 32) == dataLength) {

                        originalImageHash = comment.Substring(dataStartIndex, 32);
                        originalImageKey = comment.Substring(dataStartIndex + 32, 32);
                    }
                }
            } else {
                software = comment;
            }
        }

        /// <summary>
        /// Always appends the tag, even when hash and key are null, which concatenate as empty. A
        /// comment read without a tag is therefore written back as the software text followed by
        /// "[sic-]".
        /// </summary>
        protected string GenerateComment() {
            return software + tagStart + originalImageHash + originalImageKey + tagEnd;
        }

        public string OriginalImageHash {
            get {
                return originalImageHash;
            }
            set {
                originalImageHash = value;
            }
        }

        public string OriginalImageKey {
            get {
                return originalImageKey;
            }
            set {
                originalImageKey = value;
            }
        }

        public string Software {
            get {
                return software;
            }
            set {
                software = value;
            }
        }
    }
}
