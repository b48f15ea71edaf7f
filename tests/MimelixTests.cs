using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Pritelio.Mimelix.DataProviders;
using Pritelio.Mimelix.Models;
using Xunit;

namespace Tests
{
    public class MimelixTests
    {
        static T RoundTrip<T>(T value)
        {
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, value);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }

        [Fact]
        public void CategoryCollectionKeepsTagsAndPickStateThroughSaveAndLoad()
        {
            var categories = new CategoryCollection(CustomCategoryImageStyle.Pie);
            categories.Add(new CustomCategory("beta", Color.Red, CustomCategoryImageStyle.Pie));
            categories.Add(new CustomCategory("Alpha; 2", Color.Blue, CustomCategoryImageStyle.Pie));
            categories.Add(new PickCategory(PickState.NotPick) { Locked = true });

            var loaded = RoundTrip(categories);
            loaded.OnDeserialization(null);

            Assert.Equal(CustomCategoryImageStyle.Pie, loaded.CustomCategoryImageStyle);
            Assert.Equal(new[] { "Alpha; 2", "beta" }, loaded.CustomCategories.Select(c => c.Name));
            Assert.Equal("beta; \"Alpha; 2\"", loaded.ToString());
            var pick = loaded.FindCategory<PickCategory>();
            Assert.Equal(PickState.NotPick, pick.PickState);
            Assert.True(pick.Locked);
        }

        [Fact]
        public void PickCategoryAddedInABatchRaisesChangedWhenItChanges()
        {
            var categories = new CategoryCollection();
            var pick = new PickCategory(PickState.NotPick);
            categories.AddRange(new ICategory[] { pick });
            var changed = new List<ICategory>();
            categories.Changed += (sender, e) => changed.Add(e.Item);
            pick.Locked = true;
            Assert.Equal(new ICategory[] { pick }, changed);
        }

        [Fact]
        public void CategoryCollectionRefusesTagOfAnotherImageStyle()
        {
            var categories = new CategoryCollection(CustomCategoryImageStyle.Pie);
            Assert.Throws<System.InvalidOperationException>(() => categories.Add(new CustomCategory("a", Color.Red, CustomCategoryImageStyle.Flapjack)));
        }
    
        class TagFilter : ICustomCategoryFilter
        {
            public readonly List<ICustomCategory> Removed = new List<ICustomCategory>();
            public int FiltersRemoved;
            public event EventHandler Changed;
            public void RaiseChanged() => Changed(this, EventArgs.Empty);
            public IVisibleFeatureCategories VisibleCategories { get; set; }
            public CustomCategoryImageStyle ImageStyle { get; set; }
            public bool IsVisible(ITaggable taggableFeature) => true;
            public bool IsVisible(IEnumerable<ICustomCategory> customCategories) => true;
            public IEnumerable<T> VisibleFeatures<T>(IEnumerable<T> features) where T : ITaggable => features;
            public void ReplaceTagInActiveFilter(ICustomCategory oldTag, ICustomCategory newTag) { }
            public void RemoveTags(IEnumerable<ICustomCategory> categories) => Removed.AddRange(categories);
            public void RemoveFilter() => FiltersRemoved++;
        }

        class Features : ICategorizableFeatures
        {
            public ICustomCategoryCollection FeatureCategories { get; } = new CustomCategoryCollection(CustomCategoryImageStyle.Flapjack);
            public IEnumerable<ITaggable> TaggableFeatures => new ITaggable[0];
            public event EventHandler FeaturesCleared;
            public void Clear() => FeaturesCleared?.Invoke(this, EventArgs.Empty);
        }

        [Fact]
        public void FeaturesFilterFollowsRemovedTagsAndClearedFeaturesOfItsCurrentSource()
        {
            var filter = new TagFilter();
            var first = new Features();
            var a = new CustomCategory("a", Color.Red, CustomCategoryImageStyle.Flapjack);
            var b = new CustomCategory("b", Color.Red, CustomCategoryImageStyle.Flapjack);
            first.FeatureCategories.Add(new ICustomCategory[] { a, b });
            var featuresFilter = new CategorizableFeaturesFilter(filter, first);
            object changedBy = null;
            featuresFilter.Changed += (sender, e) => changedBy = sender;

            first.FeatureCategories.Remove(new ICustomCategory[] { a });
            first.Clear();
            filter.RaiseChanged();
            Assert.Equal(new[] { a }, filter.Removed);
            Assert.Equal(1, filter.FiltersRemoved);
            Assert.Same(featuresFilter, changedBy);

            featuresFilter.CategorizableFeatures = new Features();
            first.FeatureCategories.Remove(new ICustomCategory[] { b });
            first.Clear();
            Assert.Equal(new[] { a }, filter.Removed);
            Assert.Equal(1, filter.FiltersRemoved);
        }

        class Identified : IIdentifiable
        {
            public string IdentifierLabel => IdentifierValue.ToString();
            public long IdentifierValue { get; set; }
            public event EventHandler IdentifierLabelChanged { add { } remove { } }
        }

        [Fact]
        public void UniqueIdsFollowTheHighestInUseAndSurviveSaving()
        {
            var ids = new UniqueIdGenerator(new[] { new Identified { IdentifierValue = 10 }, new Identified { IdentifierValue = 4 } });
            Assert.Equal(11, ids.Next);
            ids.Update(new[] { new Identified { IdentifierValue = 5 } });
            Assert.Equal(12, ids.Next);
            Assert.Equal(13, RoundTrip(ids).Next);
        }
    }
}
