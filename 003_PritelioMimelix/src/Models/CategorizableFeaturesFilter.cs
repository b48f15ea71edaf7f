/*
 * Keeps a custom-category filter in step with a set of categorizable features and forwards
 * visibility queries to that filter. Any Changed event from the filter is raised again with this
 * object as sender. When categories are removed from the feature set, their tags are dropped from
 * the filter, and when the features are cleared the whole filter is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pritelio.Atlanta.Extensions;
using Pritelio.Mimelix.DataProviders;

namespace Pritelio.Mimelix.Models
{
    public class CategorizableFeaturesFilter : ICategorizableFeaturesFilter
    {
        public CategorizableFeaturesFilter(ICustomCategoryFilter filter, ICategorizableFeatures categorizableFeatures)
        {
            Filter = filter;
            filter.Changed += (sender, args) => Changed.Raise(this);
            CategorizableFeatures = categorizableFeatures;
        }

        private ICategorizableFeatures categorizableFeatures;

        public event EventHandler Changed;

        public ICategorizableFeatures CategorizableFeatures
        {
            get { return categorizableFeatures; }
            set
            {
                // Assigning the same instance returns early, so handlers are never attached twice.
                if (categorizableFeatures == value)
                    return;

                // The previous source is detached first, so its later removals and clears no
                // longer change this filter.
                if (categorizableFeatures != null)
                {
                    categorizableFeatures.FeatureCategories.ItemsRemoved -= featureCategories_ItemsRemoved;
                    categorizableFeatures.FeaturesCleared -= categorizableFeatures_FeaturesCleared;
                }

                categorizableFeatures = value;

                // A null value is not supported, because FeatureCategories is read from it here.
                categorizableFeatures.FeatureCategories.ItemsRemoved += featureCategories_ItemsRemoved;
                categorizableFeatures.FeaturesCleared += categorizableFeatures_FeaturesCleared;
            }
        }

        public IVisibleFeatureCategories VisibleCategories
        {
            get { return Filter.VisibleCategories; }
            set { Filter.VisibleCategories = value; }
        } 

        public void RemoveFilter()
        {
            Filter.RemoveFilter();
        }

        public int FeaturesHidden
        {
            get
            {
                // This is recounted over every taggable feature on each read. For example, 10
                // features of which 3 fail IsVisible gives 3.
                return categorizableFeatures.TaggableFeatures.Count(f => !Filter.VisibleCategories.IsVisible(f));
            }
        }

        public bool HasFilter
        {
            get { return VisibleCategories.HasFilter; }
        }

        public ICustomCategoryFilter Filter { get; private set; }


        public bool IsVisible(ITaggable feature)
        {
            return Filter.IsVisible(feature);
        }

        public bool IsVisible(IEnumerable<ICustomCategory> customCategories)
        {
            return Filter.IsVisible(customCategories);
        }


        private void featureCategories_ItemsRemoved(object sender, CALTADEX.Deprecated.GenericEventArgs<IEnumerable<ICustomCategory>> e)
        {
            // e.Item holds the removed categories, so the filter keeps no tags for categories that
            // no longer exist.
            Filter.RemoveTags(e.Item);
        }

        private void categorizableFeatures_FeaturesCleared(object sender, EventArgs e)
        {
            Filter.RemoveFilter();
        }
    }
}
