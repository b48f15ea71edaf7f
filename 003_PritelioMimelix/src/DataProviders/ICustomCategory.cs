/*
 * Adds a settable name, colour and image style to a category; Name here hides the get-only Name
 * from IHasAName.
 */
using System.Drawing;

namespace Pritelio.Mimelix.DataProviders
{
    public interface ICustomCategory : ICategory
    {
        Color Color { get; set; }
        string Name { get; set; }
        CustomCategoryImageStyle ImageStyle { get; set; }
    }
}
