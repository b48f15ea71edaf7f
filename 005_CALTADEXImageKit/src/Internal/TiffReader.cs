/*
 * Decodes a TIFF image from a seekable stream into a single-channel ImageMemory, reducing color
 * and palette pixels to one grey value each. LoadTiff drives the sequence: the header gives the
 * byte order and the first directory offset, the directory fills tiffTags, and ReadImage uses
 * those tags to size the image, choose a compression and load any palette. It then decodes strips
 * or tiles row by row through ReadTile, undoes horizontal differencing, and attaches calibration
 * and resolution tags, with hash, software, editing and warped-hash tags added afterwards.
 * Per-load state such as tags, palette and color flags is never reset, and the static Read builds
 * a fresh reader for each call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.BZip2;
using CALTADEX.ImageKit.Internal.Tiff;

namespace CALTADEX.ImageKit.Internal
{
    public class TiffReader
    {
        /// <summary>
        /// Compared with the first header byte: a file beginning with this letter is read
        /// big-endian, and any other first byte selects little-endian order.
        /// </summary>
        private const byte motorolaFlag = (byte) 'M';
        /// <summary>
        /// Tags of the first image directory, keyed by id. Each entry keeps type, count and the raw
        /// four-byte value-or-offset field, and values are decoded only when a step needs them.
        /// Indexing a missing required tag throws KeyNotFoundException, which LoadTiff turns into
        /// IncompleteTags.
        /// </summary>
        private readonly TagDirectory tiffTags = new TagDirectory();

        /// <summary>
        /// Set by LoadTiff and shared by every read. Each read sets Position itself, so no method
        /// relies on where an earlier one left the stream.
        /// </summary>
        private Stream stream;
        /// <summary>
        /// Chosen in ReadHeader and used for all multi-byte values, both in the directory and in
        /// pixel rows, so ReadHeader must run before anything else.
        /// </summary>
        private IByteConversion byteOrdering;
        private Compression compression;
        private uint directoryOffset;
        /// <summary>
        /// Grey value for each palette index, built by LoadAndValidatePalette. When not null,
        /// ReadTile decodes pixels as palette indices instead of samples.
        /// </summary>
        private ushort[] palette;
        private ImageLoadSkipSections loadFlags;
        /// <summary>
        /// Becomes true when ConvertToGrayscale sees a pixel or palette entry with differing
        /// components while no single channel is selected. ReadImage then marks the image as color.
        /// </summary>
        private bool colorStrips;

        /// <summary>
        /// -1 blends red, green and blue into one grey value; 0, 1 or 2 keeps only that component.
        /// </summary>
        public int channelIndex { get; set; }
        private ImageMemory imageMemory;

        /// <summary>
        /// Has the same shape as the IByteConversion methods, so Read&lt;T&gt; can decode any
        /// fixed-size value from a byte buffer.
        /// </summary>
        private delegate T ConvertBytes<T>(byte[] buffer, int offset);

        public TiffReader()
        {
            channelIndex = -1;
        }

        /// <summary>
        /// The reader is dropped after loading, so the gotRedData, gotGreenData and gotBlueData
        /// flags cannot be reached through this entry point.
        /// </summary>
        public static ImageMemory Read(Stream imageStream, ImageLoadSkipSections skip, int channelIndex = -1) =>
            new TiffReader { channelIndex = channelIndex }.LoadTiff(imageStream, skip);

        /// <summary>
        /// Header and directory are read outside the try block; a required tag missing during
        /// decoding becomes IncompleteTags. The hash is computed after all pixels are in place,
        /// with differencing already undone, and before the tag-only steps run.
        /// </summary>
        public ImageMemory LoadTiff(Stream imageStream, ImageLoadSkipSections skip)
        {
            stream = imageStream;
            loadFlags = skip;
            ReadHeader();
            ReadDirectory();
            try
            {
                ReadImage();
                if ((skip & ImageLoadSkipSections.Hash) == 0)
                {
                    imageMemory.ComputeHash();
                }
                ReadWarpedImageTags();
                CheckForImageEditing();

                return imageMemory;
            }
            catch (KeyNotFoundException kx)
            {
                throw new ImageLoadException("IncompleteTags", kx);
            }
        }

        /// <summary>
        /// Records the Software string and sets ImageEditingDetected in three cases: the software
        /// starts with a known editor prefix, the description starts with a known editor marker, or
        /// the NL_Unknown8 tag is present at all. The value of NL_Unknown8 is never read.
        /// </summary>
        private void CheckForImageEditing()
        {
            if (tiffTags.ContainsKey(TagId.Software))
            {
                var software = ReadStringFromTag(tiffTags[TagId.Software]);
                imageMemory.Tags.Add(CustomTags.Software, software);
                if (software.StartsWith("Paint.NET", StringComparison.Ordinal))
                {
                    imageMemory.Tags.Add(CustomTags.ImageEditingDetected, true);
                }
            }
            if (tiffTags.ContainsKey(TagId.ImageDescription) 
                && ReadStringFromTag(tiffTags[TagId.ImageDescription]).StartsWith("ImageJ=", StringComparison.Ordinal))
            {
                imageMemory.Tags.Add(CustomTags.ImageEditingDetected, true);
            }
            if (tiffTags.ContainsKey(TagId.NL_Unknown8))
            {
                imageMemory.Tags.Add(CustomTags.ImageEditingDetected, true);
            }
        }

        /// <summary>
        /// After trailing NULs are trimmed the tag must hold exactly 64 characters. The first 32
        /// become OriginalImageHash and the last 32 OriginalImageKey, and any other length fails
        /// the whole load.
        /// </summary>
        private void ReadWarpedImageTags()
        {
            if (tiffTags.ContainsKey(TagId.NL_WarpedImageHash))
            {
                var warpedTagValue = ReadStringFromTag(tiffTags[TagId.NL_WarpedImageHash]);
                if (warpedTagValue.Length != 64)
                {
                    throw new ImageLoadException("NldSourceImageTagWrongFormat");
                }
                imageMemory.Tags.Add(CustomTags.OriginalImageHash, warpedTagValue.Substring(0, 32));
                imageMemory.Tags.Add(CustomTags.OriginalImageKey, warpedTagValue.Substring(32, 32));
            }
        }

        /// <summary>
        /// ASCII values of up to four bytes live in the entry's value field itself, and longer ones
        /// are read byte by byte from the file starting at the stored offset. Trailing NUL
        /// terminators are removed, so a four-byte field holding ab plus two NULs yields ab.
        /// </summary>
        private string ReadStringFromTag(Tag tag)
        {
            uint offset = tag.Offset;

            string value;

            if (tag.Count <= 4)
            {
                // The string is stored in-place in the directory.
                byte[] offsetBytes = new byte[4];
                // The value field was decoded as a number in the file's byte order, so it is
                // converted back with the same order to recover the characters in file order
                // before Count of them are taken.
                byteOrdering.ToBytes(offset, offsetBytes);
                value = Encoding.ASCII.GetString(offsetBytes, 0, (int)tag.Count);
            }
            else
            {
                // Checks that offset plus count bytes stays within the stream before any character
                // is read.
                RejectValuesBeyondStream(tag, 1);
                var builder = new StringBuilder();

                // counter only limits the loop to Count passes. The position actually read comes
                // from offset, which Read advances by one on each pass.
                for (var counter = tag.Offset; counter < tag.Offset + tag.Count; counter++)
                {
                    builder.Append(Read(ref offset, 1, byteOrdering.ToChar));
                }
                value = builder.ToString();
            }

            return value.TrimEnd('\0');
        }

        /// <summary>
        /// Returns null when the tag is absent, so callers can assign optional properties directly.
        /// </summary>
        private string ReadOptionalStringFromTag(TagId tagId) =>
            !tiffTags.ContainsKey(tagId) ? null : ReadStringFromTag(tiffTags[tagId]);

        /// <summary>
        /// Reads the required ImageWidth, ImageLength and BitsPerSample tags, where missing ones
        /// throw KeyNotFoundException. It validates the sample layout before allocating
        /// ImageMemory, because the palette step and every tile reader need the allocated image and
        /// its depth.
        /// </summary>
        private void ReadImage()
        {
            compression = EstablishCompression();

            var width = (int)ReadNumericValue(tiffTags[TagId.ImageWidth]);
            var height = (int)ReadNumericValue(tiffTags[TagId.ImageLength]);

            if (width == 0 || height == 0)
            {
                throw new ImageLoadException("ImageHasZeroSize");
            }
            // Dimensions are cast from long to int, so a Long value above int.MaxValue, such as
            // 0x80000000, becomes negative and is rejected here as CorruptData.
            if (width < 0 || height < 0)
            {
                throw new ImageLoadException("CorruptData");
            }

            var bitsPerPixelPerSample = ReadNumericValues(tiffTags[TagId.BitsPerSample]);
            // Only the first sample's bit count sets the depth and drives the format checks. The
            // full array is still needed for the extra-sample byte count.
            var bitsPerPixel = (int)bitsPerPixelPerSample[0];
            long samplesPerPixel = GetSamplesPerPixel();
            var extraSamplesPerPixel = GetExtraSamplesPerPixel();

            RejectBadSamples(samplesPerPixel, extraSamplesPerPixel, bitsPerPixel);

            var extraBytesPerPixel = CalculateExtraBytesPerPixel(bitsPerPixelPerSample, (int)samplesPerPixel, extraSamplesPerPixel);

            // Up to 8 bits per sample goes into 8-bit memory and anything wider into 16-bit
            // memory. RejectBadSamples has already refused fewer than 8 bits.
            var imageMemoryDepth = (ImageMemoryDepth) (bitsPerPixel <= 8 ? 8 : 16);

            imageMemory = new ImageMemory(width, height, imageMemoryDepth);

            // Must run after ImageMemory exists, because the palette is narrowed according to its
            // depth. It must also run before any tile is read, because ReadTile switches to
            // palette decoding once palette is set.
            OptionallyLoadPalette();

            // A TileWidth tag selects the tiled layout; otherwise the image is read as horizontal
            // strips.
            if (tiffTags.ContainsKey(TagId.TileWidth))
            {
                LoadTiles((int) samplesPerPixel, extraBytesPerPixel);
            }
            else
            {
                LoadStrips((int) samplesPerPixel, extraBytesPerPixel);
            }

            // Differencing is undone on the decoded grey values, so it runs only after every strip
            // or tile is in memory.
            OptionallyFixDifferences();
            OptionallyLoadCalibration();
            OptionallyLoadResolution();

            // colorStrips is known only after every pixel has passed through ConvertToGrayscale,
            // so this check has to follow decoding.
            if (colorStrips)
            {
                if (compression == Compression.LzwHorizontalDiff) // That would involve untangling Deltas from an RGB image.
                {
                    throw new ImageLoadException("UnsupportedFormat");
                }
                imageMemory.Tags.Add(CustomTags.ColorImage, true);
            }
        }

        /// <summary>
        /// Tiles are read left to right and top to bottom, consuming TileOffsets in the same order.
        /// Tile counts round up: a 1000-pixel-wide image with 256-pixel tiles needs (1000 + 255) /
        /// 256 = 4 columns, and the last one spans x 768 to 1023.
        /// </summary>
        private void LoadTiles(int samplesPerPixel, int extraBytesPerPixel)
        {
            var tileWidth = (int)ReadNumericValue(tiffTags[TagId.TileWidth]);
            var tileHeight = (int)ReadNumericValue(tiffTags[TagId.TileHeight]);
            if (tileWidth <= 0 || tileHeight <= 0)
            {
                throw new ImageLoadException("CorruptData");
            }
            // The sum is done in long so that a width near int.MaxValue plus a large tile size
            // cannot overflow before the division.
            var horizontalTileCount = (int)(((long)imageMemory.Width + tileWidth - 1) / tileWidth);
            var verticalTileCount = (int)(((long)imageMemory.Height + tileHeight - 1) / tileHeight);
            var tileOffsets = ReadNumericValues(tiffTags[TagId.TileOffsets]);
            // Extra offsets are ignored. Too few would index past the array, so that case is
            // rejected before the loop.
            if (tileOffsets.LongLength < (long)horizontalTileCount * verticalTileCount)
            {
                throw new ImageLoadException("CorruptData");
            }
            var tileOffsetsIndex = 0;
            for (var yTileCounter = 0; yTileCounter < verticalTileCount; yTileCounter++)
            {
                for (var xTileCounter = 0; xTileCounter < horizontalTileCount; xTileCounter++)
                {
                    ReadTile(xTileCounter, tileWidth, yTileCounter, tileHeight, tileOffsets[tileOffsetsIndex], samplesPerPixel, extraBytesPerPixel);
                    tileOffsetsIndex++;
                }
            }
        }

        /// <summary>
        /// Each strip is treated as a tile of full image width whose vertical index is the strip
        /// number, so strip 2 with 16 rows per strip starts at y 32. Rows of the last strip that
        /// lie beyond the image height are still read from the stream but not stored.
        /// </summary>
        private void LoadStrips(int samplesPerPixel, int extraBytesPerPixel)
        {
            var rowsPerStrip = (int)ReadNumericValue(tiffTags[TagId.ImageLength]);
            var stripOffsets = ReadNumericValues(tiffTags[TagId.StripOffsets]);
            if (stripOffsets.Length != 1) // There's only one strip if it covers the whole image.
            {
                // With several strips RowsPerStrip is required; a missing tag throws
                // KeyNotFoundException and becomes IncompleteTags.
                rowsPerStrip = (int)ReadNumericValue(tiffTags[TagId.RowsPerStrip]);
            }
            // A zero or negative row count cannot place any strip, so it is rejected.
            if (rowsPerStrip <= 0)
            {
                throw new ImageLoadException("CorruptData");
            }
            for (int stripCounter = 0; stripCounter < stripOffsets.Length; stripCounter++)
            {
                ReadTile(0, imageMemory.Width, stripCounter, rowsPerStrip, stripOffsets[stripCounter],
                    samplesPerPixel, extraBytesPerPixel);
            }
        }

        /// <summary>
        /// Only LZW with predictor 2 carries horizontal differences. The 8-bit and 16-bit variants
        /// differ in the width at which the running sums wrap.
        /// </summary>
        private void OptionallyFixDifferences()
        {
            if (compression == Compression.LzwHorizontalDiff) // horizontal differencing
            {
                if (imageMemory.Depth == ImageMemoryDepth.EightBit)
                {
                    FixByteDifferences();
                }
                else
                {
                    FixWordDifferences();
                }
            }
        }

        // Differencing starts again at each row of a strip, or of a tile.
        private int DifferencingRunWidth => tiffTags.ContainsKey(TagId.TileWidth) ? (int)ReadNumericValue(tiffTags[TagId.TileWidth]) : imageMemory.Width;

        /// <summary>
        /// Each stored value is a signed difference from its left neighbour, and a running sum
        /// restores the samples. Example: deltas 10, 5 and -3 become 10, 15 and 12, and a sum of
        /// 250 + 10 = 260 is stored as 260 &amp; 0xff = 4.
        /// </summary>
        private void FixByteDifferences()
        {
            int width = imageMemory.Width;
            int height = imageMemory.Height;
            int runWidth = DifferencingRunWidth;
            for (int yCounter = 0; yCounter < height; yCounter++)
            {
                int sum = 0;
                for (int xCounter = 0; xCounter < width; xCounter++)
                {
                    // With tiles 256 wide the sum restarts at x 0, 256, 512 and so on. For strips
                    // the run width equals the image width, so the sum restarts only at the start
                    // of each row.
                    if (xCounter % runWidth == 0) sum = 0;
                    // Casting the stored value to sbyte turns 255 into -1, which is how a decrease
                    // is encoded.
                    sbyte delta = (sbyte)imageMemory.GetPixelValueUncheckedS(xCounter, yCounter);
                    sum += delta;
                    imageMemory.SetPixelValueUnchecked((ushort)(sum & 0x0ff), xCounter, yCounter);
                }
            }
        }

        /// <summary>
        /// Same running-sum reconstruction as the byte version, applied to 16-bit samples. Each
        /// value is read as a signed short delta and the sum is kept modulo 65536, so 65535 + 2 is
        /// stored as 1.
        /// </summary>
        private void FixWordDifferences()
        {
            int width = imageMemory.Width;
            int height = imageMemory.Height;
            int runWidth = DifferencingRunWidth;
            for (int yCounter = 0; yCounter < height; yCounter++)
            {
                int sum = 0;
                for (int xCounter = 0; xCounter < width; xCounter++)
                {
                    if (xCounter % runWidth == 0) sum = 0;
                    short delta = (short) imageMemory.GetPixelValueUncheckedS(xCounter, yCounter);
                    sum += delta;
                    imageMemory.SetPixelValueUnchecked((ushort)(sum & 0xffff), xCounter, yCounter);
                }
            }
        }

        /// <summary>
        /// Adds the bit counts of the trailing extra samples and rounds up to whole bytes. Example:
        /// four 8-bit samples with one extra sample add only index 3, giving (8 + 7) / 8 = 1 byte;
        /// a 16-bit extra sample gives 2. With no extra samples the loop does not run and the
        /// result is 0.
        /// </summary>
        private static int CalculateExtraBytesPerPixel(long[] bitsPerPixelPerSample, int samplesPerPixel, int extraSamplesPerPixel)
        {
            int bits = 0;
            for (int counter = samplesPerPixel - extraSamplesPerPixel; counter < samplesPerPixel; counter++)
            {
                bits += ((int)bitsPerPixelPerSample[counter]);
            }
            return (bits + 0x7) / 8;
        }

        /// <summary>
        /// The ExtraSamples tag holds one entry per extra sample, so its Count, not its value, is
        /// the number of extra samples.
        /// </summary>
        private int GetExtraSamplesPerPixel() =>
            tiffTags.ContainsKey(TagId.ExtraSamples) ? (int) tiffTags[TagId.ExtraSamples].Count : 0;

        /// <summary>
        /// XResolution and YResolution are copied only when a ResolutionUnit tag is present, while
        /// positions are copied whenever they exist.
        /// </summary>
        private void OptionallyLoadResolution()
        {
            if (tiffTags.ContainsKey(TagId.ResolutionUnit))
            {
                var resolutionUnit = (ResolutionUnit)(int)ReadNumericValue(tiffTags[TagId.ResolutionUnit]);
                imageMemory.Tags.Add(CustomTags.ResolutionUnit, resolutionUnit);

                OptionallyLoadRationalTag(TagId.XResolution, CustomTags.HorizontalResolution);
                OptionallyLoadRationalTag(TagId.YResolution, CustomTags.VerticalResolution);
            }
            OptionallyLoadRationalTag(TagId.XPosition, CustomTags.HorizontalPosition);
            OptionallyLoadRationalTag(TagId.YPosition, CustomTags.VerticalPosition);
        }

        /// <summary>
        /// Accepts a raw numeric tag id, which is cast to TagId. When the tag is present, every
        /// rational in it is copied into the image tags.
        /// </summary>
        public void OptionallyLoadRationalArray(int tiffTagId, PolyDictionaryKey<RationalNumber[]> imageTag)
        {
            TagId tagId = (TagId)tiffTagId;

            if (tiffTags.ContainsKey(tagId))
            {
                var values = ReadManyRationalValues(tiffTags[tagId]);
                if (values != null)
                {
                    imageMemory.Tags.Add(imageTag, values);
                }
            }
        }

        /// <summary>
        /// Adds the first rational of the tag when the tag exists; an absent tag leaves the image
        /// tags unchanged.
        /// </summary>
        internal void OptionallyLoadRationalTag(TagId tiffTagId, PolyDictionaryKey<RationalNumber> imageTag)
        {
            var value = ReadOptionalRationalValue(tiffTagId);
            if (value != null)
            {
                imageMemory.Tags.Add(imageTag, value);
            }
        }

        /// <summary>
        /// The Calibration skip flag overrides everything and leaves Calibration null. Otherwise
        /// the MolecularDynamics tags take precedence when both FileTag and ScalePixel exist. Lab
        /// scan calibration needs both of its tags and no NLDCalibration skip flag. If neither
        /// applies, Calibration keeps whatever ImageMemory was created with.
        /// </summary>
        private void OptionallyLoadCalibration()
        {
            bool isMolecular = tiffTags.ContainsKey(TagId.MolecularDynamicsFileTag) && tiffTags.ContainsKey(TagId.MolecularDynamicsScalePixel);

            if ((loadFlags & ImageLoadSkipSections.Calibration) == ImageLoadSkipSections.Calibration)
            {
                imageMemory.Calibration = null;
            }
            else
            {
                if (isMolecular)
                {
                    var mdCal = new MolecularDynamicsTiffCalibration
                    {
                        ScalePixel = ReadRationalValue(tiffTags[TagId.MolecularDynamicsScalePixel]),
                        FileTag = (uint)ReadNumericValue(tiffTags[TagId.MolecularDynamicsFileTag]),
                        NewSubFileType = (uint?)ReadOptionalNumericValue(TagId.NewSubFileType),
                        MinSampleValue = (ushort?)ReadOptionalNumericValue(TagId.MinSampleValue),
                        MaxSampleValue = (ushort?)ReadOptionalNumericValue(TagId.MaxSampleValue),
                        XResolution = ReadOptionalRationalValue(TagId.XResolution),
                        YResolution = ReadOptionalRationalValue(TagId.YResolution),
                        ResolutionUnit = (ushort?)ReadOptionalNumericValue(TagId.ResolutionUnit),
                        DateTime = ReadOptionalStringFromTag(TagId.DateTime),
                        Artist = ReadOptionalStringFromTag(TagId.Artist),
                    };

                    mdCal.SetColorTable(ReadOptionalNumericValues(TagId.MolecularDynamicsColorTable));
                    mdCal.LabName = ReadOptionalStringFromTag(TagId.MolecularDynamicsLabName);
                    mdCal.SampleInformation = ReadOptionalStringFromTag(TagId.MolecularDynamicsSampleInformation);
                    mdCal.PreparationDate =ReadOptionalStringFromTag(TagId.MolecularDynamicsPreparationDate);
                    mdCal.PreparationTime = ReadOptionalStringFromTag(TagId.MolecularDynamicsPreparationTime);
                    mdCal.FileUnits = ReadOptionalStringFromTag(TagId.MolecularDynamicsFileUnits);

                    imageMemory.Tags.Add(CustomTags.MolecularDynamicsInformation, mdCal);
                    // Each table maps every possible raw value, from 0 through
                    // MaximumPossiblePixelValue, to a calibrated value. Example with scale 0.5 and
                    // raw value 10: FileTag 2 gives 10 * 10 * 0.5 = 50, and any other FileTag
                    // gives 10 * 0.5 = 5.
                    var scale = (float) mdCal.ScalePixel.DecimalValue;
                    if (mdCal.FileTag == 2) // Photomultiplier
                    {
                        // Casting p to double before multiplying keeps the square in floating
                        // point.
                        imageMemory.Calibration = new CalibrationTable(imageMemory.MaximumPossiblePixelValue + 1,
                            p => (double)p * p * scale);
                    }
                    else
                    {
                        imageMemory.Calibration = new CalibrationTable(imageMemory.MaximumPossiblePixelValue + 1,
                            p => (double)p * scale); // Phosphorimager
                    }
                }
                else if ((tiffTags.ContainsKey(TagId.NL_LabData) && tiffTags.ContainsKey(TagId.NL_LabScanCalibration)) &&
                         ((loadFlags & ImageLoadSkipSections.NLDCalibration) != ImageLoadSkipSections.NLDCalibration))
                {
                    // Receives the raw bytes of both tags and a bit depth derived from
                    // BytesPerPixel, then builds a table covering every possible pixel value.
                    var calibration = new LabScanCalibration(ReadByteValues(tiffTags[TagId.NL_LabData]),
                                                             ReadByteValues(tiffTags[TagId.NL_LabScanCalibration]),
                                                             imageMemory.BytesPerPixel * 8);

                    imageMemory.Calibration = calibration.CreateCalibrationTable(imageMemory.MaximumPossiblePixelValue + 1);
                    imageMemory.Tags.Add(CustomTags.LabScanCalibrationInformation, calibration);
                }
            }
        }

        /// <summary>
        /// After extras are removed, the sample count must be 1, 3 or 4. Samples below 8 bits are
        /// refused, and so are three-sample images wider than 16 bits. Example: SamplesPerPixel 4
        /// with one ExtraSamples entry counts as 3 and passes.
        /// </summary>
        private static void RejectBadSamples(long samplesPerPixel, int extraSamplesPerPixel, int bitsPerPixel)
        {
            long samples = samplesPerPixel - extraSamplesPerPixel;
            switch (samples)
            {
                case 1:
                case 3:
                case 4:
                    break;
                default:
                    throw new ImageLoadException("UnsupportedFormat");
            }
            if (bitsPerPixel < 8 || samples == 3 && bitsPerPixel > 16)
            {
                throw new ImageLoadException("UnsupportedFormat");
            }
        }

        /// <summary>
        /// Defaults to one sample when the tag is absent. SampleFormat is checked only when
        /// SamplesPerPixel is present, and any value other than 1 (unsigned integer in TIFF) is
        /// refused. A SampleFormat tag with several values fails in ReadNumericValue as
        /// CorruptData.
        /// </summary>
        private int GetSamplesPerPixel()
        {
            var samplesPerPixel = 1;
            if (tiffTags.ContainsKey(TagId.SamplesPerPixel))
            {
                samplesPerPixel = (int)ReadNumericValue(tiffTags[TagId.SamplesPerPixel]);
                if (tiffTags.ContainsKey(TagId.SampleFormat))
                {
                    if (ReadNumericValue(tiffTags[TagId.SampleFormat]) != 1)
                    {
                        throw new ImageLoadException("UnsupportedFormat");
                    }
                }
            }
            return samplesPerPixel;
        }

        /// <summary>
        /// PhotometricInterpretation 3 is the TIFF palette-color value, and only then is a ColorMap
        /// required.
        /// </summary>
        private void OptionallyLoadPalette()
        {
            if (tiffTags.ContainsKey(TagId.PhotometricInterpretation) &&
                ReadNumericValue(tiffTags[TagId.PhotometricInterpretation]) == 3)
            {
                LoadAndValidatePalette();
            }
        }

        /// <summary>
        /// ColorMap holds all red values, then all green, then all blue, each block a third of the
        /// array. Example: 256 entries give 768 values, and entry 5 takes red from index 5, green
        /// from 261 and blue from 517. Each entry is reduced to one grey value through
        /// ConvertToGrayscale, so a colored palette also sets colorStrips and the got-color flags.
        /// </summary>
        private void LoadAndValidatePalette()
        {
            if (!tiffTags.ContainsKey(TagId.ColorMap))
            {
                throw new ImageLoadException("MissingPalette");
            }
            var intPalette = ReadNumericValues(tiffTags[TagId.ColorMap]);
            var numberOfPaletteEntries = intPalette.Length / 3;
            palette = new ushort[numberOfPaletteEntries];

            for (var counter = 0; counter < numberOfPaletteEntries; counter++)
            {
                // The palette is a linear block in red/green/blue order.
                ushort red = (ushort)intPalette[counter];
                ushort green = (ushort)intPalette[counter + numberOfPaletteEntries];
                ushort blue = (ushort)intPalette[counter + (numberOfPaletteEntries * 2)];

                ushort subValue = ConvertToGrayscale(red, green, blue);
                palette[counter] = subValue;
            }

            // 8-bit memory can hold only byte values, so 16-bit palette entries are narrowed here.
            if (imageMemory.Depth == ImageMemoryDepth.EightBit)
            {
                ForcePaletteInto8Bits();
            }
        }

        /// <summary>
        /// Shifts every entry right by 8 when any entry exceeds 0xff, so 0x1234 becomes 0x12 and
        /// 0xFFFF becomes 0xFF. A palette that already fits in a byte is kept as it is.
        /// </summary>
        private void ForcePaletteInto8Bits()
        {
            if (PaletteUsesHighByte())
            {
                for (var counter = 0; counter < palette.Length; counter++)
                {
                    palette[counter] >>= 8;
                }
            }
        }

        private bool PaletteUsesHighByte() => palette.Any(paletteValue => paletteValue > 0xff);

        /// <summary>
        /// Maps the TIFF Compression and Predictor values. An absent tag or 1 means uncompressed,
        /// and 5 is LZW, with a predictor that is absent or 1 meaning none and 2 meaning horizontal
        /// differencing. Every other combination yields Unknown, which ReadImage does not reject
        /// itself; ReadTile throws UnsupportedFormat on the first tile.
        /// </summary>
        private Compression EstablishCompression()
        {
            if (!tiffTags.ContainsKey(TagId.Compression))
            {
                return Compression.None;
            }
            var compressionTagValue = (int)ReadNumericValue(tiffTags[TagId.Compression]);
            if (compressionTagValue == 1)
            {
                return Compression.None;
            }
            if (compressionTagValue == 5)
            {
                var diffTagValue = 1;
                if (tiffTags.ContainsKey(TagId.Predictor))
                {
                    diffTagValue = (int)ReadNumericValue(tiffTags[TagId.Predictor]);
                }
                if (diffTagValue == 1)
                {
                    return Compression.Lzw;
                }
                if (diffTagValue == 2)
                {
                    return Compression.LzwHorizontalDiff;
                }
            }
            return Compression.Unknown;
        }

        /// <summary>
        /// Decodes one tile or strip, starting at the given file offset, into the image rectangle
        /// it covers. Bounds are inclusive and may run past the image; the row readers clip columns
        /// and skip rows outside it.
        /// </summary>
        private void ReadTile(int xTile, int tileWidth, int yTile, int tileHeight, long stripOffset, int samplesPerPixel, int extraBytesPerPixel)
        {
            int startX = xTile * tileWidth; // index of the first x value in this tile.
            int endX = ((xTile + 1) * tileWidth) - 1; // index of the last x value in this tile.
            int startY = yTile * tileHeight; // index of the first y value in this tile.
            int endY = ((yTile + 1) * tileHeight) - 1; // index of the last y value in this tile.

            int pixelBytes = imageMemory.BytesPerPixel;

            // The stream is positioned before wrapping so the LZW decoder starts at this tile's
            // data. A new decoder is made for each tile, so each tile is decompressed
            // independently.
            stream.Position = stripOffset;

            Stream stripStream;
            switch (compression)
            {
                case Compression.None:
                    stripStream = stream;
                    break;
                case Compression.Lzw:
                case Compression.LzwHorizontalDiff:
                    stripStream = new LzwCompressionStream(stream, CompressionMode.Decompress);
                    break;
                default:
                    throw new ImageLoadException(@"UnsupportedFormat");
            }

            // Palette images always take the index path, whatever the sample count.
            if (palette != null)
            {
                // Tiled decoding from palette
                if (pixelBytes == 1) // hardware palette with byte-size entries (unknown RGB format)
                {
                    ReadTilePaletteBytes(stripStream, startX, endX, startY, endY);
                }
                else // hardware palette with word-size entries.
                {
                    ReadTilePaletteWords(stripStream, startX, endX, startY, endY);
                }
            }
            else
            {
                // Bytes per pixel of the color data alone: memory bytes per sample times samples,
                // minus extra bytes. Examples: 8-bit RGBA is 1 * 4 - 1 = 3, 16-bit grey is 2 * 1 -
                // 0 = 2, 16-bit RGB is 2 * 3 - 0 = 6, and four 8-bit samples without extras give
                // 4.
                switch (pixelBytes * samplesPerPixel - extraBytesPerPixel)
                {
                    case 1: // byte-per-pixel greyscale
                        ReadTileBytes(stripStream, startX, endX, startY, endY, extraBytesPerPixel);
                        break;
                    case 2: // word-per-pixel greyscale
                        ReadTileWords(stripStream, startX, endX, startY, endY, extraBytesPerPixel);
                        break;
                    case 3: // RGB (each byte is individual component)
                        ReadTileRGBA(3, stripStream, startX, endX, startY, endY, extraBytesPerPixel);
                        break;
                    case 4: // RGBx (fourth color component ignored)
                        ReadTileRGBA(4, stripStream, startX, endX, startY, endY, extraBytesPerPixel);
                        break;
                    case 6: // word-per-component RGB
                        ReadTileTripleWords(stripStream, startX, endX, startY, endY, extraBytesPerPixel);
                        break;
                    default:
                        throw new ImageLoadException(@"UnsupportedFormat");
                }
            }
        }

        /// <summary>
        /// Every row of the tile is read at full tile width so the stream stays aligned, even for
        /// rows below the image. Only the first byte of each source pixel is stored, and
        /// extra-sample bytes are skipped.
        /// </summary>
        private void ReadTileBytes(Stream stripStream, int startX, int endX, int startY, int endY, int extraBytesPerPixel)
        {
            int bytesPerSourcePixel = 1 + extraBytesPerPixel;
            // Computed before endX is clipped, so the padding columns of an edge tile are still
            // consumed. Example: a tile spanning x 768 to 1023 in a 1000-wide image reads 256
            // pixels per row and stores x 768 to 999.
            int bytesPerRow = ((1 + endX) - startX) * bytesPerSourcePixel;
            endX = Math.Min(endX, imageMemory.Width - 1);

            byte[] rowBuffer = new byte[bytesPerRow];

            for (var yCounter = startY; yCounter <= endY; yCounter++)
            {
                stripStream.Read(rowBuffer, 0, bytesPerRow);
                if (yCounter < imageMemory.Height)
                {
                    var sourcePosition = 0;
                    for (var xCounter = startX; xCounter <= endX; xCounter++)
                    {
                        imageMemory.SetPixelValueUnchecked(rowBuffer[sourcePosition], xCounter, yCounter);
                        sourcePosition += bytesPerSourcePixel;
                    }
                }
            }
        }

        /// <summary>
        /// Works like ReadTileBytes, except each grey sample is a two-byte value in the file's byte
        /// order, followed by any extra-sample bytes.
        /// </summary>
        private void ReadTileWords(Stream stripsStream, int startX, int endX, int startY, int endY, int extraBytesPerPixel)
        {
            int bytesPerSourcePixel = 2 + extraBytesPerPixel;
            int bytesPerRow = ((1 + endX) - startX) * bytesPerSourcePixel;
            endX = Math.Min(endX, imageMemory.Width - 1);

            byte[] rowBuffer = new byte[bytesPerRow];

            for (var yCounter = startY; yCounter <= endY; yCounter++)
            {
                stripsStream.Read(rowBuffer, 0, bytesPerRow);
                if (yCounter < imageMemory.Height)
                {
                    var sourcePosition = 0;
                    for (var xCounter = startX; xCounter <= endX; xCounter++)
                    {
                        var temp = byteOrdering.ToUInt16(rowBuffer, sourcePosition);
                        imageMemory.SetPixelValueUnchecked(temp, xCounter, yCounter);
                        sourcePosition += bytesPerSourcePixel;
                    }
                }
            }
        }

        /// <summary>
        /// bpp is 3 or 4 color bytes, and only the first three are used as red, green and blue. The
        /// source pixel stride also skips any extra-sample bytes.
        /// </summary>
        private void ReadTileRGBA(int bpp, Stream stripsStream, int startX, int endX, int startY, int endY, int extraBytesPerPixel)
        {
            int bytesPerSourcePixel = bpp + extraBytesPerPixel;
            int bytesPerRow = ((1 + endX) - startX) * bytesPerSourcePixel;
            endX = Math.Min(endX, imageMemory.Width - 1);

            byte[] rowBuffer = new byte[bytesPerRow];

            for (var yCounter = startY; yCounter <= endY; yCounter++)
            {
                stripsStream.Read(rowBuffer, 0, bytesPerRow);
                if (yCounter < imageMemory.Height)
                {
                    var sourcePosition = 0;
                    for (var xCounter = startX; xCounter <= endX; xCounter++)
                    {
                        var red = rowBuffer[sourcePosition];
                        var green = rowBuffer[sourcePosition + 1];
                        var blue = rowBuffer[sourcePosition + 2];
                        var convertedPixelValue = ConvertToGrayscale(red, green, blue);
                        imageMemory.SetPixelValueUnchecked(convertedPixelValue, xCounter, yCounter);
                        sourcePosition += bytesPerSourcePixel;
                    }
                }
            }
        }

        /// <summary>
        /// Set during decoding when any component in the examined channels is non-zero. Readable
        /// only on an instance used through LoadTiff.
        /// </summary>
        public bool gotRedData { get; private set; }
        public bool gotGreenData { get; private set; }
        public bool gotBlueData { get; private set; }
        public bool isRGB => colorStrips;

        /// <summary>
        /// With channelIndex 0, 1 or 2, the chosen component is returned unchanged and colorStrips
        /// is never set. Otherwise equal components return red, while differing ones mark the image
        /// as color and return 0.3 red + 0.59 green + 0.11 blue, truncated by the byte cast.
        /// Example: (100, 50, 0) gives 30 + 29.5 = 59.5, stored as 59.
        /// </summary>
        private byte ConvertToGrayscale(byte red, byte green, byte blue)
        {
            switch (channelIndex)
            {
                case 0:
                    if (red > 0)
                        gotRedData = true;
                    return red;
                case 1:
                    if (green > 0)
                        gotGreenData = true;
                    return green;
                case 2:
                    if (blue > 0)
                        gotBlueData = true;
                    return blue;
                default:
                    if (red > 0)
                        gotRedData = true;
                    if (green > 0)
                        gotGreenData = true;
                    if (blue > 0)
                        gotBlueData = true;
                    if (red != green || red != blue)
                    {
                        colorStrips = true;
                        return (byte) Math.Min(255, (red*0.3) + (green*0.59) + (blue*0.11));
                    }
                    else
                    {
                        return red;
                    }
            }
        }
        /// <summary>
        /// Sixteen-bit counterpart, used for palette entries and for word-per-component RGB. The
        /// weights sum to 1.0, and Math.Min caps the result at 65535 before the cast.
        /// </summary>
        private ushort ConvertToGrayscale(ushort red, ushort green, ushort blue)
        {
            switch (channelIndex)
            {
                case 0:
                    if (red > 0)
                        gotRedData = true;
                    return red;
                case 1:
                    if (green > 0)
                        gotGreenData = true;
                    return green;
                case 2:
                    if (blue > 0)
                        gotBlueData = true;
                    return blue;
                default:
                    if (red > 0)
                        gotRedData = true;
                    if (green > 0)
                        gotGreenData = true;
                    if (blue > 0)
                        gotBlueData = true;
                    if (red != green || red != blue)
                    {
                        colorStrips = true;
                        return (ushort) Math.Min(0xffff, (red*0.3) + (green*0.59) + (blue*0.11));
                    }
                    else
                    {
                        return red;
                    }
            }
        }

        /// <summary>
        /// Each source pixel holds red, green and blue as two-byte values in file byte order at
        /// offsets 0, 2 and 4. Any extra-sample bytes follow and are skipped by the stride.
        /// </summary>
        private void ReadTileTripleWords(Stream stripsStream, int startX, int endX, int startY, int endY, int extraBytesPerPixel)
        {
            int bytesPerSourcePixel = 6 + extraBytesPerPixel;
            int bytesPerRow = ((1 + endX) - startX) * bytesPerSourcePixel;
            endX = Math.Min(endX, imageMemory.Width - 1);
            byte[] rowBuffer = new byte[bytesPerRow];

            for (var yCounter = startY; yCounter <= endY; yCounter++)
            {
                stripsStream.Read(rowBuffer, 0, bytesPerRow);
                if (yCounter < imageMemory.Height)
                {
                    var sourcePosition = 0;
                    for (var xCounter = startX; xCounter <= endX; xCounter++)
                    {
                        var rowBufferPosition = sourcePosition;
                        ushort red = byteOrdering.ToUInt16(rowBuffer, rowBufferPosition);
                        rowBufferPosition += 2;
                        ushort green = byteOrdering.ToUInt16(rowBuffer, rowBufferPosition);
                        rowBufferPosition += 2;
                        ushort blue = byteOrdering.ToUInt16(rowBuffer, rowBufferPosition);

                        var convertedPixelValue = ConvertToGrayscale(red, green, blue);

                        imageMemory.SetPixelValueUnchecked(convertedPixelValue, xCounter, yCounter);
                        sourcePosition += bytesPerSourcePixel;
                    }
                }
            }
        }

        /// <summary>
        /// Each byte is a palette index, and with one byte per pixel its buffer position is simply
        /// xCounter - startX. An index past the end of the palette is CorruptData, and only the low
        /// byte of the entry is stored.
        /// </summary>
        private void ReadTilePaletteBytes(Stream stripStream, int startX, int endX, int startY, int endY)
        {
            int bytesPerSourcePixel = 1;
            int bytesPerRow = ((1 + endX - startX)) * bytesPerSourcePixel;
            endX = Math.Min(endX, imageMemory.Width - 1);

            byte[] rowBuffer = new byte[bytesPerRow];

            for (var yCounter = startY; yCounter <= endY; yCounter++)
            {
                stripStream.Read(rowBuffer, 0, bytesPerRow);
                if (yCounter < imageMemory.Height)
                {
                    for (var xCounter = startX; xCounter <= endX; xCounter++)
                    {
                        var paletteIndex = rowBuffer[xCounter - startX];
                        if (paletteIndex >= palette.Length)
                        {
                            throw new ImageLoadException("CorruptData");
                        }
                        imageMemory.SetPixelValueUnchecked((byte) (palette[paletteIndex] & 0xff), xCounter, yCounter);
                    }
                }
            }
        }

        /// <summary>
        /// Indices are two bytes in file byte order, so an index can exceed a 256-entry palette and
        /// is checked against the palette length. The full 16-bit entry is stored.
        /// </summary>
        private void ReadTilePaletteWords(Stream stripStream, int startX, int endX, int startY, int endY)
        {
            int bytesPerSourcePixel = 2;
            int bytesPerRow = ((1 + endX - startX)) * bytesPerSourcePixel;
            endX = Math.Min(endX, imageMemory.Width - 1);

            byte[] rowBuffer = new byte[bytesPerRow];

            for (var yCounter = startY; yCounter <= endY; yCounter++)
            {
                stripStream.Read(rowBuffer, 0, bytesPerRow);
                if (yCounter < imageMemory.Height)
                {
                    var sourcePosition = 0;
                    for (var xCounter = startX; xCounter <= endX; xCounter++)
                    {
                        var paletteIndex = byteOrdering.ToUInt16(rowBuffer, sourcePosition);
                        if (paletteIndex >= palette.Length)
                        {
                            throw new ImageLoadException("CorruptData");
                        }
                        ushort pixelValue = palette[paletteIndex];
                        imageMemory.SetPixelValueUnchecked(pixelValue, xCounter, yCounter);
                        sourcePosition += bytesPerSourcePixel;
                    }
                }
            }
        }

        /// <summary>
        /// Only the first image directory is read: a two-byte entry count followed by that many
        /// twelve-byte entries. The offset of any following directory is not read.
        /// </summary>
        private void ReadDirectory()
        {
            stream.Position = directoryOffset;
            var buffer = new byte[2];
            if (stream.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                throw new ImageLoadException("IncompleteBlock");
            }
            var directoryTagCount = byteOrdering.ToUInt16(buffer, 0);
            for (var counter = 0; counter < directoryTagCount; counter++)
            {
                ReadDirectoryEntry();
            }
        }

        /// <summary>
        /// Entry layout is tag id, field type, value count, then four bytes holding either the
        /// value itself or the file offset of the values. The last field is kept as a raw number
        /// and decoded later by the readers below.
        /// </summary>
        private void ReadDirectoryEntry()
        {
            var buffer = new byte[12];
            if (stream.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                throw new ImageLoadException("IncompleteBlock");
            }

            TagId tagId = (TagId)byteOrdering.ToUInt16(buffer, 0);
            var tiffType = (TiffType)byteOrdering.ToUInt16(buffer, 2);
            var count = byteOrdering.ToUInt32(buffer, 4);
            var offset = byteOrdering.ToUInt32(buffer, 8);
            tiffTags[tagId] = new Tag(tiffType, count, offset);
        }

        /// <summary>
        /// Bytes 0 and 1 give the byte order, and bytes 4 to 7 give the first directory offset,
        /// which must be decoded with the order just chosen.
        /// </summary>
        private void ReadHeader()
        {
            stream.Position = 0;
            var buffer = new byte[8];
            if (stream.Read(buffer, 0, buffer.Length) != buffer.Length)
            {
                throw new ImageLoadException("IncompleteHeader");
            }

            byteOrdering = buffer[0] == motorolaFlag
                ? (IByteConversion)ByteOrdering.Motorola
                : (IByteConversion)ByteOrdering.Intel;
            directoryOffset = byteOrdering.ToUInt32(buffer, 4);
        }

        /// <summary>
        /// Reads a scalar from the value field. A tag holding more than one value is CorruptData,
        /// so single-valued tags such as ImageWidth cannot be given as arrays.
        /// </summary>
        private long ReadNumericValue(Tag tag)
        {
            if (tag.Count != 1)
            {
                throw new ImageLoadException("CorruptData");
            }
            return ConvertNumericValue(tag.TiffType, tag.Offset);
        }

        private long? ReadOptionalNumericValue(TagId tagId) =>
            tiffTags.ContainsKey(tagId) ? (long?)ReadNumericValue(tiffTags[tagId]) : null;

        /// <summary>
        /// A single value is decoded from the value field; otherwise ReadManyNumericValues decides
        /// between the field and the file.
        /// </summary>
        private long[] ReadNumericValues(Tag tag) =>
            tag.Count == 1 ? new[] { ConvertNumericValue(tag.TiffType, tag.Offset) } :
                ReadManyNumericValues(tag);

        private long[] ReadOptionalNumericValues(TagId tagId) =>
            !tiffTags.ContainsKey(tagId) ? null : ReadNumericValues(tiffTags[tagId]);

        /// <summary>
        /// Computed in long arithmetic, so a huge count cannot wrap. Example: offset 100, count 10
        /// and 8 bytes per value need a stream of at least 180 bytes.
        /// </summary>
        private void RejectValuesBeyondStream(Tag tag, long bytesPerValue)
        {
            if (tag.Offset + tag.Count * bytesPerValue > stream.Length)
            {
                throw new ImageLoadException("CorruptData");
            }
        }

        /// <summary>
        /// Each rational is two signed 32-bit values, numerator then denominator, always read from
        /// the file. The range check allows 8 bytes for each.
        /// </summary>
        private RationalNumber[] ReadManyRationalValues(Tag tag)
        {
            RejectValuesBeyondStream(tag, 8);
            var rationals = new RationalNumber[tag.Count];
            var position = tag.Offset;
            for (var counter = 0; counter < tag.Count; counter++)
            {
                var numerator = (int)ReadNumericValue(TiffType.Slong, ref position);
                var denominator = (int)ReadNumericValue(TiffType.Slong, ref position);
                rationals[counter] = new RationalNumber(numerator, denominator);
            }
            return rationals;
        }

        /// <summary>
        /// The range check applies only when the values lie outside the directory entry. Inline,
        /// each value is decoded from the raw field, which is then shifted right by one element
        /// width for the next value.
        /// </summary>
        private long[] ReadManyNumericValues(Tag tag)
        {
            var bytesPerType = tag.SizeOfType;
            if (tag.Count * bytesPerType > 4)
            {
                RejectValuesBeyondStream(tag, bytesPerType);
            }
            var numbers = new long[tag.Count];
            var valueOffset = tag.Offset;
            // If all of the requested values fit inside the four-byte value block,
            // read them from there to avoid unnecessary seeking.
            if (tag.Count * bytesPerType <= 4)
            {
                for (uint i = 0; i < tag.Count; i++)
                {
                    numbers[i] = ConvertNumericValue(tag.TiffType, valueOffset);
                    valueOffset >>= 8 * bytesPerType;
                }
            }
            else // Values are stored outside of the directory.
            {
                for (uint i = 0; i < tag.Count; i++)
                {
                    numbers[i] = ReadNumericValue(tag.TiffType, ref valueOffset);
                }
            }
            return numbers;
        }

        /// <summary>
        /// Returns the tag's values as raw bytes, Count times the element size in total. Inline
        /// values come from the leading bytes of the raw field, and others are read from the file
        /// one byte at a time.
        /// </summary>
        private byte[] ReadByteValues(Tag tag)
        {
            var bytesPerType = tag.SizeOfType / 1;
            if (tag.Count * tag.SizeOfType > 4)
            {
                RejectValuesBeyondStream(tag, bytesPerType);
            }
            var count = (int)(tag.Count * bytesPerType);
            var numbers = new byte[count];
            var valueOffset = tag.Offset;
            var serializedTypeLength = tag.SizeOfType;
            // If all of the requested values fit inside the four-byte value block,
            // read them from there to avoid unnecessary seeking.
            if (tag.Count * serializedTypeLength <= 4)
            {
                for (uint i = 0; i < count; i++)
                {
                    numbers[i] = byteOrdering.LeadingBytesToByte(valueOffset);
                    valueOffset >>= 8 * serializedTypeLength;
                }
            }
            else // Values are stored outside of the directory.
            {
                for (uint i = 0; i < count; i++)
                {
                    numbers[i] = (byte)Read(ref valueOffset, 1, byteOrdering.ToByte);
                }
            }
            return numbers;
        }

        /// <summary>
        /// Reads only the first rational at the tag's offset; the count is not examined.
        /// </summary>
        private RationalNumber ReadRationalValue(Tag tag)
        {
            var valueOffset = tag.Offset;
            var numerator = (int)ReadNumericValue(TiffType.Slong, ref valueOffset);
            var denominator = (int)ReadNumericValue(TiffType.Slong, ref valueOffset);
            return new RationalNumber(numerator, denominator);
        }

        private RationalNumber ReadOptionalRationalValue(TagId tagId) =>
            tiffTags.ContainsKey(tagId) ? ReadRationalValue(tiffTags[tagId]) : (RationalNumber)null;

        /// <summary>
        /// Reads one value of the given type from the file at offset and advances offset by its
        /// size, so consecutive calls walk through an array.
        /// </summary>
        private long ReadNumericValue(TiffType tiffType, ref uint offset)
        {
            switch (tiffType)
            {
                case TiffType.Byte:
                    return (byte) Read(ref offset, 1, byteOrdering.ToByte);
                case TiffType.Sbyte:
                    return (sbyte) Read(ref offset, 1, byteOrdering.ToSByte);
                case TiffType.Short:
                    return (ushort) Read(ref offset, 2, byteOrdering.ToUInt16);
                case TiffType.Sshort:
                    return (short) Read(ref offset, 2, byteOrdering.ToInt16);
                case TiffType.Long:
                    return (uint) Read(ref offset, 4, byteOrdering.ToUInt32);
                case TiffType.Slong:
                    return (int) Read(ref offset, 4, byteOrdering.ToInt32);
                default:
                    throw new ImageLoadException("UnsupportedFormat");
            }
        }

        /// <summary>
        /// Interprets the raw four-byte value field as an inline value of the given type, using its
        /// leading bytes in the file's byte order. Types other than the six listed are
        /// UnsupportedFormat.
        /// </summary>
        private long ConvertNumericValue(TiffType tiffType, uint value)
        {
            switch (tiffType)
            {
                case TiffType.Byte:
                    return byteOrdering.LeadingBytesToByte(value);
                case TiffType.Sbyte:
                    return byteOrdering.LeadingBytesToSByte(value);
                case TiffType.Short:
                    return byteOrdering.LeadingBytesToUInt16(value);
                case TiffType.Sshort:
                    return byteOrdering.LeadingBytesToInt16(value);
                case TiffType.Long:
                    return byteOrdering.LeadingBytesToUInt32(value);
                case TiffType.Slong:
                    return byteOrdering.LeadingBytesToInt32(value);
                default:
                    throw new ImageLoadException("UnsupportedFormat");
            }
        }

        /// <summary>
        /// Seeks to valueOffset on every call and advances the caller's offset by size, so reads
        /// made elsewhere in the stream in between do not disturb it.
        /// </summary>
        private T Read<T>(ref uint valueOffset, int size, ConvertBytes<T> conversion)
        {
            var temp = new byte[size];
            stream.Position = valueOffset;
            valueOffset += (uint)size;
            stream.Read(temp, 0, size);
            return conversion(temp, 0);
        }
    }
}
