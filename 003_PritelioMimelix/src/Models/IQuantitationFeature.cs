/*
 * A feature with normalized expression data and a variance stabilizer for its volumes.
 */
namespace Pritelio.Mimelix.Models
{
    public interface IQuantitationFeature : IHaveNormalizedExpressionData
    {
        IVarianceStabilizeNormalizedVolumes VolumeStabilizer { get; }
    }
}
