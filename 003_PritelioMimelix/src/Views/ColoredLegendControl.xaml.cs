/*
 * Passes the button of each mouse-down on a legend item to the view's data context.
 */
namespace Pritelio.Mimelix.Views
{
  public partial class ColoredLegendControl
  {
    public ColoredLegendControl() { InitializeComponent(); }
    private void LegendItemMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
      // A null DataContext casts to null and is skipped; any other non-matching type throws.
      var data = (IColouredItemsLegend)DataContext;
      if(data != null) data.RecordFutileClick(e.ChangedButton);
    }
  }
}
