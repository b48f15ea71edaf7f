/*
 * Decodes any image GDI+ can read into an 8-bit ImageMemory. The decoded image is first redrawn
 * into a 24-bit bitmap whose three channels hold the same weighted grey. One channel per pixel is
 * then copied out. The hash follows unless it is skipped, and tags record the source format and
 * mark the image as colour.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace CALTADEX.ImageKit.Internal
{
	static class GdiLoader
	{
		internal static unsafe ImageMemory Read(Stream imageStream, ImageLoadSkipSections skip, GdiImageType type)
		{
			using (var gdiImage = LoadAsGreyscaleBitmap(imageStream))
			{
				var imageSize = gdiImage.Size;
				var imageMemory = new ImageMemory(imageSize.Width, imageSize.Height, ImageMemoryDepth.EightBit);
				var gdiImageData = gdiImage.LockBits(new Rectangle(Point.Empty, imageSize), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
				try
				{
					var scan0 = (byte*)gdiImageData.Scan0.ToPointer();
					for (int i = 0, height = imageSize.Height; i < height; ++i)
					{
						for (int j = 0, width = imageSize.Width; j < width; ++j)
						{
							// Format24bppRgb stores blue, green and red for each pixel, so offset
							// j * 3 is the blue byte, which equals the other two after the grey
							// conversion.
							UInt16 val = scan0[j * 3];
							imageMemory.SetPixelValueUnchecked(val, j, i);
						}
						// Advancing by Stride rather than width * 3 skips the padding GDI+ adds at
						// the end of each row.
						scan0 += gdiImageData.Stride;
					}
				}
				finally
				{
					gdiImage.UnlockBits(gdiImageData);
				}
			
				if ((skip & ImageLoadSkipSections.Hash) != ImageLoadSkipSections.Hash)
				{
					imageMemory.ComputeHash();
				}
                imageMemory.Tags.Add(CustomTags.LoadedByGdi, type);
                imageMemory.Tags.Add(CustomTags.ColorImage, true);
				return imageMemory;
			}
		}
		/// <summary>
		/// Decoder failures of the three caught kinds become an unsupported-format load error; the
		/// decoded image is disposed once the grey copy exists.
		/// </summary>
		private static Bitmap LoadAsGreyscaleBitmap(Stream imageStream)
		{
			Image gdiImage;
			try
			{
				gdiImage = Image.FromStream(imageStream);
			}
            catch (ExternalException e)
            {
                throw new ImageLoadException("UnsupportedFormat", e);
            }
            catch (OutOfMemoryException e)
            {
                throw new ImageLoadException("UnsupportedFormat", e);
            }
            catch (ArgumentException e)
            {
                throw new ImageLoadException("UnsupportedFormat", e);
            }

			try
			{
				return ConvertToGrayscale(gdiImage);
			}
			finally
			{
				gdiImage.Dispose();
			}
		}
	
		private static Bitmap ConvertToGrayscale(Image img)
		{
			// Each input channel's row sends the same weight to R, G and B, so every output
			// channel becomes 0.3R + 0.59G + 0.11B; pure red at 255 becomes about 76 in all three
			// channels.
			var colormatrix = new ColorMatrix(new[]{
				new[]{.3f, .3f, .3f, 0, 0f},
				new[]{.59f, .59f, .59f, 0, 0f},
				new[]{.11f, .11f, .11f, 0,0f},
				new[] {0f, 0, 0, 1f,0,0f},
				new[] {0f, 0, 0, 0, 1, 0f},
				new[] {0f, 0, 0, 0, 0, 1f}
			});

			var greyscaleBitmap = new Bitmap(img.Width, img.Height, PixelFormat.Format24bppRgb);
			using(var graphics = Graphics.FromImage(greyscaleBitmap))
			using(var attributes = new ImageAttributes())
			{
				attributes.SetColorMatrix(colormatrix);
				graphics.DrawImage(img, new Rectangle(0, 0, img.Width, img.Height), 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, attributes);
			}

			return greyscaleBitmap;
		}
	}
}
