/*
 * Ties a tag filter to a settable set of categorizable features, counting hidden ones, testing
 * visibility of a feature or tag set, clearing the filter and raising Changed.
 */
using System;
using System.Collections.Generic;
using Pritelio.Mimelix.DataProviders;

namespace Pritelio.Mimelix.Models
{
    public interface ICategorizableFeaturesFilter
    {
        int FeaturesHidden { get; }
        ICategorizableFeatures CategorizableFeatures { get; set; }
        IVisibleFeatureCategories VisibleCategories { get; set; }
        ICustomCategoryFilter Filter { get; }
        bool HasFilter { get; }
        bool IsVisible(ITaggable feature);
        bool IsVisible(IEnumerable<ICustomCategory> customCategories);
        void RemoveFilter();
        event EventHandler Changed;
    }
}
