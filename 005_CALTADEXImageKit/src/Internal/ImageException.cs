/*
 * Defines the base exception for image load and save errors, and a heuristic that guesses from a
 * histogram of the image's centre whether spots are low-valued.
 */
using System;
using System.Runtime.Serialization;

namespace CALTADEX.ImageKit.Internal
{
	[Serializable]
	public class ImageException : Exception
	{
		public ImageException()
		{
			
		}
		public ImageException(string message) : base(message)
		{
			
		}
		public ImageException(string message, Exception inner) : base(message, inner)
		{
		}
		protected ImageException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{ }
	}

    public static class ImageHeuristics
    {
        /// <summary>
        /// Builds a histogram of the central third of the image and finds the indices where the
        /// cumulative count crosses 5%, 50% and 95%. It returns true when the lower spread is at
        /// least as wide as the upper spread.
        /// </summary>
        public static bool GuessIfSpotsAreLow(ImageMemory image)
        {
            Histogram hist = new Histogram(image.MaximumPossiblePixelValue + 1);
            var center = new System.Drawing.Rectangle(System.Drawing.Point.Empty, image.Size);
            // Inflating by minus a third of each dimension on every side leaves the middle third:
            // a 300 by 300 image gives the square from 100 to 199.
            center.Inflate(-image.Width / 3, -image.Height / 3);

            long count = 0;
            for (int row = center.Top; row < center.Bottom; row++)
            {
                for (int column = center.Left; column < center.Right; column++)
                {
                    var pixelValue = image.GetPixelValueUncheckedS(column, row);
                    hist.Add(pixelValue);
                    count++;
                }
            }
            int low = 0;
            int middle = 0;
            int high = 0;
            long accumulatedCount = 0;
            {
                int lim = image.MaximumPossiblePixelValue;
                for (int i = 0; i <= lim; i++)
                {
                    accumulatedCount += hist.GetCountForIndex(i);
                    // Each marker keeps the last index that is still below its fraction, so an
                    // empty sample leaves all three at 0 and the result is true.
                    if (accumulatedCount < count * 0.05)
                    {
                        low = i;
                    }
                    if (accumulatedCount < count / 2)
                    {
                        middle = i;
                    }
                    if (accumulatedCount < count * 0.95)
                    {
                        high = i;
                    }
                }
            }
            return (middle - low) >= (high - middle);
        }
    }
}
