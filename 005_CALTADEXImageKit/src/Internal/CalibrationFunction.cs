/*
 * Declares a delegate and an interface that both turn a raw integer pixel value into a calibrated
 * double.
 */
namespace CALTADEX.ImageKit.Internal
{
    public delegate double CalibrationFunction(int raw);

    public interface ICalibrateLikeLabScan
    {
        double GetCalibrated(int raw);
        byte[] IntensityCalParametersArray { get; }
        byte[] IntensityCalCurvePointsArray { get; }
    }


}
