/*
 * Public entry points that read and write images by path, stream or byte array. Reading hands off
 * to ImageLoader. Writing picks PngWriter or TiffWriter from the extension, and byte-array input
 * and output are always treated as TIFF. The class also builds an open-dialog filter string,
 * checks extensions, and writes a multi-channel set as one index text file plus one numbered TIFF
 * per channel.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System;
using System.Collections.Generic;
using CALTADEX.ImageKit.Internal;
using System.Xml.Linq;

namespace CALTADEX.ImageKit
{
    public static class ImageIO
    {
        public static string filenameFilterForSupportedImageTypes 
        { get 
            { 
                var filter = new[] { "2DF", "PNG", "TIF", "TIFF", "GEL", "MEL", "IMG", "JPG", "JPEG", "BMP", "GIF" };
                // Folds the list into one string, e.g. "*.2DF;*.PNG;" and so on through "*.GIF;".
                var result = reduce(filter, "", (x,type) => x + $"*.{type};");
                // Drops the trailing semicolon; the list is never empty, so there is always one to
                // cut.
                result = result.Substring(0,result.Length - 1);
                return result;
            } 
        }

        public static ImageMemory read(byte[] tiffbytes)
        {
            // The bytes are read as TIFF whatever their actual content.
            using (var m = new MemoryStream(tiffbytes))
                return read(m, ".TIF");
        }

        public static ImageMemory read(string filesystempath)
        {
            return ImageLoader.Load(filesystempath, ImageLoadSkipSections.None, -1).imageMemory;
        }

        public static ImageMemory read(Stream stream, string extension)
        {
            // Stream reads skip the PELVONO calibration section, unlike path reads, which skip
            // nothing.
            return ImageLoader.LoadPartial(stream, extension, ImageLoadSkipSections.PELVONOCalibration, "?", -1).imageMemory;
        }

        public static byte[] write(ImageMemory image)
        {
            var ms = new MemoryStream();
            write(image, ms,".TIF");
            // Only ms.Length bytes are copied, because GetBuffer can return spare capacity past
            // the written data.
            var bytes = new byte[ms.Length];
            Array.Copy(ms.GetBuffer(), bytes, ms.Length);
            return bytes;
        }

        public static void write(ImageMemory image, string filename)
        {
            // File.Create truncates an existing file; the format comes from the file name's
            // extension.
            using (var file = File.Create(filename))
                write(image, file, Path.GetExtension(filename));
        }

        public static void write(ImageMemory image, Stream imageStream, string extension_withdot)
        {
            // The leading dot is optional, and matching ignores case, so ".tif", "tif" and "TIF"
            // all select TIFF.
            if (extension_withdot.StartsWith(".")) 
                extension_withdot = extension_withdot.Substring(1);

            switch (extension_withdot.ToUpperInvariant())
            {
                case "PNG": PngWriter.Write(image, imageStream); return;
                case "TIF":
                case "TIFF":
                case "GEL":
                case "MEL": TiffWriter.Write(image, imageStream); return;
                case "IMG": throw new NotSupportedException("IMG files not supported - use file based API");
            }
            // Any extension not listed above, including JPG, BMP and GIF, ends here.
            throw new ImageSaveException("UnsupportedFormat");
        }

        public static bool writeMultiplex(ImageMemory[] imageChannels, string dest, bool overwrite)
        {
            var rootdir = Path.GetDirectoryName(dest);
            var baseFilename = Path.GetFileNameWithoutExtension(dest);
            var i = 1;
            // i is incremented inside the projection, and ToArray runs it exactly once, fixing the
            // names; e.g. dest "scan.md" with two channels gives scan_1.tif and scan_2.tif beside
            // it.
            var channelsandfilenames = imageChannels.Select(c => new  {channel = c, filename = $"{baseFilename}_{i++}.tif"}).ToArray();
            // Every target is checked before anything is written. With overwrite false, the first
            // existing file returns false and nothing on disk is changed.
            foreach (var cf in channelsandfilenames)
            {
                var existingpath = Path.Combine(rootdir, cf.filename);
                if (File.Exists(existingpath))
                {
                    if (overwrite) File.Delete(existingpath);
                    else return false;
                }
            }
            // The index file is written at dest itself, replacing any existing file there.
            using (var sw = new StreamWriter(dest))
            {
                sw.WriteLine("[MD_FILE]");
                sw.WriteLine("MDDSFILE=1");
                sw.WriteLine("[DATASET]");
                sw.WriteLine("DSFILETYPE=575");
                sw.WriteLine("DS_UNSEP_CHANNEL_COUNT={0}", imageChannels.Length);
                // i is reset so each UNSEP_CHANNEL number matches the number in its file name.
                i = 1;
                foreach (var cf in channelsandfilenames)
                {
                    sw.WriteLine("UNSEP_CHANNEL{0}={1}", i++, cf.filename);
                }
            }
            foreach (var cf in channelsandfilenames)
            {
                var fullpath = Path.Combine(rootdir, cf.filename);
                // The ResolutionUnit tag is removed from the caller's channel objects themselves
                // before they are saved.
                if (cf.channel.Tags.Contains(CustomTags.ResolutionUnit)) cf.channel.Tags.Remove(CustomTags.ResolutionUnit);
                write(cf.channel, fullpath);
            }
            return true;
        }

        public static bool isSupportedImageType(string filename)
        {
            switch (Path.GetExtension(filename).ToUpperInvariant())
            {
                case ".2DF":
                case ".PNG":
                case ".TIF":
                case ".TIFF":
                case ".GEL":
                case ".MEL":
                case ".IMG": return true;
            }
            // Both switches return true; together they accept every extension in the dialog
            // filter.
            switch (Path.GetExtension(filename).ToUpperInvariant())
            {
                case ".JPG":
                case ".JPEG":
                case ".BMP":
                case ".GIF": return true;
            }
            return false;
        }

        /// <summary>
        /// Left fold: f is applied to the running string and each element in order, starting from
        /// seed.
        /// </summary>
        static string reduce(string[] list, string seed, Func<string,string,string> f)
        {
            foreach (var elm in list)
                seed = f(seed, elm);
            return seed;
        }
    }
}
