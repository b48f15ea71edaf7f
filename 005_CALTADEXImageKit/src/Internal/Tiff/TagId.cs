using System;

namespace CALTADEX.ImageKit.Internal.Tiff
{
    enum TagId : ushort
    {
        //  What type of image (full-res, thumbnail, etc.)
        NewSubFileType = 254,

        //  Dimensions of the image
        ImageLength = 257,
        ImageWidth = 256,

        // Number of rows per strip
        RowsPerStrip = 278,

        // Num bytes in each strip
        StripByteCounts = 279,

        //  Strip offset
        StripOffsets = 273,

        //  Bits per colour channel
        BitsPerSample = 258,

        //  Compression
        Compression = 259,

        //  Photometric Interpretation (monochrome, paletted, RGB, etc.)
        PhotometricInterpretation = 262,

        // Image description
        ImageDescription = 270,

        //  Samples per pixel
        SamplesPerPixel = 277,

        // Minimum sample value
        MinSampleValue = 280,

        // Maximum sample value
        MaxSampleValue = 281,

        //  X Resolution of image
        XResolution = 282,

        //  Y Resolution of image
        YResolution = 283,

        PlanarConfiguration = 284,

        //  Offset, in resolution units, of the left side of the image with respect
        //  to the left side of the page
        XPosition = 286,

        //  Offset, in resolution units, of the top of the image with respect
        //  to the top of the page
        YPosition = 287,

        //  Resolution unit (inches, cm)
        ResolutionUnit = 296,

        // Name and version number of the software package that created the image
        Software = 305,

        // "YYYY:MM:DD HH:MM:SS", with hours like those on a 24-hour clock, and one space character between the date and the time.
        DateTime = 306,

        // Person who created the image
        Artist = 315,

        // Predictor applied to the image data before compression
        Predictor = 317,

        //  Color map - these are the palette colors
        ColorMap = 320,

        // Tile width
        TileWidth = 322,

        // Tile length
        TileLength = 323,

        // Tile offsets
        TileOffsets = 324,

        // Interpretation of additional channels
        ExtraSamples = 338,

        // How to interpret each sample: 1 is unsigned integer
        SampleFormat = 339,

        //*******   MD Specific Tags ***********

        MolecularDynamicsFileTag = 33445,

        MolecularDynamicsScalePixel = 33446,

        MolecularDynamicsColorTable = 33447,

        MolecularDynamicsLabName = 33448,

        MolecularDynamicsSampleInformation = 33449,

        MolecularDynamicsPreparationDate = 33450,

        MolecularDynamicsPreparationTime = 33451,

        MolecularDynamicsFileUnits = 33452,

        Photoshop = 34377,

        //*******   NLD Specific Tags **********
        NLD_SOURCEIMAGE_TAG = 50482,
        NLD_NEW_INTEN_CAL_PARAMS = 50480,
        NLD_NEW_INTEN_CAL_CURVE_POINTS = 50481,

        // Names the reader uses for the tags above
        TileHeight = TileLength,
        NL_WarpedImageHash = NLD_SOURCEIMAGE_TAG,
        NL_LabData = NLD_NEW_INTEN_CAL_PARAMS,
        NL_LabScanCalibration = NLD_NEW_INTEN_CAL_CURVE_POINTS,

        // Its presence marks an image edited by another program
        NL_Unknown8 = 50488,
    }   //  enum TagId
}   //  namespace
