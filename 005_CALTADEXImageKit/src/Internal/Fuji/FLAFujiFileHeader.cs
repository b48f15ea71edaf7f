using System;
using System.IO;

namespace CALTADEX.ImageKit.Internal.Fuji {
    /*
     * This follows the sample code 
     * in this case: http://www.fujimedical.co.jp/en/product/ips/ips01.html

HLE data conversion formula________________________________________
1) convert pixel value into LE

3) Convert pixel (16-bit) data into LE value.

(Formula 1)

 LE = (H) * (L) * 10^{(V/DR - 0.5) * W} 

 H = (R/100)^2 * (100/S) 
 R= Resolution (in dpi) 
 S= Sensitivity
 L= Latitude 
 V= Pixel value 
 DR= Dynamic Resolution → 2^16

(Reference sample)

if R = 100dpi, L = 5, S = 200, DR = 65536, V = 100
→ H = 1 , w = 5 
→ LE =1 * 5 * 10^{(100/65536 -0,5) * 5} = 0.000939 

_________________________________

     * The code below is similar to BASFujiFileHeader
    */
    internal class FLAFujiFileHeader : FujiFileHeaderCommon {

        private const string FlaImageHeader = "FLA_IMAGE_FILE";

        // char 2 (unused)
        private string filter;      // see 14b
        private string wavelength;   // see 14c

        public static bool IsCorrectType(string fileHeader) {
            return FlaImageHeader == fileHeader;
        }

        public override double Calibrate(int raw) {
            if (raw == 0) {
                return 0.0;
            }

            double h = resX / 100.0;
            h *= h;
            h *= (100.0d / sensitivity);

            double dr = Math.Pow(2, grad);
            double w = latitude * ((raw / dr) - 0.5);

            return h * Math.Pow(10.0, w);
        }

        protected override void ReadFujiHeaderData(TextReader reader) {

            ReadNextLine(reader, out origName);
            reader.ReadLine();      // 2

            ReadNextLine(reader, out resX);
            ReadNextLine(reader, out resY);
            ReadNextLine(reader, out grad);
            ReadNextLine(reader, out width);
            ReadNextLine(reader, out height);
            ReadNextLine(reader, out sensitivity);
            ReadNextLine(reader, out latitude);
            ReadNextLine(reader, out dateTime1);
            ReadNextLine(reader, out dateTime2);
            reader.ReadLine();      // 12
            ReadNextLine(reader, out readerType);

            string comment;
            ReadNextLine(reader, out comment);
            ParseComment(comment);

            ReadNextLine(reader, out filter);
            ReadNextLine(reader, out wavelength);
        }

        protected override string FileHeaderString {
            get {
                return FlaImageHeader;
            }
        }

        protected override void WriteFujiHeaderData(TextWriter writer, System.Drawing.Size imageSize) {

            writer.WriteLine(origName);
            writer.WriteLine();
            writer.WriteLine(resX);
            writer.WriteLine(resY);
            writer.WriteLine(grad);

            writer.WriteLine(imageSize.Width);
            writer.WriteLine(imageSize.Height);

            writer.WriteLine(sensitivity);
            writer.WriteLine(latitude);
            writer.WriteLine(dateTime1);
            writer.WriteLine(dateTime2);

            writer.WriteLine();
            writer.WriteLine(readerType);

            string comment = GenerateComment();
            writer.WriteLine(comment);

            writer.WriteLine(filter);
            writer.WriteLine(wavelength);
        }
    }
}
