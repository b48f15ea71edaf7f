namespace Pritelio.Mimelix.Views
{
	using System.Windows.Controls.DataVisualization;
	using System.Windows.Controls.DataVisualization.Charting;

	/// <summary>
	/// Needed to fix issue where data bound to a charting control's DataContext never makes it
	/// to the ForcedRangeLinearAxis.
	/// </summary>
	public class LineSeriesWithoutAxes : LineSeries
	{
		protected override Range<System.IComparable> GetRange(IRangeConsumer consumer)
		{
			var linearAxis = consumer as ForcedRangeLinearAxis;
			if (linearAxis != null)
				return new Range<System.IComparable>(linearAxis.ForcedMinimum, linearAxis.ForcedMaximum);

			return new Range<System.IComparable>();
		}
	}
}
