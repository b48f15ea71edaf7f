using System.IO;
using CALTADEX.ImageKit;
using CALTADEX.ImageKit.Internal;
using Xunit;

namespace Tests
{
    public class ImageKitTests
    {
        static ImageMemory Gradient(ImageMemoryDepth depth)
        {
            var image = new ImageMemory(7, 5, depth);
            for (int y = 0; y < image.Height; y++)
                for (int x = 0; x < image.Width; x++)
                    image.SetPixelValueXY((ushort)((x * 37 + y * 11) % (image.MaximumPossiblePixelValue + 1)), x, y);
            return image;
        }

        static void AssertSamePixels(ImageMemory expected, ImageMemory actual, int tolerance = 0)
        {
            Assert.Equal(expected.Size, actual.Size);
            for (int y = 0; y < expected.Height; y++)
                for (int x = 0; x < expected.Width; x++)
                    Assert.InRange(actual.GetPixelValueUncheckedS(x, y) - expected.GetPixelValueUncheckedS(x, y), -tolerance, tolerance);
        }

        static string TempFile(string extension) => Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);

        [Fact]
        public void WrittenTiffReadsBackEqual()
        {
            var image = Gradient(ImageMemoryDepth.EightBit);
            var path = TempFile(".tif");
            ImageIO.write(image, path);
            AssertSamePixels(image, ImageIO.read(path));
            File.Delete(path);
        }

        [Fact]
        public void WrittenPngReadsBackEqual()
        {
            var image = Gradient(ImageMemoryDepth.EightBit);
            var path = TempFile(".png");
            ImageIO.write(image, path);
            // PNG files are read through GDI+, whose greyscale conversion may round a value down.
            AssertSamePixels(image, ImageIO.read(path), 1);
            using (var stream = File.OpenRead(path))
                AssertSamePixels(image, PngReader.Read(stream, ImageLoadSkipSections.None));
            File.Delete(path);
        }
    }
}
