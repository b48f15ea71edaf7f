using System.IO;

namespace CALTADEX.ImageKit.Internal.Png {
    // The cache file's clBR chunk: a calibration table as CalibrationTable writes it.
    public class CalibrationChunk {

        public CalibrationTable Calibration { get; private set; }

        public void Read(Stream input) {
            Calibration = CalibrationTable.ReadCalibrationTable(input);
        }
    }
}
