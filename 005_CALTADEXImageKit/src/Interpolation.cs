namespace CALTADEX.ImageKit {
    public enum Interpolation {

        /// <summary>
        /// closest pixel
        /// </summary>
        NearestNeighbor = 0,

        /// <summary>
        /// quadra-linear
        /// </summary>
        Linear = 1,

        /// <summary>
        /// 8x8 bicubic, not necessary for small resize
        /// </summary>
        Cubic = 2,

        Bilinear = Linear,

        /// <summary>
        /// mean of the source pixels each destination pixel covers, for shrinking
        /// </summary>
        Average = 3
    }
}
