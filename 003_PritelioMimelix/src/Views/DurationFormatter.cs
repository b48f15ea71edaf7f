/*
 * Formats a TimeSpan as text such as "1h 5m 3s", leaving out leading zero units.
 */
using System;
using System.Collections.Generic;

namespace Pritelio.Mimelix.Views
{
	public class DurationFormatter
	{
		public string Format( TimeSpan duration )
		{
			var parts = new List<String>();
			// TotalHours is truncated, so days fold into the hour count. For example, 1 day
			// 2:05:03 gives "26h 5m 3s", and 0:00:42 gives "42s".
			int hours = ( int )duration.TotalHours;
			int minutes = duration.Minutes;
			int seconds = duration.Seconds;
			if( hours > 0 )
			{
				parts.Add( string.Format( "{0}h", hours ) );
			}
			if( hours > 0 || minutes > 0 )
			{
				parts.Add( string.Format( "{0}m", minutes ) );
			}
			parts.Add( string.Format( "{0}s", seconds ) );
			return string.Join( " ", parts );
		}
	}
}
