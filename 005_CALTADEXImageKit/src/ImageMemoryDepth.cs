namespace CALTADEX.ImageKit {
    public enum ImageMemoryDepth {

        Invalid = 0,                     

        /// <summary>
        /// byte[8 bit, value always 0]
        /// </summary>
        EightBit = 8,

        /// <summary>
        /// short[16 bit, valid range 0 to 65535]
        /// </summary>
        SixteenBit = 16
    }
}
