/*
 * Provides static image-processing routines over ImageMemory pixel grids: grey-scale morphology,
 * per-pixel arithmetic, built-in and caller-supplied convolutions, a 5x5 median, Sobel gradients,
 * a multi-scale wavelet noise filter, quadrilateral and mapping warps, resizing and rotation. Most
 * routines split the work with Parallel.For by rows or columns. Many give each worker a scratch
 * array holding a sliding window of rows or columns, so each source pixel is read a few times per
 * row rather than once per kernel tap. Many filters read edge pixels through Reflect, which
 * mirrors out-of-range indices back into the image. Many entry points throw ArgumentException when
 * the images differ in size, and several refuse or clone when source and destination are the same
 * object, because their workers read neighbouring pixels that another worker may already have
 * overwritten.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Drawing;
using CALTADEX.ImageKit.Internal;


namespace CALTADEX.ImageKit {
    /// <summary>
    /// Nipl is a collection of routines to execute common image processing functions.
    /// </summary>
    public static class Nipl {
        #region Constants

        /// <summary>
        /// Fixed-point precision for Rotate: source coordinates carry 10 fractional bits, so 1.0 is
        /// stored as 1024 and the fractional part is the low 10 bits selected by _GONIO_MASK
        /// (1023).
        /// </summary>
        private const int _GONIO_BITSHIFT = 10;
        /// <summary>
        /// A product of two fixed-point weights has 20 fractional bits, so shifting a weighted sum
        /// right by 20 returns it to pixel units. FindMedian also uses this constant and
        /// _GONIO_BITSHIFT, but only as the plain array offsets 20 and 10.
        /// </summary>
        private const int _GONIO_BITSHIFT_x_2 = 20;
        private const int _GONIO_SCALE = 1 << _GONIO_BITSHIFT; // 1024, shift(10);
        private const int _GONIO_MASK = _GONIO_SCALE - 1;


        #endregion

        #region Morphology

        /// <summary>
        /// Applies the 3x3 maximum filter iterations times. A single pass between distinct images
        /// writes straight to the destination. Otherwise each pass writes into a scratch image
        /// whose pixel data is then swapped into destinationImage, so no pass reads pixels it has
        /// already overwritten. An iterations value of 0 or less still runs one pass, because the
        /// first pass sits outside the loop.
        /// </summary>
        public static void Dilate(ImageMemoryInteger<UInt16> sourceImage, ImageMemory destinationImage, int iterations) {
            if (sourceImage.Width != destinationImage.Width || sourceImage.Height != destinationImage.Height) {
                throw new ArgumentException("ImagesMustBeSameSize");
            } else if (iterations == 1 && sourceImage != destinationImage) {
                Dilate(sourceImage, destinationImage);
            } else {
                // make sure we don't do any in-place dilation
                ImageMemory temp = new ImageMemory(destinationImage.Width, destinationImage.Height, destinationImage.Depth);
                
                // The first pass reads the caller's source, which may be destinationImage itself.
                // After the swap destinationImage holds the result, and temp holds the old
                // destination data, which the next pass overwrites.
                Dilate(sourceImage, temp);
                ImageMemory.SwapImageBytes(temp, destinationImage);

                // Each later pass dilates the previous result, so the square neighbourhood grows
                // by one pixel per side per pass; iterations = 3 covers a 7x7 square.
                for (int iteration = 2; iteration <= iterations; iteration++) {
                    Dilate(destinationImage, temp);
                    ImageMemory.SwapImageBytes(temp, destinationImage);
                }
            }
        }

        /// <summary>
        /// Mirror of the public Dilate using the 3x3 minimum filter, with the same direct single
        /// pass, the same scratch-and-swap passes, and the same single pass for iterations below 1.
        /// </summary>
        public static void Erode(ImageMemoryInteger<UInt16> sourceImage, ImageMemory destinationImage, int iterations) {
            if (sourceImage.Width != destinationImage.Width || sourceImage.Height != destinationImage.Height) {
                throw new ArgumentException("ImagesMustBeSameSize");
            } else if (iterations == 1 && sourceImage != destinationImage) {
                Erode(sourceImage, destinationImage);
            } else {
                // make sure we don't do any in-place erosion
                ImageMemory temp = new ImageMemory(destinationImage.Width, destinationImage.Height, destinationImage.Depth);

                Erode(sourceImage, temp);
                ImageMemory.SwapImageBytes(temp, destinationImage);

                for (int iteration = 2; iteration <= iterations; iteration++) {
                    Erode(destinationImage, temp);
                    ImageMemory.SwapImageBytes(temp, destinationImage);
                }
            }
        }

        /// <summary>
        /// Writes to each destination pixel the maximum of its 3x3 neighbourhood, with rows split
        /// across workers. Each worker keeps a three-slot ring of per-column vertical maxima (rows
        /// y-1..y+1), so moving one column right computes only column x+1 and overwrites the oldest
        /// slot. Pixels outside the image count as 0, which never raises a maximum, so edge pixels
        /// use only the neighbours that exist. Source and destination must be different images,
        /// because rows y-1 and y+1 are read while other workers write their own rows.
        /// </summary>
        private static void Dilate(ImageMemoryInteger<UInt16> sourceImage, ImageMemoryX<UInt16> destinationImage) {
            Parallel.For<int[]>(
                0, 
                sourceImage.Height,
                () => { return new int[3] { 0, 0, 0 }; },
                (y, _, maximums) => {
                    // The ring array is reused across rows by the same worker, so it is reset
                    // here: slot 2 stands for column -1 (treated as 0) and slot 1 for column 0.
                    maximums[2] = 0;
                    maximums[1] = GetMaximumVerticalNeighbor(sourceImage, 0, y);

                    for (int x = 0, previousColumnOffset = 0; x < sourceImage.Width; x++) {
                        // previousColumnOffset names the slot of the leftmost column, which is no
                        // longer needed, and column x+1 replaces it. Trace: at x = 0, slot 0 gets
                        // column 1, giving columns -1, 0 and 1 in slots 2, 1 and 0; at x = 1, slot
                        // 2 gets column 2, dropping column -1.
                        maximums[previousColumnOffset] = GetMaximumVerticalNeighbor(sourceImage, x + 1, y);

                        // Step the free slot down through 0, 2, 1, 0, ... so it always points at
                        // the oldest column.
                        if (--previousColumnOffset < 0) {
                            previousColumnOffset = 2;
                        }

                        // The order of columns inside the ring does not matter for a maximum, so
                        // all three slots are compared directly.
                        int maximum = Math.Max(Math.Max(maximums[0], maximums[1]), maximums[2]);
                        destinationImage.SetPixelValueUnchecked((ushort)maximum, x, y);
                    }

                    // Returning the array hands the same buffer to this worker's next row.
                    return maximums;
                },
                a => { }
            );
        }

        /// <summary>
        /// Returns the largest of pixel (x, y) and whichever of its upper and lower neighbours
        /// exist. For x at or past the right edge it returns 0, which lets Dilate ask for column
        /// Width without a separate edge case. Negative x is never passed.
        /// </summary>
        private static int GetMaximumVerticalNeighbor(ImageMemoryInteger<UInt16> sourceImage, int x, int y) {
            int maximum = 0;
            if (x < sourceImage.Width) {
                if (y > 0) {
                    maximum = Math.Max(maximum, (int)sourceImage.GetPixelValueS(x, y - 1));
                }
                maximum = Math.Max(maximum, (int)sourceImage.GetPixelValueS(x, y));
                if (y < sourceImage.Height - 1) {
                    maximum = Math.Max(maximum, (int)sourceImage.GetPixelValueS(x, y + 1));
                }
            }
            return maximum;
        }

        /// <summary>
        /// Fills every pixel with value by delegating to the image's Clear.
        /// </summary>
        public static void Set<T>(ImageMemoryX<T> destinationImage, T value) {
            destinationImage.Clear(value);
        }

        #endregion

        #region Region maths
        #region specific for 16 bit integers
        /// <summary>
        /// Per-pixel difference A − B, clamped at 0 by the private Subtract. All three images must
        /// share one size.
        /// </summary>
        public static void Subtract(ImageMemoryX<UInt16> imageA, ImageMemoryX<UInt16> imageB, ImageMemoryX<UInt16> destinationImage) {
            UserProcess(imageA, imageB, destinationImage, Subtract);
        }

        /// <summary>
        /// Floating-point difference without clamping, so results may be negative.
        /// </summary>
        public static void Subtract(ImageMemoryX<double> imageA, ImageMemoryX<double> imageB, ImageMemoryX<double> destinationImage) {
            UserProcess(imageA, imageB, destinationImage, (x, y) => x - y);
        }

        /// <summary>
        /// Per-pixel sum clamped to imageA's maximum possible pixel value, so the ceiling follows
        /// imageA's depth even when destinationImage has another depth.
        /// </summary>
        public static void Add(ImageMemory imageA, ImageMemoryX<UInt16> imageB, ImageMemoryX<UInt16> destinationImage) {
            UserProcess(imageA, imageB, destinationImage, (pixelA, pixelB) => Add(pixelA, pixelB, (int)imageA.MaximumPossiblePixelValue));
        }

        public static void Add(ImageMemoryX<double> imageA, ImageMemoryX<double> imageB, ImageMemoryX<double> destinationImage) {
            UserProcess(imageA, imageB, destinationImage, (x, y) => x + y);
        }

        /// <summary>
        /// Multiplies each source pixel by multiplier into destination through the
        /// source-to-destination UserProcess overload. Each pixel is read and written only at its
        /// own position (x, y).
        /// </summary>
        public static void Multiply(ImageMemoryX<double> source, ImageMemoryX<double> destination, double multiplier) {
            UserProcess(source, destination, x => x * multiplier);
        }

        /// <summary>
        /// Adds a constant to every pixel, from source into destination.
        /// </summary>
        public static void Add(ImageMemoryX<double> source, ImageMemoryX<double> destination, double addend) {
            UserProcess(source, destination, x => x + addend);
        }

        /// <summary>
        /// Pixelwise product of two images, not a matrix product.
        /// </summary>
        public static void Multiply(ImageMemoryX<double> sourceA, ImageMemoryX<double> sourceB, ImageMemoryX<double> destination) {
            UserProcess(sourceA, sourceB, destination, (x, y) => x * y);
        }

        /// <summary>
        /// Squares each pixel, from source into destination.
        /// </summary>
        public static void Square(ImageMemoryX<double> source, ImageMemoryX<double> destination) {
            UserProcess(source, destination, x => x * x);
        }

        /// <summary>
        /// Working in int keeps the negative difference visible before the cast. Example: 100 − 250
        /// gives −150 and returns 0, while 250 − 100 returns 150.
        /// </summary>
        private static UInt16 Subtract(UInt16 pixelA, UInt16 pixelB) {
            int difference = pixelA - pixelB;
            if (difference < 0) {
                return 0;
            } else {
                return (UInt16)difference;
            }
        }

        /// <summary>
        /// Saturating add. With maxPixelValue 4095, 3000 + 2000 = 5000 returns 4095, while 1000 +
        /// 2000 returns 3000. The int sum of two UInt16 values cannot overflow.
        /// </summary>
        private static UInt16 Add(UInt16 pixelA, UInt16 pixelB, int maxPixelValue) {
            int sum = pixelA + pixelB;
            if (sum > maxPixelValue) {
                return (UInt16)maxPixelValue;
            } else {
                return (UInt16)sum;
            }
        }

        /// <summary>
        /// Morphological opening: iterations erosions followed by the same number of dilations,
        /// which removes bright details smaller than the grown square. temp and destinationImage
        /// alternate roles through SwapImageBytes, so each pass reads one buffer and writes the
        /// other. After the erosion loop temp holds the eroded image, and after the dilation loop
        /// destinationImage holds the result. Only the first erosion reads sourceImage, so
        /// sourceImage may be destinationImage.
        /// </summary>
        public static void Open(ImageMemoryInteger<UInt16> sourceImage, ImageMemory destinationImage, int iterations) {
            if (sourceImage.Width != destinationImage.Width || sourceImage.Height != destinationImage.Height) {
                throw new ArgumentException("ImagesMustBeSameSize");
            }

            // we're going to assume an in-place operation can't be done. There's no need.
            ImageMemory temp = new ImageMemory(destinationImage.Width, destinationImage.Height, destinationImage.Depth);

            // perform the erosion, ending up with temp
            Erode(sourceImage, temp);
            // Swap first so destinationImage holds the previous erosion, then erode it back into
            // temp. For iterations = 1 the loop is skipped.
            for (int iteration = 2; iteration <= iterations; iteration++) {
                ImageMemory.SwapImageBytes(temp, destinationImage);
                Erode(destinationImage, temp);
            }

            // perform the dilation back to destinationImage
            Dilate(temp, destinationImage);
            // Same alternation for the dilations, ending with a write into destinationImage: the
            // swap moves the latest result into temp, which is then dilated into destinationImage.
            for (int iteration = 2; iteration <= iterations; iteration++) {
                ImageMemory.SwapImageBytes(temp, destinationImage);
                Dilate(temp, destinationImage);
            }
        }

        /// <summary>
        /// 3x3 minimum filter, built like the private Dilate with a three-slot ring per worker of
        /// per-column vertical minima. Pixels outside the image count as UInt16.MaxValue, which
        /// never lowers a minimum.
        /// </summary>
        private static void Erode(ImageMemoryInteger<UInt16> sourceImage, ImageMemoryX<UInt16> destinationImage) {
            Parallel.For<int[]>(
                0, 
                sourceImage.Height, 
                () => new int[] { UInt16.MaxValue, UInt16.MaxValue, UInt16.MaxValue },
                (y, _, minimums) => {
                    // Reset the reused ring for this row: slot 2 is column -1 (neutral MaxValue)
                    // and slot 1 is column 0.
                    minimums[2] = UInt16.MaxValue;
                    minimums[1] = GetMinimumVerticalNeighbor(sourceImage, 0, y);

                    for (int x = 0, previousColumnOffset = 0; x < sourceImage.Width; x++) {
                        // Overwrite the oldest column's slot with column x+1, the same rotation as
                        // in Dilate.
                        minimums[previousColumnOffset] = GetMinimumVerticalNeighbor(sourceImage, x + 1, y);

                        if (--previousColumnOffset < 0) {
                            previousColumnOffset = 2;
                        }

                        int minimum = Math.Min(Math.Min(minimums[0], minimums[1]), minimums[2]);
                        destinationImage.SetPixelValueUnchecked((ushort)minimum, x, y);
                    }

                    return minimums;
                },
                a => { }
            );
        }

        /// <summary>
        /// Smallest of pixel (x, y) and its existing upper and lower neighbours. Returns
        /// UInt16.MaxValue when x is at or past the right edge.
        /// </summary>
        private static int GetMinimumVerticalNeighbor(ImageMemoryInteger<UInt16> sourceImage, int x, int y) {
            int minimum = UInt16.MaxValue;
            if (x < sourceImage.Width) {
                if (y > 0) {
                    minimum = Math.Min(minimum, (int)sourceImage.GetPixelValueS(x, y - 1));
                }
                minimum = Math.Min(minimum, (int)sourceImage.GetPixelValueS(x, y));
                if (y < sourceImage.Height - 1) {
                    minimum = Math.Min(minimum, (int)sourceImage.GetPixelValueS(x, y + 1));
                }
            }
            return minimum;
        }


        /// <summary>
        /// Morphological closing: iterations dilations followed by the same number of erosions,
        /// which fills dark details smaller than the grown square. It uses the same temp and
        /// destination alternation as Open.
        /// </summary>
        public static void Close(ImageMemoryInteger<UInt16> sourceImage, ImageMemory destinationImage, int iterations) {
            if (sourceImage.Width != destinationImage.Width || sourceImage.Height != destinationImage.Height) {
                throw new ArgumentException("ImagesMustBeSameSize");
            }

            // we're going to assume an in-place operation can't be done. There's no need.
            ImageMemory temp = new ImageMemory(destinationImage.Width, destinationImage.Height, destinationImage.Depth);

            // perform the dilation, ending up with temp
            Dilate(sourceImage, temp);
            for (int iteration = 2; iteration <= iterations; iteration++) {
                ImageMemory.SwapImageBytes(temp, destinationImage);
                Dilate(destinationImage, temp);
            }

            // perform the erosion back to destinationImage
            Erode(temp, destinationImage);
            for (int iteration = 2; iteration <= iterations; iteration++) {
                ImageMemory.SwapImageBytes(temp, destinationImage);
                Erode(temp, destinationImage);
            }
        }

        /// <summary>
        /// Mirrors an index that has stepped past either end of 0..outsideValue-1. On the left it
        /// mirrors about 0 without repeating it: -1 gives 1 and -2 gives 2. On the right it mirrors
        /// about the last index and repeats it: with outsideValue 10, 10 gives 9 and 11 gives 8.
        /// In-range values return unchanged. Only one reflection is applied, so the result lies in
        /// range only for inputs from -(outsideValue-1) to 2·outsideValue-1.
        /// </summary>
        private static int Reflect(int value, int outsideValue) {
            if (value < 0) {
                return -value;
            } else {
                int distancePastEdge = outsideValue - value;
                if (distancePastEdge <= 0) {
                    return outsideValue + distancePastEdge - 1;
                } else {
                    return value;
                }
            }
        }

        /// <summary>
        /// Copies pixel by pixel on the calling thread after the size check. Unlike Exchange, it
        /// leaves sourceImage's data in place.
        /// </summary>
        public static void Copy<T>(ImageMemoryX<T> sourceImage, ImageMemoryX<T> destinationImage) {
            if (sourceImage.Width != destinationImage.Width || sourceImage.Height != destinationImage.Height) {
                throw new System.ArgumentException("ImagesMustBeSameSize");
            }
            for (int y = 0; y < sourceImage.Height; y++) {
                for (int x = 0; x < sourceImage.Width; x++) {
                    destinationImage.SetPixelValueUnchecked(sourceImage.GetPixelValueUncheckedS(x, y), x, y);
                }
            }
        }

        /// <summary>
        /// Swaps the pixel data of the two images after the size check instead of copying pixels.
        /// </summary>
        public static void Exchange<T>(ImageMemoryX<T> sourceImage, ImageMemoryX<T> destinationImage) {
            if (sourceImage.Width != destinationImage.Width || sourceImage.Height != destinationImage.Height) {
                throw new System.ArgumentException("ImagesMustBeSameSize");
            }
            ImageMemoryX<T>.SwapImageBytes(sourceImage, destinationImage);
        }

        #endregion
        #endregion

        #region Filters
        /// <summary>
        /// Coefficients are listed top row first. Convolve3x3 flips the kernel, so the row 1, 2, 1
        /// multiplies the row below the pixel and -1, -2, -1 the row above. The divisor 1 leaves
        /// the weighted sum unscaled, so it can be negative.
        /// </summary>
        private static readonly FilterMatrix horizontalSobelFilter = new FilterMatrix(
              1, new int[] { 1,  2,  1, 
                             0,  0,  0, 
                            -1, -2, -1 });
        /// <summary>
        /// Columns -1, 0, 1 weighted 1, 2, 1. After the flip, the positive column multiplies the
        /// pixels to the left of the centre.
        /// </summary>
        private static readonly FilterMatrix verticalSobelFilter = new FilterMatrix(
              1, new int[] { -1,  0,  1, 
                             -2,  0,  2, 
                             -1,  0,  1 });
        /// <summary>
        /// Box blur: 25 equal weights over a divisor of 25 give the plain mean of the 5x5 window.
        /// </summary>
        private static readonly FilterMatrix blurMatrix = new FilterMatrix(25, 
            new int[] { 1,  1,  1,  1,  1, 
                        1,  1,  1,  1,  1, 
                        1,  1,  1,  1,  1, 
                        1,  1,  1,  1,  1, 
                        1,  1,  1,  1,  1 });
        /// <summary>
        /// Gaussian-shaped 5x5 weights. The divisor 571 equals the coefficient total (row sums 30 +
        /// 128 + 255 + 128 + 30), so a flat region keeps its value.
        /// </summary>
        private static readonly FilterMatrix gaussianMatrix = new FilterMatrix(571, new int[] {  2,  7, 12,  7,  2, 
                                                                                                 7, 31, 52, 31,  7, 
                                                                                                12, 52,127, 52, 12, 
                                                                                                 7, 31, 52, 31,  7,  
                                                                                                 2,  7, 12,  7,  2 });

        /// <summary>
        /// Accepts only a 5x5 window anchored at (2, 2) and throws for any other size or anchor.
        /// When both arguments are the same image, the source is replaced by a clone, so the column
        /// workers of Convolve5x5 read unmodified pixels.
        /// </summary>
        public static void Blur<T>(ImageMemoryX<T> sourceImage, ImageMemoryX<T> destinationImage, int columns, int rows, int anchorX, int anchorY) {
            if (columns != 5 || rows != 5 || anchorX != 2 || anchorY != 2) {
                throw new ArgumentException("FilterParametersNotSupported");
            } else {
                // in-place operations are not supported, so just make a copy instead!
                if (sourceImage == destinationImage) {
                    sourceImage = sourceImage.Clone();
                }

                Convolve5x5(1, sourceImage, destinationImage, blurMatrix);
            }
        }

        /// <summary>
        /// Maps an IplFilter value to one of the static kernels. The two Sobel kernels go through
        /// Convolve3x3 and the Gaussian through Convolve5x5 with a tap spacing of 1; any other
        /// value throws. In-place use throws here, whereas Blur clones the source.
        /// </summary>
        public static void FixedFilter<T>(ImageMemoryX<T> sourceImage, ImageMemoryX<T> destinationImage, IplFilter filter) {
            if (sourceImage.Width != destinationImage.Width || sourceImage.Height != destinationImage.Height) {
                throw new ArgumentException("ImagesMustBeSameSize");
            } else if (sourceImage == destinationImage) {
                throw new ArgumentException("SourceAndDestinationCannotBeTheSameImage");
            } else {
                switch (filter) {
                    case IplFilter.SobelHorizontalThree:
                        Convolve3x3(sourceImage, destinationImage, horizontalSobelFilter);
                        break;
                    case IplFilter.SobelVerticalThree:
                        Convolve3x3(sourceImage, destinationImage, verticalSobelFilter);
                        break;
                    case IplFilter.GaussianFive:
                        Convolve5x5(1, sourceImage, destinationImage, gaussianMatrix);
                        break;
                    default:
                        throw new ArgumentException("FilterNotSupported");
                }
            }
        }

        /// <summary>
        /// Per-worker scratch for MedianFilter. Unsorted holds the 5x5 window as five sorted runs
        /// of five pixels arranged in a ring, and Sorted receives FindMedian's partial merges. One
        /// instance is allocated per worker and reused for every column it processes.
        /// </summary>
        private sealed class Cache5x5 {
            public ushort[] Unsorted { get; private set; }
            public ushort[] Sorted { get; private set; }

            public Cache5x5() {
                Unsorted = new ushort[25];
                Sorted = new ushort[25];
            }
        }

        /// <summary>
        /// 5x5 median filter with reflected edges, accepting only a 5x5 window anchored at (2, 2).
        /// Work is split by destination column, and each worker walks its column from top to
        /// bottom. The five window rows are kept as five sorted runs of five in a 25-slot ring, so
        /// each step reads and sorts only the new bottom row before merging the runs to find the
        /// median. Source and destination must differ, because neighbouring columns are read while
        /// other workers write.
        /// </summary>
        public static void MedianFilter(ImageMemory sourceImage, ImageMemory destinationImage, int columns, int rows, int anchorX, int anchorY) {
            if (sourceImage.Width != destinationImage.Width || sourceImage.Height != destinationImage.Height) {
                throw new ArgumentException("ImagesMustBeSameAndInteger");
            } else if (sourceImage == destinationImage) {
                throw new ArgumentException("SourceAndDestinationCannotBeTheSameImage");
            } else if (columns != 5 || rows != 5 || anchorX != 2 || anchorY != 2) {
                throw new ArgumentException("FilterParametersNotSupported");
            } else {
                // The first two constants bound the pre-cached rows (-2 through 1). nUnsortedIndex
                // is where the first incoming row goes, right after those four runs of five.
                const int nLeftSourceColumns = 2;
                const int nRightSourceColumns = 2;
                const int nUnsortedIndex = 20;

                Parallel.For<Cache5x5>(0, destinationImage.Width,
                    () => new Cache5x5(),
                    (destinationX, _, state) => {
                        // Both arrays belong to this worker's Cache5x5, so no other worker touches
                        // them.
                        ushort[] unsorted = state.Unsorted;
                        ushort[] sorted = state.Sorted;
                        // compile four rows of 5 sorted pixels
                        int nSmallCacheIndex = 0;
                        for (int srcY = -nLeftSourceColumns; srcY < nRightSourceColumns; srcY++) { // -2 to 1, so 4 rows pre-cached
                            // Rows above the top edge are mirrored, so rows -2 and -1 read rows 2
                            // and 1.
                            int reflectedY = Reflect(srcY, sourceImage.Height);
                            for (int srcX = destinationX - 2; srcX <= destinationX + 2; srcX++) { // destX-2 to destX+2; 2+2+1 = 5 columns
                                // unsorted
                                unsorted[nSmallCacheIndex++] = sourceImage.GetPixelValueUncheckedS(Reflect(srcX, sourceImage.Width), reflectedY);
                            }
                            // sort it
                            Array.Sort(unsorted, nSmallCacheIndex - 5, 5);
                        }

                        // Ring slot for the next incoming row. It starts at 20 and runs 20, 0, 5,
                        // 10, 15, 20, ..., so each new row replaces the oldest run.
                        int nLargeCacheIndex = nUnsortedIndex;
                        for (int nDestY = 0; nDestY < destinationImage.Height; nDestY++) {
                            // The incoming row is the window's bottom row, anchorY (2) below the
                            // output row. Near the bottom it reflects: with Height 100, output row
                            // 98 reads row 100, which maps to 99.
                            int reflectedY = Reflect(nDestY + anchorY, sourceImage.Height);
                            for (int srcX = destinationX - 2; srcX <= destinationX + 2; srcX++) { // destX-2 to destX+2; 2+2+1 = 5 columns
                                ushort PixelSource = sourceImage.GetPixelValueUncheckedS(Reflect(srcX, sourceImage.Width), reflectedY);
                                // unsorted pixel
                                unsorted[nLargeCacheIndex++] = PixelSource;
                            }
                            // sort it
                            Array.Sort(unsorted, nLargeCacheIndex - 5, 5);
                            if (nLargeCacheIndex == 25) { // 25 cached pixels, time to rewind
                                nLargeCacheIndex = 0; // in the ring, back where we started
                            }

                            // The runs sit in the ring in rotated order. That does not matter
                            // here, because the median depends only on the 25 values, not on which
                            // row holds them.
                            ushort value = FindMedian(sorted, unsorted);
                            destinationImage.SetPixelValueUnchecked(value, destinationX, nDestY);
                        }

                        return state;
                    },
                    state => { }
                );
            }
        }

        /// <summary>
        /// Finds the median of 25 values given as five sorted runs of five in sortedFives. Runs 0
        /// and 1 merge into result[0..9], and run 2 merges with those into result[10..24]. Runs 3
        /// and 4 then merge into result[0..9], whose earlier contents have already been used.
        /// Finally MergeToMedian walks the merge of those 10 and 15 values and stops at the 13th,
        /// which is the median.
        /// </summary>
        private static ushort FindMedian(ushort[] result, ushort[] sortedFives) {
            Merge(result, 0, sortedFives, 0, 5, sortedFives, 5, 5);
            // Output starts at offset 10 while the second input reads result[0..9], so the merge
            // never overwrites a value it has yet to read.
            Merge(result, _GONIO_BITSHIFT, sortedFives, _GONIO_BITSHIFT, 5, result, 0, _GONIO_BITSHIFT);
            Merge(result, 0, sortedFives, 15, 5, sortedFives, _GONIO_BITSHIFT_x_2, 5);
            return MergeToMedian(result, 0, _GONIO_BITSHIFT, result, _GONIO_BITSHIFT, 15);
        }

        /// <summary>
        /// Two-way merge of two sorted ranges into output starting at outputIndex; on ties it takes
        /// from first. Output may share an array with an input only where the written range does
        /// not overlap input still to be read.
        /// </summary>
        private static void Merge(ushort[] output, int outputIndex, ushort[] first, int firstIndex, int firstCount, ushort[] second, int secondIndex, int secondCount) {
            // merge while both piles are still usable
            while (firstCount > 0 && secondCount > 0) {
                if (first[firstIndex] <= second[secondIndex]) {
                    output[outputIndex++] = first[firstIndex++];
                    firstCount--;
                } else {
                    output[outputIndex++] = second[secondIndex++];
                    secondCount--;
                }
            }

            // dump the rest of the first
            while (firstCount > 0) {
                output[outputIndex++] = first[firstIndex++];
                firstCount--;
            }

            // dump the rest of the second
            while (secondCount > 0) {
                output[outputIndex++] = second[secondIndex++];
                secondCount--;
            }
        }

        /// <summary>
        /// Walks the merged order of two sorted ranges without storing it and returns the element
        /// at position 12, the 13th smallest, which is the median of 25. nDestCounter is tested
        /// before it is decremented, so it reads 0 on the 13th element. The final return of 0 is
        /// reached only if the two ranges hold fewer than 13 values in total.
        /// </summary>
        private static ushort MergeToMedian(ushort[] first, int firstIndex, int firstCount, ushort[] second, int secondIndex, int secondCount) {
            int nDestCounter = 12;
            while (firstCount > 0 && secondCount > 0) {
                if (first[firstIndex] <= second[secondIndex]) {
                    if (nDestCounter-- == 0) {
                        return first[firstIndex];
                    }
                    firstIndex++;
                    firstCount--;
                } else {
                    if (nDestCounter-- == 0) {
                        return second[secondIndex];
                    }
                    secondIndex++;
                    secondCount--;
                }
            }

            // dump the rest of the first
            while (firstCount > 0) {
                if (nDestCounter-- == 0) {
                    return first[firstIndex];
                }
                firstIndex++;
                firstCount--;
            }

            // dump the rest of the second
            while (secondCount > 0) {
                if (nDestCounter-- == 0) {
                    return second[secondIndex];
                }
                secondIndex++;
                secondCount--;
            }

            // should never happen
            return 0;
        }


        #endregion

        #region scalar ops

        /// <summary>
        /// Rescales pixel values by the ratio of the two images' maximum possible values,
        /// truncating the result. If the source maximum is 255 and the destination maximum is
        /// 65535, the factor is 257 and 200 becomes 51400; in the other direction, 1000 × 255/65535
        /// ≈ 3.89 becomes 3.
        /// </summary>
        public static void Scale(ImageMemory sourceImage, ImageMemory destinationImage) {
            if (sourceImage.Height != destinationImage.Height || sourceImage.Width != destinationImage.Width) {
                throw new ArgumentException("ImagesMustBeSameSize");
            }

            double scaleFactor = (double)destinationImage.MaximumPossiblePixelValue / (double)sourceImage.MaximumPossiblePixelValue;
            UserProcess(sourceImage, destinationImage, x => (ushort)(x * scaleFactor));
        }

        /// <summary>
        /// Linearly maps the range minimum..maximum onto 0..destination maximum, rounding with
        /// Math.Round (ties to even) and clamping. Example with minimum 10, maximum 20 and a
        /// maximum pixel value of 255: the factor is 25.5, so 15 gives 127.5 and rounds to 128, 25
        /// gives 382.5 and clamps to 255, and 5 gives a negative value and clamps to 0.
        /// </summary>
        public static void ScaleFP(ImageMemoryX<double> sourceImage, ImageMemory destinationImage, double minimum, double maximum) {
            if (sourceImage.Height != destinationImage.Height || sourceImage.Width != destinationImage.Width) {
                throw new ArgumentException("ImagesMustBeSameSize");
            }

            double scaleFactor = destinationImage.MaximumPossiblePixelValue / (maximum - minimum);
            UserProcess(sourceImage, destinationImage, x => (ushort)Math.Min(Math.Max(0, Math.Round((x - minimum) * scaleFactor)), destinationImage.MaximumPossiblePixelValue));
        }

        /// <summary>
        /// Inverse mapping: pixel 0 maps to minimum and the maximum possible pixel value maps to
        /// maximum, without rounding. With a maximum pixel value of 255, minimum 10 and maximum 20,
        /// pixel 255 gives 20 and pixel 51 gives 12.
        /// </summary>
        public static void ScaleFP(ImageMemory sourceImage, ImageMemoryX<double> destinationImage, double minimum, double maximum) {
            if (sourceImage.Height != destinationImage.Height || sourceImage.Width != destinationImage.Width) {
                throw new ArgumentException("ImagesMustBeSameSize");
            }

            double scaleFactor = (maximum - minimum) / sourceImage.MaximumPossiblePixelValue;
            UserProcess(sourceImage, destinationImage, x => (x * scaleFactor) + minimum);
        }

        /// <summary>
        /// Extremes of a floating-point image. The seeds make any pixel replace them. For an image
        /// with no rows, minimum stays double.MaxValue and maximum stays double.MinValue.
        /// </summary>
        public static void MinMax(ImageMemoryX<double> sourceImage, out double minimum, out double maximum) {
            MinMax<double>(sourceImage, double.MinValue, double.MaxValue, out minimum, out maximum, Math.Min, Math.Max);
        }

        /// <summary>
        /// Same search for 16-bit images, seeded with 0 and UInt16.MaxValue.
        /// </summary>
        public static void MinMax(ImageMemoryX<UInt16> sourceImage, out UInt16 minimum, out UInt16 maximum) {
            MinMax<UInt16>(sourceImage, 0, UInt16.MaxValue, out minimum, out maximum, Math.Min, Math.Max);
        }

        /// <summary>
        /// Picks one of two values; MinMax passes Math.Min and Math.Max as method groups.
        /// </summary>
        private delegate T Orderer<T>(T first, T second);

        /// <summary>
        /// Running extremes of one worker. Note that the constructor takes max before min.
        /// </summary>
        private class MaxAndMin<T> {
            public MaxAndMin(T max, T min) {
                this.Max = max;
                this.Min = min;
            }

            public T Max { get; set; }
            public T Min { get; set; }
        }

        /// <summary>
        /// Each worker folds its rows into its own MaxAndMin without locking. When a worker
        /// finishes, the final delegate merges its pair into the shared totals. The running maximum
        /// starts at absoluteMinimum and the running minimum at absoluteMaximum, so the first pixel
        /// seen replaces both.
        /// </summary>
        private static void MinMax<T>(ImageMemoryX<T> sourceImage, T absoluteMinimum, T absoluteMaximum, out T minimum, out T maximum, Orderer<T> findMin, Orderer<T> findMax) {
            T wholeMaximum = absoluteMinimum;
            T wholeMinimum = absoluteMaximum;

            object outputLock = new object();
            int width = sourceImage.Width;

            Parallel.For<MaxAndMin<T>>(
                0, 
                sourceImage.Height, 
                () => new MaxAndMin<T>(absoluteMinimum, absoluteMaximum),
                (y, _, state) => {
                    for (int x = 0; x < width; x++) {
                        var value = sourceImage.GetPixelValueUncheckedS(x, y);
                        state.Min = findMin(value, state.Min);
                        state.Max = findMax(value, state.Max);
                    }
                    return state;
                },
                state => {
                    // Workers finish on different threads, so the shared totals are updated only
                    // under the lock.
                    lock (outputLock) {
                        wholeMinimum = findMin(wholeMinimum, state.Min);
                        wholeMaximum = findMax(wholeMaximum, state.Max);
                    }
                }
            );

            // Parallel.For returns only after every worker's final delegate has run, so the totals
            // are complete here.
            maximum = wholeMaximum;
            minimum = wholeMinimum;
        }

        #endregion

        #region Functional Programmer code
        /// <summary>
        /// Applies process to the pixels at the same position in two images and stores the result
        /// in the destination, with rows in parallel. Both sources must match the destination's
        /// size. Each output reads only its own position, so the destination may also be a source,
        /// as CombinedWaveletFilter does with Add. process may run on several threads at once.
        /// </summary>
        public static void UserProcess<T>(ImageMemoryX<T> sourceImageA, ImageMemoryX<T> sourceImageB, ImageMemoryX<T> destinationImage, Func<T, T, T> process) {
            if (sourceImageA.Width != destinationImage.Width || sourceImageA.Height != destinationImage.Height ||
                sourceImageB.Width != destinationImage.Width || sourceImageB.Height != destinationImage.Height) {
                throw new ArgumentException("ImagesMustBeSameSize");
            }

            int width = sourceImageA.Width;

            Parallel.For(
                0,
                sourceImageA.Height,
                y => {
                    for (int x = 0; x < width; x++) {
                        destinationImage.SetPixelValueUnchecked(process(sourceImageA.GetPixelValueUncheckedS(x, y), sourceImageB.GetPixelValueUncheckedS(x, y)), x, y);
                    }
                }
            );
        }

        /// <summary>
        /// Replaces each pixel in place with process applied to it, with rows in parallel.
        /// </summary>
        public static void UserProcess<T>(ImageMemoryX<T> image, Func<T, T> process) {
            int width = image.Width;

            Parallel.For(
                0, 
                image.Height, 
                y => {
                    for (int x = 0; x < width; x++) {
                        image.SetPixelValueUnchecked(process(image.GetPixelValueUncheckedS(x, y)), x, y);
                    }
                });
        }

        /// <summary>
        /// N-ary form: for each position it gathers the pixels of every source image, in params
        /// order, into a per-worker array and stores process of that array. The same array instance
        /// is refilled for every pixel, so process must not keep a reference to it. With no source
        /// images the array is empty, and process is still called once per pixel.
        /// </summary>
        public static void UserProcess<T>(ImageMemoryX<T> destinationImage, Func<T[], T> process, params ImageMemoryX<T>[] sourceImages) {
            if (sourceImages.Any(sourceImage => sourceImage.Width != destinationImage.Width || sourceImage.Height != destinationImage.Height)) {
                throw new ArgumentException("ImagesMustBeSameSize");
            }

            int width = destinationImage.Width;

            Parallel.For<T[]>(
                0,
                destinationImage.Height,
                () => new T[sourceImages.Length],
                (y, _, sourcePixels) => {
                    for (int x = 0; x < width; x++) {
                        for (int i = 0; i < sourcePixels.Length; i++) {
                            sourcePixels[i] = sourceImages[i].GetPixelValueUncheckedS(x, y);
                        }

                        destinationImage.SetPixelValueUnchecked(process(sourcePixels), x, y);
                    }

                    return sourcePixels;
                },
                a => { }
            );
        }

        /// <summary>
        /// Maps each source pixel through process into the destination, which may have a different
        /// pixel type. Rows run in parallel.
        /// </summary>
        public static void UserProcess<TSource, TDestination>(ImageMemoryX<TSource> sourceImage, ImageMemoryX<TDestination> destinationImage, Func<TSource, TDestination> process) {
            if (sourceImage.Width != destinationImage.Width || sourceImage.Height != destinationImage.Height) {
                throw new ArgumentException("ImagesMustBeSameSize");
            }

            int width = sourceImage.Width;

            Parallel.For(
                0, 
                sourceImage.Height, 
                y => {
                    for (int x = 0; x < width; x++) {
                        destinationImage.SetPixelValueUnchecked(process(sourceImage.GetPixelValueUncheckedS(x, y)), x, y);
                    }
                }
            );
        }

        /// <summary>
        /// Calls pipe for every pixel with rows in parallel, so pipe runs concurrently and in no
        /// fixed order. Any state it updates must tolerate concurrent calls.
        /// </summary>
        public static void ForEachPixel<T>(ImageMemoryX<T> image, Action<T> pipe) {
            int width = image.Width;

            Parallel.For(
                0, 
                image.Height, 
                y => {
                    for (int x = 0; x < width; x++) {
                        pipe(image.GetPixelValueUncheckedS(x, y));
                    }
                }
            );
        }


        #endregion

        #region More filters!

        /// <summary>
        /// Kernel coefficients as doubles in row-major order, with a divisor applied to each
        /// weighted sum.
        /// </summary>
        private class FilterMatrix {
            public double[] Coefficients { get; private set; }
            public double Divisor { get; private set; }

            /// <summary>
            /// For caller-supplied kernels: the array is used as given with a divisor of 1, so the
            /// coefficients must already be scaled.
            /// </summary>
            public FilterMatrix(double[] coefficients) {
                this.Divisor = 1;
                this.Coefficients = coefficients;
            }

            /// <summary>
            /// Integer kernels are converted to doubles. The separate divisor lets the weights stay
            /// whole numbers.
            /// </summary>
            public FilterMatrix(int divisor, int[] coefficients) {
                this.Divisor = divisor;
                this.Coefficients = Array.ConvertAll<int, double>(coefficients, i => i);
            }
        }

        /// <summary>
        /// Convolves with a caller-supplied kernel of 25 (5x5) or 9 (3x3) row-major coefficients,
        /// used unscaled. For the 5x5 case, multiplier is the spacing between kernel taps: 1 reads
        /// adjacent pixels, and 2 reads every second pixel out to ±4. CombinedWaveletFilter passes
        /// 1, 2, 4, 8 and 16. The 3x3 path has no spacing support and rejects any multiplier other
        /// than 1.
        /// </summary>
        public static void Convolve<T>(int multiplier, ImageMemoryX<T> sourceImage, ImageMemoryX<T> destinationImage, double[] convolutionMatrix)  {
            if (sourceImage.Width != destinationImage.Width || sourceImage.Height != destinationImage.Height) {
                throw new ArgumentException("ImagesMustBeSameSize");
            }
            if (sourceImage == destinationImage) {
                // Each column's worker reads its neighbours' columns, so an in-place call reads from a copy.
                sourceImage = sourceImage.Clone();
            }
            if (convolutionMatrix.Length == 25) {
                Convolve5x5(multiplier, sourceImage, destinationImage, new FilterMatrix(convolutionMatrix));
            } else if (convolutionMatrix.Length == 9) {
                if (multiplier != 1) {
                    throw new ArgumentException("UnsupportedMultiplier");
                } else {
                    Convolve3x3(sourceImage, destinationImage, new FilterMatrix(convolutionMatrix));
                }
            } else {
                throw new ArgumentException("ConvolveParametersNotSupported");
            }
        }

        /// <summary>
        /// 3x3 convolution with reflected edges, split by destination column. The kernel is
        /// reversed into wrappingCoefficients for a true convolution. Indices 9..14 repeat the
        /// first six reversed values, so a nine-value window can start at offset 0, 3 or 6 and
        /// still be read linearly. Each worker keeps the three current source rows in a nine-slot
        /// ring and replaces only the oldest row per output row. The coefficient offset rotates in
        /// step, so the oldest (top) row always meets the first three reversed coefficients.
        /// </summary>
        private static void Convolve3x3<T>(ImageMemoryX<T> sourceImage, ImageMemoryX<T> destinationImage, FilterMatrix convolutionMatrix) {
            double[] wrappingCoefficients = new double[3 * 5];
            Array.Copy(convolutionMatrix.Coefficients, wrappingCoefficients, 9);
            Array.Reverse(wrappingCoefficients, 0, 9);
            // After this copy and reverse, wrappingCoefficients[9 + m] equals
            // wrappingCoefficients[m] for m = 0..5, because reversing coefficients 3..8 yields
            // reversed coefficients 0..5.
            Array.Copy(convolutionMatrix.Coefficients, 3, wrappingCoefficients, 9, 6);
            Array.Reverse(wrappingCoefficients, 9, 6);
            
            int width = sourceImage.Width;
            int height = sourceImage.Height;
            Parallel.For<double[]>(
                0,
                width, 
                () => new double[9],
                (x, _, values) => {
                    int i = 0;
                    // Prime the ring with rows -1 and 0 in slots 0..5; row -1 reflects to row 1.
                    for (int yy = -1; yy < 1; yy++) {
                        int reflectedY = Reflect(yy, height);
                        values[i++] = sourceImage.GetPixelValueDouble(Reflect(x - 1, width), reflectedY);
                        values[i++] = sourceImage.GetPixelValueDouble(x, reflectedY);
                        values[i++] = sourceImage.GetPixelValueDouble(Reflect(x + 1, width), reflectedY);
                    }

                    // Slots 6..8 receive the first new row, y + 1.
                    i = 6;
                    for (int y = 0; y < height; y++) {
                        int reflectedY = Reflect((y + 1), height);
                        values[i++] = sourceImage.GetPixelValueDouble(Reflect(x - 1, width), reflectedY);
                        values[i++] = sourceImage.GetPixelValueDouble(x, reflectedY);
                        values[i++] = sourceImage.GetPixelValueDouble(Reflect(x + 1, width), reflectedY);

                        // j is the coefficient offset that matches the ring's rotation: 0 after
                        // writing slots 6..8, 6 after slots 0..2 and 3 after slots 3..5. At y = 1
                        // the slots hold rows 2, 0 and 1, and starting at offset 6 pairs row 0,
                        // the top row, with reversed coefficients 0..2.
                        int j = 9 - i;
                        // Wrap the write position after the last slot, so the next row overwrites
                        // slots 0..2, which are then the oldest.
                        if (i == 9) {
                            i = 0;
                        }

                        double sum = 0;
                        for (int k = 0, length = values.Length; k < length; k++) {
                            sum += values[k] * wrappingCoefficients[j++];
                        }

                        // The divisor is 1 for caller kernels and for the Sobel kernels.
                        destinationImage.SetPixelValueDouble(sum / convolutionMatrix.Divisor, x, y);
                    }

                    return values;
                },
                v => { }
            );
        }

        /// <summary>
        /// 5x5 convolution with reflected edges and a tap spacing of multiplier pixels, split by
        /// destination column. As in Convolve3x3, the kernel is reversed and its first 20 reversed
        /// values are repeated at 25..44, so a window starting at offset 0, 5, 10, 15 or 20 reads
        /// linearly. With spacing m, a column's output rows are processed in m interleaved passes,
        /// and nTargetX is each pass's first row. Within a pass, successive output rows are m
        /// apart, so the window moves by exactly one tap row and the 25-slot ring needs only one
        /// new row per output.
        /// </summary>
        private static void Convolve5x5<T>(int multiplier, ImageMemoryX<T> sourceImage, ImageMemoryX<T> destinationImage, FilterMatrix convolutionMatrix) {
            double[] wrappingCoefficients = new double[3 * 15];
            Array.Copy(convolutionMatrix.Coefficients, wrappingCoefficients, 25);
            Array.Reverse(wrappingCoefficients, 0, 25);
            Array.Copy(convolutionMatrix.Coefficients, 5, wrappingCoefficients, 25, 20);
            Array.Reverse(wrappingCoefficients, 25, 20);

            int width = sourceImage.Width;
            int height = sourceImage.Height;
            Parallel.For<double[]>(
                0,
                width,
                () => new double[25],
                (x, _, values) => {
                    for (int nTargetX = 0; nTargetX < multiplier; nTargetX++) {
                        // pre-cache the first four rows (4 + 1 = 5 high)

                        int nCacheIndex = 0;
                        // Prime the ring with the tap rows 2m and m above the pass's first output
                        // row, the row itself, and the row m below. With multiplier 2 and starting
                        // row 1 these are rows -3, -1, 1 and 3, which reflect to 3, 1, 1 and 3.
                        for (int xx = -2 * multiplier; xx < 2 * multiplier; xx += multiplier) {
                            int reflectedY = Reflect(nTargetX + xx, height);
                            values[nCacheIndex++] = sourceImage.GetPixelValueDouble(Reflect(x - 2 * multiplier, width), reflectedY);
                            values[nCacheIndex++] = sourceImage.GetPixelValueDouble(Reflect(x - multiplier, width), reflectedY);
                            values[nCacheIndex++] = sourceImage.GetPixelValueDouble(x, reflectedY);
                            values[nCacheIndex++] = sourceImage.GetPixelValueDouble(Reflect(x + multiplier, width), reflectedY);
                            values[nCacheIndex++] = sourceImage.GetPixelValueDouble(Reflect(x + 2 * multiplier, width), reflectedY);
                        }

                        nCacheIndex = 20;
                        // Output rows of this pass are nTargetX, nTargetX + m, ...; together the m
                        // passes write every row of the column exactly once.
                        for (int nTargetY = nTargetX; nTargetY < height; nTargetY += multiplier) {
                            // cache the fifth row, completing a 5x5 window

                            int reflectedY = Reflect(nTargetY + 2 * multiplier, height);
                            // The new bottom tap row lies 2m below the output row, and its five
                            // taps are m apart horizontally.
                            values[nCacheIndex++] = sourceImage.GetPixelValueDouble(Reflect(x - 2 * multiplier, width), reflectedY);
                            values[nCacheIndex++] = sourceImage.GetPixelValueDouble(Reflect(x - multiplier, width), reflectedY);
                            values[nCacheIndex++] = sourceImage.GetPixelValueDouble(x, reflectedY);
                            values[nCacheIndex++] = sourceImage.GetPixelValueDouble(Reflect(x + multiplier, width), reflectedY);
                            values[nCacheIndex++] = sourceImage.GetPixelValueDouble(Reflect(x + 2 * multiplier, width), reflectedY);

                            // Coefficient offset tracking the ring's rotation, as in Convolve3x3:
                            // 0 after filling slots 20..24, then 20, 15, 10 and 5 after filling
                            // slots 0..4, 5..9, 10..14 and 15..19.
                            int j = 25 - nCacheIndex;
                            if (nCacheIndex == 25) { // 25 cached pixels, time to rewind
                                nCacheIndex = 0; // in the ring, back where we started
                            }

                            double value = 0;
                            for (int k = 0, length = values.Length; k < length; k++) {
                                value += values[k] * wrappingCoefficients[j++];
                            }

                            // The divisor is 25 or 571 for the built-in kernels. It is 1 for
                            // caller kernels, including the wavelet spline, whose weights already
                            // sum to 1.
                            destinationImage.SetPixelValueDouble(value / convolutionMatrix.Divisor, x, nTargetY);
                        }
                    }

                    return values;
                },
                v => { }
            );
        }

        /// <summary>
        /// Computes a Sobel gradient for each pixel into two new 8-bit images. Magnitude is |GX| +
        /// |GY|, rescaled from the source range to 0..255 and capped at 255. Direction is stored in
        /// units of 2 degrees in 0..179. Work is split by column, and each worker slides a 3x3
        /// window down its column, shifting rows up with Buffer.BlockCopy so only the new bottom
        /// row is read. The first rows are read at indices 1 and 0, so the source needs at least
        /// two rows.
        /// </summary>
        public static void CalculateGradientVectors(ImageMemory sourceImage, out ImageMemory magnitude, out ImageMemory angle) {
            int sourceMaximumPossiblePixelValue = sourceImage.MaximumPossiblePixelValue;
            // Factor from the source intensity range to 8 bits; for a source maximum of 4095 it is
            // 255/4095, about 0.0623.
            double maximumFactor = 255d / sourceMaximumPossiblePixelValue;

            ImageMemory buildMagnitude = new ImageMemory(sourceImage.Width, sourceImage.Height, ImageMemoryDepth.EightBit);
            ImageMemory buildAngle = new ImageMemory(sourceImage.Width, sourceImage.Height, ImageMemoryDepth.EightBit);
            Parallel.For<ushort[]>(
                0,
                sourceImage.Width,
                () => new ushort[9],
                (x, _, rSquare) => {
                    // Column -1 reflects to 1 and column Width reflects to Width - 1.
                    int reflectedPreviousX = Reflect(x - 1, sourceImage.Width);
                    int reflectedNextX = Reflect(x + 1, sourceImage.Width);

                    // the row above the first one is reflected, so it is row 1
                    rSquare[0] = sourceImage.GetPixelValueUncheckedS(reflectedPreviousX, 1);
                    rSquare[1] = sourceImage.GetPixelValueUncheckedS(x, 1);
                    rSquare[2] = sourceImage.GetPixelValueUncheckedS(reflectedNextX, 1);

                    // the current row
                    rSquare[3] = sourceImage.GetPixelValueUncheckedS(reflectedPreviousX, 0);
                    rSquare[4] = sourceImage.GetPixelValueUncheckedS(x, 0);
                    rSquare[5] = sourceImage.GetPixelValueUncheckedS(reflectedNextX, 0);

                    // get the rest of the calculations, where real data exists
                    for (int y = 0; y < sourceImage.Height; y++) {
                        int reflectedNextY = Reflect(y + 1, sourceImage.Height);
                        rSquare[6] = sourceImage.GetPixelValueUncheckedS(reflectedPreviousX, reflectedNextY);
                        rSquare[7] = sourceImage.GetPixelValueUncheckedS(x, reflectedNextY);
                        rSquare[8] = sourceImage.GetPixelValueUncheckedS(reflectedNextX, reflectedNextY);

                        // sobelGX is the bottom row minus the top row with weights 1, 2, 1: (r6 +
                        // 2·r7 + r8) − (r0 + 2·r1 + r2).
                        double sobelGX = rSquare[6] + rSquare[8] + (2 * (rSquare[7] - rSquare[1])) - (rSquare[2] + rSquare[0]);
                        // sobelGY is the left column minus the right column: (r0 + 2·r3 + r6) −
                        // (r2 + 2·r5 + r8).
                        double sobelGY = rSquare[6] + rSquare[0] + (2 * (rSquare[3] - rSquare[5])) - (rSquare[2] + rSquare[8]);
                        // Magnitude is the sum of absolute values rather than the square root of
                        // the squares. For example, GX = 30 and GY = -40 give 70 before scaling.
                        ushort magn = (ushort)((Math.Abs(sobelGX) + Math.Abs(sobelGY)) * maximumFactor);

                        // Atan2 gives -180..180 degrees, so adding 270 and halving gives about
                        // 45..225, at 2 degrees per unit. A direction of 0 degrees gives 135, 180
                        // degrees gives 225, and -90 degrees gives 90.
                        int angl = (int)((Math.Atan2(sobelGY, sobelGX) * (180.0 / Math.PI) + 270.0) / 2.0);

                        // adding 270 above, which wraps it around on the bottom and top of a bitmap.
                        if (angl < 0) {
                            angl = angl + 180;
                        }
                        // Values of 180 and above wrap to 0..44, so the result is 0..179 and fits
                        // an 8-bit pixel; for example, 225 becomes 45.
                        if (angl >= 180) {
                            angl = angl - 180;
                        }

                        // UInt16.MaxValue / 256 is 255 in integer division, the 8-bit ceiling.
                        if (magn > UInt16.MaxValue / 256) {
                            magn = (ushort)(UInt16.MaxValue / 256);
                        }

                        buildMagnitude.SetPixelValueUnchecked(magn, x, y);
                        buildAngle.SetPixelValueUnchecked((ushort)angl, x, y);

                        // shift the rows up by one
                        Buffer.BlockCopy(rSquare, 3 * sizeof(ushort), rSquare, 0, 6 * sizeof(ushort));
                    }

                    return rSquare;
                },
                a => { }
            );

            angle = buildAngle;
            magnitude = buildMagnitude;
        }

 
        #endregion
        #region Wavelet filter code

        /// <summary>
        /// 5x5 smoothing kernel for the wavelet filter, built once when the class is initialised.
        /// </summary>
        private static readonly double[] waveletSplineParameters = WaveletSplineParameters();
        // noise per wavelet plane, for sigma=1.0
        private static readonly double[] waveletPlaneGaussianNoiseFactors = new double[] { 0.973925, 0.216920, 0.088029, 0.0420629, 0.021337 };
        /// <summary>
        /// Outer product of the five 1-D weights 1/16, 1/4, 3/8, 1/4 and 1/16, stored row-major.
        /// Each 1-D set sums to 1, so the 25 weights also sum to 1. The centre weight is 0.375 ×
        /// 0.375 = 0.140625 and each corner weight is 0.0625² = 0.00390625.
        /// </summary>
        private static double[] WaveletSplineParameters() {
            double[] centerPriority = { 0.0625, 0.25, 0.375, 0.25, 0.0625 };
            int centerPriorityLength = centerPriority.Length;
            double[] build = new double[centerPriorityLength * centerPriorityLength];

            for (int y = 0; y < centerPriorityLength; y++) {
                for (int x = 0; x < centerPriorityLength; x++) {
                    build[x + (y * centerPriorityLength)] = centerPriority[y] * centerPriority[x];
                }
            }

            return build;
        }

        /// <summary>
        /// Multi-scale noise filter that overwrites image. Each of the five planes smooths the
        /// current image with the spline kernel at tap spacing 1, 2, 4, 8 and 16. The difference
        /// between the image before and after smoothing is a detail plane. Detail values outside
        /// the noise band, or with cullPositives below it, are accumulated into filterImage. The
        /// smoothed image becomes the next plane's input. At the end, image holds the final smooth
        /// residual, optionally replaced by maximumPixel, plus the accumulated details.
        /// </summary>
        public static void CombinedWaveletFilter(ImageMemoryX<double> image, int maximumPixel, double noiseMean, double noiseStandardDeviation, double sigma, bool cullPositives, bool blankMeanImage, int filters) {
            int planes = waveletPlaneGaussianNoiseFactors.Length;
            double[] correctedGaussians = new double[planes];
            // Noise level per plane: noiseStandardDeviation scaled by that plane's factor for
            // sigma 1.
            for (int i = 0; i < planes; i++) {
                correctedGaussians[i] = noiseStandardDeviation * waveletPlaneGaussianNoiseFactors[i];
            }

            // plusImage receives each smoothed plane; filterImage collects the kept detail values
            // of all planes.
            ImageMemoryReal plusImage = new ImageMemoryReal(image.Width, image.Height);
            ImageMemoryReal filterImage = new ImageMemoryReal(image.Width, image.Height);

            for (int plane = 0; plane < planes; plane++) {
                // Tap spacing doubles per plane, since 1 << plane is 1, 2, 4, 8 and 16. image and
                // plusImage are different objects, so Convolve does not clone.
                Nipl.Convolve<double>(1 << plane, image, plusImage, waveletSplineParameters);

                // Example: noiseStandardDeviation 2 and sigma 3 at plane 0 give 2 × 0.973925 × 3 =
                // 5.84355, so the band is noiseMean ± 5.84355.
                double sigmaCorrectedGaussian = correctedGaussians[plane] * sigma;
                double threshLow = noiseMean - sigmaCorrectedGaussian;
                double threshHigh = noiseMean + sigmaCorrectedGaussian;

                // Planes with an index below filters add no details to filterImage, but the
                // smoothing still advances through them.
                if (plane >= filters) {
                    AddFilteredDifference(image, plusImage, filterImage, sigma, threshLow, threshHigh, cullPositives);
                }

                // Swapping pixel data makes image the smoothed plane for the next step without
                // copying.
                ImageMemoryX<double>.SwapImageBytes(image, plusImage);
            }

            // With blankMeanImage, the residual is replaced by the constant maximumPixel before
            // the details are added back.
            if (blankMeanImage) {
                Nipl.Set(image, maximumPixel);
            }
            // Pixelwise image = filterImage + image. The destination is also a source, which works
            // because UserProcess reads and writes each position once.
            Nipl.Add(filterImage, image, image);
        }

        /// <summary>
        /// Chooses one of three loops, so the keep test is fixed before any pixel is visited. With
        /// cullPositives, only differences below the band (or below 0 when sigma is 0) are kept.
        /// Otherwise values on either side of the band, bounds included, are kept.
        /// </summary>
        private static void AddFilteredDifference(ImageMemoryX<double> imageA, ImageMemoryX<double> imageB, ImageMemoryReal destinationImage, double sigma, double threshLow, double threshHigh, bool cullPositives) {
            if (cullPositives) {
                // With sigma 0 the test is against 0 rather than threshLow, which would equal
                // noiseMean.
                if (sigma == 0) {
                    AddFilteredDifferenceCullPositivesSigmaZero(imageA, imageB, destinationImage);
                } else {
                    AddFilteredDifferenceCullPositivesSigmaNonZero(imageA, imageB, destinationImage, threshLow);
                }
            } else {
                AddFilteredDifferenceNoCullPositives(imageA, imageB, destinationImage, threshLow, threshHigh);
            }
        }

        /// <summary>
        /// Adds imageA − imageB into destinationImage wherever the difference is negative; other
        /// destination pixels keep their values.
        /// </summary>
        private static void AddFilteredDifferenceCullPositivesSigmaZero(ImageMemoryX<double> imageA, ImageMemoryX<double> imageB, ImageMemoryReal destinationImage) {
            Parallel.For(
                0,
                imageA.Height,
                y => {
                    for (int x = 0; x < imageA.Width; x++) {
                        double value = imageA.GetPixelValueUncheckedS(x, y) - imageB.GetPixelValueUncheckedS(x, y);
                        if (value < 0) {
                            destinationImage.AddPixelValue(value, x, y);
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Adds imageA − imageB where it is below threshLow; with threshLow -5, a difference of -6
        /// is added but -4 is not.
        /// </summary>
        private static void AddFilteredDifferenceCullPositivesSigmaNonZero(ImageMemoryX<double> imageA, ImageMemoryX<double> imageB, ImageMemoryReal destinationImage, double threshLow) {
            Parallel.For(
                0,
                imageA.Height,
                y => {
                    for (int x = 0; x < imageA.Width; x++) {
                        double value = imageA.GetPixelValueUncheckedS(x, y) - imageB.GetPixelValueUncheckedS(x, y);
                        if (value < threshLow) {
                            destinationImage.AddPixelValue(value, x, y);
                        }
                    }
                }
            );
        }

        /// <summary>
        /// Adds imageA − imageB where it is at or beyond either bound; with a band of -5..5, the
        /// values -5, 7 and -9 are added but 3 is not.
        /// </summary>
        private static void AddFilteredDifferenceNoCullPositives(ImageMemoryX<double> imageA, ImageMemoryX<double> imageB, ImageMemoryReal destinationImage, double threshLow, double threshHigh) {
            Parallel.For(
                0,
                imageA.Height,
                y => {
                    for (int x = 0; x < imageA.Width; x++) {
                        double value = imageA.GetPixelValueUncheckedS(x, y) - imageB.GetPixelValueUncheckedS(x, y);
                        if (value <= threshLow || value >= threshHigh) {
                            destinationImage.AddPixelValue(value, x, y);
                        }
                    }
                }
            );
        }

        #endregion

        #region Remaps

        /// <summary>
        /// Only cubic interpolation is supported; any other mode throws, naming the parameter.
        /// </summary>
        public static void Remap(ImageMemoryX<UInt16> source, IList<IImageSectionMapping> mappings, ImageMemory destination, Interpolation interpolate) {
            if (interpolate != Interpolation.Cubic) {
                throw new ArgumentException("InterpolationNotSupported", "interpolate");
            } else {
                RemapCubic(source, mappings, destination);
            }
        }

        /// <summary>
        /// For each mapping, visits its destination rectangle column by column, maps each pixel to
        /// a source point and writes a cubic interpolation of the 4x4 source neighbourhood.
        /// Destination pixels whose source point falls outside the source image are left unchanged.
        /// The four row polynomials are cached, so when consecutive pixels map to the same or a
        /// nearby source row, only the rows that entered the window are rebuilt. Results are
        /// clamped to 0..destination maximum.
        /// </summary>
        private static void RemapCubic(ImageMemoryX<UInt16> sourceImage, IList<IImageSectionMapping> mappings, ImageMemory destinationImage) {
            int maximum = destinationImage.MaximumPossiblePixelValue;

            int sourceWidth = sourceImage.Width;
            int sourceHeight = sourceImage.Height;
            double maximumX = sourceWidth - 1;
            double maximumY = sourceHeight - 1;

            foreach (IImageSectionMapping mapping in mappings) {
                // Cache of four row polynomials for source rows intSourceY-1..intSourceY+2 at the
                // current source column, fresh for each mapping.
                CubicPolynomial[] polynomials = new CubicPolynomial[4];
                int right = mapping.DestinationBounds.Right;
                int bottom = mapping.DestinationBounds.Bottom;

                // Int32.MaxValue marks the cache as empty, so the first in-range pixel rebuilds
                // all four polynomials.
                int lastPolynomialColumn = Int32.MaxValue;
                int lastPolynomialRow = Int32.MaxValue;
                int leftColumn = 0, middleColumn = 0, rightColumn = 0;

                for (int x = mapping.DestinationBounds.Left; x < right; x++) {
                    for (int y = mapping.DestinationBounds.Top; y < bottom; y++) {
                        PointDouble sourcePoint = mapping.DestinationToSource(x, y);
                        double doubleSourceX = sourcePoint.X;
                        double doubleSourceY = sourcePoint.Y;

                        // Casting truncates toward zero, so a source x of 3.7 gives 3, and values
                        // between -1 and 0 also give 0 and pass the range check.
                        int intSourceX = (int)doubleSourceX;
                        int intSourceY = (int)doubleSourceY;

                        if (intSourceX >= 0 && intSourceX <= maximumX && intSourceY >= 0 && intSourceY <= maximumY) {
                            if (intSourceX != lastPolynomialColumn || intSourceY != lastPolynomialRow) {
                                if (intSourceX != lastPolynomialColumn) { // don't need to re-reference the columns
                                    // A new source column changes the neighbour columns x-1, x+1
                                    // and x+2 (reflected at the edges) and invalidates every
                                    // cached polynomial. Setting lastPolynomialRow to
                                    // Int32.MaxValue below forces all four to be rebuilt.
                                    leftColumn = Reflect(intSourceX - 1, sourceWidth);
                                    middleColumn = Reflect(intSourceX + 1, sourceWidth);
                                    rightColumn = Reflect(intSourceX + 2, sourceWidth);
                                    lastPolynomialRow = Int32.MaxValue;
                                    lastPolynomialColumn = intSourceX;
                                }

                                // Number of rows the window moved down. A move of d = 1 to 3 keeps
                                // 4 - d polynomials by shifting them forward and rebuilds the last
                                // d. A move up, or of 4 or more, rebuilds all four. Example: with
                                // rows 9..12 cached, moving from row 10 to row 11 keeps rows
                                // 10..12 and rebuilds only row 13.
                                int polynomialsNeeded = intSourceY - lastPolynomialRow;
                                if (polynomialsNeeded < 0) {
                                    polynomialsNeeded = 4;
                                } else if (polynomialsNeeded < 4) {
                                    // Array.Copy handles this overlapping shift within one array
                                    // correctly.
                                    Array.Copy(polynomials, polynomialsNeeded, polynomials, 0, 4 - polynomialsNeeded);
                                }

                                // y + 2
                                int reflectedBottom = Reflect(intSourceY + 2, sourceHeight);
                                // Rebuilding runs from the bottom row upward, decrementing
                                // polynomialsNeeded each time, so exactly the missing rows at the
                                // end of the cache are filled.
                                polynomials[3] = new CubicPolynomial(
                                    sourceImage.GetPixelValueUncheckedS(leftColumn, reflectedBottom),
                                    sourceImage.GetPixelValueUncheckedS(intSourceX, reflectedBottom),
                                    sourceImage.GetPixelValueUncheckedS(middleColumn, reflectedBottom),
                                    sourceImage.GetPixelValueUncheckedS(rightColumn, reflectedBottom),
                                    intSourceX
                                );

                                polynomialsNeeded--;
                                if (polynomialsNeeded != 0) {
                                    // y + 1
                                    int reflectedBelow = Reflect(intSourceY + 1, sourceHeight);
                                    polynomials[2] = new CubicPolynomial(
                                        sourceImage.GetPixelValueUncheckedS(leftColumn, reflectedBelow),
                                        sourceImage.GetPixelValueUncheckedS(intSourceX, reflectedBelow),
                                        sourceImage.GetPixelValueUncheckedS(middleColumn, reflectedBelow),
                                        sourceImage.GetPixelValueUncheckedS(rightColumn, reflectedBelow),
                                        intSourceX
                                    );

                                    polynomialsNeeded--;
                                    if (polynomialsNeeded != 0) {
                                        // y + 0
                                        polynomials[1] = new CubicPolynomial(
                                            sourceImage.GetPixelValueUncheckedS(leftColumn, intSourceY),
                                            sourceImage.GetPixelValueUncheckedS(intSourceX, intSourceY),
                                            sourceImage.GetPixelValueUncheckedS(middleColumn, intSourceY),
                                            sourceImage.GetPixelValueUncheckedS(rightColumn, intSourceY),
                                            intSourceX
                                        );

                                        polynomialsNeeded--;
                                        if (polynomialsNeeded != 0) {
                                            // y + -1
                                            int reflectedAbove = Reflect(intSourceY - 1, sourceHeight);
                                            polynomials[0] = new CubicPolynomial(
                                                sourceImage.GetPixelValueUncheckedS(leftColumn, reflectedAbove),
                                                sourceImage.GetPixelValueUncheckedS(intSourceX, reflectedAbove),
                                                sourceImage.GetPixelValueUncheckedS(middleColumn, reflectedAbove),
                                                sourceImage.GetPixelValueUncheckedS(rightColumn, reflectedAbove),
                                                intSourceX
                                            );
                                        }
                                    }
                                }

                                lastPolynomialRow = intSourceY;
                            }

                            // Each row polynomial is evaluated at the exact source x, and the four
                            // results are combined along y using the integer and the exact source
                            // row.
                            int destinationValue = (int)CubicPolynomial.Calculate(polynomials[0].ValueFor(doubleSourceX), polynomials[1].ValueFor(doubleSourceX), polynomials[2].ValueFor(doubleSourceX), polynomials[3].ValueFor(doubleSourceX), intSourceY, doubleSourceY);
                            // Clamp to the destination's range before the UInt16 cast, so negative
                            // or too-large interpolated values do not wrap.
                            if (destinationValue < 0) {
                                destinationValue = 0;
                            } else if (destinationValue > maximum) {
                                destinationValue = maximum;
                            }

                            destinationImage.SetPixelValueUnchecked((ushort)destinationValue, x, y);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Warps one source quadrilateral onto a destination rectangle. The rectangle also serves
        /// as the write area, so its Right column and Bottom row are written too.
        /// </summary>
        public static void WarpBilinear(ImageMemoryX<UInt16> source, ImageMemory destination, Quadrilateral sourceArea, Rectangle destinationArea, Interpolation interpolate) {
            int sourceWidth = source.Width;
            int sourceHeight = source.Height;

            switch (interpolate) {
                case Interpolation.NearestNeighbor:
                    WarpBilinearNearestNeighbor(source, destination, sourceWidth, sourceHeight, sourceArea, destinationArea, destinationArea);
                    break;
                case Interpolation.Cubic:
                    WarpBilinearCubic(source, destination, sourceWidth, sourceHeight, sourceArea, destinationArea, destinationArea);
                    break;
                default:
                    throw new ArgumentException("InterpolationNotSupported", "interpolate");
            }
        }

        /// <summary>
        /// Warps a grid of source quadrilaterals onto a matching grid of destination rectangles.
        /// FixSeams first trims each rectangle's write area, so an edge shared with the next cell
        /// is written only once, by that next cell.
        /// </summary>
        public static void WarpBilinear(ImageMemory source, ImageMemory destination, Quadrilateral[][] sourceAreas, Rectangle[][] destinationAreas, Interpolation interpolate) {
            Rectangle[][] writeAreas = new Rectangle[destinationAreas.Length][];
            FixSeams(destinationAreas, writeAreas, destination.Size);

            switch (interpolate) {
                case Interpolation.NearestNeighbor:
                    WarpBilinearNearestNeighbor(source, destination, sourceAreas, destinationAreas, writeAreas);
                    break;
                case Interpolation.Cubic:
                    WarpBilinearCubic(source, destination, sourceAreas, destinationAreas, writeAreas);
                    break;
                default:
                    throw new ArgumentException("InterpolationNotSupported", "interpolate");
            }
        }

        // fix seams!
        private static void FixSeams(Rectangle[][] destinationAreas, Rectangle[][] writeAreas, Size imageSize) {
            // Builds the write areas from the destination grid. Each cell keeps its rectangle,
            // except that its width (or height) loses one pixel when its right (or bottom) edge
            // coincides with the left (or top) edge of the next cell along the inner (or outer)
            // index; the result is then clipped to the image. The warps write through Right and
            // Bottom inclusive, so a cell at Left 0 with Width 10 that meets a neighbour at 10
            // writes columns 0..9, and column 10 comes from the neighbour. All inner arrays are
            // assumed to have the length of destinationAreas[0].
            Rectangle clamp = new Rectangle(Point.Empty, imageSize);

            int widthAtRight = destinationAreas.Length - 1;
            int heightAtBottom = destinationAreas[0].Length - 1;
            for (int heightIndex = widthAtRight; heightIndex >= 0; heightIndex--) {
                writeAreas[heightIndex] = new Rectangle[heightAtBottom + 1];
                for (int widthIndex = heightAtBottom; widthIndex >= 0; widthIndex--) {
                    Rectangle fullArea = destinationAreas[heightIndex][widthIndex];

                    int maxX = fullArea.Width;
                    int maxY = fullArea.Height;

                    // if we're not on the far edge, cut it short!
                    if (widthIndex != heightAtBottom && fullArea.Right == destinationAreas[heightIndex][widthIndex + 1].Left) {
                        maxX--;
                    }
                    if (heightIndex != widthAtRight && fullArea.Bottom == destinationAreas[heightIndex + 1][widthIndex].Top) {
                        maxY--;
                    }

                    Rectangle writeArea = new Rectangle(fullArea.Left, fullArea.Top, maxX, maxY);
                    // Intersect replaces writeArea with its overlap with the image rectangle.
                    writeArea.Intersect(clamp);
                    writeAreas[heightIndex][widthIndex] = writeArea;
                }
            }
        }

        /// <summary>
        /// Warps each grid cell with nearest-neighbour sampling. Outer grid rows run in parallel,
        /// and the cells within a row run in order.
        /// </summary>
        private static void WarpBilinearNearestNeighbor(ImageMemoryX<UInt16> sourceImage, ImageMemoryX<UInt16> destinationImage, Quadrilateral[][] sourceAreas, Rectangle[][] destinationAreas, Rectangle[][] writeAreas) {
            int sourceWidth = sourceImage.Width;
            int sourceHeight = sourceImage.Height;

            Parallel.For(
                0, 
                sourceAreas.Length,
                row => {
                    Quadrilateral[] sourceAreaRow = sourceAreas[row];
                    Rectangle[] destinationAreaRow = destinationAreas[row];
                    Rectangle[] writeAreaRow = writeAreas[row];

                    for (int column = 0, columnLimit = sourceAreaRow.Length; column < columnLimit; column++) {
                        WarpBilinearNearestNeighbor(sourceImage, destinationImage, sourceWidth, sourceHeight, sourceAreaRow[column], destinationAreaRow[column], writeAreaRow[column]);
                    }
                }
            );
        }

        /// <summary>
        /// Maps the destination rectangle bilinearly onto the source quadrilateral: (Left, Top),
        /// (Right, Top), (Right, Bottom) and (Left, Bottom) land on TopLeft, TopRight, BottomRight
        /// and BottomLeft. Per axis, the source position is a·x·y + b·x + c·y + d, where a is held
        /// in fakeTimesYourDreams for x and lurchingAgain for y. The terms are set up once per
        /// column, so each pixel costs one multiply-add per axis. Only writeArea is visited, and
        /// only pixels that map inside the source are written.
        /// </summary>
        private static void WarpBilinearNearestNeighbor(ImageMemoryX<UInt16> sourceImage, ImageMemoryX<UInt16> destinationImage, int sourceWidth, int sourceHeight, Quadrilateral sourceArea, Rectangle destinationArea, Rectangle writeArea) {
            double valueOfSourceMaximumPercentWidth = sourceWidth - 1;
            double valueOfSourceMaximumPercentHeight = sourceHeight - 1;

            int top = writeArea.Top;
            int left = writeArea.Left;
            // Right and Bottom are written inclusive, clipped to the destination image.
            int right = Math.Min(destinationImage.Width, writeArea.Right + 1);
            int bottom = Math.Min(destinationImage.Height, writeArea.Bottom + 1);

            // Reference Coordinates
            int destinationLeft = destinationArea.Left;
            int destinationRight = destinationArea.Right;
            int destinationTop = destinationArea.Top;
            int destinationBottom = destinationArea.Bottom;

            // A zero-width or zero-height rectangle would divide by zero below, so such a cell
            // writes nothing.
            if (destinationLeft == destinationRight || destinationTop == destinationBottom) {
                return; // this fake quad won't contain any points. Bad input!
            }

            // fake equals (Right − Left)·(Bottom − Top); for a rectangle from (0, 0) to (10, 20)
            // it is 10·20 = 200.
            double fake = destinationLeft * destinationTop + destinationRight * destinationBottom - destinationLeft * destinationBottom - destinationRight * destinationTop;

            // xy coefficient per axis: the quadrilateral's departure from a parallelogram divided
            // by the rectangle's area. It is 0 when TopLeft + BottomRight equals TopRight +
            // BottomLeft, which makes the mapping affine.
            double fakeTimesYourDreams = (sourceArea.TopLeft.X + sourceArea.BottomRight.X - sourceArea.TopRight.X - sourceArea.BottomLeft.X) / fake;
            double lurchingAgain = (sourceArea.TopLeft.Y + sourceArea.BottomRight.Y - sourceArea.TopRight.Y - sourceArea.BottomLeft.Y) / fake;

            double xUR_minus_xUL = destinationRight - destinationLeft;

            double yUL_xUR_minus_xUL = destinationTop * (destinationLeft - destinationRight);

            // magicPercent*_topLine is the x coefficient of the per-column constant, and
            // magicPercent*_bottomLine is the constant part of the y coefficient. With
            // gibberishingPercentage* they send (Left, Top) to TopLeft and (Right, Top) to
            // TopRight. For the rectangle (0,0)-(10,20) and a quadrilateral equal to it, the terms
            // come out as 1, 0, 0 for x and 0, 1, 0 for y, so the mapping is x → x, y → y.
            double magicPercentX_topLine = (fakeTimesYourDreams * yUL_xUR_minus_xUL + (sourceArea.TopRight.X - sourceArea.TopLeft.X)) / xUR_minus_xUL;
            double magicPercentY_topLine = (lurchingAgain * yUL_xUR_minus_xUL + (sourceArea.TopRight.Y - sourceArea.TopLeft.Y)) / xUR_minus_xUL;

            double xUR_yUL_yLR = destinationRight * (destinationTop - destinationBottom);
            double yLR_minus_yUL = destinationBottom - destinationTop;

            double magicPercentX_bottomLine = (fakeTimesYourDreams * xUR_yUL_yLR + (sourceArea.BottomRight.X - sourceArea.TopRight.X)) / yLR_minus_yUL;
            double magicPercentY_bottomLine = (lurchingAgain * xUR_yUL_yLR + (sourceArea.BottomRight.Y - sourceArea.TopRight.Y)) / yLR_minus_yUL;

            double gibberishingPercentageX = (sourceArea.TopLeft.X * destinationRight - sourceArea.TopRight.X * destinationLeft) / xUR_minus_xUL - magicPercentX_bottomLine * destinationTop;
            double gibberishingPercentageY = (sourceArea.TopLeft.Y * destinationRight - sourceArea.TopRight.Y * destinationLeft) / xUR_minus_xUL - magicPercentY_bottomLine * destinationTop;

            for (int destinationX = left; destinationX < right; destinationX++) {
                // Coefficient of y for this column: a·x plus the constant part.
                double intervalPercentX = fakeTimesYourDreams * destinationX + magicPercentX_bottomLine;
                double intervalPercentY = lurchingAgain * destinationX + magicPercentY_bottomLine;

                // Constant for this column; the source position is then intervalPercent·y +
                // secondPercent.
                double secondPercentX = magicPercentX_topLine * destinationX + gibberishingPercentageX;
                double secondPercentY = magicPercentY_topLine * destinationX + gibberishingPercentageY;

                for (int destinationY = top; destinationY < bottom; destinationY++) {
                    double conversionPercentX = intervalPercentX * destinationY + secondPercentX;
                    double conversionPercentY = intervalPercentY * destinationY + secondPercentY;

                    // Points outside 0..Width−1 and 0..Height−1 of the source leave the
                    // destination pixel unchanged.
                    if (conversionPercentX >= 0 && conversionPercentX <= valueOfSourceMaximumPercentWidth && conversionPercentY >= 0 && conversionPercentY <= valueOfSourceMaximumPercentHeight) {
                        // Truncation picks the pixel at or before the point; for example, 4.9
                        // reads column 4.
                        ushort value = sourceImage.GetPixelValueUncheckedS((int)conversionPercentX, (int)conversionPercentY);
                        destinationImage.SetPixelValueUnchecked(value, destinationX, destinationY);
                    }
                }
            }
        }

        /// <summary>
        /// Cubic counterpart of the grid nearest-neighbour warp, taking write areas already trimmed
        /// by FixSeams. Outer grid rows run in parallel.
        /// </summary>
        public static void WarpBilinearCubic(ImageMemory sourceImage, ImageMemory destinationImage, Quadrilateral[][] sourceAreas, Rectangle[][] destinationAreas, Rectangle[][] writeAreas) {
            int sourceWidth = sourceImage.Width;
            int sourceHeight = sourceImage.Height;
            Parallel.For(
                0, 
                sourceAreas.Length, 
                row => {
                    Quadrilateral[] sourceAreaRow = sourceAreas[row];
                    Rectangle[] destinationAreaRow = destinationAreas[row];
                    Rectangle[] writeAreaRow = writeAreas[row];

                    for (int column = 0, columnLimit = sourceAreaRow.Length; column < columnLimit; column++) {
                        WarpBilinearCubic(sourceImage, destinationImage, sourceWidth, sourceHeight, sourceAreaRow[column], destinationAreaRow[column], writeAreaRow[column]);
                    }
                });
        }

        /// <summary>
        /// Uses the same bilinear mapping as the nearest-neighbour version, but interpolates each
        /// in-range point from its 4x4 source neighbourhood with the row-polynomial cache described
        /// for RemapCubic. The cache persists across the whole cell, and the column-by-column visit
        /// lets neighbouring points reuse it.
        /// </summary>
        private static void WarpBilinearCubic(ImageMemoryX<UInt16> sourceImage, ImageMemory destinationImage, int sourceWidth, int sourceHeight, Quadrilateral sourceArea, Rectangle destinationArea, Rectangle writeArea) {
            double valueOfSourceMaximumPercentWidth = sourceWidth - 1;
            double valueOfSourceMaximumPercentHeight = sourceHeight - 1;

            int top = writeArea.Top;
            int left = writeArea.Left;
            int right = Math.Min(destinationImage.Width, writeArea.Right + 1);
            int bottom = Math.Min(destinationImage.Height, writeArea.Bottom + 1);

            // Reference Coordinates
            int destinationLeft = destinationArea.Left;
            int destinationRight = destinationArea.Right;
            int destinationTop = destinationArea.Top;
            int destinationBottom = destinationArea.Bottom;

            if (destinationLeft == destinationRight || destinationTop == destinationBottom) {
                return; // this fake quad won't contain any points. Bad input!
            }

            int maximum = destinationImage.MaximumPossiblePixelValue;

            double fake = destinationLeft * destinationTop + destinationRight * destinationBottom - destinationLeft * destinationBottom - destinationRight * destinationTop;

            double fakeTimesYourDreams = (sourceArea.TopLeft.X + sourceArea.BottomRight.X - sourceArea.TopRight.X - sourceArea.BottomLeft.X) / fake;
            double lurchingAgain = (sourceArea.TopLeft.Y + sourceArea.BottomRight.Y - sourceArea.TopRight.Y - sourceArea.BottomLeft.Y) / fake;

            double xUR_minus_xUL = destinationRight - destinationLeft;

            double yUL_xUR_minus_xUL = destinationTop * (destinationLeft - destinationRight);

            double magicPercentX_topLine = (fakeTimesYourDreams * yUL_xUR_minus_xUL + (sourceArea.TopRight.X - sourceArea.TopLeft.X)) / xUR_minus_xUL;
            double magicPercentY_topLine = (lurchingAgain * yUL_xUR_minus_xUL + (sourceArea.TopRight.Y - sourceArea.TopLeft.Y)) / xUR_minus_xUL;

            double xUR_yUL_yLR = destinationRight * (destinationTop - destinationBottom);
            double yLR_minus_yUL = destinationBottom - destinationTop;

            double magicPercentX_bottomLine = (fakeTimesYourDreams * xUR_yUL_yLR + (sourceArea.BottomRight.X - sourceArea.TopRight.X)) / yLR_minus_yUL;
            double magicPercentY_bottomLine = (lurchingAgain * xUR_yUL_yLR + (sourceArea.BottomRight.Y - sourceArea.TopRight.Y)) / yLR_minus_yUL;

            double gibberishingPercentageX = (sourceArea.TopLeft.X * destinationRight - sourceArea.TopRight.X * destinationLeft) / xUR_minus_xUL - magicPercentX_bottomLine * destinationTop;
            double gibberishingPercentageY = (sourceArea.TopLeft.Y * destinationRight - sourceArea.TopRight.Y * destinationLeft) / xUR_minus_xUL - magicPercentY_bottomLine * destinationTop;

            CubicPolynomial[] polynomials = new CubicPolynomial[4];

            int lastY = Int32.MaxValue;
            int lastX = Int32.MaxValue;
            int leftColumn = 0, middleColumn = 0, rightColumn = 0;
            for (int destinationX = left; destinationX < right; destinationX++) {
                double intervalPercentX = fakeTimesYourDreams * destinationX + magicPercentX_bottomLine;
                double intervalPercentY = lurchingAgain * destinationX + magicPercentY_bottomLine;

                double secondPercentX = magicPercentX_topLine * destinationX + gibberishingPercentageX;
                double secondPercentY = magicPercentY_topLine * destinationX + gibberishingPercentageY;

                for (int destinationY = top; destinationY < bottom; destinationY++) {

                    double conversionPercentX = intervalPercentX * destinationY + secondPercentX;
                    double conversionPercentY = intervalPercentY * destinationY + secondPercentY;

                    if (conversionPercentX >= 0 && conversionPercentX <= valueOfSourceMaximumPercentWidth && conversionPercentY >= 0 && conversionPercentY <= valueOfSourceMaximumPercentHeight) {
                        int intX = (int)conversionPercentX;
                        int intY = (int)conversionPercentY;

                        if (intX != lastX || intY != lastY) {
                            if (intX != lastX) { // don't need to re-reference the columns
                                leftColumn = Reflect(intX - 1, sourceWidth);
                                middleColumn = Reflect(intX + 1, sourceWidth);
                                rightColumn = Reflect(intX + 2, sourceWidth);
                                lastY = Int32.MaxValue;
                                lastX = intX;
                            }

                            // Rows moved down since the previous point, with the same reuse rule
                            // as in RemapCubic: 1 to 3 shifts and partly rebuilds, anything else
                            // rebuilds all four.
                            int polynomialsNeeded = intY - lastY;
                            if (polynomialsNeeded < 0) {
                                polynomialsNeeded = 4;
                            } else if (polynomialsNeeded < 4) {
                                Array.Copy(polynomials, polynomialsNeeded, polynomials, 0, 4 - polynomialsNeeded);
                            }

                            // y + 2
                            int reflectedBottom = Reflect(intY + 2, sourceHeight);
                            polynomials[3] = new CubicPolynomial(
                                sourceImage.GetPixelValueUncheckedS(leftColumn, reflectedBottom),
                                sourceImage.GetPixelValueUncheckedS(intX, reflectedBottom),
                                sourceImage.GetPixelValueUncheckedS(middleColumn, reflectedBottom),
                                sourceImage.GetPixelValueUncheckedS(rightColumn, reflectedBottom),
                                intX
                            );

                            polynomialsNeeded--;
                            if (polynomialsNeeded != 0) {
                                // y + 1
                                int reflectedBelow = Reflect(intY + 1, sourceHeight);
                                polynomials[2] = new CubicPolynomial(
                                    sourceImage.GetPixelValueUncheckedS(leftColumn, reflectedBelow),
                                    sourceImage.GetPixelValueUncheckedS(intX, reflectedBelow),
                                    sourceImage.GetPixelValueUncheckedS(middleColumn, reflectedBelow),
                                    sourceImage.GetPixelValueUncheckedS(rightColumn, reflectedBelow),
                                    intX
                                );

                                polynomialsNeeded--;
                                if (polynomialsNeeded != 0) {
                                    // y + 0
                                    polynomials[1] = new CubicPolynomial(
                                        sourceImage.GetPixelValueUncheckedS(leftColumn, intY),
                                        sourceImage.GetPixelValueUncheckedS(intX, intY),
                                        sourceImage.GetPixelValueUncheckedS(middleColumn, intY),
                                        sourceImage.GetPixelValueUncheckedS(rightColumn, intY),
                                        intX
                                    );

                                    polynomialsNeeded--;
                                    if (polynomialsNeeded != 0) {
                                        // y + -1
                                        int reflectedAbove = Reflect(intY - 1, sourceHeight);
                                        polynomials[0] = new CubicPolynomial(
                                            sourceImage.GetPixelValueUncheckedS(leftColumn, reflectedAbove),
                                            sourceImage.GetPixelValueUncheckedS(intX, reflectedAbove),
                                            sourceImage.GetPixelValueUncheckedS(middleColumn, reflectedAbove),
                                            sourceImage.GetPixelValueUncheckedS(rightColumn, reflectedAbove),
                                            intX
                                        );
                                    }
                                }
                            }

                            lastY = intY;
                        }

                        // Clamp to 0..maximum before the UInt16 cast.
                        int destinationValue = (int)CubicPolynomial.Calculate(polynomials[0].ValueFor(conversionPercentX), polynomials[1].ValueFor(conversionPercentX), polynomials[2].ValueFor(conversionPercentX), polynomials[3].ValueFor(conversionPercentX), intY, conversionPercentY);
                        if (destinationValue < 0) {
                            destinationValue = 0;
                        } else if (destinationValue > maximum) {
                            destinationValue = maximum;
                        }

                        destinationImage.SetPixelValueUnchecked((ushort)destinationValue, destinationX, destinationY);
                    }
                }
            }
        }

        #endregion

        #region Resizing

        /// <summary>
        /// Allocates an image of the same depth whose longer side is maximumSide, keeping the
        /// aspect ratio (truncated), and fills it through ResizeFit with cubic interpolation. For
        /// example, 400x300 with maximumSide 100 gives 100x75. It can enlarge as well as shrink.
        /// </summary>
        public static ImageMemory Resample(ImageMemory sourceImage, int maximumSide) {
            double maximumDimension = Math.Max(sourceImage.Width, sourceImage.Height);
            ImageMemory destination = new ImageMemory((int)((sourceImage.Width / maximumDimension) * maximumSide), (int)((sourceImage.Height / maximumDimension) * maximumSide), sourceImage.Depth);
            ResizeFit(sourceImage, destination, Interpolation.Cubic);
            return destination;
        }

        /// <summary>
        /// Resamples sourceImage to fill destinationImage exactly, so the aspect ratio may change.
        /// Any side below 5 pixels forces nearest-neighbour sampling. This also keeps the cubic
        /// path from dividing by Width − 1 or Height − 1 of a 1-pixel destination.
        /// </summary>
        public static void ResizeFit<T>(ImageMemoryX<T> sourceImage, ImageMemoryX<T> destinationImage, Interpolation interpolate) {
            if (sourceImage == destinationImage) {
                throw new ArgumentException("SourceAndDestinationCannotBeTheSameImage");
            }

            if (sourceImage.Width < 5 || sourceImage.Height < 5 || destinationImage.Width < 5 || destinationImage.Height < 5) {
                interpolate = Interpolation.NearestNeighbor;
            }

            switch (interpolate) {
                case Interpolation.NearestNeighbor:
                    ResizeFitNearestNeighbor(sourceImage, destinationImage);
                    break;
                case Interpolation.Cubic:
                    ResizeFitCubic(sourceImage, destinationImage);
                    break;
                case Interpolation.Linear:
                    ResizeFitLinear(sourceImage, destinationImage);
                    break;
                case Interpolation.Average:
                    ResizeFitAverage(sourceImage, destinationImage);
                    break;
                default:
                    throw new ArgumentException("InterpolationNotSupported", "interpolate");
            }
        }

        /// <summary>
        /// Destination pixel d reads source pixel floor(d · source/destination). With source width
        /// 100 and destination width 40 the scale is 2.5, so destination column 3 reads column 7.
        /// Indices stay below the source size because d is below the destination size.
        /// </summary>
        private static void ResizeFitNearestNeighbor<T>(ImageMemoryX<T> sourceImage, ImageMemoryX<T> destinationImage) {
            int destinationWidth = destinationImage.Width;
            int destinationHeight = destinationImage.Height;

            double scaleX = (double)sourceImage.Width / (double)destinationWidth;
            double scaleY = (double)sourceImage.Height / (double)destinationHeight;

            Parallel.For(
                0,
                destinationHeight,
                destinationY => {
                    int sourceY = (int)(destinationY * scaleY);

                    for (int destinationX = 0; destinationX < destinationWidth; destinationX++) {
                        int sourceX = (int)(destinationX * scaleX);
                        T value = sourceImage.GetPixelValueUncheckedS(sourceX, sourceY);
                        destinationImage.SetPixelValueUnchecked(value, destinationX, destinationY);
                    }
                }
            );
        }

        /// <summary>
        /// Box average: each destination pixel averages the source block from floor(d·scale) up to,
        /// but not including, floor((d+1)·scale), with at least one pixel per axis. With scale 2.5,
        /// d = 0 averages columns 0 and 1, and d = 1 averages columns 2..4. When enlarging, for
        /// example at scale 0.5, each destination pixel takes a single source pixel.
        /// </summary>
        private static void ResizeFitAverage<T>(ImageMemoryX<T> sourceImage, ImageMemoryX<T> destinationImage) {
            double scaleX = (double)sourceImage.Width / destinationImage.Width;
            double scaleY = (double)sourceImage.Height / destinationImage.Height;

            Parallel.For(
                0,
                destinationImage.Height,
                destinationY => {
                    int top = (int)(destinationY * scaleY);
                    int bottom = Math.Max(top + 1, (int)((destinationY + 1) * scaleY));

                    for (int destinationX = 0; destinationX < destinationImage.Width; destinationX++) {
                        int left = (int)(destinationX * scaleX);
                        int right = Math.Max(left + 1, (int)((destinationX + 1) * scaleX));
                        double sum = 0;
                        for (int y = top; y < bottom; y++) {
                            for (int x = left; x < right; x++) {
                                sum += sourceImage.GetPixelValueDouble(x, y);
                            }
                        }
                        destinationImage.SetPixelValueDouble(sum / ((right - left) * (bottom - top)), destinationX, destinationY);
                    }
                }
            );
        }

        /// <summary>
        /// Bilinear resize split by destination column. Source positions are d·source/destination,
        /// so the last destination pixel lands before the last source pixel, and its right or lower
        /// neighbour is reflected. For 10 columns to 20, column 19 maps to 9.5, and its right
        /// neighbour, column 10, reflects to 9.
        /// </summary>
        private static void ResizeFitLinear<T>(ImageMemoryX<T> sourceImage, ImageMemoryX<T> destinationImage) {
            int sourceWidth = sourceImage.Width;
            int sourceHeight = sourceImage.Height;
            int destinationWidth = destinationImage.Width;
            int destinationHeight = destinationImage.Height;

            double scaleX = (double)sourceWidth / (double)destinationWidth;
            double scaleY = (double)sourceHeight / (double)destinationHeight;

            Parallel.For(
                0,
                destinationWidth,
                destinationX => {
                    double beforeAndAfter = 0;
                    double upper = 0;

                    double sourceX = destinationX * scaleX;
                    int sourceX_Int = (int)sourceX;
                    int reflectedNextX = Reflect(sourceX_Int + 1, sourceWidth);

                    // Int32.MaxValue forces the first row to compute both values. Subtracting it
                    // from a non-negative row cannot overflow.
                    int lastSourceY = Int32.MaxValue;
                    for (int destinationY = 0; destinationY < destinationHeight; destinationY++) {
                        double sourceY = destinationY * scaleY;
                        int sourceY_Int = (int)sourceY;

                        if (sourceY_Int != lastSourceY) {
                            // When the source row steps by exactly one, the value previously
                            // computed for row + 1 becomes this row's value, so only the new row +
                            // 1 is read; otherwise both rows are read.
                            beforeAndAfter = (sourceY_Int - lastSourceY) == 1 ? upper : LinearEquation.Calculate(sourceImage.GetPixelValueDouble(sourceX_Int, sourceY_Int), sourceImage.GetPixelValueDouble(reflectedNextX, sourceY_Int), sourceX_Int, sourceX);
                            int reflectedNextY = Reflect(sourceY_Int + 1, sourceHeight);
                            upper = LinearEquation.Calculate(sourceImage.GetPixelValueDouble(sourceX_Int, reflectedNextY), sourceImage.GetPixelValueDouble(reflectedNextX, reflectedNextY), sourceX_Int, sourceX);

                            lastSourceY = sourceY_Int;
                        }

                        // Interpolate vertically between the two horizontal results at the exact
                        // source y.
                        double value = LinearEquation.Calculate(beforeAndAfter, upper, sourceY_Int, sourceY);
                        destinationImage.SetPixelValueDouble(value, destinationX, destinationY);
                    }
                }
            );
        }

        /// <summary>
        /// Bicubic resize split by destination column. The scale is (source − 1)/(destination − 1),
        /// so the first and last destination pixels fall exactly on the first and last source
        /// pixels; 11 columns to 6 gives scale 2, and destination column 5 reads column 10. outputs
        /// caches the horizontal interpolations for source rows y−1..y+2 and is refreshed with the
        /// same reuse rule as in RemapCubic.
        /// </summary>
        private static void ResizeFitCubic<T>(ImageMemoryX<T> sourceImage, ImageMemoryX<T> destinationImage) {
            int destinationWidth = destinationImage.Width;
            int destinationHeight = destinationImage.Height;

            int sourceWidth = sourceImage.Width;
            int sourceHeight = sourceImage.Height;

            double scaleX = (double)(sourceWidth - 1) / (double)(destinationWidth - 1);
            double scaleY = (double)(sourceHeight - 1) / (double)(destinationHeight - 1);

            Parallel.For(
                0,
                destinationWidth,
                () => new double[4],
                (destinationX, _, outputs) => {
                    double sourceX = destinationX * scaleX;
                    int sourceX_Int = (int)sourceX;

                    int reflectedPreviousX = Reflect(sourceX_Int - 1, sourceWidth);
                    int reflectedNextX = Reflect(sourceX_Int + 1, sourceWidth);
                    int reflectedNextNextX = Reflect(sourceX_Int + 2, sourceWidth);

                    int lastY = Int32.MaxValue;
                    for (int destinationY = 0; destinationY < destinationHeight; destinationY++) {
                        double sourceY = destinationY * scaleY;
                        int sourceY_Int = (int)sourceY;

                        if (sourceY_Int != lastY) {
                            // A move down by 1 to 3 rows shifts the cached values and computes the
                            // rest from the bottom up; any other change recomputes all four.
                            int neededValues = sourceY_Int - lastY;
                            if (neededValues < 0) {
                                neededValues = 4;
                            } else if (neededValues < 4) {
                                Array.Copy(outputs, neededValues, outputs, 0, 4 - neededValues);
                            }

                            int reflectedNextNextY = Reflect(sourceY_Int + 2, sourceHeight);
                            outputs[3] = CubicPolynomial.Calculate(
                                sourceImage.GetPixelValueDouble(reflectedPreviousX, reflectedNextNextY),
                                sourceImage.GetPixelValueDouble(sourceX_Int, reflectedNextNextY),
                                sourceImage.GetPixelValueDouble(reflectedNextX, reflectedNextNextY),
                                sourceImage.GetPixelValueDouble(reflectedNextNextX, reflectedNextNextY),
                                sourceX_Int,
                                sourceX
                            );

                            neededValues--;
                            if (neededValues != 0) {
                                int reflectedNextY = Reflect(sourceY_Int + 1, sourceHeight);
                                outputs[2] = CubicPolynomial.Calculate(
                                    sourceImage.GetPixelValueDouble(reflectedPreviousX, reflectedNextY),
                                    sourceImage.GetPixelValueDouble(sourceX_Int, reflectedNextY),
                                    sourceImage.GetPixelValueDouble(reflectedNextX, reflectedNextY),
                                    sourceImage.GetPixelValueDouble(reflectedNextNextX, reflectedNextY),
                                    sourceX_Int,
                                    sourceX
                                );

                                neededValues--;
                                if (neededValues != 0) {
                                    outputs[1] = CubicPolynomial.Calculate(
                                        sourceImage.GetPixelValueDouble(reflectedPreviousX, sourceY_Int),
                                        sourceImage.GetPixelValueDouble(sourceX_Int, sourceY_Int),
                                        sourceImage.GetPixelValueDouble(reflectedNextX, sourceY_Int),
                                        sourceImage.GetPixelValueDouble(reflectedNextNextX, sourceY_Int),
                                        sourceX_Int,
                                        sourceX
                                    );

                                    neededValues--;
                                    if (neededValues != 0) {
                                        int reflectedPreviousY = Reflect(sourceY_Int - 1, sourceHeight);
                                        outputs[0] = CubicPolynomial.Calculate(
                                            sourceImage.GetPixelValueDouble(reflectedPreviousX, reflectedPreviousY),
                                            sourceImage.GetPixelValueDouble(sourceX_Int, reflectedPreviousY),
                                            sourceImage.GetPixelValueDouble(reflectedNextX, reflectedPreviousY),
                                            sourceImage.GetPixelValueDouble(reflectedNextNextX, reflectedPreviousY),
                                            sourceX_Int,
                                            sourceX
                                        );
                                    }
                                }
                            }

                            lastY = sourceY_Int;
                        }

                        // Combine the four row values along y at the exact source row.
                        double value = CubicPolynomial.Calculate(outputs[0], outputs[1], outputs[2], outputs[3], sourceY_Int, sourceY);
                        destinationImage.SetPixelValueDouble(value, destinationX, destinationY);
                    }

                    return outputs;
                },
                outputs => { }
            );
        }


        /// <summary>
        /// Fits the image within maxSize, keeping the aspect ratio and never enlarging, and
        /// resamples with ResizeFitLinear directly.
        /// </summary>
        public static ImageMemory Thumbnail(ImageMemory sourceImage, Size maxSize) {
            Size destinationSize = CalculateThumbnailSize(new Size(sourceImage.Width, sourceImage.Height), maxSize);
            ImageMemory destination = new ImageMemory(destinationSize.Width, destinationSize.Height, sourceImage.Depth);
            ResizeFitLinear(sourceImage, destination);
            return destination;
        }

        /// <summary>
        /// Uses the tighter of the two axis ratios, capped at 1. For 800x600 into 200x200, the
        /// ratios are 0.25 and 0.333, so 0.25 applies and the size is 200x150. For 100x50 into
        /// 200x200, the size stays 100x50.
        /// </summary>
        public static Size CalculateThumbnailSize(Size imageSize, Size maxSize) {
            double scaleWidthFactor = Math.Min(1.0, (double)maxSize.Width / (double)imageSize.Width);
            double scaleHeightFactor = Math.Min(1.0, (double)maxSize.Height / (double)imageSize.Height);
            double scaleFactor = Math.Min(scaleWidthFactor, scaleHeightFactor);

            return new Size(Scale(imageSize.Width, scaleFactor), Scale(imageSize.Height, scaleFactor));
        }

        /// <summary>
        /// Truncates but never returns less than 1; 3 × 0.1 = 0.3 gives 1.
        /// </summary>
        private static int Scale(int value, double scaleFactor) {
            return (int)Math.Max(1.0, value * scaleFactor);
        }

        #endregion

        /// <summary>
        /// Rotates the image by an angle in radians into a new image sized to the rotated bounding
        /// box, filling it by bilinear sampling in fixed point. The angle is wrapped once, so
        /// inputs from −2π to 4π end up in 0..2π. Target pixels whose source lies partly or wholly
        /// off the image blend toward the background value 0. Only 1- and 2-byte pixels are
        /// sampled; for other depths this method returns the allocated target without writing to
        /// it.
        /// </summary>
        public static ImageMemory Rotate(ImageMemory image, double dAngleInRadians) {
            const double _2PI = Math.PI * 2D;
            if (dAngleInRadians > _2PI) {
                dAngleInRadians -= _2PI;
            }
            if (dAngleInRadians < 0) {
                dAngleInRadians += _2PI;
            }
            double sinAngle = Math.Sin(dAngleInRadians);
            double cosAngle = Math.Cos(dAngleInRadians);
            double abssina = Math.Abs(sinAngle);
            double abscosa = Math.Abs(cosAngle);
            int widthOrig = image.Width;
            int heightOrig = image.Height;
            // Bounding box of the rotated rectangle, truncated; 100x50 at a quarter turn gives
            // about 50x100.
            int widthTarget = (int)(abscosa * widthOrig + abssina * heightOrig);
            int heightTarget = (int)(abssina * widthOrig + abscosa * heightOrig);
            ImageMemory target = new ImageMemory(widthTarget, heightTarget, image.Depth);

            // The shifts add |cos|·width when cos < 0 and |sin|·height when sin < 0 (and the
            // matching terms for y). offsetE and offsetF turn them into the source position of
            // target pixel (0, 0), which the samplers use as their starting point.
            double x_shift = (cosAngle < 0 ? abscosa * widthOrig : 0) + (sinAngle < 0 ? abssina * heightOrig : 0);
            double y_shift = (sinAngle > 0 ? sinAngle * widthOrig : 0) + (cosAngle < 0 ? abscosa * heightOrig : 0);

            double offsetE = -x_shift * cosAngle + y_shift * sinAngle;
            double offsetF = -x_shift * sinAngle - y_shift * cosAngle;

            int _background = 0;

            // Fixed-point values with 10 fractional bits, adding 0.5 before truncating. At 60
            // degrees, cos 0.5 becomes 512 and sin 0.8660 becomes 887.
            int ScaledA = (int)(cosAngle * _GONIO_SCALE + 0.5);
            int ScaledB = (int)(sinAngle * _GONIO_SCALE + 0.5);
            int ScaledE = (int)(offsetE * _GONIO_SCALE + 0.5);
            int ScaledF = (int)(offsetF * _GONIO_SCALE + 0.5);

            var bpp = image.BytesPerPixel;

            // ScaledB is passed as the sine and ScaledA as the cosine.
            if (bpp == 1)
                Gonio8bit(target, image, widthTarget, heightTarget, widthOrig, heightOrig, ScaledB, ScaledA, ScaledE, ScaledF, _background);
            else if (bpp == 2)
                Gonio16bit(target, image, widthTarget, heightTarget, widthOrig, heightOrig, ScaledB, ScaledA, ScaledE, ScaledF, _background);

            return target;
        }

        /// <summary>
        /// Fills the target in row-major order, with index i = u·widthTarget + r. For target row u
        /// and column r, the source position is X = cos·r − sin·u + E and Y = sin·r + cos·u + F in
        /// 10-bit fixed point, advanced by adding cos and sin per column. When all four neighbours
        /// are inside, the pixel is their bilinear blend; near the border, each missing neighbour
        /// contributes nBackground. The weights sum to 1024 × 1024, so shifting right by 20 yields
        /// the average. The sum is a long because 2^20 × 65535 exceeds Int32.
        /// </summary>
        private static void Gonio16bit(ImageMemory pPixTarget, ImageMemory pPix16Orig, int widthTarget, int heightTarget, int widthOrig, int heightOrig, int ScaledSin, int ScaledCos, int ScaledE, int ScaledF, int nBackground) {
            int i = 0;
            for (int u = 0; u < heightTarget; u++) {
                int X = -ScaledSin * u + ScaledE;
                int Y = u * ScaledCos + ScaledF;
                for (int r = 0; r < widthTarget; r++) {
                    // For negative X, the mask still yields the non-negative fraction and the
                    // arithmetic shift floors: X = −512 (−0.5) gives xOfs 512 and x = −1.
                    long xOfs = X & _GONIO_MASK; // the decimal part of x
                    long yOfs = Y & _GONIO_MASK; // the decimal part of y
                    // Weights example: xOfs 256 (0.25) and yOfs 0 give xComp 768, so neighbours
                    // 100 and 200 give (768·100 + 256·200)·1024 >> 20 = 125.
                    long xComp = _GONIO_SCALE - xOfs; // the compliment of the decimal part of x
                    long yComp = _GONIO_SCALE - yOfs; // the compliment of the decimal part of y
                    int x = X >> _GONIO_BITSHIFT; // the whole part of x
                    int y = Y >> _GONIO_BITSHIFT; // the whole part of y
                    long sum;
                    if (x >= 0 && x < widthOrig - 1 && y >= 0 && y < heightOrig - 1) // if all 4 pixels needed to average this destination pixel are there in the original image, average them
                    {
                        sum = xComp * yComp * pPix16Orig.GetPixelValueAtOffsetS(x + y * widthOrig);
                        sum += xOfs * yComp * pPix16Orig.GetPixelValueAtOffsetS(x + 1 + y * widthOrig);
                        sum += xComp * yOfs * pPix16Orig.GetPixelValueAtOffsetS(x + (y + 1) * widthOrig);
                        sum += xOfs * yOfs * pPix16Orig.GetPixelValueAtOffsetS(x + 1 + (y + 1) * widthOrig);
                        pPixTarget.SetPixelValueIndex(i, (UInt16)(sum >> _GONIO_BITSHIFT_x_2));
                    } else if (x < -1 && y < -1 && x >= widthOrig && y >= heightOrig) // if this pixel is immenantly off the picture, just set the background.
                      {
                        pPixTarget.SetPixelValueIndex(i, (UInt16)nBackground);
                    } else // if it's partially on the picture, just eyeball the good pixel
                    {
                        // Each tap is used only where its neighbour exists; for example, the x + 1
                        // tap needs x from −1 to widthOrig − 2.
                        sum = xComp * yComp * (x >= 0 && x < widthOrig && y >= 0 && y < heightOrig ? pPix16Orig.GetPixelValueAtOffsetS(x + y * widthOrig) : nBackground);
                        sum += xOfs * yComp * (x >= -1 && x < widthOrig - 1 && y >= 0 && y < heightOrig ? pPix16Orig.GetPixelValueAtOffsetS(x + 1 + y * widthOrig) : nBackground);
                        sum += xComp * yOfs * (x >= 0 && x < widthOrig && y >= -1 && y < heightOrig - 1 ? pPix16Orig.GetPixelValueAtOffsetS(x + (y + 1) * widthOrig) : nBackground);
                        sum += xOfs * yOfs * (x >= -1 && x < widthOrig - 1 && y >= -1 && y < heightOrig - 1 ? pPix16Orig.GetPixelValueAtOffsetS(x + 1 + (y + 1) * widthOrig) : nBackground);
                        pPixTarget.SetPixelValueIndex(i, (UInt16)(sum >> _GONIO_BITSHIFT_x_2));
                    }
                    // Next target column: the source position moves by (cos, sin).
                    X += ScaledCos;
                    Y += ScaledSin;
                    i++;
                }
            }
        }

        /// <summary>
        /// 8-bit variant of Gonio16bit with the same mapping, weights and border handling. An int
        /// sum is enough because 2^20 × 255 stays below Int32.MaxValue.
        /// </summary>
        private static void Gonio8bit(ImageMemory pPixTarget, ImageMemory pPixOrig, int widthTarget, int heightTarget, int widthOrig, int heightOrig, int ScaledSin, int ScaledCos, int ScaledE, int ScaledF, int nBackground) {
            int i = 0;
            for (int u = 0; u < heightTarget; u++) {
                int X = -ScaledSin * u + ScaledE;
                int Y = u * ScaledCos + ScaledF;
                for (int r = 0; r < widthTarget; r++) {
                    int xOfs = X & _GONIO_MASK; // the decimal part of x
                    int yOfs = Y & _GONIO_MASK; // the decimal part of y
                    int xComp = _GONIO_SCALE - xOfs; // the compliment of the decimal part of x
                    int yComp = _GONIO_SCALE - yOfs; // the compliment of the decimal part of y
                    int x = X >> _GONIO_BITSHIFT; // the whole part of x
                    int y = Y >> _GONIO_BITSHIFT; // the whole part of y
                    int sum;
                    if (x >= 0 && x < widthOrig - 1 && y >= 0 && y < heightOrig - 1) // if all 4 pixels needed to average this destination pixel are there in the original image, average them
                    {
                        sum = xComp * yComp * pPixOrig.GetPixelValueAtOffsetS(x + y * widthOrig);
                        sum += xOfs * yComp * pPixOrig.GetPixelValueAtOffsetS(x + 1 + y * widthOrig);
                        sum += xComp * yOfs * pPixOrig.GetPixelValueAtOffsetS(x + (y + 1) * widthOrig);
                        sum += xOfs * yOfs * pPixOrig.GetPixelValueAtOffsetS(x + 1 + (y + 1) * widthOrig);
                        pPixTarget.SetPixelValueIndex(i, (byte)(sum >> _GONIO_BITSHIFT_x_2));
                    } else if (x < -1 && y < -1 && x >= widthOrig && y >= heightOrig) // if this pixel is immenantly off the picture, just set the background.
                      {
                        pPixTarget.SetPixelValueIndex(i, (byte)nBackground);
                    } else // if it's partially on the picture, just eyeball the good pixel
                    {
                        sum = xComp * yComp * (x >= 0 && x < widthOrig && y >= 0 && y < heightOrig ? pPixOrig.GetPixelValueAtOffsetS(x + y * widthOrig) : nBackground);
                        sum += xOfs * yComp * (x >= -1 && x < widthOrig - 1 && y >= 0 && y < heightOrig ? pPixOrig.GetPixelValueAtOffsetS(x + 1 + y * widthOrig) : nBackground);
                        sum += xComp * yOfs * (x >= 0 && x < widthOrig && y >= -1 && y < heightOrig - 1 ? pPixOrig.GetPixelValueAtOffsetS(x + (y + 1) * widthOrig) : nBackground);
                        sum += xOfs * yOfs * (x >= -1 && x < widthOrig - 1 && y >= -1 && y < heightOrig - 1 ? pPixOrig.GetPixelValueAtOffsetS(x + 1 + (y + 1) * widthOrig) : nBackground);
                        pPixTarget.SetPixelValueIndex(i, (UInt16)(sum >> _GONIO_BITSHIFT_x_2));
                    }
                    X += ScaledCos;
                    Y += ScaledSin;
                    i++;
                }
            }
        }

        /// <summary>
        /// Same sizing as Resample: the longer side becomes maxSize and the image is resampled by
        /// ResizeFit with cubic interpolation. Unlike the Size overload, it can enlarge.
        /// </summary>
        public static ImageMemory Thumbnail(ImageMemory imageMemory, int maxSize) {
            double maxDim = Math.Max(imageMemory.Width, imageMemory.Height);
            var destination = new ImageMemory((int)((imageMemory.Width / maxDim) * maxSize), (int)((imageMemory.Height / maxDim) * maxSize), imageMemory.Depth);
            Nipl.ResizeFit(imageMemory, destination, Interpolation.Cubic);
            return destination;
        }

        /// <summary>
        /// Builds a new ImageMemory from mem, inverts that one and returns it.
        /// </summary>
        public static ImageMemory Invert(ImageMemory mem) {
            var newMem = new ImageMemory(mem);
            newMem.Invert();
            return newMem;
        }

        /// <summary>
        /// Mirrors left to right by replacing every row of the new image's ImageRows with a
        /// reversed array.
        /// </summary>
        public static ImageMemory FlipX(ImageMemory mem) {
            var newMem = new ImageMemory(mem);

            var img = newMem.ImageRows;
            for (int i = 0, length = img.Length; i < length; i++) {
                img[i] = img[i].Reverse().ToArray();
            }

            return newMem;
        }

        /// <summary>
        /// Mirrors top to bottom by swapping row references in place, the first with the last and
        /// so on inward. With 5 rows, rows 0↔4 and 1↔3 swap and row 2 stays.
        /// </summary>
        public static ImageMemory FlipY(ImageMemory mem) {
            var newMem = new ImageMemory(mem);

            var img = newMem.ImageRows;
            var max = img.Length - 1;
            for (int i = 0, half = img.Length / 2; i < half; i++) {
                var tmp = img[i];
                img[i] = img[max - i];
                img[max - i] = tmp;
            }

            return newMem;
        }

        /// <summary>
        /// Clockwise quarter turn, delegated to ImageTransformRotate90Clockwise.
        /// </summary>
        public static ImageMemory Rotate90CW(ImageMemory mem) {
            return new ImageTransformRotate90Clockwise().CreateTransformed(mem);
        }

        /// <summary>
        /// Anticlockwise quarter turn, delegated to ImageTransformRotate90Anticlockwise.
        /// </summary>
        public static ImageMemory Rotate90CCW(ImageMemory mem) {
            return new ImageTransformRotate90Anticlockwise().CreateTransformed(mem);
        }
    }
}
