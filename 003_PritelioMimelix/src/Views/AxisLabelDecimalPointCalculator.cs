using System;

namespace Pritelio.Mimelix.Views
{
	public static class AxisLabelDecimalPointCalculator
	{
		/// <summary>
		/// The fewest decimal places that show every multiple of the tick spacing exactly: 0.5
		/// gives 1, 0.25 gives 2 and 10 gives 0.
		/// </summary>
		public static int GetDecimalPlaces( double tickSpacing )
		{
			int places = 0;
			for( var scaled = Math.Abs( tickSpacing ); places < 15 && Math.Abs( scaled - Math.Round( scaled ) ) > 1e-9 * Math.Max( 1, scaled ); scaled *= 10 )
				places++;
			return places;
		}
	}
}
