/*
 * Pairs a double with its display text, so a column can sort numerically while showing formatted
 * text. The None and Indeterminate entries carry NaN with fixed text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Pritelio.Mimelix.Views
{
	public class FormattedDouble : IComparable
	{
		public static readonly FormattedDouble None = new FormattedDouble(string.Empty);
		public static readonly FormattedDouble Indeterminate = new FormattedDouble("-");
		private readonly double value;
		private readonly string stringValue;

		public FormattedDouble( double value )
			: this( value, 2, false )
		{
		}

		public FormattedDouble( double value, int decimalPlaces, bool asPercentage )
		{
			this.value = value;
			// This builds a composite format. For example, 1 decimal place with asPercentage gives
			// "{0:f1}%", and 12.345 becomes "12.3%". The % is literal text, so the value is not
			// scaled by 100.
			var format = string.Format( CultureInfo.CurrentCulture, "{{0:f{0}}}{1}", decimalPlaces, asPercentage ? "%" : "" );
			stringValue = string.Format( CultureInfo.CurrentCulture, format, value );
		}

		private FormattedDouble( string value )
		{
			this.value = double.NaN;
			stringValue = value;
		}

		public int CompareTo( object obj )
		{
			var other = ( FormattedDouble )obj;
			// The default double comparer orders NaN below every number, so None and Indeterminate
			// sort first. An argument of another type fails the cast.
			return Comparer<double>.Default.Compare( value, other.value );
		}

		public override string ToString()
		{
			return stringValue;
		}
	}
}
