/*
 * Declares the abstract contract for image transforms and builds transforms from XML. Each
 * transform maps a whole image, sizes, rectangles and points forward, maps sizes and points back,
 * and can be serialized. The factory reads one XML element and builds a crop from its X, Y, Width
 * and Height attributes. It resolves the other names to fixed transform types.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml;
using System.Globalization;

namespace CALTADEX.ImageKit.Internal
{
    [Serializable]
    public abstract class IImageTransform : ImageMemoryTransform, ISerializable
    {
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public abstract void GetObjectData(SerializationInfo info, StreamingContext context);

        /// <summary>
        /// Implementations return a new image; TransformList.Apply chains these calls and feeds
        /// each output to the next transform.
        /// </summary>
        public abstract ImageMemory CreateTransformed(ImageMemory image);

        internal abstract string Name { get;  }

        public abstract Rectangle Transform(Rectangle rectangle, Size imageSize);

        public abstract Size Transform(Size size);

        public abstract PointF Transform(PointF originalImagePoint, Size originalImageSize);

        public abstract PointF ReverseTransform(PointF transformedPoint, Size transformedImageSize);

        public abstract Size ReverseTransform(Size size);

        protected IImageTransform()
		{
		}

        protected IImageTransform(SerializationInfo info, StreamingContext context)
        {
        }
    }

    public static class ImageTransformFactory
    {
        private static IImageTransform Create(string name)
        {
            // Names must match exactly, case included, and any other name raises
            // ArgumentException.
            switch (name)
            {
                case ImageTransformRotate90Clockwise.name:
                    return new ImageTransformRotate90Clockwise();
                case "Rotate90AntiClockwise":
                    return new ImageTransformRotate90Anticlockwise();
                case "FlipVertical":
                    return new ImageTransformFlipVertical();
                case "FlipHorizontal":
                    return new ImageTransformFlipHorizontal();
                default:
                    throw new ArgumentException("UnsupportedTransform", "name");
            }
        }

        /// <summary>
        /// Reads the single element at the reader's position and returns it as a one-item list.
        /// </summary>
        public static IList<IImageTransform> FromXml(XmlReader reader)
        {
            var transforms = new List<IImageTransform>();
            var dom = new XmlDocument();

            transforms.Add(FromXml(dom.ReadNode(reader)));
            return transforms;
        }

        private static IImageTransform FromXml(XmlNode node)
        {
            string name = node.Attributes["name"].InnerText;
            if (name == "Crop")
            {
                // Numbers are parsed with the invariant culture, so the XML must use a dot as the
                // decimal separator whatever the machine's locale.
                double x = double.Parse(node.Attributes["X"].InnerText, CultureInfo.InvariantCulture);
                double y = double.Parse(node.Attributes["Y"].InnerText, CultureInfo.InvariantCulture);
                double width = double.Parse(node.Attributes["Width"].InnerText, CultureInfo.InvariantCulture);
                double height = double.Parse(node.Attributes["Height"].InnerText, CultureInfo.InvariantCulture);
                return new CropImageTransform(new ScalableCropRectangle(x, y, width, height));
            }
            return Create(name);
        }
    }
}
