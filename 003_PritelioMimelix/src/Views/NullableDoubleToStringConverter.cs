/*
 * Wraps a DoubleToStringConverter so that a double? binding shows empty text for null and turns
 * text that parses to NaN back into null. Non-null values are formatted by the wrapped converter,
 * which also owns the Incalculable text.
 */
using System;
using System.Windows.Data;
using Pritelio.Atlanta.Converters;

namespace Pritelio.Mimelix.Views
{
    [ValueConversion(typeof(double?), typeof(string))]
    public class NullableDoubleToStringConverter : TwoWayConverter<double?, string>
    {
        readonly DoubleToStringConverter doubleToStringConverter = new DoubleToStringConverter();

        public string Incalculable
        {
            get { return doubleToStringConverter.Incalculable; }
            set { doubleToStringConverter.Incalculable = value; }
        }

        public override string Convert(
            double? value, object parameter, System.Globalization.CultureInfo culture)
        {
            return value.HasValue
                ? doubleToStringConverter.Convert(value.Value, parameter, culture)
                : String.Empty;
        }

        public override double? ConvertBack(
            string value, object parameter, System.Globalization.CultureInfo culture)
        {
            // Parses with the current culture, not the culture argument passed in by the binding.
            return ConvertBack(value, System.Globalization.CultureInfo.CurrentCulture);
        }

        public static double? ConvertBack(string value, IFormatProvider culture)
        {
            var result = DoubleToStringConverter.ConvertBack(value, culture);
            // A NaN result from the shared parser is reported as no value, so NaN never comes back
            // as a number.
            return double.IsNaN(result) ? null : new double?(result);
        }

        /// <summary>
        /// Takes an explicit number of decimal places instead of a binding parameter, and still
        /// gives empty text for null.
        /// </summary>
        public string Convert(double? value, int numberOfDecimalPlaces, IFormatProvider formatProvider)
        {
            return value.HasValue
                ? doubleToStringConverter.Convert(value.Value, numberOfDecimalPlaces, formatProvider)
                : String.Empty;
        }
    }
}
