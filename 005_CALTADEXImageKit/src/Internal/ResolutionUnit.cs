/*
 * Units for image resolution, with zero marking an invalid value.
 */
namespace CALTADEX.ImageKit.Internal {
    public enum ResolutionUnit {

        Invalid = 0,
        None = 1,
        Inch = 2,
        Centimeter = 3
    }
}
