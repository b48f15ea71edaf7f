using System;
using System.IO;
using System.Drawing;

using CALTADEX.ImageKit.Internal.Fuji;

namespace CALTADEX.ImageKit.Internal.Fuji {
    /*
     * I don't have a sample to verify the code.
     * The code below tries to follow the formula:
     * 

HLE data conversion formula___________________________________________

formula for BAS file________________________________________________

1) Convert pixel (16-bit) data into LE value.

 LE = (H) * (L) * 10^{(V/DR - 0.5) * W} 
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
=> LE = 20 * 5 * 10^{(100/65536 -0,5) * 5} = 0.0019 

_____________
     */
    internal class BASFujiFileHeader : FujiFileHeaderCommon {

        private const string BASHeader = "BAS_IMAGE_FILE";

        private string ipType;       // see 13a
        private string overflow;    // see 18b

        public static bool IsCorrectType(string line) {
            return BASHeader == line;
        }

        public override double Calibrate(int raw) {

            if (raw == 0) {
                return 0.0;
            }

            double h = resX / 100.0;
            h *= h;
            h *= (4000.0d / sensitivity);

            double dr = Math.Pow(2, grad);
            double w = latitude * ((raw / dr) - 0.5);

            return h * Math.Pow(10.0, w);
        }

        protected override void ReadFujiHeaderData(TextReader reader) {
            ReadNextLine(reader, out origName);
            ReadNextLine(reader, out ipType);
            ReadNextLine(reader, out resX);
            ReadNextLine(reader, out resY);
            ReadNextLine(reader, out grad);
            ReadNextLine(reader, out width);
            ReadNextLine(reader, out height);
            ReadNextLine(reader, out sensitivity);
            ReadNextLine(reader, out latitude);
            ReadNextLine(reader, out dateTime1);
            ReadNextLine(reader, out dateTime2);
            ReadNextLine(reader, out overflow);
            ReadNextLine(reader, out readerType);

            string comment;
            ReadNextLine(reader, out comment);
            ParseComment(comment);
        }

        protected override string FileHeaderString {
            get {
                return BASHeader;
            }
        }

        protected override void WriteFujiHeaderData(TextWriter writer, Size imageSize) {

            writer.WriteLine(origName);
            writer.WriteLine(ipType);
            writer.WriteLine(resX);
            writer.WriteLine(resY);
            writer.WriteLine(grad);

            writer.WriteLine(imageSize.Width);
            writer.WriteLine(imageSize.Height);

            writer.WriteLine(sensitivity);
            writer.WriteLine(latitude);
            writer.WriteLine(dateTime1);
            writer.WriteLine(dateTime2);
            writer.WriteLine(overflow);
            writer.WriteLine(readerType);

            string comment = GenerateComment();
            writer.WriteLine(comment);
        }
    }
}
