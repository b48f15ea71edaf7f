/*
 * Turns a notched color spectrum into a function that maps an intensity to an opaque color by
 * linear interpolation between the closest notch at or below it and the next notch.
 */
using System;

namespace CALTADEX.ImageKit
{
    public static class FalseColorMapper
    {
        public static Func<double,Colori> mapFromDisplaySettings(colorSpectrum_t disp)
        {
            // Fewer than two notches give no interval, so every intensity maps to magenta.
            if (disp.notches.Length < 2) return _ => Coloris.magenta;
             return intensity =>
            {
                // Scanning down from the second-to-last notch finds the highest notch at or below
                // the intensity, and anything below the first notch falls through to magenta. With
                // notches at 0 black and 1 white, 0.5 gives a fraction of 0.5 and channels of 127.
                for (int i = disp.notches.Length - 2; i >= 0; i--)
                {
                    if (intensity >= disp.notches[i].p)
                    {
                        var fractionToNextNotch = (intensity - disp.notches[i].p) 
                            / (disp.notches[i + 1].p - disp.notches[i].p);
                        return new Colori(
                            255,
                            (byte)(((disp.notches[i].c.r) * (1 - fractionToNextNotch)) + ((disp.notches[i + 1].c.r) * fractionToNextNotch)),
                            (byte)(((disp.notches[i].c.g) * (1 - fractionToNextNotch)) + ((disp.notches[i + 1].c.g) * fractionToNextNotch)),
                            (byte)(((disp.notches[i].c.b) * (1 - fractionToNextNotch)) + ((disp.notches[i + 1].c.b) * fractionToNextNotch))
                            );
                    }
                }

                return Coloris.magenta;
            };
        }
    }
}
