/*
 * Fits the cubic through four samples at positions xs1-1, xs1, xs1+1 and xs1+2 and evaluates it at
 * any position; the struct keeps the coefficients, while Calculate rebuilds them for a single
 * evaluation.
 */
namespace CALTADEX.ImageKit.Internal
{
    internal struct CubicPolynomial
    {
        private readonly double a, b, c, d;
        public CubicPolynomial(int s0k, int s1k, int s2k, int s3k, int xs1)
        {
            // For samples 0, 1, 2, 3 at xs1 = 0 this gives a = 0, b = 0, c = 1 and d = 1, so
            // ValueFor(x) = x + 1.
            a = 3 * (s1k - s2k) - s0k + s3k;
            b = (s0k + s2k - 2 * s1k - xs1 * a) / 2d;
            a /= 6d;
            c = (3 * (xs1 - xs1 * xs1) - 1) * a + (1 - 2 * xs1) * b - s0k + s1k;
            d = s1k - xs1 * (xs1 * (a * xs1 + b) + c);
        }
        public static double Calculate(double s0k, double s1k, double s2k, double s3k, int xs1, double xs)
        {
            double a = 3 * (s1k - s2k) - s0k + s3k;
            double b = (s0k + s2k - 2 * s1k - xs1 * a) / 2d;
            a /= 6d;
            double c = (3 * (xs1 - xs1 * xs1) - 1) * a + (1 - 2 * xs1) * b - s0k + s1k;
            double d = s1k - xs1 * (xs1 * (a * xs1 + b) + c);
            return xs * (xs * (a * xs + b) + c) + d;
        }
        public double ValueFor(double xs)
        {
            return xs * (xs * (a * xs + b) + c) + d;
        }
    }
}
