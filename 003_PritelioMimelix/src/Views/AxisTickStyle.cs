/*
 * Distinguishes minor from major ticks on a graph axis.
 */
namespace Pritelio.Mimelix.Views
{
    public enum AxisTickStyle
    {
        Minor,
        Major
    }
}
