/*
 * Converts doubles to display text and back for WPF bindings. The binding parameter gives the
 * number of decimal places. NaN shows the Incalculable placeholder, and a non-empty FormatString
 * overrides the automatic choice between fixed and scientific notation. Both directions use the
 * current culture, not the binding's culture argument.
 */
using Pritelio.Atlanta.Converters;
using Pritelio.Atlanta.Extensions;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace Pritelio.Mimelix.Views
{
	[ValueConversion(typeof(double), typeof(string))]
	public class DoubleToStringConverter : TwoWayConverter<double, string>
	{
		string formatString = string.Empty;
		string incalculable = "---";

		public string Incalculable
		{
			get { return incalculable; }
			set { incalculable = value; }
		}

		public string FormatString
		{
			get { return formatString; }
			set { formatString = value; }
		}
		
		public override string Convert(double value, object parameter, CultureInfo culture)
		{
			// The parameter must be integer text, read with the invariant culture; other text
			// makes int.Parse throw.
			var decimalPlaces = parameter == null ? 3 : int.Parse(parameter.ToString(), CultureInfo.InvariantCulture);
			return Convert(value, decimalPlaces, CultureInfo.CurrentCulture);
		}

		public override double ConvertBack(string value, object parameter, CultureInfo culture)
		{
			return ConvertBack(value, CultureInfo.CurrentCulture);
		}

		public static double ConvertBack(string value, IFormatProvider culture)
		{
			double result;
			// NumberStyles.Float accepts a sign, a decimal point, an exponent and surrounding
			// white space, but not thousands separators. Text that cannot be parsed becomes NaN.
			if (double.TryParse(value, NumberStyles.Float, culture, out result))
			{
				return result;
			}
			return double.NaN;
		}

		public string Convert(double value, int numberOfDecimalPlaces, IFormatProvider formatProvider)
		{
			if (double.IsNaN(value)) return Incalculable;
			if (formatString.IsNullOrEmpty())
			{
				var stringForValue = BuildFormatString(value, numberOfDecimalPlaces);
				return string.Format(formatProvider, stringForValue, value);
			}
			// A custom FormatString must contain a {0} placeholder for the value.
			return string.Format(formatProvider, formatString, value);
		}

		public static string BuildFormatString(double value, int numberOfDecimalPlaces)
		{
			var formatString = new StringBuilder();
			formatString.Append("{0:");
			// With 3 places, 0.0004 is below 0.001 and gives "{0:e3}", while 1.5 gives "{0:f3}",
			// shown as "1.500".
			formatString.Append(ValueRequiresScientificNotation(value, numberOfDecimalPlaces) ? 'e' : 'f');
			formatString.Append(numberOfDecimalPlaces);
			formatString.Append("}");
			return formatString.ToString();
		}

		static bool ValueRequiresScientificNotation(double value, int numberOfDecimalPlaces)
		{
			// Zero always uses fixed notation. The limits themselves, such as exactly 0.001 or
			// exactly 10000, stay fixed too.
			return value != 0 && (Math.Abs(value) < GetSmallestRepresentableFixedPointNumber(numberOfDecimalPlaces) || Math.Abs(value) > 10000);
		}

		public static double GetSmallestRepresentableFixedPointNumber(int numberOfDecimalPlaces)
		{
			// For example, 3 places give 0.001.
			return 1/Math.Pow(10, numberOfDecimalPlaces);
		}

	}
}
