/*
 * A named, serializable sample with metadata and a thumbnail, giving per quantitation feature
 * whether it was measured and its normalized and stabilized values.
 */
using System.Runtime.Serialization;
using Pritelio.Atlanta;
using Pritelio.Mimelix.DataProviders;

namespace Pritelio.Mimelix.Models
{
    public interface ISample : ISerializable, IHasAName, ISampleWithMetaData, IPreviewable
    {
        bool HasMeasurementFor(IQuantitationFeature feature);
        double NormalizedExpressionData(IQuantitationFeature feature);
        double StabilizedNormalizedExpressionData(IQuantitationFeature feature);
    }
}
