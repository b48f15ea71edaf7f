/*
 * Gives a feature's normalized expression value for a sample and whether that sample was measured.
 */
namespace Pritelio.Mimelix.Models
{
    public interface IHaveNormalizedExpressionData
    {
        double NormalizedExpressionData(ISample sample);
        bool HasMeasurementFor(ISample sample);
    }
}
