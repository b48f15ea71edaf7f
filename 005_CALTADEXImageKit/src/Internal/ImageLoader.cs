/*
 * Routes an image file or stream to the matching decoder by its extension, and wraps the result
 * with flags that tell which colour channels it holds. TIFF-like extensions try TiffReader first
 * and fall back to GDI+ when it raises a load error. Common raster formats go straight to
 * GdiLoader, and the cache format has its own reader. Argument, access, support and I/O errors are
 * rethrown as ImageLoadException, and a separate collector gathers several load failures into one
 * message.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;

namespace CALTADEX.ImageKit.Internal
{
	public static class ImageLoader
	{
        /// <summary>
        /// A failure of any exception type gives null instead of an exception, so callers cannot
        /// tell why loading failed.
        /// </summary>
        public static LoadedImage Load_NoExceptions(string file)
        {
            try
            {
                return Load(file, ImageLoadSkipSections.None);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static LoadedImage Load(string file, ImageLoadSkipSections skip = ImageLoadSkipSections.None, int channel = -1)
		{
			// The file stream is closed once loading returns, so each decoder must finish reading
			// before then; the extension, dot included, picks the decoder.
			using (var stream = File.OpenRead(file))
			{
                return LoadPartial(stream, Path.GetExtension(file), skip, "image", channel);
			}
		}

        public static LoadedImage LoadPartial(Stream imageStream, string extension, ImageLoadSkipSections  skip, string nameForErrors, int channel = -1)
		{
            try
			{
				// Matching ignores case, so .tif and .TIF load alike. An unknown extension raises
				// an unsupported-format error that passes through the catch blocks below
				// unchanged, because ImageLoadException is none of the caught types.
				switch (extension.ToUpperInvariant())
				{
					case ".2DF":
						{
							return new LoadedImage
							{
                                imageMemory = CacheFileReader.Read(imageStream, skip)
							};
						}
					case ".PNG":
						{
                            // The stream is rewound before the GDI+ read here, while the JPEG, BMP
                            // and GIF branches read from the stream's current position.
                            imageStream.Position = 0;
							var gdiImage = GdiLoader.Read(imageStream, skip, GdiImageType.Png);
					        return new LoadedImage
					        {
                                imageMemory = gdiImage,
					            rgb = true,
					            rgb_bluePresent = true, rgb_greenPresent = true, rgb_redPresent = true
					        };
                        }
                    case ".TIF":
                    case ".TIFF":
                    case ".GEL":
                    case ".MEL":
                        try
                        {
							var tiff = new TiffReader();
                            // Only the TIFF reader receives channel; the other formats ignore it.
                            tiff.channelIndex = channel;
                            ImageMemory tiffImage = tiff.LoadTiff(imageStream, skip);
                            return new LoadedImage
                            {
                                imageMemory = tiffImage,
                                rgb = tiff.isRGB,
                                rgb_redPresent = tiff.gotRedData,
                                rgb_bluePresent=tiff.gotBlueData,
                                rgb_greenPresent=tiff.gotGreenData
                            };
                        }
                        catch (ImageLoadException)
                        {
                            // TiffReader may already have consumed part of the stream, so it is
                            // rewound before GDI+ reads it; the fallback result is flagged as full
                            // RGB.
                            imageStream.Position = 0;
                            var gdiImage = GdiLoader.Read(imageStream, skip, GdiImageType.Tiff);
                            return new LoadedImage
                            {
                                imageMemory = gdiImage,
                                rgb = true,
                                rgb_bluePresent = true, rgb_greenPresent = true, rgb_redPresent = true
                            };
                        }
                    case ".IMG":
                        // This NotSupportedException is caught below and rethrown as an
                        // ImageLoadException.
                        throw new NotSupportedException("Cannot read IMG with a single stream - use file based variant of LoadPartial instead");
                    case ".JPG":
                    case ".JPEG":
                        {
                            var gdiImage = GdiLoader.Read(imageStream, skip, GdiImageType.Jpeg);
                            return new LoadedImage
                            {
                                imageMemory = gdiImage,
                                rgb = true,
                                rgb_bluePresent = true, rgb_greenPresent = true, rgb_redPresent = true
                            };
                        }
                    case ".BMP":
                        {
                            var gdiImage = GdiLoader.Read(imageStream, skip, GdiImageType.Bmp);
                            return new LoadedImage
                            {
                                imageMemory = gdiImage,
                                rgb = true,
                                rgb_bluePresent = true, rgb_greenPresent = true, rgb_redPresent = true
                            };
                        }
                    case ".GIF":
                        {
                            var gdiImage = GdiLoader.Read(imageStream, skip, GdiImageType.Gif);
                            return new LoadedImage
                            {
                                imageMemory = gdiImage,
                                rgb = true,
                                rgb_bluePresent = true, rgb_greenPresent = true, rgb_redPresent = true
                            };
                        }
                    default:
                            throw new ImageLoadException("UnsupportedFormat");

				}
			}
			catch (ArgumentException e)
			{
				// Each wrapper keeps the original exception as its inner exception.
				throw new ImageLoadException(
					string.Format(CultureInfo.CurrentCulture, "UnableToOpenFile", nameForErrors), e);
			}
			catch (UnauthorizedAccessException e)
			{
				throw new ImageLoadException(
					string.Format(CultureInfo.CurrentCulture, "UnableToAccessFile", nameForErrors),
					e);
			}
			catch (NotSupportedException e)
			{
				throw new ImageLoadException(
					string.Format(CultureInfo.CurrentCulture, "UnableToOpenFile", nameForErrors), e);
			}
			catch (IOException e)
			{
				throw new ImageLoadException(
					string.Format(CultureInfo.CurrentCulture, "UnableToOpenFile", nameForErrors), e);
			}
        }

        /// <summary>
        /// The rgb flags describe the decoded source: the GDI+ paths set all of them to true, while
        /// TIFF loads copy what TiffReader reported.
        /// </summary>
        public class LoadedImage
        {
            public ImageMemory imageMemory { get; set; }
            public bool rgb { get; set; }
            public bool rgb_redPresent { get; set; }
            public bool rgb_greenPresent { get; set; }
            public bool rgb_bluePresent { get; set; }

        }
	}

	[Serializable]
	public class ImageLoadException : ImageException
	{
		public ImageLoadException()
		{
			
		}
		public ImageLoadException(string message) : base(message)
		{
			
		}
		public ImageLoadException(string message, Exception inner) : base(message, inner)
		{
		}
		protected ImageLoadException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{ }
	}

    /// <summary>
    /// Collects exceptions from several loads. Exceptions exposes the live list, so adding through
    /// it has the same effect as calling Add.
    /// </summary>
    public class ImageLoadExceptions
    {
        private readonly List<Exception> imageLoadExceptions = new List<Exception>();
        public System.Collections.Generic.ICollection<Exception> Exceptions
        {
            get
            {
                return imageLoadExceptions;
            }
        }

        /// <summary>
        /// No exceptions give null, one gives its own message, and two or more give a summary.
        /// </summary>
        public string GetLoadExceptionMessage()
        {
            switch (imageLoadExceptions.Count)
            {
                case 0:
                    return null;
                case 1:
                    return imageLoadExceptions[0].Message;
                default:
                    return GetMultipleImageLoadFailuresMessage();
            }
        }

        private string GetMultipleImageLoadFailuresMessage()
        {
            System.Text.StringBuilder message = new System.Text.StringBuilder(string.Format(CultureInfo.CurrentCulture, "MultipleImageLoadFailures", imageLoadExceptions.Count));
            {
                int nMessages = 0;
                foreach (Exception exception in imageLoadExceptions)
                {
                    // At most ten messages are listed: with twelve exceptions the summary holds
                    // ten messages and then a line with an ellipsis.
                    if (++nMessages > 10)
                    {
                        message.Append(Environment.NewLine);
                        message.Append("...");
                        break;
                    }
                    message.Append(Environment.NewLine);
                    message.Append(exception.Message);
                }
            }
            return message.ToString();
        }

        public void Add(Exception exception)
        {
            imageLoadExceptions.Add(exception);
        }
        public bool HasExceptions
        {
            get { return imageLoadExceptions.Count != 0; }
        }
    }
}
