/*
 * Defines a category collection with single and bulk add and remove, a Changed event carrying the
 * affected category, a DeserializeFixupComplete signal after deserialization, and its custom
 * categories with their image style.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using CALTADEX.Deprecated;

namespace Pritelio.Mimelix.DataProviders
{
    public interface ICategoryCollection : IEnumerable<ICategory>
    {
        IEnumerable<ICustomCategory> CustomCategories { get; }
        CustomCategoryImageStyle CustomCategoryImageStyle { get; set; }
        int Count { get; }

        event EventHandler<GenericEventArgs<ICategory>> Changed;
        event EventHandler DeserializeFixupComplete;

        void Add(ICategory category);
        void AddRange(IEnumerable<ICategory> toAdd);

        void Remove(ICategory category);
        void Remove(IEnumerable<ICategory> toRemove);

        /// <summary>
        /// The class constraint allows null as the result when the collection holds no category of
        /// the requested type.
        /// </summary>
        TCategory FindCategory<TCategory>() where TCategory : class, ICategory;
        bool ContainsMatchingCategory(ICategory category);
        string ToString();
    }
}
