namespace CALTADEX.ImageKit.Internal
{
    /// <summary>
    /// The Molecular Dynamics tags of a TIFF file, as read with its calibration.
    /// </summary>
    public class MolecularDynamicsTiffCalibration
    {
        public RationalNumber ScalePixel { get; set; }
        public uint FileTag { get; set; }
        public uint? NewSubFileType { get; set; }
        public ushort? MinSampleValue { get; set; }
        public ushort? MaxSampleValue { get; set; }
        public RationalNumber XResolution { get; set; }
        public RationalNumber YResolution { get; set; }
        public ushort? ResolutionUnit { get; set; }
        public string DateTime { get; set; }
        public string Artist { get; set; }
        public string LabName { get; set; }
        public string SampleInformation { get; set; }
        public string PreparationDate { get; set; }
        public string PreparationTime { get; set; }
        public string FileUnits { get; set; }
        public ushort[] ColorTable { get; private set; }

        public void SetColorTable(long[] values)
        {
            ColorTable = values == null ? null : System.Array.ConvertAll(values, v => (ushort)v);
        }
    }
}
