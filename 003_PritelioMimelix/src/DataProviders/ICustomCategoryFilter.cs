/*
 * Defines a feature filter over tags: it holds visible-category settings and an image style, tests
 * features or tag sets for visibility, narrows feature sequences, edits or clears the active
 * filter, and raises Changed.
 */
using System;
using System.Collections.Generic;

namespace Pritelio.Mimelix.DataProviders
{
    public interface ICustomCategoryFilter
    {
        IVisibleFeatureCategories VisibleCategories { get; set; }
        CustomCategoryImageStyle ImageStyle { get; set; }
        bool IsVisible(ITaggable taggableFeature);
        bool IsVisible(IEnumerable<ICustomCategory> customCategories);
        IEnumerable<T> VisibleFeatures<T>(IEnumerable<T> features) where T : ITaggable;
        void ReplaceTagInActiveFilter(ICustomCategory oldTag, ICustomCategory newTag);
        void RemoveTags(IEnumerable<ICustomCategory> categories);
        void RemoveFilter();
        event EventHandler Changed;
    }
}
