/*
 * Loads a Fuji image from a text header stream and a separate pixel stream. The first header line
 * picks the header parser. The parsed size, resolution and bit depth are cached in fields that
 * LoadFuji and the pixel readers then use, so LoadHeader must run first. After the pixels are
 * read, the hash is computed unless it is skipped. Calibration, resolution and the optional header
 * values are attached as tags.
 */
using System;
using System.IO;
using CALTADEX.ImageKit.Internal.Fuji;

namespace CALTADEX.ImageKit.Internal
{
	/// <summary>
	/// Used to load Fuji image files
	/// </summary>
	public class FujiReader
	{
		/// <summary>
		/// LoadHeader fills these from the parsed header and the other methods read them; Read
		/// creates a fresh instance for each load.
		/// </summary>
		private uint widthResolution;
		private uint heightResolution;
		private uint width;
		private uint height;
		private uint bitsPerPixel;

		/// <summary>
		/// Loads a fuji image using the supplied stream
		/// </summary>
		/// <param name="headerStream">The header stream.</param>
		/// <param name="imageStream">The image stream.</param>
		/// <param name="skip">Indicates which sections of the fuji file should be skipped</param>
		public static ImageMemory Read(Stream headerStream, Stream imageStream, ImageLoadSkipSections skip)
		{
			var loader = new FujiReader();
			return loader.LoadFuji(headerStream, imageStream, skip);
		}

		private ImageMemory LoadFuji(Stream headerStream, Stream imageStream, ImageLoadSkipSections skip)
		{
            FujiFileHeader fujiFileHeader = LoadHeader(headerStream);

            // Up to 8 bits per pixel uses one byte per pixel and anything wider uses 16-bit
            // storage; bitDepth is the matching number of levels, 256 or 65536, and sets the size
            // of the calibration table.
            ImageMemoryDepth depth = bitsPerPixel <= 8
                ? ImageMemoryDepth.EightBit
                : ImageMemoryDepth.SixteenBit;

            ImageMemory imageMemory = new ImageMemory((int)width, (int)height, depth);

            int bitDepth = depth == ImageMemoryDepth.EightBit ? 256 : 65536;

            // With the Calibration flag set, no table is built and the header's calibration is not
            // used.
            if ((skip & ImageLoadSkipSections.Calibration) == ImageLoadSkipSections.Calibration)
            {
                imageMemory.Calibration = null;
            }
            else
            {
                imageMemory.Calibration = new CalibrationTable(bitDepth, fujiFileHeader.Calibrate);
            }

            imageMemory.Tags.Add(CustomTags.HorizontalResolution, new RationalNumber(10000, (int)fujiFileHeader.ResolutionX));
            imageMemory.Tags.Add(CustomTags.VerticalResolution, new RationalNumber(10000, (int)fujiFileHeader.ResolutionY));
            imageMemory.Tags.Add(CustomTags.ResolutionUnit, ResolutionUnit.Centimeter);

            LoadImageData(imageMemory, imageStream);

            // The hash is computed once the pixel data is in place and before the header tags are
            // added.
            if ((skip & ImageLoadSkipSections.Hash) == 0)
            {
                imageMemory.ComputeHash();
            }
            imageMemory.Tags.Add(CustomTags.FujiFileHeader, fujiFileHeader);
            
            // Optional header strings become tags only when they are present, so an absent value
            // adds no tag instead of a null one.
            if (fujiFileHeader.OriginalImageHash != null)
            {
                imageMemory.Tags.Add(CustomTags.OriginalImageHash, fujiFileHeader.OriginalImageHash);
            }
            if (fujiFileHeader.OriginalImageKey != null)
            {
                imageMemory.Tags.Add(CustomTags.OriginalImageKey, fujiFileHeader.OriginalImageKey);
            }
            if (fujiFileHeader.Software != null)
            {
                imageMemory.Tags.Add(CustomTags.Software, fujiFileHeader.Software);
            }

            return imageMemory;
        }

		private void LoadImageData(ImageMemory imageMemory, Stream imageStream)
		{
			// Only a bit depth of exactly 8 takes the byte path; every other value reads two bytes
			// per pixel.
			if (bitsPerPixel == 8)
			{
                LoadByteImageData(imageMemory, imageStream);
				return;
			}

            LoadWordImageData(imageMemory, imageStream);
		}

		private void LoadWordImageData(ImageMemory imageMemory, Stream imageStream)
		{
			// One two-byte buffer is reused for every pixel, read row by row in big-endian order;
			// a short read stops the load with an exception.
			byte[] wordBuffer = new byte[2];
		    for (int rowIndex = 0; rowIndex < height; rowIndex++)
			{
				for (int columnIndex = 0; columnIndex < width; columnIndex++)
				{
					if (CalibrationTable.ReadBlock(imageStream, wordBuffer) != wordBuffer.Length)
						throw new ImageLoadException("IncompleteBlock");

					var pixelValue = ByteOrdering.Motorola.ToUInt16(wordBuffer, 0);
					imageMemory.SetPixelValueUnchecked(pixelValue, columnIndex, rowIndex);
				}
			}
		}

		private static void LoadByteImageData(ImageMemory imageMemory, Stream imageStream)
		{
		    imageMemory.ReadImageBytes(imageStream);
		}

		/// <summary>
		/// The first header line selects the parser. The checks run in a fixed order and the first
		/// match wins. A line that no parser accepts means an unsupported format.
		/// </summary>
		private FujiFileHeader LoadHeader(Stream stream)
		{
			var sourceReader = new StreamReader(stream);
            string headerVersion = sourceReader.ReadLine();

            FujiFileHeader header;
            if (BASFujiFileHeader.IsCorrectType(headerVersion))
            {
                header = new BASFujiFileHeader();
            }
            else if (FLAFujiFileHeader.IsCorrectType(headerVersion))
            {
                header = new FLAFujiFileHeader();
            }
            else if (LASFujiFileHeader.IsCorrectType(headerVersion))
            {
                header = new LASFujiFileHeader();
            }
            else if (FLARFujiFileHeader.IsCorrectType(headerVersion))
            {
                header = new FLARFujiFileHeader();
            }
            else if (BASRFujiFileHeader.IsCorrectType(headerVersion))
            {
                header = new BASRFujiFileHeader();
            }
            else
            {
                throw new ImageLoadException("UnsupportedFormat");
            }

            // A FormatException raised while parsing is rethrown as a corrupt-data load error,
            // with the original kept as the inner exception.
            try
            {
                header.ReadFujiHeader(sourceReader);
            }
            catch (System.FormatException e)
            {
                throw new ImageLoadException("CorruptData", e);
            }
            widthResolution = header.ResolutionX;
			heightResolution = header.ResolutionY;
            width = header.Width;
			height = header.Height;
            bitsPerPixel = header.BitsPerPixel;

            // Unequal X and Y resolutions or a zero dimension count as corrupt, so later code can
            // rely on equal resolutions and a non-empty image.
            if (!ResolutionIsEqual() || width == 0 || height == 0)
            {
                throw new ImageLoadException("CorruptData");
            }

            return header;
        }

	    private bool ResolutionIsEqual()
	    {
		    if (widthResolution != heightResolution)
		    {
			    return false;
            }
            return true;
        }
	}
}
