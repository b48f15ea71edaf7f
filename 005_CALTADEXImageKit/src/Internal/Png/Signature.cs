/*
 * Writes and checks the fixed eight-byte PNG file signature at the stream's current position.
 */
using System.IO;

namespace CALTADEX.ImageKit.Internal.Png {
    public abstract class Signature {

        private static readonly byte[] signatureBytes = { 137, 80, 78, 71, 13, 10, 26, 10 };

        public static void Write(Stream stream) {

            stream.Write(signatureBytes, 0, signatureBytes.Length);
        }

        public static void Read(Stream stream) {

            byte[] bytes = new byte[signatureBytes.Length];

            int read = stream.Read(bytes, 0, bytes.Length);

            // One Read returning fewer than eight bytes counts as missing, even if more data would
            // follow.
            if (read != signatureBytes.Length) {
                throw new ImageLoadException("MissingSignature");
            }

            for (int i = 0; i < read; i++) {

                if (bytes[i] != signatureBytes[i]) {
                    throw new ImageLoadException("InvalidSignature");
                }
            }
        }
    }
}
