/*
 * Converts a resolution in pixels per inch or per centimeter to pixels per millimeter, e.g. 254
 * per inch gives 10; any other unit yields 1.0.
 */
namespace CALTADEX.ImageKit.Internal
{
    public static class ResolutionConverter
    {
        public static double PixelsPerMillimeter(RationalNumber resolution, ResolutionUnit resolutionUnit)
        {
            switch (resolutionUnit)
            {
                case ResolutionUnit.Inch:
                    return resolution.DecimalValue / 25.4;
                case ResolutionUnit.Centimeter:
                    return resolution.DecimalValue / 10.0;

            }
            return 1.0;
        }
    }
}
