/*
 * Identity value transform for the ruler: data and display values are the same, and positions are
 * linear across the range.
 */
namespace Pritelio.Mimelix.Views
{
    public class OneToOneRulerValueTransformer : ITransformRulerValues
    {
        public virtual double DataToDisplay(double dataValue)
        {
            return dataValue;
        }

        public virtual double DisplayToData(double displayValue)
        {
            return displayValue;
        }

        /// <summary>
        /// Returns the fraction of the range where the value sits. For example, min 2, max 6 and
        /// value 3 give 1/4 = 0.25. Values outside the range give results below 0 or above 1. A
        /// range narrower than double.Epsilon returns 0 instead of dividing.
        /// </summary>
        public virtual double PositionValue(double value, double minimumRulerValue, double maximumRulerValue)
        {
            return maximumRulerValue - minimumRulerValue < double.Epsilon
                       ? 0
                       : (value - minimumRulerValue) / (maximumRulerValue - minimumRulerValue);
        }
    }
}
