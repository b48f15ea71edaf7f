/*
 * Information message shown when Import runs before any file is selected; it carries no link.
 */
using SysIcons = System.Drawing.SystemIcons;

namespace Pritelio.SameSpots.ProteinImporting.CsvProteinImporting
{
    public class PromptUserToSelectFileToImportViewModel : DefaultMessageViewModel
    {
        public PromptUserToSelectFileToImportViewModel()
        {
            SystemIcon = SysIcons.Information;
            Heading = "Please select the file to import";
            Explanation = "Proteins cannot be imported until the CSV file has been selected.";
        }
    }
}
