/*
 * A titled legend of coloured entries that records mouse clicks which had no effect.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Pritelio.Mimelix.Views
{
    public interface IColouredItemsLegend
    {
        string Title { get; }
        ObservableCollection<IColorLegendEntry> Entries { get; }
        void RecordFutileClick(MouseButton button);
    }
}
