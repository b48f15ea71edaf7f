/*
 * A curve's colour and the point data source it is plotted from.
 */
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Pritelio.Mimelix.Views
{
    public interface ICurveViewModel
    {
        Color Color { get; }
        IPointDataSource DataSource { get; }
    }
}
