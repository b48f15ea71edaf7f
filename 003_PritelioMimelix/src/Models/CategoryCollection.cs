/*
 * Holds a list of categories, including at most one pick-state category and custom categories that
 * must all share the collection's image style. Changed is raised on add and remove, and when a
 * PickCategory raises PropertyChanged. In the serialized form, the pick category is stored as
 * separate pickState and pickStateLocked values rather than in the list. On deserialization, the
 * constructor queues its re-creation, and OnDeserialization runs that step, raises
 * DeserializeFixupComplete and hooks change handlers. Data at version 1 has no image style and
 * reads as Flapjack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Pritelio.Atlanta.Extensions;
using Pritelio.Mimelix.DataProviders;
using CALTADEX.Deprecated;

namespace Pritelio.Mimelix.Models
{
    [Serializable]
    [DebuggerDisplay("CategoryCollection: {CustomCategoryImageStyle} ({categories.Count} categories)")]
    public class CategoryCollection : ICategoryCollection, ISerializable, IDeserializationCallback
    {
        public CategoryCollection(CustomCategoryImageStyle customCategoryImageStyle = CustomCategoryImageStyle.Flapjack)
        {
            categories = new List<ICategory>();
            CustomCategoryImageStyle = customCategoryImageStyle;
        }

        private const int CurrentVersion = 2;
        
        private readonly IList<ICategory> categories;
        /// <summary>
        /// This is set only by the deserialization constructor and is cleared once
        /// OnDeserialization has run it, which happens after the whole object graph is
        /// deserialized.
        /// </summary>
        private Action onDeserialized;


        #region Constructors

        protected CategoryCollection(SerializationInfo info, StreamingContext context)
            :this(CustomCategoryImageStyle.Flapjack)
        {
            // Data written without a version key is treated as version 1.
            int version = info.GetValueOrDefault("version", 1);

            // The key is absent when the saved collection had no non-pick categories, because
            // GetObjectData skips an empty list.
            if (!info.TryGetValue("categories", out categories))
                categories = new List<ICategory>();

            PickState pickState;
            if (info.TryGetValue("pickState", out pickState))
            {
                // This is read only when pickState exists, because GetObjectData writes both
                // values together.
                bool pickStateLocked = info.GetBoolean("pickStateLocked");

                onDeserialized = () =>
                {
                    // Index 0 places the restored pick category ahead of every deserialized
                    // category in enumeration.
                    categories.Insert(0, new PickCategory(pickState) { Locked = pickStateLocked });
                };
            }

            if (version < 2)
                CustomCategoryImageStyle = CustomCategoryImageStyle.Flapjack;
            else
                CustomCategoryImageStyle = info.Get<CustomCategoryImageStyle>("CustomCategoryImageStyle");
        }

        #endregion Constructors



        #region Implementation of ICategoryCollection

        public ICategory this[int index]
        {
            get { return categories[index]; }
        }

        public event EventHandler<GenericEventArgs<ICategory>> Changed;
        public event EventHandler DeserializeFixupComplete;

        public CustomCategoryImageStyle CustomCategoryImageStyle { get; set; }

        public TCategory FindCategory<TCategory>() where TCategory : class, ICategory
        {
            // Returns the first category of that type, or null when there is none.
            return (TCategory) categories.FirstOrDefault(c => c is TCategory);
        }

        public void Add(ICategory category)
        {
            // This throws for a custom category of another image style. A category already in the
            // list is not added again, but Changed still fires.
            AddCategory(category);
            HookUpChangedEvent(category);
            FireChanged(category);
        }

        public void AddRange(IEnumerable<ICategory> toAdd)
        {
            foreach (ICategory category in toAdd)
            {
                AddCategory(category); 
                HookUpChangedEvent(category);
            }
            // One Changed is raised for the whole batch, with a null category.
            FireChanged(null);
        }

        public void Remove(ICategory category)
        {
            if (RemoveCategory(category))
            {
                FireChanged(category);
            }
        }

        public void Remove(IEnumerable<ICategory> toRemove)
        {
            bool changed = false;
            foreach (ICategory category in toRemove)
            {
                changed |= RemoveCategory(category);
            }
            
            // At most one Changed is raised, with a null category, and only if something was
            // actually removed.
            if (changed)
                FireChanged(null);
        }

        public IEnumerator<ICategory> GetEnumerator()
        {
            return categories.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool ContainsMatchingCategory(ICategory category)
        {
            // The passed category's Matches is applied to each element. For CustomCategory this is
            // reference equality.
            return categories.Any(category.Matches);
        }

        public int Count
        {
            get { return categories.Count; }
        }

        public IEnumerable<ICustomCategory> CustomCategories
        {
            get
            {
                // Each read builds a new snapshot holding the custom categories sorted by
                // CompareCustomCategories, with the collection's image style.
                return new CustomCategoryCollection(CustomCategoryImageStyle)
                {
                    GetCustomCategories()
                };
            }
        }

        public override string ToString()
        {
            var builder = new StringBuilder();
            // The pick category is skipped, and names are joined with "; ". For example, custom
            // categories A and B give "A; B".
            foreach (var tag in this.Where(tag => !(tag is PickCategory)))
            {
                builder.AppendFormat("{0}", tag.Name.ToExcelFriendly());
                if (tag != this.Last(last => !(last is PickCategory)))
                    builder.Append("; ");
            }

            return builder.ToString();
        }

        public void OnDeserialization(object sender)
        {
            // This runs only once, and DeserializeFixupComplete fires only when a pick category
            // was restored.
            if (onDeserialized != null)
            {
                onDeserialized();
                onDeserialized = null;
                DeserializeFixupComplete.Raise(this, EventArgs.Empty);
            }

            // Hooks the restored pick category so that its later property changes raise Changed.
            foreach (ICategory category in this)
            {
                HookUpChangedEvent(category);
            }
            
        }



        #endregion





        // ReSharper disable once VirtualMemberNeverOverriden.Global
        // ReSharper disable once UnusedMember.Global
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("version", CurrentVersion);

            // The pick category is left out here and stored as plain values below. An empty list
            // is not written at all.
            var toSerialize = new List<ICategory>(categories.Where(c => !(c is PickCategory)));
            if (toSerialize.Count > 0)
                info.AddValue("categories", toSerialize);

            var pickCategory = this.FindCategory<PickCategory>();
            if (pickCategory != null)
            {
                info.AddValue("pickState", pickCategory.PickState);
                info.AddValue("pickStateLocked", pickCategory.Locked);
            }

            // This is always written, so data at version 2 always carries the style.
            info.AddValue("CustomCategoryImageStyle", CustomCategoryImageStyle);
        }

        #region Utilities

        private void category_Changed(object sender, EventArgs e)
        {
            FireChanged((ICategory) sender);
        }

        private void FireChanged(ICategory category)
        {
            Changed.Raise(this, new GenericEventArgs<ICategory>(category));
        }

        private static int CompareCustomCategories(ICustomCategory x, ICustomCategory y)
        {
            // Sorts by DisplayOrder ascending, then by name in the current culture. CustomCategory
            // always returns 20, so "Alpha" sorts before "beta".
            int orderCompare = x.DisplayOrder.CompareTo(y.DisplayOrder);
            return orderCompare == 0 ? StringComparer.CurrentCulture.Compare(x.Name, y.Name) : orderCompare;
        }

        private IEnumerable<ICustomCategory> GetCustomCategories()
        {
            var result = categories.OfType<ICustomCategory>().ToList();
            result.Sort(CompareCustomCategories);
            return result;
        }

        private void HookUpChangedEvent(ICategory category)
        {
            // Only PickCategory instances are hooked, so changes to a custom category's colour or
            // name never raise Changed.
            var pickCategory = category as PickCategory;
            if (pickCategory != null)
            {
                // Unhooked first, so that a category added twice is still hooked only once.
                pickCategory.PropertyChanged -= category_Changed;
                pickCategory.PropertyChanged += category_Changed;
            }
        }

        private void UnhookChangeEvent(ICategory category)
        {
            var pickCategory = category as PickCategory;
            if (pickCategory != null)
                pickCategory.PropertyChanged -= category_Changed;
        }

        private void AddCategory(ICategory category)
        {
            ThrowIfCustomCategoryWithIncorrectImageStyle(category);

            // Duplicates are detected by Contains, so the same instance is held only once.
            if (!categories.Contains(category))
                categories.Add(category);
        }

        private bool RemoveCategory(ICategory category)
        {
            bool changed = false;
            if (categories.Contains(category))
            {
                categories.Remove(category);
                changed = true;
                UnhookChangeEvent(category);
            }
            return changed;
        }


        private void ThrowIfCustomCategoryWithIncorrectImageStyle(ICategory category)
        {
            // Categories that are not ICustomCategory pass this check unconditionally.
            var customCategory = category as ICustomCategory;
            if (customCategory != null && customCategory.ImageStyle != CustomCategoryImageStyle)
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                    "Can't add a {0} to a collection of {1}s",
                    customCategory.ImageStyle, CustomCategoryImageStyle));
        }


        public void ConvertCustomCategoriesToImageStyle(CustomCategoryImageStyle style)
        {
            // The collection style is set before each custom category is converted, so afterwards
            // they all match and adding categories of the new style succeeds.
            CustomCategoryImageStyle = style;
            GetCustomCategories().ForEach(c => c.ImageStyle = style);
        }


        #endregion Utilities


    }
}
