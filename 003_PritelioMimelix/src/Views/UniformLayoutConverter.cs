/*
 * Divides an available length evenly among a number of items for a multi-binding. Any input other
 * than exactly a double followed by an int yields UnsetValue. For example, 300 and 4 give 75.
 * ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Pritelio.Mimelix.Views
{
    public class UniformLayoutConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 2)
            {
                return DependencyProperty.UnsetValue;
            }

            if (!(values[0] is double) || !(values[1] is int))
                return DependencyProperty.UnsetValue;

            var remainingSpace = (double)values[0];
            var itemCount = (int)values[1];
            // A count of zero returns the whole space instead of dividing by zero.
            return itemCount == 0 ? remainingSpace : remainingSpace / itemCount;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
