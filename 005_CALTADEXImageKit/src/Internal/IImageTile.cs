/*
 * Draws a tile into a bitmap, translating pixel levels through a palette-index table.
 */
using System.Drawing;

using CALTADEX.ImageKit;

namespace CALTADEX.ImageKit.Internal {
    public interface IImageTile {

        void DrawIntoBitmap(Bitmap bitmap, Point locationOfBitmapOnImage, byte[] pixelLevelToPaletteIndex, int backgroundLevel);
    }
}
