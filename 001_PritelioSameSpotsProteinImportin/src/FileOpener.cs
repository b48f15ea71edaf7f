/*
 * Shows a standard open-file dialog filtered to the given file types and returns the chosen file,
 * or null when the user does not pick one.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;

namespace Pritelio.SameSpots.ProteinImporting.CsvProteinImporting
{
    public static class FileOpener
    {
        public static FileInfo OpenFile(Window parent, string title, FileType fileType)
        {
            return OpenFile(parent, title, new[] { fileType });
        }
        public static FileInfo OpenFile(Window parent, string title, IEnumerable<FileType> fileTypes)
        {
            OpenFileDialog fileDialog =
                new OpenFileDialog
                {
                    Title = title,
                    Filter = GetFilter(fileTypes)
                };
            bool? result = fileDialog.ShowDialog(parent);
            // Both false and null mean no file was chosen.
            if (result != true)
                return null;

            return new FileInfo(fileDialog.FileName);
        }
        /// <summary>
        /// Each type becomes "Description (Extension)|Extension", and the pieces are joined with |,
        /// so CSV Files with *.csv gives "CSV Files (*.csv)|*.csv". An empty list makes Aggregate
        /// throw InvalidOperationException.
        /// </summary>
        public static string GetFilter(IEnumerable<FileType> fileTypes)
        {
            return fileTypes.Select(x => string.Format(CultureInfo.InvariantCulture, "{0} ({1})|{1}", x.Description, x.Extension))
                .Aggregate((a, x) => string.Format(CultureInfo.InvariantCulture, "{0}|{1}", a, x));
        }
    }

    public class FileType
    {
        public string Description { get; set; }
        public string Extension { get; set; }
    }
}
