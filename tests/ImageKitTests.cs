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
    
        [Fact]
        public void RotatingClockwiseMovesPixelsAndAnticlockwiseRestoresThem()
        {
            var image = Gradient(ImageMemoryDepth.SixteenBit);
            var rotated = new ImageTransformRotate90Clockwise().CreateTransformed(image);
            Assert.Equal(image.Height, rotated.Width);
            Assert.Equal(image.Width, rotated.Height);
            for (int y = 0; y < rotated.Height; y++)
                for (int x = 0; x < rotated.Width; x++)
                    Assert.Equal(image.GetPixelValueUncheckedS(y, image.Height - 1 - x), rotated.GetPixelValueUncheckedS(x, y));
            AssertSamePixels(image, new ImageTransformRotate90Anticlockwise().CreateTransformed(rotated));
        }

        [Fact]
        public void TagsAreKeptThroughTiffSaveAndLoad()
        {
            var image = Gradient(ImageMemoryDepth.SixteenBit);
            image.Tags.Add(CustomTags.Software, "imaging test");
            image.Tags.Add(CustomTags.ResolutionUnit, ResolutionUnit.Inch);
            image.Tags.Add(CustomTags.HorizontalResolution, new RationalNumber(300, 1));
            var loaded = ImageIO.read(ImageIO.write(image));
            AssertSamePixels(image, loaded);
            Assert.Equal("imaging test", loaded.Tags.Get(CustomTags.Software));
            Assert.Equal(300, loaded.Tags.Get(CustomTags.HorizontalResolution).DecimalValue);
            Assert.Equal(ResolutionUnit.Inch, loaded.Tags.Get(CustomTags.ResolutionUnit));
        }

        [Fact]
        public void HistogramCountsEveryPixel()
        {
            var image = Gradient(ImageMemoryDepth.EightBit);
            var histogram = new Histogram(image);
            Assert.Equal(image.Width * image.Height, histogram.PixelsRecorded);
            Assert.Equal(0, histogram.LowestPixelValue);
            Assert.Equal(6 * 37 + 3 * 11, histogram.HighestPixelValue);
            Assert.Equal(1, histogram.GetCountForIndex(6 * 37 + 3 * 11));
        }

        [Fact]
        public void CacheFileSignatureMustMatchInFull()
        {
            var signature = new MemoryStream();
            CacheFileSignature.Write(signature);
            var bytes = signature.ToArray();
            CacheFileSignature.Read(new MemoryStream(bytes));
            bytes[0] ^= 1;
            Assert.Throws<ImageLoadException>(() => CacheFileSignature.Read(new MemoryStream(bytes)));
            Assert.Throws<ImageLoadException>(() => CacheFileSignature.Read(new MemoryStream(new byte[3])));
        }

        [Fact]
        public void MultiplexWritesOneTiffPerChannelAndWillNotOverwriteUnasked()
        {
            var dir = Directory.CreateDirectory(TempFile(""));
            var dest = Path.Combine(dir.FullName, "scan.md");
            var channels = new[] { Gradient(ImageMemoryDepth.EightBit), Gradient(ImageMemoryDepth.SixteenBit) };
            Assert.True(ImageIO.writeMultiplex(channels, dest, false));
            Assert.Contains("UNSEP_CHANNEL2=scan_2.tif", File.ReadAllText(dest));
            AssertSamePixels(channels[1], ImageIO.read(Path.Combine(dir.FullName, "scan_2.tif")));
            Assert.False(ImageIO.writeMultiplex(channels, dest, false));
            dir.Delete(true);
        }
    }
}
