/*
 * Holds one PNG scan line as raw bytes: a leading filter-type byte followed by pixels *
 * bytesPerPixel data bytes. Bytes are addressed by ScanLineByteLocator, and reading and writing
 * move the whole buffer at once. Helpers count distinct byte values and swap the byte order of
 * 16-bit samples.
 */
using System.IO;

namespace CALTADEX.ImageKit.Internal.Png {
    public class ScanLine {

        private const int filterBytesPerScanLine = 1;
        private readonly byte[] scanBytes;
        private readonly int bytesPerPixel;

        public ScanLine(int pixels, int bytesPerPixel) {
            // Example: 100 pixels at 2 bytes each need 201 bytes.
            scanBytes = new byte[pixels * bytesPerPixel + filterBytesPerScanLine];

            this.bytesPerPixel = bytesPerPixel;
        }

        public void SetByte(ScanLineByteLocator locator, byte value) {
            // Index = X * bytesPerPixel + ByteIndex + 1; at 2 bytes per pixel, pixel 3, byte 1
            // lands at index 8.
            scanBytes[locator.X * bytesPerPixel + locator.ByteIndex + filterBytesPerScanLine] = value;
        }

        public byte GetByte(ScanLineByteLocator locator) {
            return scanBytes[locator.X * bytesPerPixel + locator.ByteIndex + filterBytesPerScanLine];
        }

        public void Read(Stream stream) {

            // Fails unless the whole buffer, filter byte included, is filled.
            int read = CalibrationTable.ReadBlock(stream, scanBytes);

            if (read != scanBytes.Length) {
                throw new ImageLoadException("IncompleteScanLines");
            }
        }

        public void Write(Stream stream) {
            stream.Write(scanBytes, 0, scanBytes.Length);
        }

        public FilterType FilterType {
            get {
                return (FilterType)scanBytes[0];
            }
            set {
                scanBytes[0] = (byte)value;
            }
        }

        /// <summary>
        /// Counts distinct byte values including the filter byte, so the result is between 1 and
        /// 256.
        /// </summary>
        public int UniqueValues {
            get {
                bool[] values = new bool[256];

                foreach (byte value in scanBytes) {
                    values[value] = true;
                }

                int ret = 0;

                for (int i = 0, n = values.Length; i < n; i++) {
                    if (values[i]) {
                        ret++;
                    }
                }

                return ret;
            }
        }

        // if the pixels are 16 bits, swap each byte, keeping the filter
        public void SwapByteOrder() {

            // Only 2-byte pixels are swapped; other widths leave the buffer unchanged. Starting at
            // index 1 keeps the filter byte out of the pairs.
            if (bytesPerPixel == 2) {
                for (int i = filterBytesPerScanLine; i < scanBytes.Length; i += 2) {

                    byte temp = scanBytes[i];
                    scanBytes[i] = scanBytes[i + 1];
                    scanBytes[i + 1] = temp;
                }
            }
        }
    }
}
