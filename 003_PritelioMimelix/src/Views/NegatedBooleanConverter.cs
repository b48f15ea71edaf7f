/*
 * Inverts a boolean for WPF bindings. Negation is its own inverse, so Convert and ConvertBack do
 * the same thing.
 */
namespace Pritelio.Mimelix.Views
{
	using System.Globalization;
	using System.Windows.Data;
	using Pritelio.Atlanta.Converters;

	[ValueConversion(typeof(bool), typeof(bool))]
	public class NegatedBooleanConverter : TwoWayConverter<bool, bool>
	{
		public override bool Convert(bool value, object parameter, CultureInfo culture)
		{
			return !value;
		}

		public override bool ConvertBack(bool value, object parameter, CultureInfo culture)
		{
			return !value;
		}
	}
}
