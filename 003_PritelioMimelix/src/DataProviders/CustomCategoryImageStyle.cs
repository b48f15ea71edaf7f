/*
 * Lists the two image styles a custom category can be drawn with.
 */
namespace Pritelio.Mimelix.DataProviders
{
    public enum CustomCategoryImageStyle
    {
        Flapjack,
        Pie
    }
}
