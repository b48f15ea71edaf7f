using System;
using System.IO;

namespace CALTADEX.ImageKit.Internal.Fuji {
    /*
     * The code below follows the sample code as downloaded from
     * BAS, FLA, FLAR, LAS, BASR, ICT
     * http://www.fujifilm.fr/produits/materiel_d_analyse_industriel/phosphore/index.html

HLE data conversion formula_____________________________________________

formula for FLAR file_________________________________________________

    1) Convert pixel (16-bit) data into LE value.

     LE = [(H) * (L) * 10^{V/DR - 0.5 * W}]^2 

     H = (R/100)^2 * (100/S) 
     R= Resolution (in dpi) 
     S= Sensitivity
     L= Latitude 
     V= Pixel value 
     DR= Dynamic Resolution → 2^16

Reference sample
if R = 100dpi, L = 5, S = 200, DR = 65536, V = 100
→ H = 1 , w = 5 
→ LE = [1 * 5 * 10^{(100/65536) -0,5) * 5]^2 = 0.000000881
_____________________________________________________
     */

    internal class FLARFujiFileHeader : SquareRootFujiFileHeader {

        private const string FLARHeader = "FLAR_IMAGE_FILE";

        // char 2 (unused)
        private string filter;      // see 16a
        private string wavelength;  // see 16b
        private string extendedIndication;  // see 16c
        private string numberOfItems;       // see 16d

        public static bool IsCorrectType(string fileHeader) {
            return FLARHeader == fileHeader;
        }

        protected override string FileHeaderString {
            get {
                return FLARHeader;
            }
        }

        protected override void ReadFLARvBASRVariableBit(TextReader reader) {
            ReadNextLine(reader, out filter);
            ReadNextLine(reader, out wavelength);
            ReadNextLine(reader, out extendedIndication);
            ReadNextLine(reader, out numberOfItems);
        }

        protected override void WriteFLARvBASRVariableBit(TextWriter writer) {
            writer.WriteLine(filter);
            writer.WriteLine(wavelength);
            writer.WriteLine(extendedIndication);
            writer.WriteLine(numberOfItems);
        }

        public override double Calibrate(int raw) {
            if (raw == 0) {
                return 0;
            }

            double k1 = Math.Pow(10, latitude / 2.0) * (100.0 / resX) * (100.0 / resX) * sensitivity / 100;
            double k2 = Math.Pow(2, bpp) / latitude;
            double k3 = 65535 / (LApowHalf(65535, k2, k1) - LApowHalf(0, k2, k1));
            double k4 = -k3 * LApowHalf(0, k2, k1);
            double v = (raw - k4) / k3;
            return v * v;
        }

        private static double LApowHalf(int n, double x, double y) {
            return Math.Pow(Math.Pow(10, n / x) / y, 1.0 / 2);
        }
    }
}
