namespace CALTADEX.ImageKit.Internal
{
    /// <summary>
    /// Class to hold optimization settings for radiometric palettes.  The values can be 
    /// changed later to control the palette parameters after the initial guess.
    /// </summary>
    public class PaletteOptimizationSettings
    {
        private PaletteOptimizationSettings()
        {
        }

        static PaletteOptimizationSettings()
        {
            GelAnalysis = new PaletteOptimizationSettings
            {
                A = 0.0038,
                B = -0.1,
                C = 0.04
            };

            LcmsAnalysis = new PaletteOptimizationSettings
            {
                A = 0.004,
                B = -0.02,
                C = -7.5
            };

            Default = GelAnalysis;
        }

        /// <summary>
        /// Show that the amount of A*log(+Y) should be a rather large
        /// term of the function to favour high-contrast displays.
        /// </summary>
        public double A { get; private set; }

        /// <summary>
        /// Show that the amount of B*log(+Y) should be small, to
        /// emphasise that gel electrophoresis images are typically
        /// black background.
        /// </summary>
        public double B { get; private set; }

        /// <summary>
        /// Specifies the weight to assign to the polynomial additive
        /// component.
        /// </summary>
        public double C { get; private set; }

        public static PaletteOptimizationSettings LcmsAnalysis { get; private set; }

        /// <summary>
        /// Taken empirically.
        /// </summary>
        public static PaletteOptimizationSettings GelAnalysis { get; private set; }

        /// <summary>
        /// Shows the default settings for conversion of grey points into palettes.
        /// </summary>
        public static PaletteOptimizationSettings Default { get; set; }
    }
}
