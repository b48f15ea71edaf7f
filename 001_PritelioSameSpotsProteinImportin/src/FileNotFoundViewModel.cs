/*
 * Error message shown when the chosen CSV file or its folder cannot be found; it names the full
 * path and sets no link, so HasLink is false.
 */
using System.Globalization;
using System.IO;
using SysIcons = System.Drawing.SystemIcons;

namespace Pritelio.SameSpots.ProteinImporting.CsvProteinImporting
{
    public class FileNotFoundViewModel : DefaultMessageViewModel
    {
        public FileNotFoundViewModel(FileInfo fileInfo)
        {
            SystemIcon = SysIcons.Error;
            Heading = "Failed to import proteins because the CSV file was not found";
            Explanation = string.Format(CultureInfo.CurrentCulture, "The file \"{0}\" may have been renamed, moved or deleted", fileInfo.FullName);
        }
    }
}
