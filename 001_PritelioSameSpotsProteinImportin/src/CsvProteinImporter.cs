/*
 * Parses a CSV file of protein data into tuples of spot number, notes, accession, description, pI,
 * molecular weight and URL, and exposes this as an exported protein importer. The instance Import
 * shows the interactive dialog and remembers the chosen file between calls, while the static
 * Import overloads open the file and parse it. Parsing takes the first row that has any non-blank
 * field as the header and records the column index of each known heading. It then maps every later
 * non-blank row to one tuple. A header without the # or Protein Accession column yields an empty
 * list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Interop;
using Pritelio.Atlanta.CsvParse;
using Extensibility = System.ComponentModel.Composition;

namespace Pritelio.SameSpots.ProteinImporting.CsvProteinImporting
{
    public class CsvProteinImporter
    {
        /// <summary>
        /// Kept per importer instance so the next dialog opens with the previously selected file,
        /// even when that import was cancelled.
        /// </summary>
        FileInfo lastFileImported;

        /// <summary>
        /// MEF export under a named contract, with the menu item text as metadata, so a host that
        /// composes by that contract can find and call this method.
        /// </summary>
        [Extensibility.Export("Pritelio.Rothbury.Extensions.ProteinImporter")]
        [Extensibility.ExportMetadata("MenuItemText", "Import Proteins from CSV...")]
        public IEnumerable<Tuple<long, string, string, string, double, double, string>>
            Import(IWin32Window owner, IEnumerable<long> spotNumbers)
        {
            CsvProteinFileImportViewModel importViewModel =
                new CsvProteinFileImportViewModel(owner, lastFileImported);
            IEnumerable<Tuple<long, string, string, string, double, double, string>> importedProteins = importViewModel.ImportProteins();
            // Read after the dialog closes; the getter holds the last selection whether or not the
            // import succeeded.
            lastFileImported = importViewModel.FileToImport;
            return importedProteins;
        }

        static readonly CultureInfo Culture = CultureInfo.InvariantCulture;

        public static IEnumerable<Tuple<long, string, string, string, double, double, string>> Import(FileInfo file)
        {
            // FileShare.ReadWrite lets the file open even while another process has it open for
            // writing. Both streams are disposed once Import returns, which works because the
            // TextReader overload builds a complete list rather than a lazy sequence.
            using (FileStream fileStream = file.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader streamReader = new StreamReader(fileStream))
                return Import(streamReader);
        }
        public static IEnumerable<Tuple<long, string, string, string, double, double, string>> Import(TextReader streamReader)
        {
            List<Tuple<long, string, string, string, double, double, string>> importedProteinDescriptions =
                new List<Tuple<long, string, string, string, double, double, string>>();
            using (CsvReader reader = new CsvReader(streamReader, false, ',', '"', '"', ' ', true))
            {
                reader.SkipEmptyLines = true;
                reader.SupportsMultiline = false;
                reader.MissingFieldAction = MissingFieldAction.ParseErrorAndRecovery;
                reader.DefaultParseErrorAction = ParseErrorAction.ThrowException;
                reader.DefaultRepeatedFieldHeaderAction = RepeatedFieldHeaderAction.Ignore;
                // The indexes stay null until a header is read, so a null spotNumberColumnIndex
                // means no header has been seen yet; optional columns missing from the header keep
                // null indexes.
                int? spotNumberColumnIndex = null;
                int? notesColumnIndex = null;
                int? proteinAccessionNumberColumnIndex = null;
                int? proteinDescriptionColumnIndex = null;
                int? proteinPIColumnIndex = null;
                int? proteinMWColumnIndex = null;
                int? proteinURLColumnIndex = null;
                foreach (string[] line in reader)
                {
                    // Rows whose fields are all blank are skipped, both before and after the
                    // header.
                    if (line.Any(field => !string.IsNullOrWhiteSpace(field)))
                    {
                        if (spotNumberColumnIndex == null)
                        {
                            // Read the header line
                            spotNumberColumnIndex = line.GetIndexOfOrNull("#");
                            // Without a # column the header is rejected and reading stops, so the
                            // result is an empty list.
                            if (spotNumberColumnIndex == null)
                                break;
                            notesColumnIndex = line.GetIndexOfOrNull("Notes");
                            proteinAccessionNumberColumnIndex = line.GetIndexOfOrNull("Protein Accession");
                            proteinDescriptionColumnIndex = line.GetIndexOfOrNull("Protein Description");
                            proteinPIColumnIndex = line.GetIndexOfOrNull("Protein pI");
                            proteinMWColumnIndex = line.GetIndexOfOrNull("Protein MW");
                            proteinURLColumnIndex = line.GetIndexOfOrNull("Protein URL");
                            // Protein Accession is also required; without it reading stops and the
                            // result is an empty list, even though the # column was found.
                            if (proteinAccessionNumberColumnIndex == null)
                                break;
                        }
                        else
                        {
                            // Read content lines
                            string spotNumberText = line.GetItemOrEmpty(spotNumberColumnIndex);
                            // Notes are null when the column is absent and are forced to null when
                            // empty, so empty notes are never stored as an empty string; other
                            // absent columns read as empty strings.
                            string proteinNotes = line.GetItemOrNull(notesColumnIndex);
                            if (string.IsNullOrEmpty(proteinNotes))
                                proteinNotes = null;
                            string proteinAccessionNumber = line.GetItemOrEmpty(proteinAccessionNumberColumnIndex);
                            string proteinDescription = line.GetItemOrEmpty(proteinDescriptionColumnIndex);
                            string proteinPIString = line.GetItemOrEmpty(proteinPIColumnIndex);
                            string proteinMWString = line.GetItemOrEmpty(proteinMWColumnIndex);
                            string proteinURL = line.GetItemOrEmpty(proteinURLColumnIndex);
                            int spotNumber;
                            try
                            {
                                // Parsed with the invariant culture and integer style, so
                                // surrounding whitespace and a sign are accepted: " 12 " gives 12,
                                // while "12.0" or an empty cell throws FormatException. A value
                                // outside the Int32 range throws OverflowException, which this
                                // catch does not handle.
                                spotNumber = Int32.Parse(spotNumberText, Culture);
                            }
                            catch (FormatException)
                            {
                                // The throw abandons the whole file, so no rows are returned, and
                                // the import dialog shows this message to the user.
                                string exceptionMessage = string.Format(CultureInfo.CurrentCulture, "The file contains a spot number in an incorrect format \"{0}\". Spot numbers should be written as integer numbers.", spotNumberText);
                                throw new IncorrectDataFormatException(exceptionMessage);
                            }
                            double proteinPI, proteinMW;
                            // NumberStyles.Any with the invariant culture accepts exponents and
                            // comma group separators, so "1,234.5" gives 1234.5; an empty or
                            // unparsable cell becomes NaN instead of failing the import.
                            if (!Double.TryParse(proteinPIString, NumberStyles.Any, Culture, out proteinPI))
                                proteinPI = Double.NaN;
                            if (!Double.TryParse(proteinMWString, NumberStyles.Any, Culture, out proteinMW))
                                proteinMW = Double.NaN;
                            var importedProtein = new Tuple<long, string, string, string, double, double, string>
                                (spotNumber, proteinNotes, proteinAccessionNumber, proteinDescription, proteinPI, proteinMW, proteinURL);
                            importedProteinDescriptions.Add(importedProtein);
                        }
                    }
                }
            }
            return importedProteinDescriptions;
        }
    }
}
