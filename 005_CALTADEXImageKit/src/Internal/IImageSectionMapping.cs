/*
 * Maps each destination pixel inside DestinationBounds to a fractional source position.
 */
using System.Drawing;

namespace CALTADEX.ImageKit.Internal {
    public interface IImageSectionMapping {

        Rectangle DestinationBounds { get; }

        PointDouble DestinationToSource(int destinationX, int destinationY);
    }
}
