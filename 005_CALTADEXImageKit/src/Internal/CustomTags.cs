/*
 * Holds the typed keys that loaders and writers use to attach metadata to an image's Tags, so each
 * value is stored and read back with its declared type.
 */
using CALTADEX.ImageKit.Internal.Tiff;
using CALTADEX.ImageKit.Internal.Fuji;

namespace CALTADEX.ImageKit.Internal
{
	public static class CustomTags
	{
        /// <summary>
        /// FujiReader copies this hash, the original key and Software from the Fuji header when
        /// present, and FujiWriter writes the current tag values back into the header, so a missing
        /// tag clears that field on save.
        /// </summary>
        public static readonly PolyDictionaryKey<string> OriginalImageHash = new PolyDictionaryKey<string>();
        public static readonly PolyDictionaryKey<string> HashOfImageOnDisk = new PolyDictionaryKey<string>();
        public static readonly PolyDictionaryKey<string> OriginalImageKey = new PolyDictionaryKey<string>();
        public static readonly PolyDictionaryKey<bool> ImageEditingDetected = new PolyDictionaryKey<bool>();
        public static readonly PolyDictionaryKey<bool> ColorImage = new PolyDictionaryKey<bool>();
        /// <summary>
        /// GdiLoader sets this to the source format for each image it decodes, and sets ColorImage
        /// to true with it.
        /// </summary>
        public static readonly PolyDictionaryKey<GdiImageType> LoadedByGdi = new PolyDictionaryKey<GdiImageType>();
        /// <summary>
        /// FujiReader fills both resolutions from 10000 and the header's resolution, and sets
        /// ResolutionUnit to Centimeter.
        /// </summary>
        public static readonly PolyDictionaryKey<RationalNumber> VerticalResolution = new PolyDictionaryKey<RationalNumber>();
        public static readonly PolyDictionaryKey<RationalNumber> HorizontalResolution = new PolyDictionaryKey<RationalNumber>();
        public static readonly PolyDictionaryKey<ResolutionUnit> ResolutionUnit = new PolyDictionaryKey<ResolutionUnit>();
        public static readonly PolyDictionaryKey<RationalNumber> VerticalPosition = new PolyDictionaryKey<RationalNumber>();
        public static readonly PolyDictionaryKey<RationalNumber> HorizontalPosition = new PolyDictionaryKey<RationalNumber>();
        public static readonly PolyDictionaryKey<string> Software = new PolyDictionaryKey<string>();
        internal static readonly PolyDictionaryKey<MolecularDynamicsTiffCalibration> MolecularDynamicsInformation = new PolyDictionaryKey<MolecularDynamicsTiffCalibration>();
        public static readonly PolyDictionaryKey<ICalibrateLikeLabScan> LabScanCalibrationInformation = new PolyDictionaryKey<ICalibrateLikeLabScan>();
        /// <summary>
        /// FujiWriter.WriteHeader refuses to save without this header object, so only images that
        /// carry it can be written in Fuji form.
        /// </summary>
        internal static readonly PolyDictionaryKey<FujiFileHeader> FujiFileHeader = new PolyDictionaryKey<FujiFileHeader>();
    }
}
