/*
 * Friendly display names for features, samples, measurements and measurement profiles, plus an
 * error-bar axis label.
 */
namespace Pritelio.Mimelix.Views
{
    public interface IFriendlyNames
    {
        FriendlyName FriendlyFeatureName { get; }
        FriendlyName FriendlySampleName { get; }
        FriendlyName FriendlyMeasurementName { get; }
        FriendlyGraphLabel FriendlyErrorBarVerticalAxisLabel { get; }
        FriendlyName FriendlyMeasurementProfileName { get; }
    }
}
