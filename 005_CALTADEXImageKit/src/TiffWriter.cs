/*
 * Writes an image to a stream as an uncompressed greyscale TIFF in Intel byte order: header, one
 * directory, the values that do not fit in a directory entry, then the pixels as one strip. The
 * image tags that TiffReader reads back (resolution, position, software, LabScan calibration and
 * the original image's hash and key) are written as their TIFF tags.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CALTADEX.ImageKit.Internal;
using CALTADEX.ImageKit.Internal.Tiff;

namespace CALTADEX.ImageKit
{
    public static class TiffWriter
    {
        private const int headerLength = 8;
        private const int entryLength = 12;

        private class Entry
        {
            public TagId Id;
            public TiffType Type;
            public int Count;
            public byte[] Data;
        }

        public static void Write(ImageMemory imageMemory, Stream stream)
        {
            var tags = imageMemory.Tags;
            var entries = new List<Entry>();
            var pixelBytes = imageMemory.Width * imageMemory.BytesPerPixel * imageMemory.Height;

            AddLong(entries, TagId.ImageWidth, imageMemory.Width);
            AddLong(entries, TagId.ImageLength, imageMemory.Height);
            AddShort(entries, TagId.BitsPerSample, imageMemory.BytesPerPixel * 8);
            AddShort(entries, TagId.Compression, 1);
            AddShort(entries, TagId.PhotometricInterpretation, 1);
            var stripOffsets = AddLong(entries, TagId.StripOffsets, 0);
            AddShort(entries, TagId.SamplesPerPixel, 1);
            AddLong(entries, TagId.RowsPerStrip, imageMemory.Height);
            AddLong(entries, TagId.StripByteCounts, pixelBytes);
            AddRational(entries, TagId.XResolution, tags, CustomTags.HorizontalResolution);
            AddRational(entries, TagId.YResolution, tags, CustomTags.VerticalResolution);
            AddRational(entries, TagId.XPosition, tags, CustomTags.HorizontalPosition);
            AddRational(entries, TagId.YPosition, tags, CustomTags.VerticalPosition);
            if (tags.Contains(CustomTags.ResolutionUnit))
            {
                AddShort(entries, TagId.ResolutionUnit, (int)tags.Get(CustomTags.ResolutionUnit));
            }
            if (tags.Contains(CustomTags.Software))
            {
                AddAscii(entries, TagId.Software, tags.Get(CustomTags.Software));
            }
            if (tags.Contains(CustomTags.LabScanCalibrationInformation))
            {
                var calibration = tags.Get(CustomTags.LabScanCalibrationInformation);
                AddBytes(entries, TagId.NL_LabData, calibration.IntensityCalParametersArray);
                AddBytes(entries, TagId.NL_LabScanCalibration, calibration.IntensityCalCurvePointsArray);
            }
            if (tags.Contains(CustomTags.OriginalImageHash) && tags.Contains(CustomTags.OriginalImageKey))
            {
                AddAscii(entries, TagId.NL_WarpedImageHash, tags.Get(CustomTags.OriginalImageHash) + tags.Get(CustomTags.OriginalImageKey));
            }
            entries = entries.OrderBy(e => (ushort)e.Id).ToList();

            var intel = ByteOrdering.Intel;
            var directoryLength = 2 + entries.Count * entryLength + 4;
            var valueOffset = headerLength + directoryLength;
            var values = new MemoryStream();
            var directory = new byte[directoryLength];
            var buffer = new byte[4];
            intel.ToBytes((ushort)entries.Count, buffer);
            directory[0] = buffer[0];
            directory[1] = buffer[1];

            var pixelOffset = valueOffset + entries.Where(e => e.Data.Length > 4).Sum(e => e.Data.Length + e.Data.Length % 2);
            intel.ToBytes((uint)pixelOffset, stripOffsets.Data);

            for (int i = 0; i < entries.Count; i++)
            {
                var entry = entries[i];
                var position = 2 + i * entryLength;
                intel.ToBytes((ushort)entry.Id, buffer);
                directory[position] = buffer[0];
                directory[position + 1] = buffer[1];
                intel.ToBytes((ushort)entry.Type, buffer);
                directory[position + 2] = buffer[0];
                directory[position + 3] = buffer[1];
                intel.ToBytes((uint)entry.Count, buffer);
                buffer.CopyTo(directory, position + 4);
                if (entry.Data.Length <= 4)
                {
                    entry.Data.CopyTo(directory, position + 8);
                }
                else
                {
                    intel.ToBytes((uint)(valueOffset + values.Length), buffer);
                    buffer.CopyTo(directory, position + 8);
                    values.Write(entry.Data, 0, entry.Data.Length);
                    // Values start on a word boundary.
                    if (entry.Data.Length % 2 != 0)
                    {
                        values.WriteByte(0);
                    }
                }
            }

            stream.Write(new byte[] { (byte)'I', (byte)'I', 42, 0 }, 0, 4);
            intel.ToBytes((uint)headerLength, buffer);
            stream.Write(buffer, 0, 4);
            stream.Write(directory, 0, directory.Length);
            values.WriteTo(stream);
            imageMemory.WriteImageBytes(stream);
            stream.Flush();
        }

        private static Entry Add(List<Entry> entries, TagId id, TiffType type, int count, byte[] data)
        {
            var entry = new Entry { Id = id, Type = type, Count = count, Data = data };
            entries.Add(entry);
            return entry;
        }

        private static Entry AddLong(List<Entry> entries, TagId id, int value)
        {
            var data = new byte[4];
            ByteOrdering.Intel.ToBytes((uint)value, data);
            return Add(entries, id, TiffType.Long, 1, data);
        }

        private static void AddShort(List<Entry> entries, TagId id, int value)
        {
            var data = new byte[2];
            ByteOrdering.Intel.ToBytes((ushort)value, data);
            Add(entries, id, TiffType.Short, 1, data);
        }

        private static void AddAscii(List<Entry> entries, TagId id, string value)
        {
            var data = Encoding.ASCII.GetBytes(value + "\0");
            Add(entries, id, TiffType.Ascii, data.Length, data);
        }

        private static void AddBytes(List<Entry> entries, TagId id, byte[] data)
        {
            Add(entries, id, TiffType.Byte, data.Length, data);
        }

        private static void AddRational(List<Entry> entries, TagId id, ReadOnlyImageTags tags, PolyDictionaryKey<RationalNumber> key)
        {
            if (tags.Contains(key))
            {
                var value = tags.Get(key);
                var data = new byte[8];
                var part = new byte[4];
                ByteOrdering.Intel.ToBytes(value.Numerator, part);
                part.CopyTo(data, 0);
                ByteOrdering.Intel.ToBytes(value.Denominator, part);
                part.CopyTo(data, 4);
                Add(entries, id, TiffType.Rational, 1, data);
            }
        }
    }
}
