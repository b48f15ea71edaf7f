/*
 * Interpolates linearly between two samples, s0k and s1k, weighted by how far xs lies past the
 * integer position xs0.
 */
namespace CALTADEX.ImageKit.Internal
{
    static class LinearEquation
    {
        //---------------------------------------------------------------------------
        //---------------------------------------------------------------------------

        public static double Calculate(double s0k, double s1k, int xs0, double xs)
        {
            double x = xs - xs0;

            // A fraction of 0 gives s0k and 1 gives s1k; e.g. s0k=10, s1k=20, xs0=3, xs=3.25 gives
            // 0.25, so 7.5+5 = 12.5.
            double CalculatedResult = (s0k * (1 - x)) + (s1k * x);

            return CalculatedResult;
        }



        //---------------------------------------------------------------------------

    }
}
