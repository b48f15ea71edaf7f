/*
 * Contract for producing a transformed ImageMemory from an input image.
 */
namespace CALTADEX.ImageKit.Internal {
    public interface ImageMemoryTransform {

        ImageMemory CreateTransformed(ImageMemory image);
    }
}
