/*
 * Geometric image transforms: a 90° anticlockwise rotation, vertical and horizontal flips, and a
 * crop. Each builds a new ImageMemory from a source image and copies its tags. Each also maps
 * sizes, rectangles and points from original to transformed coordinates and back, so positions can
 * follow the image through the operation. The rotation and flips hold no state, so their
 * serialization writes nothing, while the crop serializes its rectangles. A separate scale
 * transform resizes through Nipl without copying tags or mapping coordinates.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Permissions;
using System.Runtime.CompilerServices;

namespace CALTADEX.ImageKit.Internal
{
  [Serializable]
  public class ImageTransformRotate90Anticlockwise : IImageTransform
  {
    internal const string name = "Rotate90AntiClockwise";
    public ImageTransformRotate90Anticlockwise ()
    {      // default constructor
    }

    #region Serialization
    protected ImageTransformRotate90Anticlockwise (SerializationInfo info, StreamingContext context) : base (info, context)
    {      // serialization constructor
    }

    [SecurityPermission (SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData (SerializationInfo info, StreamingContext context)
    {
    }
    #endregion

    public override ImageMemory CreateTransformed (ImageMemory image)
    {
      int cols = image.Width;
      int rows = image.Height;
      // Height and Width are passed in the reverse of the order the flips use, so the output is
      // rows wide and cols tall.
      ImageMemory r = new ImageMemory (image.Height, image.Width, image.Depth);
      for (int row = 0; row < rows; row++)
      {
        for (int col = 0; col < cols; col++)
        {
          var sourceRow = row;
          var sourceCol = cols - 1 - col;
          // The pixel at (col, row) is written to x = row, y = cols-1-col; in a 3-wide, 2-tall
          // image the top-left pixel (0,0) lands at (0,2), the bottom-left of the 2-by-3 result.
          r.SetPixelValueUnchecked (image.GetPixelValueUncheckedS (col, row), sourceRow, sourceCol);
        }
      }
      r.CopyTagsFrom (image);
      return r;
    }

    internal override string Name { get { return name; } }

    public override Size Transform (Size size)
    {
      return new Size (size.Height, size.Width);
    }

    /// <summary>
    /// The rectangle's top becomes its left edge, and the gap between its right side and the
    /// image's right edge becomes its top: for width 3, (0,0,1,1) maps to (0,2,1,1), matching the
    /// pixel mapping.
    /// </summary>
    public override Rectangle Transform (Rectangle rectangle, Size imageSize)
    {
      return new Rectangle (
        x: rectangle.Top,
        y: imageSize.Width - rectangle.Right,
        width: rectangle.Height,
        height: rectangle.Width);
    }

    /// <summary>
    /// Uses Width-1-X rather than Width-Right because it maps a pixel position, not an edge; the
    /// two agree for a one-pixel rectangle.
    /// </summary>
    public override PointF Transform (PointF originalImagePoint, Size originalImageSize)
    {
      return new PointF (originalImagePoint.Y, originalImageSize.Width - 1 - originalImagePoint.X);
    }

    /// <summary>
    /// Undoes the rotation with ImageTransformRotate90Clockwise's forward mapping, given the size
    /// of the rotated image.
    /// </summary>
    public override PointF ReverseTransform (PointF transformedPoint, Size transformedImageSize)
    {
      return new ImageTransformRotate90Clockwise().Transform (transformedPoint, transformedImageSize);
    }

    public override Size ReverseTransform (Size size)
    {
      return new ImageTransformRotate90Clockwise ().Transform (size);
    }
  }

  [Serializable]
  public class ImageTransformFlipVertical : IImageTransform
  {
    internal const string name = "FlipVertical";

    public ImageTransformFlipVertical ()
    {      // default constructor
    }

    #region Serialization
    protected ImageTransformFlipVertical (SerializationInfo info, StreamingContext context) : base (info, context)
    {      // serialization constructor
    }

    [SecurityPermission (SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData (SerializationInfo info, StreamingContext context)
    {
    }
    #endregion

    public override ImageMemory CreateTransformed (ImageMemory image)
    {
      int cols = image.Width;
      int rows = image.Height;
      ImageMemory r = new ImageMemory (cols, rows, image.Depth);
      for (int row = 0; row < rows; row++)
      {
        for (int col = 0; col < cols; col++)
        {
          var sourceRow = rows - 1  - row;
          var sourceCol = col;
          // Arguments after the value are (x, y) here; the pixel read at (col, row) goes to (col,
          // rows-1-row), so in a 4-row image row 0 lands in row 3.
          r.SetPixelValueUnchecked (image.GetPixelValueUncheckedS (col, row), sourceCol, sourceRow);
        }
      }
      r.CopyTagsFrom (image);
      return r;
    }

    internal override string Name { get { return name; } }

    public override Size Transform (Size size)
    {
      return size;
    }

    public override Rectangle Transform (Rectangle rectangle, Size imageSize)
    {
      return new Rectangle (
        x: rectangle.Left,
        y: imageSize.Height - rectangle.Bottom,
        width: rectangle.Width,
        height: rectangle.Height);
    }

    public override PointF Transform (PointF originalImagePoint, Size originalImageSize)
    {
      return new PointF (originalImagePoint.X, originalImageSize.Height - 1 - originalImagePoint.Y);
    }

    /// <summary>
    /// A flip is its own inverse, so the forward mapping also reverses it.
    /// </summary>
    public override PointF ReverseTransform (PointF transformedPoint, Size transformedImageSize)
    {
      return Transform (transformedPoint, transformedImageSize);
    }

    public override Size ReverseTransform (Size size)
    {
      return Transform (size);
    }
  }

  [Serializable]
  public class ImageTransformFlipHorizontal : IImageTransform
  {
    internal const string name = "FlipHorizontal";

    public ImageTransformFlipHorizontal ()
    {      // default constructor
    }

    #region Serialization
    protected ImageTransformFlipHorizontal (SerializationInfo info, StreamingContext context) : base (info, context)
    {      // serialization constructor
    }

    [SecurityPermission (SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData (SerializationInfo info, StreamingContext context)
    {
    }
    #endregion

    public override ImageMemory CreateTransformed (ImageMemory image)
    {
      int cols = image.Width;
      int rows = image.Height;
      ImageMemory r = new ImageMemory (cols, rows, image.Depth);
      for (int row = 0; row < rows; row++)
      {
        for (int col = 0; col < cols; col++)
        {
          var sourceRow = row;
          var sourceCol = cols - 1 - col;
          // Mirrors columns: with 5 columns, column 0 goes to column 4 and column 2 stays put.
          r.SetPixelValueUnchecked (image.GetPixelValueUncheckedS (col, row), sourceCol, sourceRow);
        }
      }
      r.CopyTagsFrom (image);
      return r;
    }

    internal override string Name { get { return name; } }

    public override Size Transform (Size size)
    {
      return size;
    }

    /// <summary>
    /// Mirrors about the right edge: in a 10-wide image a rectangle with Right 5 gets x = 5.
    /// </summary>
    public override Rectangle Transform (Rectangle rectangle, Size imageSize)
    {
      return new Rectangle (
        x: imageSize.Width - rectangle.Right,
        y: rectangle.Top,
        width: rectangle.Width,
        height: rectangle.Height);
    }

    public override PointF Transform (PointF originalImagePoint, Size originalImageSize)
    {
      return new PointF (originalImageSize.Width - 1 - originalImagePoint.X, originalImagePoint.Y);
    }

    public override PointF ReverseTransform (PointF transformedPoint, Size transformedImageSize)
    {
      return Transform (transformedPoint, transformedImageSize);
    }

    public override Size ReverseTransform (Size size)
    {
      return Transform (size);
    }
  }

  [Serializable]
  public class CropImageTransform : IImageTransform
  {
    internal const string name = "Crop";

    /// <summary>
    /// scalableCropRectangle must be present. PlainRect is found by enumerating the entries rather
    /// than through GetValue, so a stream without it still deserializes, with PlainRect left null.
    /// </summary>
    protected CropImageTransform (SerializationInfo info, StreamingContext context)
      : base (info, context)
    {
      this.scalableCropRectangle = (ScalableCropRectangle)info.GetValue ("scalableCropRectangle", typeof (ScalableCropRectangle));
      foreach (SerializationEntry entry in info)
        if (entry.Name == "PlainRect")
          this.PlainRect = (Rectangle?)entry.Value;
    }

    [SecurityPermission (SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData (SerializationInfo info, StreamingContext context)
    {
      info.AddValue ("scalableCropRectangle", this.scalableCropRectangle);
      info.AddValue ("PlainRect", this.PlainRect);
    }

    readonly ScalableCropRectangle scalableCropRectangle;

    public CropImageTransform (ScalableCropRectangle scalableCropRectangle)
    {
      this.scalableCropRectangle = scalableCropRectangle;
    }

    /// <summary>
    /// Only PlainRect is set here and scalableCropRectangle stays null, so every path checks
    /// PlainRect first.
    /// </summary>
    public CropImageTransform (Rectangle r)
    {
      this.PlainRect = r;
    }

    public override ImageMemory CreateTransformed (ImageMemory image)
    {
      Rectangle cropRect;
      // A set PlainRect takes precedence. Otherwise the scalable rectangle is resolved against the
      // full image bounds, so one transform adapts to images of different sizes.
      if (PlainRect != null)
      {
        cropRect = PlainRect.Value;
      }
      else
      {
        cropRect = scalableCropRectangle.Crop (new Rectangle (Point.Empty, image.Size));
      }
      ImageMemory r = image.SubArea (cropRect);
      r.CopyTagsFrom (image);
      return r;
    }

    internal override string Name { get { return name; } }

    public Rectangle Crop (Rectangle imageRectangle)
    {
      return PlainRect ?? this.scalableCropRectangle.Crop (imageRectangle);
    }

    public ScalableCropRectangle ScalableCropRectangle
    {
      get { return this.scalableCropRectangle; }
    }

    public Rectangle? PlainRect { get; set; }

    public override Size Transform (Size size)
    {
      if (PlainRect != null)
      {
        return PlainRect.Value.Size;
      }
      // Scales and truncates: width 1000 with a scalable Width of 0.5 gives 500.
      return new Size ((int) (size.Width * this.scalableCropRectangle.Width),
        (int) (size.Height * this.scalableCropRectangle.Height));
    }

    Rectangle CropRectangle (Size originalImageSize)
    {
      return PlainRect ?? Crop (new Rectangle (Point.Empty, originalImageSize));
    }

    /// <summary>
    /// Only shifts by the crop origin and clips nothing, so areas outside the crop get coordinates
    /// outside the result.
    /// </summary>
    public override Rectangle Transform (Rectangle rectangle, Size imageSize)
    {
      var crop = CropRectangle (imageSize);
      rectangle.Offset (-crop.X, -crop.Y);
      return rectangle;
    }

    public override PointF Transform (PointF originalImagePoint, Size originalImageSize)
    {
      var crop = CropRectangle (originalImageSize);
      return new PointF (originalImagePoint.X - crop.X, originalImagePoint.Y - crop.Y);
    }

    public override PointF ReverseTransform (PointF transformedPoint, Size transformedImageSize)
    {
      // The original size is rebuilt from the transformed size first, because in the scalable case
      // the crop origin depends on it.
      var crop = CropRectangle (ReverseTransform (transformedImageSize));
      return new PointF (transformedPoint.X + crop.X, transformedPoint.Y + crop.Y);
    }

    public override Size ReverseTransform (Size size)
    {
      if (PlainRect != null)
      {
        // With a fixed rectangle the real original size is not known, so the smallest size that
        // contains the crop is returned: rectangle (10,20,100,50) gives 110 by 70.
        return new Size (PlainRect.Value.Right, PlainRect.Value.Bottom);
      }
      // Inverts Transform(Size) by dividing and rounding: 500 / 0.5 gives 1000.
      return new Size ((int) Math.Round (size.Width / this.scalableCropRectangle.Width),
        (int) Math.Round (size.Height / this.scalableCropRectangle.Height));
    }
  }

  /// <summary>
  /// Resizes by a uniform factor; unlike the transforms above, it copies no tags and offers no
  /// coordinate mapping.
  /// </summary>
  public class ScaleImageTransform : ImageMemoryTransform
  {
    /// <summary>
    /// The default of 1.0 leaves the size unchanged.
    /// </summary>
    public double scale = 1.0;

    public ImageMemory CreateTransformed (ImageMemory image)
    {

      // Products are truncated: scale 0.5 on width 101 gives 50.
      int newWidth = (int) (image.Width * scale);
      int newHeight = (int) (image.Height * scale);
      ImageMemory r = new ImageMemory (newWidth, newHeight, image.Depth);

      // Bilinear interpolation is used only when enlarging; an equal or smaller width uses
      // averaging.
      Nipl.ResizeFit (image, r, newWidth > image.Width ? Interpolation.Bilinear : Interpolation.Average);

      return r;
    }
  }
}
