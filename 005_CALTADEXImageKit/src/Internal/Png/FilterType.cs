/*
 * PNG per-scan-line filter codes, stored in each line's first byte.
 */
namespace CALTADEX.ImageKit.Internal.Png {
    public enum FilterType {

        None = 0,
        Sub = 1,
        Up = 2,
        Average = 3,
        Paeth = 4
    }
}
