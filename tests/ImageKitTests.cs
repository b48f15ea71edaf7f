using System.IO;
using System.Linq;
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
        public void ReadmeExampleRotatesAnImageFile()
        {
            var original = Gradient(ImageMemoryDepth.EightBit);
            var dir = Directory.CreateDirectory(TempFile(""));
            ImageIO.write(original, Path.Combine(dir.FullName, "gel.tif"));
            Directory.SetCurrentDirectory(dir.FullName);

            // The README's example:
            var image = ImageIO.read("gel.tif");
            var rotated = new ImageTransformRotate90Clockwise().CreateTransformed(image);
            ImageIO.write(rotated, "gel-rotated.png");

            var written = ImageIO.read("gel-rotated.png");
            Assert.Equal(original.Height, written.Width);
            Assert.Equal(original.Width, written.Height);
            for (int y = 0; y < written.Height; y++)
                for (int x = 0; x < written.Width; x++)
                    Assert.InRange(written.GetPixelValueUncheckedS(x, y) - original.GetPixelValueUncheckedS(y, original.Height - 1 - x), -1, 0);
            AssertSamePixels(original, new ImageTransformRotate90Anticlockwise().CreateTransformed(rotated));
            AssertSamePixels(rotated, Nipl.Rotate90CW(image));
            AssertSamePixels(image, Nipl.Rotate90CCW(rotated));
            Directory.SetCurrentDirectory(Path.GetTempPath());
            dir.Delete(true);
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
            Assert.Equal(-3.5, new RationalNumber(-3.5).DecimalValue);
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
            var added = new Histogram(255);
            foreach (var pixel in image.Intensities)
                added.Add(pixel);
            Assert.Equal(added.ValueForVolumePercentile(50, -1), histogram.ValueForVolumePercentile(50, -1));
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
    
        [Fact]
        public void LabScanLinearCalibrationFitsItsSamplePoints()
        {
            var calibration = new LabScanCalibration(8);
            var points = new System.Collections.Generic.List<CIntensityCalibrationSamplePoint>();
            foreach (var raw in new[] { 10, 100, 200 })
                points.Add(new CIntensityCalibrationSamplePoint { m_rawValue = raw, m_calibValue = 2 * raw + 1 });
            calibration.AddSamplePoints(points);
            calibration.AddSamplePoints(calibration.GetSamplePoints());
            var table = calibration.CreateCalibrationTable(256);
            Assert.Equal(101, table.Calibrate(50), 3);
            Assert.Equal(301, table.Calibrate(150), 3);

            calibration.CreateTagCurveParams();
            calibration.CreateTagCurvePoints();
            var loaded = new LabScanCalibration(calibration.IntensityCalParametersArray, calibration.IntensityCalCurvePointsArray, 8);
            loaded.CreateTagCurveParams();
            const int pointsAreUnlocked = 0x20;
            Assert.Equal(calibration.IntensityCalParametersArray[2] & pointsAreUnlocked, loaded.IntensityCalParametersArray[2] & pointsAreUnlocked);
        }

        [Fact]
        public void CalibrationTableInvertsAndKeepsItsLevelsThroughSaveAndLoad()
        {
            var table = new CalibrationTable(3);
            table.SetLevel(1, 2);
            table.SetLevel(2, 5);
            table.PixelValuesInverted();
            var stream = new MemoryStream();
            table.WriteCalibrationTable(stream);
            stream.Position = 0;
            var loaded = CalibrationTable.ReadCalibrationTable(stream);
            Assert.Equal(new[] { 0.0, 3, 5 }, new[] { loaded.Calibrate(0), loaded.Calibrate(1), loaded.Calibrate(2) });
        }

        [Fact]
        public void FalseColourBlendsBetweenNotches()
        {
            var map = FalseColorMapper.mapFromDisplaySettings(colorSpectrum_t.simple(new Colori(255, 0, 0, 0), new Colori(255, 200, 100, 0)));
            var middle = map(0.5);
            Assert.Equal(new Colori(255, 100, 50, 0), middle);
            Assert.Equal(Coloris.magenta, map(-0.1));
            Assert.Equal(colorSpectrum_t.simple(Coloris.black, Coloris.cyan), colorSpectrum_t.simple(Coloris.black, Coloris.cyan));
            Assert.NotEqual(colorSpectrum_t.def, colorSpectrum_t.simple(Coloris.black, Coloris.cyan));
            Assert.Equal(default(imageComponent_t).GetHashCode(), new imageComponent_t().GetHashCode());
            Assert.Equal(default(imageComponent_t), new imageComponent_t());
        }
    
        [Fact]
        public void CacheFilesReadAsPngWithTheirOwnSignature()
        {
            var image = Gradient(ImageMemoryDepth.EightBit);
            var stream = new MemoryStream();
            PngWriter.Write(image, stream);
            var bytes = stream.ToArray();
            var signature = new MemoryStream();
            CacheFileSignature.Write(signature);
            signature.ToArray().CopyTo(bytes, 0);
            AssertSamePixels(image, ImageIO.read(new MemoryStream(bytes), ".2DF"));
        }

        [Fact]
        public void GdiFormatsReadAsGrey()
        {
            var path = TempFile(".bmp");
            using (var bitmap = new System.Drawing.Bitmap(3, 2))
            {
                bitmap.SetPixel(1, 1, System.Drawing.Color.FromArgb(200, 200, 200));
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Bmp);
            }
            var image = ImageIO.read(path);
            File.Delete(path);
            Assert.Equal(new System.Drawing.Size(3, 2), image.Size);
            Assert.InRange(image.GetPixelValueUncheckedS(1, 1), 199, 200);
            Assert.Equal(0, image.GetPixelValueUncheckedS(0, 0));
        }

        [Fact]
        public void MedianFilterRemovesASpike()
        {
            var image = new ImageMemory(9, 9, ImageMemoryDepth.EightBit);
            Nipl.Set(image, (byte)10);
            image.SetPixelValueXY(250, 4, 4);
            var filtered = new ImageMemory(9, 9, ImageMemoryDepth.EightBit);
            Nipl.MedianFilter(image, filtered, 5, 5, 2, 2);
            Assert.Equal(10, filtered.GetPixelValueUncheckedS(4, 4));

            var blur = new double[9];
            for (int i = 0; i < 9; i++) blur[i] = 1.0 / 9;
            var blurred = new ImageMemory(9, 9, ImageMemoryDepth.EightBit);
            Nipl.Convolve(1, image, blurred, blur);
            Nipl.Convolve(1, image, image, blur);
            AssertSamePixels(blurred, image);
        }

        [Fact]
        public void BilinearResizeKeepsAnEvenImageEven()
        {
            var image = new ImageMemory(10, 10, ImageMemoryDepth.SixteenBit);
            Nipl.Set(image, (ushort)1000);
            var larger = new ImageMemory(25, 17, ImageMemoryDepth.SixteenBit);
            Nipl.ResizeFit(image, larger, Interpolation.Bilinear);
            for (int y = 0; y < larger.Height; y++)
                for (int x = 0; x < larger.Width; x++)
                    Assert.Equal(1000, larger.GetPixelValueUncheckedS(x, y));

            var source = Gradient(ImageMemoryDepth.SixteenBit);
            var corners = new[] { new PointDouble(0, 0), new PointDouble(6, 0), new PointDouble(6, 4), new PointDouble(0, 4) };
            var warped = new ImageMemory(7, 5, ImageMemoryDepth.SixteenBit);
            Nipl.WarpBilinear(source, warped, new Quadrilateral(corners), new System.Drawing.Rectangle(0, 0, 6, 4), Interpolation.NearestNeighbor);
            AssertSamePixels(source, warped);
        }

        [Fact]
        public void FloodFillStopsAtABoundary()
        {
            var image = new ImageMemory8(6, 5);
            for (int y = 0; y < 5; y++) image.SetPixelValueXY(9, 3, y);
            ImageMemoryDrawing.Fill(image, 0, 0, 7);
            Assert.Equal(7, image.GetPixelValueUncheckedS(2, 4));
            Assert.Equal(9, image.GetPixelValueUncheckedS(3, 2));
            Assert.Equal(0, image.GetPixelValueUncheckedS(4, 0));
            Assert.Equal(0, ImageMemoryDrawing.FillWithin(image, 2, 4, 5, System.Drawing.Rectangle.Empty).Left);
        }
    
        [Fact]
        public void FujiFilesReadAndWriteBackEqual()
        {
            var image = Gradient(ImageMemoryDepth.SixteenBit);
            var header = new MemoryStream(System.Text.Encoding.ASCII.GetBytes("BAS_IMAGE_FILE\nscan\nIP\n100\n100\n16\n7\n5\n4000\n4\nd1\n12345\n0\nreader\nnotes\n"));
            var pixels = new MemoryStream();
            for (int y = 0; y < image.Height; y++)
                for (int x = 0; x < image.Width; x++)
                {
                    var value = image.GetPixelValueUncheckedS(x, y);
                    pixels.WriteByte((byte)(value >> 8));
                    pixels.WriteByte((byte)value);
                }
            pixels.Position = 0;
            var read = FujiReader.Read(header, pixels, ImageLoadSkipSections.None);
            AssertSamePixels(image, read);

            var writtenHeader = new MemoryStream();
            var writtenPixels = new MemoryStream();
            FujiWriter.Write(read, writtenHeader, writtenPixels);
            Assert.Equal(pixels.ToArray(), writtenPixels.ToArray());
            AssertSamePixels(image, FujiReader.Read(new MemoryStream(writtenHeader.ToArray()), new MemoryStream(writtenPixels.ToArray()), ImageLoadSkipSections.None));

            double FlarIntensity(int sensitivity) => FujiReader.Read(
                new MemoryStream(System.Text.Encoding.ASCII.GetBytes("FLAR_IMAGE_FILE\nscan\n\n100\n100\n16\n\n\n" + sensitivity + "\n4\nd1\nd2\n\nreader\nnotes\nf\nw\ne\nn\nH,PN=1\nH,RN=1\n")),
                new MemoryStream(new byte[] { 1, 0 }), ImageLoadSkipSections.None).GetIntensity(0, 0);
            Assert.Equal(0.1, FlarIntensity(1000) / FlarIntensity(100), 6);
        }
    
        [Fact]
        public void CropAndResizeKeepTheAreaAsked()
        {
            var image = Gradient(ImageMemoryDepth.EightBit);
            Assert.Equal(new System.Drawing.Size(9, 3), image.Resize(new System.Drawing.Rectangle(0, 0, 9, 3)).Size);
            var area = new System.Drawing.Rectangle(1, 1, 3, 2);
            var crop = new CropImageTransform(area);
            Assert.Equal(area, crop.Crop(new System.Drawing.Rectangle(System.Drawing.Point.Empty, image.Size)));
            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            var saved = new MemoryStream();
            formatter.Serialize(saved, crop);
            saved.Position = 0;
            var loaded = (CropImageTransform)formatter.Deserialize(saved);
            Assert.Equal(area.Size, loaded.CreateTransformed(image).Size);
        }

        class OneByteAtATimeStream : MemoryStream
        {
            public OneByteAtATimeStream(byte[] bytes) : base(bytes) { }
            public override int Read(byte[] buffer, int offset, int count) => base.Read(buffer, offset, System.Math.Min(count, 1));
        }

        [Fact]
        public void ShortReadsFillWholeRowsAndMissingDataOrSubByteDepthsAreRefused()
        {
            var image = Gradient(ImageMemoryDepth.SixteenBit);
            var bytes = new MemoryStream();
            image.WriteImageBytes(bytes);
            var read = new ImageMemory(7, 5, ImageMemoryDepth.SixteenBit);
            read.ReadImageBytes(new OneByteAtATimeStream(bytes.ToArray()));
            AssertSamePixels(image, read);
            Assert.Throws<ImageLoadException>(() => read.ReadImageBytes(new MemoryStream(new byte[10])));
            var scanLine = new CALTADEX.ImageKit.Internal.Png.ScanLine(3, 1);
            scanLine.Read(new OneByteAtATimeStream(new byte[] { 0, 1, 2, 3 }));

            var tiff = ImageIO.write(Gradient(ImageMemoryDepth.EightBit));
            var bitsPerSample = new byte[] { 2, 1, 3, 0, 1, 0, 0, 0, 8 };
            int at = System.Linq.Enumerable.Range(0, tiff.Length).First(i => System.Linq.Enumerable.SequenceEqual(tiff.Skip(i).Take(9), bitsPerSample));
            tiff[at + 8] = 1;
            Assert.Throws<ImageLoadException>(() => new TiffReader().LoadTiff(new MemoryStream(tiff), ImageLoadSkipSections.None));
        }

        [Fact]
        public void TiledTiffDifferencingStartsAgainInEachTile()
        {
            byte[] Lzw(params int[] codes)
            {
                var bits = string.Concat(codes.Select(code => System.Convert.ToString(code, 2).PadLeft(9, '0')));
                bits = bits.PadRight((bits.Length + 7) / 8 * 8, '0');
                return Enumerable.Range(0, bits.Length / 8).Select(i => System.Convert.ToByte(bits.Substring(i * 8, 8), 2)).ToArray();
            }
            var tiles = new[] { Lzw(256, 10, 10, 257), Lzw(256, 30, 10, 257) };
            var tags = new uint[,] { { 256, 4 }, { 257, 1 }, { 258, 8 }, { 259, 5 }, { 262, 1 }, { 277, 1 }, { 317, 2 }, { 322, 2 }, { 323, 1 } };
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(new byte[] { 73, 73, 42, 0, 8, 0, 0, 0 });
            writer.Write((ushort)11);
            for (int i = 0; i < 9; i++)
            {
                writer.Write((ushort)tags[i, 0]); writer.Write((ushort)4); writer.Write(1u); writer.Write(tags[i, 1]);
            }
            writer.Write((ushort)324); writer.Write((ushort)4); writer.Write(2u); writer.Write(146u);
            writer.Write((ushort)325); writer.Write((ushort)4); writer.Write(2u); writer.Write(154u);
            writer.Write(0u);
            writer.Write(162u); writer.Write(162u + (uint)tiles[0].Length); writer.Write((uint)tiles[0].Length); writer.Write((uint)tiles[1].Length);
            writer.Write(tiles[0]); writer.Write(tiles[1]);
            var image = new TiffReader().LoadTiff(new MemoryStream(stream.ToArray()), ImageLoadSkipSections.None);
            Assert.Equal(new ushort[] { 10, 20, 30, 40 }, image.ImageRow(0));
        }

        [Fact]
        public void TransformListAppliesItsTransformsInOrder()
        {
            var list = new TransformList();
            list.AddRange(ImageTransformFactory.FromXml(System.Xml.XmlReader.Create(new StringReader("<Transform name='Rotate90Clockwise'/>"))));
            list.Add(new ImageTransformRotate90Clockwise());
            var image = Gradient(ImageMemoryDepth.SixteenBit);
            Assert.Equal(image.Size, list.Apply(image.Size));
            var halfTurn = new ImageTransformFlipVertical().CreateTransformed(new ImageTransformFlipHorizontal().CreateTransformed(image));
            AssertSamePixels(halfTurn, list.Apply(image));
            var evenHeight = new ImageMemory(3, 4, ImageMemoryDepth.EightBit);
            for (int y = 0; y < 4; y++)
                evenHeight.SetPixelValueXY((ushort)y, 1, y);
            var flipped = Nipl.FlipY(evenHeight);
            for (int y = 0; y < 4; y++)
                Assert.Equal(3 - y, flipped.GetPixelValueUncheckedS(1, y));
        }
    }
}
