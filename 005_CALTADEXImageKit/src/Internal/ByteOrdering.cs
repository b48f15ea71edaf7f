/*
 * Exposes one shared MotorolaValues and one shared IntelValues instance through static read-only
 * properties, so callers pick a byte order without constructing a converter.
 */
namespace CALTADEX.ImageKit.Internal
{
    public abstract class ByteOrdering
    {
        protected ByteOrdering()
        {
        }

        private static readonly MotorolaValues motorola = new MotorolaValues();

        public static MotorolaValues Motorola
        {
            get
            {
                return motorola;
            }
        }

        private static readonly IntelValues intel = new IntelValues();

        public static IntelValues Intel
        {
            get
            {
                return intel;
            }
        }
    }
}
