using System.Collections.Generic;

namespace CALTADEX.ImageKit.Internal.Tiff
{
    // The field types of a TIFF directory entry, by their numbers in the file.
    enum TiffType : ushort
    {
        Byte = 1,
        Ascii = 2,
        Short = 3,
        Long = 4,
        Rational = 5,
        Sbyte = 6,
        Undefined = 7,
        Sshort = 8,
        Slong = 9,
        Srational = 10,
        Float = 11,
        Double = 12,
    }

    // One directory entry: its type, its count of values, and either the values themselves
    // (when they fit in four bytes) or the file offset where they stand.
    class Tag
    {
        public Tag(TiffType tiffType, uint count, uint offset)
        {
            TiffType = tiffType;
            Count = count;
            Offset = offset;
        }

        public TiffType TiffType { get; }
        public uint Count { get; }
        public uint Offset { get; }

        public int SizeOfType
        {
            get
            {
                switch (TiffType)
                {
                    case TiffType.Short:
                    case TiffType.Sshort:
                        return 2;
                    case TiffType.Long:
                    case TiffType.Slong:
                    case TiffType.Float:
                        return 4;
                    case TiffType.Rational:
                    case TiffType.Srational:
                    case TiffType.Double:
                        return 8;
                    default:
                        return 1;
                }
            }
        }
    }

    class TagDirectory : Dictionary<TagId, Tag>
    {
    }
}
