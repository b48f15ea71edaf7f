/*
 * The custom categories (tags) of an experiment, all of one image style. Removing, combining and
 * replacing tags raise their own events so that the features holding them can follow.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using Pritelio.Atlanta.Extensions;
using Pritelio.Mimelix.DataProviders;
using CALTADEX.Deprecated;

namespace Pritelio.Mimelix.Models
{
    [Serializable]
    public class CustomCategoryCollection : Collection<ICustomCategory>, ICustomCategoryCollection
    {
        CustomCategoryImageStyle imageStyle;

        public CustomCategoryCollection(CustomCategoryImageStyle imageStyle)
        {
            this.imageStyle = imageStyle;
        }

        protected CustomCategoryCollection(SerializationInfo info, StreamingContext context)
            : this(info.Get<CustomCategoryImageStyle>("ImageStyle"))
        {
            Add(info.Get<ICustomCategory[]>("categories"));
        }

        public event EventHandler<GenericEventArgs<IEnumerable<ICustomCategory>>> ItemsRemoved;
        public event EventHandler<GenericEventArgs<Tuple<ICustomCategory, IEnumerable<ICustomCategory>>>> ItemsCombined;
        public event EventHandler<GenericEventArgs<IEnumerable<Tuple<ICustomCategory, ICustomCategory>>>> ItemsReplaced;

        /// <summary>
        /// Setting the style converts every category held to it.
        /// </summary>
        public CustomCategoryImageStyle ImageStyle
        {
            get { return imageStyle; }
            set
            {
                imageStyle = value;
                this.ForEach(c => c.ImageStyle = value);
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ImageStyle", imageStyle);
            info.AddValue("categories", this.ToArray());
        }

        public void Add(IEnumerable<ICustomCategory> tags)
        {
            foreach (var tag in tags.Where(t => !Contains(t)).ToList())
                Add(tag);
        }

        public void Remove(IEnumerable<ICustomCategory> tags)
        {
            var removed = tags.Where(Remove).ToList();
            if (removed.Any())
                ItemsRemoved.Raise(this, new GenericEventArgs<IEnumerable<ICustomCategory>>(removed));
        }

        /// <summary>
        /// Folds the given tags into one: all but the target leave the collection.
        /// </summary>
        public void Combine(ICustomCategory into, IEnumerable<ICustomCategory> from)
        {
            var combined = from.Where(t => t != into && Remove(t)).ToList();
            ItemsCombined.Raise(this, new GenericEventArgs<Tuple<ICustomCategory, IEnumerable<ICustomCategory>>>(Tuple.Create(into, (IEnumerable<ICustomCategory>)combined)));
        }

        /// <summary>
        /// Adds the tags that the features hold and this collection does not.
        /// </summary>
        public void Merge(IEnumerable<ITaggable> features)
        {
            Add(features.SelectMany(f => f.CustomCategories));
        }

        /// <summary>
        /// Puts each second tag in the place of the first.
        /// </summary>
        public void ReplaceTags(IEnumerable<Tuple<ICustomCategory, ICustomCategory>> tagsToReplace)
        {
            var replaced = tagsToReplace.Where(pair => Contains(pair.Item1)).ToList();
            foreach (var pair in replaced)
                this[IndexOf(pair.Item1)] = pair.Item2;
            ItemsReplaced.Raise(this, new GenericEventArgs<IEnumerable<Tuple<ICustomCategory, ICustomCategory>>>(replaced));
        }
    }
}
