/*
 * Stores the fields shared by the BAS and FLA header layouts. Subclasses fill these protected
 * fields while reading and write them back in the same order. The overrides below expose
 * resolution, bit depth and size from them.
 */
namespace CALTADEX.ImageKit.Internal.Fuji {
    internal abstract class FujiFileHeaderCommon : FujiFileHeader {

        // lines 1 and 3-6 have to do with memory access
        protected string origName;      // 2 
        protected uint resX;            // 7
        protected uint resY;            // 8
        /// <summary>
        /// Returned as BitsPerPixel; the subclasses' Calibrate uses it as the exponent in 2^grad.
        /// </summary>
        protected uint grad;            // 9
        /// <summary>
        /// Holds the value as read. Writing uses the size passed to WriteFujiHeaderData instead, so
        /// this can differ from what is written.
        /// </summary>
        protected uint width;           // 10
        protected uint height;          // 11
        protected uint sensitivity;     // 12
        protected uint latitude;        // 13
        // lines 14-17
        protected uint dateTime2;       // 18
        protected string dateTime1;     // 18a
        // line 19
        protected string readerType;    // 20
        // line 21
        // line 22

        public override uint ResolutionX {
            get {
                return resX;
            }
        }

        public override uint ResolutionY {
            get {
                return resY;
            }
        }

        public override uint BitsPerPixel {
            get {
                return grad;
            }
        }

        internal override uint Width
        {
            get
            {
                return width;
            }
        }

        internal override uint Height
        {
            get
            {
                return height;
            }
        }
    }
}
