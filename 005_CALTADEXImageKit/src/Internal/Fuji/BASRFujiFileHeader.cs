using System;
using System.IO;

namespace CALTADEX.ImageKit.Internal.Fuji {
    /*
     * I don't have a sample to verify the code.
     * The code below tries to follow the formula:
     * 

HLE data conversion formula___________________________________________

formula for BAS file2 (File with datatype=BASR) ____________________

1) Convert pixel (16-bit) data into LE value.

 LE = ((H) * (L) * 10^{V/DR - 0.5 * W})^2 
  H=(R/100)^2 * (4000/S)
  R= Resolution (in dpi)
  S= Sensitivity
  L= Latitude
  V= Pixel value
  DR= Dynamic Resolution  = 2^16

_____________

(Reference sample)

if  R = 100dpi, L = 5, S = 200, DR = 65536, V = 100
=> H = 20 , w = 5 
=> LE = ((20 * 5 * 10^{(100/65536 - 0,5) * 5})^2 = 0.0000375 

_______________

     * The code below is similar to FLARFujiFileHeader
    */

    internal class BASRFujiFileHeader : SquareRootFujiFileHeader {

        private const string BASRHeader = "BASR_IMAGE_FILE";

        public static bool IsCorrectType(string fileHeader) {
            return BASRHeader == fileHeader;
        }

        protected override string FileHeaderString {
            get {
                return BASRHeader;
            }
        }

        protected override void ReadFLARvBASRVariableBit(TextReader reader) {
            // skip two lines
            reader.ReadLine();
            reader.ReadLine();
        }

        protected override void WriteFLARvBASRVariableBit(TextWriter writer) {
            writer.WriteLine();
            writer.WriteLine();
        }

        public override double Calibrate(int pixelValue) {
            if (pixelValue == 0) {
                return 0.0;
            }

            double k1 = Math.Pow(10, latitude / 2.0) * (100.0 / ResolutionX) * (100.0 / ResolutionY) * sensitivity / 4000;
            double k2 = Math.Pow(2, bpp) / latitude;
            double k3 = 65535 / (SquareRootOfLA(65535, k2, k1) - SquareRootOfLA(0, k2, k1));
            double k4 = -k3 * SquareRootOfLA(0, k2, k1);
            double v = (pixelValue - k4) / k3;
            return v * v;
        }

        private static double SquareRootOfLA(int n, double x, double y) {
            return Math.Pow(Math.Pow(10, n / x) / y, 1.0 / 2);
        }
    }
}
