/*
 * Runs the dialog that picks a CSV file of protein data and imports it. ImportProteins creates the
 * dialog with this object as its data context and blocks until the dialog closes. The Browse, Link
 * and Import commands run while the dialog is open, and they use the stored dialog as the owner of
 * any windows they show. Import parses the file and on success sets the dialog result to true,
 * which closes the dialog and lets ImportProteins return the parsed rows; a failure shows an
 * explanation window and leaves the dialog open for another try. FileToImport and FileToImportName
 * hold the same selection in two forms, and each setter keeps the other in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;
using Pritelio.Atlanta.CsvParse;
using Pritelio.Atlanta.MVVM;

namespace Pritelio.SameSpots.ProteinImporting.CsvProteinImporting
{
    public class CsvProteinFileImportViewModel : BindableObject
    {
        /// <summary>
        /// Host window whose native handle becomes the owner of the import dialog in
        /// ImportProteins.
        /// </summary>
        readonly IWin32Window owner;
        FileInfo fileToImport;
        string fileToImportName;
        /// <summary>
        /// Result of the latest Import attempt, reset to null at the start of each one; going by
        /// CsvProteinImporter, each tuple holds spot number, notes, accession, description, pI, MW
        /// and URL in that order.
        /// </summary>
        IEnumerable<Tuple<long, string, string, string, double, double, string>> importedProteins;
        /// <summary>
        /// Set only by ImportProteins, so Import, BrowseForFile and the explanation methods must
        /// run after it; they use it as owner, and Import closes it through DialogResult.
        /// </summary>
        CsvProteinFileImportDialog proteinFileImportDialog;

        static readonly FileType CsvFileType = new FileType { Description = "CSV Files", Extension = "*.csv" };

        /// <summary>
        /// lastFileImported preselects the file from a previous import; a null value leaves the
        /// selection empty because the FileToImport setter ignores null.
        /// </summary>
        public CsvProteinFileImportViewModel(IWin32Window owner, FileInfo lastFileImported)
        {
            this.owner = owner;
            FileToImport = lastFileImported;
            BrowseCommand = new RelayCommand(x => BrowseForFile());
            LinkCommand = new RelayCommand(x => ExplainFileFormat());
            ImportCommand = new RelayCommand(x => Import());
        }

        void Import()
        {
            importedProteins = null;
            // A null file here means nothing was chosen yet or the name box was cleared to
            // whitespace, so the user is prompted instead.
            if (FileToImport != null)
            {
                // Only the four exception types below are handled; any other exception from the
                // parser or from file access leaves this method.
                try
                {
                    importedProteins = CsvProteinImporter.Import(FileToImport);
                    // A file with no data rows, or one whose header lacks the # or Protein
                    // Accession column, parses to an empty list and is reported as the wrong
                    // format rather than closing the dialog.
                    if (importedProteins.Any())
                        proteinFileImportDialog.DialogResult = true;
                    else
                        ExplainFileInWrongFormat();
                }
                catch (MalformedCsvException)
                {
                    ExplainFileInWrongFormat();
                }
                catch (IncorrectDataFormatException exception)
                {
                    // The parser's own message, for example the one about a badly written spot
                    // number, becomes the explanation text.
                    ExplainFileFormatError(exception.Message);
                }
                catch (FileNotFoundException)
                {
                    TellUserThatTheFileWasNotFound(FileToImport);
                }
                catch (DirectoryNotFoundException)
                {
                    TellUserThatTheFileWasNotFound(FileToImport);
                }
            }
            else
            {
                PromptUserToSelectTheFileToImport();
            }
        }

        void BrowseForFile()
        {
            // FileOpener returns null when the user cancels, and the setter ignores null, so a
            // cancel keeps the previous choice.
            FileToImport = FileOpener.OpenFile(
                proteinFileImportDialog,
                "Select Protein CSV File",
                CsvFileType
                );
        }

        public FileInfo FileToImport
        {
            get
            {
                return fileToImport;
            }
            private set
            {
                // Null never clears the selection here; clearing happens only through
                // FileToImportName.
                if (value == null)
                    return;

                // Same full path as the current file: nothing changes and no notification is
                // raised.
                if (fileToImport != null && fileToImport.FullName == value.FullName)
                    return;

                fileToImport = value;
                fileToImportName = value.FullName;
                // Only a change to FileToImportName is raised; no notification is raised for
                // FileToImport itself.
                RaisePropertyChanged(() => FileToImportName);
            }
        }

        public string FileToImportName
        {
            get
            {
                return fileToImportName;
            }
            // Typed names are not checked for existence here; a missing file or folder surfaces
            // when Import runs and catches FileNotFoundException or DirectoryNotFoundException.
            set
            {
                if (fileToImportName == value)
                    return;

                // Blank or whitespace text clears the file so that Import shows the select-a-file
                // prompt.
                if (string.IsNullOrWhiteSpace(value))
                {
                    fileToImport = null;
                }
                else
                {
                    fileToImport = new FileInfo(value);
                }
                fileToImportName = value;
                RaisePropertyChanged(() => FileToImportName);
            }
        }

        public RelayCommand BrowseCommand { get; private set; }
        public RelayCommand LinkCommand { get; private set; }
        public RelayCommand ImportCommand { get; private set; }

        void ExplainFileInWrongFormat()
        {
            ExplainProblem(new CsvProteinImportFailedBecauseTheFileWasInTheWrongFormatViewModel());
        }
        void ExplainFileFormatError(string errorDescription)
        {
            ExplainProblem(new CsvProteinImportFailedBecauseOfFormatErrorViewModel(errorDescription));
        }
        /// <summary>
        /// Shows a message window owned by the import dialog and blocks until it is dismissed; the
        /// import dialog stays open afterwards.
        /// </summary>
        void ExplainProblem(DefaultMessageViewModel problemDescription)
        {
            CsvProteinFileExplanationDialog dialog =
                new CsvProteinFileExplanationDialog
                {
                    Owner = proteinFileImportDialog,
                    DataContext = problemDescription
                };
            dialog.ShowDialog();
        }

        /// <summary>
        /// Static because it only opens the file format web page and uses no instance state.
        /// </summary>
        static void ExplainFileFormat()
        {
            SameSpotsWebLink.Show(SameSpotsWebLink.LinkId.SameSpotsPluginCsvProteinFileFormat);
        }
        void TellUserThatTheFileWasNotFound(FileInfo file)
        {
            CsvProteinFileExplanationDialog dialog =
                new CsvProteinFileExplanationDialog
                {
                    DataContext = new FileNotFoundViewModel(file),
                    Owner = proteinFileImportDialog
                };
            dialog.ShowDialog();
        }

        void PromptUserToSelectTheFileToImport()
        {
            CsvProteinFileExplanationDialog dialog =
                new CsvProteinFileExplanationDialog
                {
                    DataContext = new PromptUserToSelectFileToImportViewModel(),
                    Owner = proteinFileImportDialog
                };
            dialog.ShowDialog();
        }

        /// <summary>
        /// Blocks until the dialog closes and returns the parsed rows only when Import set
        /// DialogResult to true; closing the dialog any other way returns an empty sequence rather
        /// than null.
        /// </summary>
        public IEnumerable<Tuple<long, string, string, string, double, double, string>> ImportProteins()
        {
            proteinFileImportDialog = new CsvProteinFileImportDialog
                {
                    DataContext = this
                };
            // Parents the WPF dialog to the host through its native handle, since the host is
            // given as an IWin32Window rather than a WPF Window.
            new WindowInteropHelper(proteinFileImportDialog) { Owner = owner.Handle };
            return proteinFileImportDialog.ShowDialog() == true ? importedProteins : Enumerable.Empty<Tuple<long, string, string, string, double, double, string>>();
        }
    }
}
