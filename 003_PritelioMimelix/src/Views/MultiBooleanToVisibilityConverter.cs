/*
 * Multi-binding converter that shows an element when any, or all, of the bound values are true,
 * and collapses it otherwise.
 */
namespace Pritelio.Mimelix.Views
{
	using System;
	using System.Linq;
	using System.Windows;
	using System.Windows.Data;

	public class MultiBooleanToVisibilityConverter : IMultiValueConverter
	{
		public MultiComparison ComparisonType { get; set; }

		public object Convert(
			object[] values,
			Type targetType,
			object parameter,
			System.Globalization.CultureInfo culture)
		{
			// Values that are not bool are ignored. With no bools at all, ANY gives Collapsed and
			// the all-true mode gives Visible, because All over an empty sequence is true.
			var visible = ComparisonType == MultiComparison.ANY
				? values.OfType<bool>().Any(b => b)
				: values.OfType<bool>().All(b => b);
			return visible ? Visibility.Visible : Visibility.Collapsed;
		}

		public object[] ConvertBack(
			object value,
			Type[] targetTypes,
			object parameter,
			System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
