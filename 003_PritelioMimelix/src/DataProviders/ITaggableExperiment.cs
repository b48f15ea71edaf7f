/*
 * An experiment with a tag filter, its tag list, and a call returning an IDeferListChangedEvents
 * for holding back feature change events.
 */
using Pritelio.Atlanta.Extensions;

namespace Pritelio.Mimelix.DataProviders
{
    public interface ITaggableExperiment
    {
        ICustomCategoryFilter CustomCategoryFilter { get; }
        ICustomCategoryCollection FeatureCategories { get; }
        IDeferListChangedEvents DeferFeaturesChangedEvents();
    }
}
