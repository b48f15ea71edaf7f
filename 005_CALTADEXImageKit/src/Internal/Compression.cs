/*
 * Lists pixel compression schemes, with zero kept for an unrecognized value.
 */
namespace CALTADEX.ImageKit.Internal {
    internal enum Compression : int {

        Unknown = 0,
        None = 1,
        Lzw = 2,
        LzwHorizontalDiff = 3,
    }
}
