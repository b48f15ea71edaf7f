/*
 * A labelled feature holding its full category collection and its custom tags.
 */
using System.Collections.Generic;

namespace Pritelio.Mimelix.DataProviders
{
    public interface ITaggable : ILabelled
    {
        ICategoryCollection Categories { get; } 
        IEnumerable<ICustomCategory> CustomCategories { get; }
    }
}
