/*
 * Lists raster file formats by integer code, starting at zero for JPEG.
 */
namespace CALTADEX.ImageKit.Internal {
    public enum GdiImageType {

        Jpeg = 0,
        Tiff = 1,
        Png = 2,

        Bmp = 3,
        Gif = 4
    }
}
