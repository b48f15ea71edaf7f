/*
 * Exposes a set of taggable features, the custom tag collection they share, and an event raised
 * when the features are cleared.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Pritelio.Mimelix.DataProviders
{
    public interface ICategorizableFeatures
    {
        ICustomCategoryCollection FeatureCategories { get; }
        IEnumerable<ITaggable> TaggableFeatures { get; }
        event EventHandler FeaturesCleared;
    }
}
