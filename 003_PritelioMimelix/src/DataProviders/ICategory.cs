/*
 * A named, serializable category with a display order and a test for matching another category.
 */
using System.Runtime.Serialization;

namespace Pritelio.Mimelix.DataProviders
{
    public interface ICategory : IHasAName, ISerializable
    {
        int DisplayOrder { get; }
        bool Matches(ICategory other);
    }
}
