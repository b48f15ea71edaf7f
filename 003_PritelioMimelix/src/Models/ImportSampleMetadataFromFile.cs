/*
 * Turns a sample list file into metadata grouped by column and by value, picking a reader from the
 * file extension. A CSV file gives column names in its first row and sample names in its first
 * column. A .spl file is opened as an Access database through Jackcess and read from its ANALYSIS
 * table, keyed by FILE_NAME. Both readers resolve each row's name through the injected sample
 * lookup, drop rows it cannot resolve, emit one SampleValue per remaining cell and pass them to
 * Regroup, whose result is wrapped in ImportedSampleMetadata. Failures go through the injected
 * error dialog and are answered with null. A separate entry point reads the CONC_A column of the
 * same table as a per-sample factor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Pritelio.Atlanta;
using CsvParse = Pritelio.Atlanta.CsvParse;
using Pritelio.Mimelix.DataProviders;
using CALTADEX.Deprecated;
using Properties = Pritelio.Mimelix.Properties;

namespace Pritelio.Mimelix.Models
{
    public class ImportSampleMetadataFromFile : IImportSampleMetadataFromFile
    {
        private readonly IShowErrorDialog errorDialog;
        private readonly ILookupSamples lookupSample;

        public ImportSampleMetadataFromFile(ILookupSamples lookupSample, IShowErrorDialog errorDialog)
        {
            this.lookupSample = lookupSample;
            this.errorDialog = errorDialog;
        }

        /// <summary>
        /// The extension is compared in lower case, so "Samples.CSV" still takes the CSV path; any
        /// other extension shows the unrecognised-format message and yields null.
        /// </summary>
        public IImportedSampleMetadata Import(IFileInfo file)
        {
            switch (file.Extension.ToLowerInvariant())
            {
                case ".spl":
                    return ImportMassLynxSampleList(file);
                case ".csv":               
                    return ImportCommaSeparatedSampleList(file);                
                default:
                    errorDialog.Show(Properties.Resources.ImportSampleMetadataFromFile_Import_Unrecognised_file_format, false);
                    return null;
            }
        }

        /// <summary>
        /// Returns the cell as stored, except that a string loses any trailing NUL characters, so a
        /// padded text value groups with its unpadded form.
        /// </summary>
        private static object SafeGet(java.util.Map row, string column)
        {
            var value = row.get(column);
            var stringValue = value as string;
            if (stringValue != null)
                return stringValue.TrimEnd('\0');
            return value;
        }

        /// <summary>
        /// Like SafeGet, but any value that is not a string, including an absent column, comes back
        /// as null, which callers use to skip the row.
        /// </summary>
        private static string SafeGetAsString(java.util.Map row, string column)
        {
            string value = row.get(column) as string;
            if (value != null) return value.TrimEnd('\0');
            return null;
        }

        /// <summary>
        /// Reads every row before grouping; returns null when the file has no rows or an empty
        /// header row, and shows IO, access, unsupported-path and malformed-CSV errors in the
        /// dialog before returning null.
        /// </summary>
        private ImportedSampleMetadata ImportCommaSeparatedSampleList(IFileInfo file)
        {
            try
            {
                // FileShare.ReadWrite lets the file be read while another program still has it
                // open for writing.
                using (var csvFile = file.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(csvFile))
                {
                    var parsed = reader.ParseCsv(CultureInfo.CurrentCulture, false).ToList();
                    if (parsed.Any())
                    {
                        var columns = parsed.First();

                        if (columns.Any())
                        {
                            // Cell indexes restart at zero after the name column is skipped, hence
                            // the +1 when picking the header. Example: header "Name,Group,Dose"
                            // and row "S1,A,5" give cells (S1, Group, A) and (S1, Dose, 5), while
                            // a row whose name the lookup does not find contributes nothing.
                            var samples = from row in parsed.Skip(1).Select(row => new {row, sample = lookupSample.FromMetadataByName(row[0])})
                                where row.sample != null
                                from cell in row.row.Skip(1).Select((value, column) => new {value, column})
                                select new SampleValue(row.sample, columns[cell.column + 1], cell.value);
                            return new ImportedSampleMetadata(Regroup(samples));
                        }
                    }
                }
                return null;
            }
            catch (IOException exception)
            {
                errorDialog.Show(ExceptionFeedbackArea.ImportExperimentDesign,
                    exception,
                    Properties.Resources.ImportSampleMetadataFromFile_ImportCommaSeparatedSampleList_Unable_to_import_the_sample_list_,
                    Properties.Resources.ImportSampleMetadataFromFile_ImportCommaSeparatedSampleList_Import_failed, false);
            }
            catch (UnauthorizedAccessException exception)
            {
                errorDialog.Show(ExceptionFeedbackArea.ImportExperimentDesign,
                    exception,
                    Properties.Resources.ImportSampleMetadataFromFile_ImportCommaSeparatedSampleList_Unable_to_import_the_sample_list_,
                    Properties.Resources.ImportSampleMetadataFromFile_ImportCommaSeparatedSampleList_Import_failed, false);
            }
            catch (NotSupportedException exception)
            {
                errorDialog.Show(ExceptionFeedbackArea.ImportExperimentDesign,
                    exception,
                    Properties.Resources.ImportSampleMetadataFromFile_ImportCommaSeparatedSampleList_Unable_to_import_the_sample_list_,
                    Properties.Resources.ImportSampleMetadataFromFile_ImportCommaSeparatedSampleList_Import_failed, false);
            }
            catch (CsvParse.MalformedCsvException exception)
            {
                errorDialog.Show(ExceptionFeedbackArea.ImportExperimentDesign,
                    exception,
                    Properties.Resources.ImportSampleMetadataFromFile_ImportCommaSeparatedSampleList_Unable_to_import_the_sample_list_,
                    Properties.Resources.ImportSampleMetadataFromFile_ImportCommaSeparatedSampleList_Import_failed, false);
            }
            return null;
        }

        private ImportedSampleMetadata ImportMassLynxSampleList(IFileInfo file)
        {
            try
            {
                var database = com.healthmarketscience.jackcess.Database.open(new java.io.File(file.FullName));
                try
                {
                    return ExtractMassLynxSampleList(database,
                        (d, t) => database.getTable(t),
                        t => t.getColumns());
                }
                finally
                {
                    // This finally block closes the database whether extraction succeeds or
                    // throws, and it runs before the outer catch shows any error.
                    database.close();
                }
            }
            catch (java.lang.Exception exception)
            {
                // Only java.lang.Exception is caught here, so errors raised on the Java side show
                // the import-failed message and the method returns null, while .NET exceptions
                // propagate to the caller.
                errorDialog.Show(ExceptionFeedbackArea.ImportExperimentDesign,
                    exception,
                    Properties.Resources.ImportSampleMetadataFromFile_ImportMassLynxSampleList_Unable_to_import_the_sample_list,
                    Properties.Resources.ImportSampleMetadataFromFile_ImportMassLynxSampleList_Import_failed, false);
            }
            return null;
        }

        /// <summary>
        /// Reads the same ANALYSIS table as the metadata import but returns sample to CONC_A
        /// factor; Java-side failures return null without showing a dialog.
        /// </summary>
        public Dictionary<ISampleWithMetaData, double> ImportNormalizationFromMassLynxSampleList(IFileInfo file)
        {
            try
            {
                var database = com.healthmarketscience.jackcess.Database.open(new java.io.File(file.FullName));
                try
                {
                    return GetNormalizationFromMassLynxSampleList(database, (d, t) => database.getTable(t));
                }
                finally
                {
                    database.close();
                }
            }
            catch (java.lang.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Table and column access arrive as delegates, so this method only needs a table that
        /// enumerates its rows as java.util.Map and a column list of Jackcess Column objects; the
        /// caller in this class passes Jackcess calls on the opened database.
        /// </summary>
        public ImportedSampleMetadata ExtractMassLynxSampleList<TDatabase, TTable>(
            TDatabase database,
            Func<TDatabase, string, TTable> getTable,
            Func<TTable, java.util.List> getColumns)
                where TTable : IEnumerable
        {
            var analysis = getTable(database, "ANALYSIS");
            // FILE_NAME identifies the sample, so it is left out of the columns that become
            // metadata.
            var columns = getColumns(analysis).toArray().Cast<com.healthmarketscience.jackcess.Column>()
                .Select(c => c.getName()).Where(c => c != "FILE_NAME").ToArray();

            // Each resolved row yields one SampleValue for every remaining column, null values
            // included; Regroup drops those nulls afterwards.
            var samples = from row in analysis.Cast<java.util.Map>().Select(row => new {row, sample = lookupSample.FromMetadataByName(SafeGetAsString(row, "FILE_NAME"))})
                where row.sample != null
                from column in columns
                select new SampleValue(row.sample, column, SafeGet(row.row, column));

            return new ImportedSampleMetadata(Regroup(samples));
        }

        /// <summary>
        /// Keys come from AlignedImageFromMetadataByName on FILE_NAME, and values are CONC_A parsed
        /// by double.Parse in the current culture. Rows where either lookup gives null, or where
        /// CONC_A is not stored as a string, are left out. Two rows resolving to the same key make
        /// ToDictionary throw.
        /// </summary>
        public Dictionary<ISampleWithMetaData, double> GetNormalizationFromMassLynxSampleList<TDatabase, TTable>(TDatabase database,
            Func<TDatabase, string, TTable> getTable) where TTable : IEnumerable
        {
            return getTable(database, "ANALYSIS").Cast<java.util.Map>()
                .Select(row => new {Sample = lookupSample.AlignedImageFromMetadataByName(SafeGetAsString(row, "FILE_NAME")), Standard = SafeGetAsString(row, "CONC_A")})
                .Where(s => s.Sample != null && s.Standard != null)
                .ToDictionary(s => s.Sample, s => double.Parse(s.Standard));
        }

        /// <summary>
        /// Builds a map from column name to cell value to the samples having that value. A column
        /// that is null in every row still appears, with an empty inner dictionary. Values group by
        /// their own Equals, so the string "5" and the number 5 form separate groups. Example:
        /// cells (S1, Group, A), (S2, Group, A) and (S3, Group, B) give Group mapping A to [S1, S2]
        /// and B to [S3].
        /// </summary>
        private Dictionary<string, Dictionary<object, IEnumerable<ISampleWithMetaData>>> Regroup(
            IEnumerable<SampleValue> cells)
        {
            // Each sample list is materialized, so the returned dictionary holds finished lists
            // rather than deferred queries.
            return cells.ToList().GroupBy(c => c.Column).ToDictionary(v => v.Key,
                v => v.Where(x => x.Value != null).GroupBy(x => x.Value).ToDictionary(g => g.Key, g => g.Select(a => a.Sample).ToList().AsEnumerable()));
        }

        /// <summary>
        /// One cell of the imported table: the resolved sample, the column name and the raw value,
        /// none of which can change after construction.
        /// </summary>
        private struct SampleValue
        {
            private readonly string column;
            private readonly ISampleWithMetaData sample;
            private readonly object value;

            public SampleValue(ISampleWithMetaData sample, string column, object value)
            {
                this.sample = sample;
                this.column = column;
                this.value = value;
            }

            public ISampleWithMetaData Sample
            {
                get { return sample; }
            }

            public string Column
            {
                get { return column; }
            }

            public object Value
            {
                get { return value; }
            }
        }
    }
}
