using System;

namespace CALTADEX.ImageKit.Internal.Png {
    // The PNG row filters over an image's bytes, in the image's own byte order. FilterLine picks,
    // for one row, the filter whose output has the fewest distinct byte values; ReconstituteLine
    // undoes a row's filter into the image, whose rows above are already reconstituted.
    public class Filter {

        private readonly ImageMemory image;

        public Filter(ImageMemory image) {
            this.image = image;
        }

        public ScanLine FilterLine(int y) {

            ScanLine best = null;

            foreach (FilterType type in Enum.GetValues(typeof(FilterType))) {

                var line = new ScanLine(image.Width, image.BytesPerPixel) { FilterType = type };

                ForEachByte(y, locator => line.SetByte(locator.ScanLineByteLocator,
                    (byte)(Byte(locator) - Predict(type, locator))));

                if (best == null || line.UniqueValues < best.UniqueValues) {
                    best = line;
                }
            }
            return best;
        }

        public void ReconstituteLine(ScanLine scanLine, int line) {

            FilterType type = scanLine.FilterType;

            if (type < FilterType.None || type > FilterType.Paeth) {
                throw new ImageLoadException("CorruptData");
            }

            ForEachByte(line, locator => image.SetPixelByte(locator.X, locator.Y, locator.ByteIndex,
                (byte)(scanLine.GetByte(locator.ScanLineByteLocator) + Predict(type, locator))));
        }

        private void ForEachByte(int y, Action<ImageByteLocator> action) {
            for (int x = 0; x < image.Width; x++) {
                for (int byteIndex = 0; byteIndex < image.BytesPerPixel; byteIndex++) {
                    action(new ImageByteLocator(x, y, byteIndex));
                }
            }
        }

        private int Byte(ImageByteLocator locator) {
            if (locator.X < 0 || locator.Y < 0) {
                return 0;
            }
            return image.GetPixelByte(locator.X, locator.Y, locator.ByteIndex);
        }

        private int Predict(FilterType type, ImageByteLocator locator) {

            int left = Byte(locator.ToLeft), above = Byte(locator.Above);

            switch (type) {
                case FilterType.Sub:
                    return left;
                case FilterType.Up:
                    return above;
                case FilterType.Average:
                    return (left + above) / 2;
                case FilterType.Paeth:
                    return Paeth(left, above, Byte(locator.AboveLeft));
                default:
                    return 0;
            }
        }

        private static int Paeth(int left, int above, int aboveLeft) {

            int estimate = left + above - aboveLeft;
            int toLeft = Math.Abs(estimate - left);
            int toAbove = Math.Abs(estimate - above);
            int toAboveLeft = Math.Abs(estimate - aboveLeft);

            if (toLeft <= toAbove && toLeft <= toAboveLeft) {
                return left;
            }
            return toAbove <= toAboveLeft ? above : aboveLeft;
        }
    }
}
