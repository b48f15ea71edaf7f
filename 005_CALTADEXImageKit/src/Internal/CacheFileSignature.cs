/*
 * Writes and checks the eight-byte signature that opens a cache file. Reading fails with
 * MissingSignature on a short read and with InvalidSignature on a mismatch.
 */
using System.IO;
using CALTADEX.ImageKit.Properties;

namespace CALTADEX.ImageKit.Internal
{
    public abstract class CacheFileSignature
    {
        public static void Write(Stream stream)
        {
            stream.Write(signatureBytes, 0, signatureBytes.Length);
        }

        public static void Read(Stream stream)
        {
            var buffer = new byte[signatureBytes.Length];
            // Only one Read call is made, so a stream that returns fewer than eight bytes at once
            // raises MissingSignature.
            var bytesRead = stream.Read(buffer, 0, buffer.Length);
            if (bytesRead != signatureBytes.Length)
            {
                throw new ImageLoadException("MissingSignature");
            }

            for (int i = 0; i < bytesRead; i++)
            {
                if (buffer[i] != signatureBytes[i])
                {
                    throw new ImageLoadException("InvalidSignature");
                }
            }
        }

        static readonly byte[] signatureBytes = { (byte)'N', (byte)'L', (byte)'D', (byte)'G', 13, 10, 26, 10 };
    }
}
