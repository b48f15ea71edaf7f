namespace Pritelio.Mimelix.Views
{
    /// <summary>
    /// The rulers are to help the user make real-world decisions about spatial positions.
    /// </summary>
    public interface ITransformRulerValues
    {
        /// <summary>
        /// If you provide the position of a value in data world, what is its position in display world?
        /// </summary>
        double DataToDisplay(double dataValue);
        /// <summary>
        /// If you provide the position of a pixel in display world, what is its position in data world?
        /// </summary>
        double DisplayToData(double displayValue);
        /// <summary>
        /// Gets a normalized value that helps the user understand the number in light of all possible numbers.
        /// </summary>
        double PositionValue(double value, double minimumRulerValue, double maximumRulerValue);
    }
}
