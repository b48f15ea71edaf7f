/*
 * Holds which tagged features are shown through three tag lists: tags a feature must all carry,
 * tags of which it needs at least one, and excluded tags. It can copy, prune, clear and extend
 * those lists, test visibility, and write itself into serialization info.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using JetBrains.Annotations;

namespace Pritelio.Mimelix.DataProviders
{
    public interface IVisibleFeatureCategories
    {
        bool HasFilter { get; }
        IEnumerable<ICustomCategory> RequiredAllTagsFilter { get; }
        IEnumerable<ICustomCategory> RequiredAtLeastOneTagFilter { get; }
        IEnumerable<ICustomCategory> ExcludedTagsFilter { get; }
        CustomCategoryImageStyle ImageStyle { get; set; }

        void CopyFrom(IVisibleFeatureCategories other);
        void RemoveNoneMatchingCategories(IEnumerable<ICustomCategory> validCategories);
        bool IsVisible(ITaggable feature);
        bool IsVisible(IEnumerable<ICustomCategory> customCategories);
        bool RemoveTags(IEnumerable<ICustomCategory> deletedCategories);
        void RemoveFilter();
        void AddToRequiredAllTagsFilter(ICustomCategory tag);
        void AddToRequiredAtLeastOneTagFilter(ICustomCategory tag);
        void AddToExcludedTagsFilter(ICustomCategory tag);
        /// <summary>
        /// Has the ISerializable signature without the interface being inherited, so callers invoke
        /// it directly.
        /// </summary>
        void GetObjectData(SerializationInfo info, StreamingContext context);
    }
}
