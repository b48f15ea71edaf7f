/*
 * A named legend entry with a WPF media colour.
 */
using System.Windows.Media;
using Pritelio.Mimelix.DataProviders;

namespace Pritelio.Mimelix.Views
{
    public interface IColorLegendEntry : IHasAName
    {
        Color Color { get; }
    }
}
