/*
 * Bit flags naming load sections to skip; PELVONOCalibration shares NLDCalibration's bit.
 */
using System;

namespace CALTADEX.ImageKit.Internal {

    [Flags]
    public enum ImageLoadSkipSections {

        None = 0,
        Hash = 1 << 0,
        Calibration = 1 << 1,
        NLDCalibration = 1 << 2,
        PELVONOCalibration = NLDCalibration
    }
}
