/*
 * Raster drawing helpers for integer-pixel images. FillWithin is a scanline flood fill that
 * replaces the connected pixels sharing the seed's value. It works from a stack of horizontal
 * segments held by FillSegments, which drops segments whose row lies outside the vertical limits,
 * and returns an approximate bounding rectangle. FillEllipse walks one quadrant of an ellipse and
 * passes each horizontal span to a DrawRow callback instead of writing pixels itself. DrawLine
 * steps along the longer axis, and Blit copies the clipped overlap of one image into another.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace CALTADEX.ImageKit
{
    public static class  ImageMemoryDrawing
    {
        public static Rectangle FillWithin(ImageMemoryInteger<byte> image, int x, int y, byte setTo, Rectangle limits)
        {
            int ih = image.Height;
            int iw = image.Width;
            int top;
            int left;
            int bottom;
            int right;
            // An empty rectangle means the whole image; otherwise the fill stays in columns Left
            // to Right-1 and rows Top to Bottom-1.
            if (limits.IsEmpty)
            {
                top = 0;
                left = 0;
                bottom = ih;
                right = iw;
            }
            else
            {
                top = limits.Top;
                left = limits.Left;
                bottom = limits.Bottom;
                right = limits.Right;
            }

            var minSeenX = x;
            var minSeenY = y;
            var maxSeenX = x;
            var maxSeenY = y;


            int leftIndex = 0;
            var segments = new FillSegments(top, bottom);
            // Push stores row y+deltaY, so these queue row y+1 going down and row y going up; the
            // stack pops the row-y segment first.
            segments.Push(y, x, x, 1); /* needed in some cases */
            segments.Push(y + 1, x, x, -1); /* seed segment (popped 1st) */
           
            // The target value is read before any writes. If it already equals setTo, filled
            // pixels would still match and the fill would never end, so the seed point is returned
            // as an empty rectangle.
            var oldValue = image.GetPixelValueS(x, y);
            if (oldValue == setTo)
            {
                return Rectangle.FromLTRB(minSeenX, minSeenY, maxSeenX, maxSeenY);
            }

            while (!segments.IsEmpty)
                /* pop segment off stack and fill a neighbouring scan line */
            {
                var thisSegment = segments.Pop();
                y = thisSegment.Y;

                if (y < minSeenY && y >= top)
                {
                    minSeenY = y;
                }
                if (y > maxSeenY && y < bottom)
                {
                    maxSeenY = y;
                }
            
                var segmentFillCount = 0;
                
                if (thisSegment.Left > maxSeenX)
                {
                    maxSeenX = thisSegment.Left;
                }
                if (thisSegment.Left < minSeenX)
                {
                    minSeenX = thisSegment.Left;
                }

                // Walks left from the segment's left end, filling while pixels match; reads
                // outside the image return the out-of-range value.
                x = thisSegment.Left;
                while (x >= left && image.GetPixelValueS(x, y) == oldValue)
                {
                    image.SetPixelValueXY(setTo, x, y);
                    segmentFillCount++;
                    x--;
                }
                if (segmentFillCount > 0 && x + 1 < minSeenX)
                {
                    minSeenX = x + 1;
                }

                bool skip;
                // An unchanged x means the left end did not match, so the rightward fill is
                // skipped and the loop only searches for the next matching run.
                if (x >= thisSegment.Left)
                {
                    skip = true;
                    /* skip if above code was performed! */
                }
                else
                {
                    skip = false;
                    leftIndex = x + 1;
                    // Pixels filled left of the parent span may open onto the row just visited, so
                    // they are pushed back in the opposite direction.
                    if (leftIndex < thisSegment.Left) /* leak on left? */
                    {
                        segments.Push(y, leftIndex, thisSegment.Left - 1, -thisSegment.DeltaY);
                    }
                    // Left itself was filled by the leftward walk, so the rightward fill resumes
                    // one column on.
                    x = thisSegment.Left + 1;
                }

                do
                {/* for each segment in direction DIR */
                    if (!skip)
                    {
                        // Fills rightward from x, then pushes the run from leftIndex to x-1 to
                        // continue in the same direction.
                        segmentFillCount = 0;

                        /* fill a segment */
                        while (x < right && image.GetPixelValueS(x, y) == oldValue)
                        {
                            image.SetPixelValueXY(setTo, x, y);
                            segmentFillCount++;
                            x++;
                        }
                        if (segmentFillCount > 0)
                        {
                            if (y < minSeenY && y >= 0)
                            {
                                minSeenY = y;
                            }
                            if (y > maxSeenY && y < ih)
                            {
                                maxSeenY = y;
                            }

                            // After the run, x is one past its last filled pixel, so this tracks
                            // that column while it lies inside the image.
                            if (x > maxSeenX && x < iw)
                            {
                                maxSeenX = x;
                            }
                            if (x < minSeenX && x > 0)
                            {
                                minSeenX = x;
                            }
                        }
                        /* buffer segment */
                        segments.Push(y, leftIndex, x - 1, thisSegment.DeltaY);

                        // A run that reaches beyond the parent's right end plus one may leak back
                        // onto the previous row, so that overhang is pushed in reverse.
                        if (x > thisSegment.Right + 1)
                        { /* leak on right? */

                            segments.Push(y, thisSegment.Right + 1, x - 1, -thisSegment.DeltaY);

                        }
                    }

                    skip = false;

                    // Skips the non-matching pixels to the start of the next run under the parent
                    // span; the do-while ends once x passes the span's right end.
                    x++;
                    /* skip run of non-BoundaryColor pixels (runs exceed to right segment) */
                    while (x <= thisSegment.Right && image.GetPixelValueS(x, y) != oldValue)
                    {
                        x++;
                    }

                    leftIndex = x;

                } while (x <= thisSegment.Right);
                // continue with next segment to the right

            }

            return Rectangle.FromLTRB(minSeenX, minSeenY, maxSeenX, maxSeenY);
        }

        /// <summary>
        /// Receives the leftmost x, the row y and the number of pixels in the span.
        /// </summary>
        public delegate void DrawRow(int x, int y, int pixelCount);
        /// <summary>
        /// The center is the integer midpoint of bounds, and the radii run from it to the left and
        /// top edges, so bounds 0,0,10,6 give center (5,3), rx 5 and ry 3. The walk starts at (0,
        /// ry) and ends at (rx, 0), updating the error term dxt incrementally. The thresholds EL,
        /// ER and E1 decide whether each step moves x, y or both.
        /// </summary>
        public static void FillEllipse(Rectangle bounds, DrawRow drawRow)
        {
            int x0 = (bounds.Left + bounds.Right)/2;
            int y0 = (bounds.Top + bounds.Bottom)/2;

            int rx = x0 - bounds.Left;
            int ry = y0 - bounds.Top;
            int x = 0;
            int y = ry;

            double rx2 = (double)rx*rx;
            double ry2 = (double)ry*ry;

            double EL = -(rx2/4.0 + (rx%2) + ry2);
            double ER = -(ry2/4.0 + (ry%2) + rx2);
            double E1 = -(ry2/4.0 + (ry%2));


            double dxt = -rx2*y;
            double dyt = ry2 * x;

            double dxr = -2.0 * rx2 * y;

            double d2xt = 2.0 * ry2;
            double d2yt = 2.0 * rx2;

            // count stays 2x+1, the width of the span from x0-x to x0+x; each x step adds two.
            int count = 1;

            while (y >= 0 && x <= rx)
            {
                if (dxt + ry2 * x <= EL || dxt + rx2 * y <= E1)
                { // X Step 
                    x++;
                    dyt += d2xt;
                    dxt += dyt;

                    count += 2;
                }
                else if (dxt - rx2 * y > ER)
                { // Y Step 
                    // A span is emitted only when y is about to change, once above center and once
                    // mirrored below it; at y 0 the middle row is drawn once.
                    drawRow(x0 - x, y0 - y, count);
                    if (y != 0)
                        drawRow(x0 - x, y0 + y, count);

                    y--;
                    dxr += d2yt;
                    dxt += dxr;
                }
                else
                {
                    drawRow(x0 - x, y0 - y, count);
                    if (y != 0)
                        drawRow(x0 - x, y0 + y, count);

                    x++;
                    dyt += d2xt;
                    dxt += dyt;
                    y--;
                    dxr += d2yt;
                    dxt += dxr;
                    count += 2;
                }
            }
            // A zero height still draws one full-width row of 2*rx+1 pixels.
            if (ry == 0)
            { /* Special case for height = 0 */
                drawRow(x0 - rx, y0, 2 * rx + 1);
            }
        }

        public static void Fill(ImageMemory8 image, int x, int y, byte setTo)
        {
            FillWithin(image,x, y, setTo, Rectangle.Empty);
        }

        /// <summary>
        /// A span from Left to Right on row Y, with DeltaY of +1 or -1 giving the direction the
        /// fill continues from it.
        /// </summary>
        public class FillSegment
        {
            public int Y { get; private set; }
            public int  Left { get; private set; }
            public int Right { get; private set; }
            public int DeltaY { get; private set; }

            public FillSegment(int y, int left, int right, int deltaY)
            {
                Y = y;
                Left = left;
                Right = right;
                DeltaY = deltaY;
            }
        }

        public class FillSegments
        {
            private readonly int top;
            private readonly int bottom;

            private readonly Stack<FillSegment>
                stack = new Stack<FillSegment>();

            public FillSegments(int top, int bottom)
            {
                this.top = top;
                this.bottom = bottom;
            }

            /// <summary>
            /// Records the span for row y+deltaY, the next row to visit, and drops it when that row
            /// is outside top to bottom-1, which is what bounds the fill vertically.
            /// </summary>
            public void Push(int y, int left, int right, int deltaY)
            {
                var newFillSegment = new FillSegment(y + deltaY, left, right, deltaY);
                if (newFillSegment.Y >= top && newFillSegment.Y < bottom)
                {
                    stack.Push(newFillSegment);
                }
            }

            /// <summary>
            /// Callers check IsEmpty first, because Stack.Pop throws on an empty stack.
            /// </summary>
            public FillSegment Pop()
            {
                return stack.Pop();
            }

            public bool IsEmpty { get { return stack.Count == 0; }}
        }
        
        /// <summary>
        /// Moves one pixel per step along the longer axis and accumulates the fractional shift on
        /// the other, moving on that axis when the error passes 0.5; maxT+1 pixels are drawn. From
        /// (0,0) to (4,2) the rise is 0.5, giving (1,0), (2,1), (3,1) and (4,2). SetPixelValueXY
        /// ignores points outside the image.
        /// </summary>
        public static void DrawLine(ImageMemory8 image, int x1, int y1, int x2, int y2, byte color)
        {
            int diffx = x2 - x1;
            int diffy = y2 - y1;
            // Identical endpoints draw one pixel and skip the stepping.
            if (diffx == 0 && diffy == 0)
            {
                image.SetPixelValueXY(color, x1, y1);
                return;
            }
  
            int maxT;
            if (Math.Abs(diffx) >= Math.Abs(diffy))
            {
                maxT = Math.Abs(diffx);
            }
            else
            {
                maxT = Math.Abs(diffy);
            }
            int stepXPrime = 0;
            if (diffx != 0)
            {
                stepXPrime = diffx/Math.Abs(diffx);
            }
            int stepYPrime = 0;
            if (diffy != 0)
            {
                stepYPrime = diffy/Math.Abs(diffy);
            }
            var startPoint = new Point(x1, y1);
            image.SetPixelValueXY(color, startPoint.X, startPoint.Y);
           
            if (Math.Abs(diffx) >= Math.Abs(diffy))
            {
                double rise = Math.Abs(((double) diffy)/((double) diffx));
                double erd = 0;
                for (int t = 0; t < maxT; t++)
                {
                    startPoint.X += stepXPrime;
                    erd = erd + rise;
                    if (erd > 0.5)
                    {
                        startPoint.Y += stepYPrime;
                        erd -= 1.0;
                    }
                    image.SetPixelValueXY(color, startPoint.X, startPoint.Y);
                }
            }
            else
            {
                double run = Math.Abs(((double) diffx)/((double) diffy));
                double erd = 0;
                for (int t = 0; t < maxT; t++)
                {
                    startPoint.Y += stepYPrime;
                    erd = erd + run;
                    if (erd > 0.5)
                    {
                        startPoint.X += stepXPrime;
                        erd -= 1.0;
                    }
                    image.SetPixelValueXY(color, startPoint.X, startPoint.Y);
                }
            }

        }

        /// Copy pixels from the decal onto the canvas, with the decal offset from the canvas by (offsetx, offsety).
        /// Allow it to fall off the edge.  Does no colorspace processing
        public static void Blit(ImageMemory canvas, ImageMemory decal, int offsetx, int offsety)
        {
            //clip the decal to the piece that intersects with the canvas
            var startx = 0;
            var starty = 0;
            // A negative offset hides the decal's first -offset columns. For example, offset -3,
            // decal width 10 and canvas width 5 copy source columns 3 to 7 onto canvas columns 0
            // to 4.
            if (offsetx < 0)
            {   //clip off leading edge
                startx = -offsetx;
                if (startx > decal.Width) { return; }
            }

            if (offsety < 0)
            {
                starty = -offsety;
                if (starty > decal.Height) { return; }
            }

            // An offset at or past the canvas edge makes the end non-positive, so nothing is
            // copied.
            var endx = Math.Min(decal.Width, canvas.Width - (offsetx));
            var endy = Math.Min(decal.Height, canvas.Height - (offsety));

            for (var y = starty; y < endy; y++)
            {
                for (var x = startx; x < endx; x++)
                {
                    // The unchecked accessors depend on the clipping above for their bounds.
                    var value = decal.GetPixelValueUncheckedS(x, y);
                    canvas.SetPixelValueUnchecked(value, x + offsetx, y + offsety);
                }
            }
        }
    }
}
