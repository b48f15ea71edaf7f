/*
 * Stabilizes the variance of a normalized volume, and declares a double-to-double transformation
 * delegate.
 */
namespace Pritelio.Mimelix.Models
{
    public interface IVarianceStabilizeNormalizedVolumes
    {
        double Stabilize(double normalizedVolume);
    }
}

namespace Pritelio.Mimelix
{
    public delegate double TransformationFunction(double value);
}
