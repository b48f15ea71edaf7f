/*
 * Creates a new category collection set to a given image style.
 */
using Pritelio.Mimelix.DataProviders;

namespace Pritelio.Mimelix.Views
{
    public interface ICategoryCollectionFactory
    {
        ICategoryCollection CreateNewCollection(CustomCategoryImageStyle imageStyle);
    }
}
