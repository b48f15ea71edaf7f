/*
 * Message view models for a failed CSV protein import, each with an error icon, a heading, an
 * explanation and a link that opens the file format web page.
 */
using Pritelio.Atlanta.MVVM;
using SysIcons = System.Drawing.SystemIcons;

namespace Pritelio.SameSpots.ProteinImporting.CsvProteinImporting
{
    public class CsvProteinImportFailedBecauseOfFormatErrorViewModel : DefaultMessageViewModel
    {
        public CsvProteinImportFailedBecauseOfFormatErrorViewModel(string errorDescription)
        {
            SystemIcon = SysIcons.Error;
            Heading = "Failed to import proteins from CSV file";
            Explanation = errorDescription;
            LinkText = "What format should my CSV file containing protein data use?";
            LinkCommand = new RelayCommand(x => SameSpotsWebLink.Show(SameSpotsWebLink.LinkId.SameSpotsPluginCsvProteinFileFormat));
        }
    }

    /// <summary>
    /// Same message with a fixed explanation; Import shows it when the file parses to no proteins
    /// or the CSV reader reports the file as malformed.
    /// </summary>
    public class CsvProteinImportFailedBecauseTheFileWasInTheWrongFormatViewModel : CsvProteinImportFailedBecauseOfFormatErrorViewModel
    {
        public CsvProteinImportFailedBecauseTheFileWasInTheWrongFormatViewModel()
            : base("The protein data file was in the wrong format.")
        {
        }
    }
}
