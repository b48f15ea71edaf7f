using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALTADEX.Deprecated;
using Pritelio.Mimelix;
using Pritelio.Mimelix.DataProviders;
using Pritelio.Mimelix.Models;
using Xunit;

namespace Tests
{
    public class SampleMetadataImportTests : ILookupSamples, IShowErrorDialog
    {
        class Sample : ISampleWithMetaData { }

        readonly Dictionary<string, ISampleWithMetaData> samples = new Dictionary<string, ISampleWithMetaData> { { "gel1", new Sample() }, { "gel2", new Sample() } };
        readonly List<string> errors = new List<string>();

        public ISampleWithMetaData FromMetadataByName(string name) => name != null && samples.TryGetValue(name, out var sample) ? sample : null;
        public ISampleWithMetaData AlignedImageFromMetadataByName(string name) => FromMetadataByName(name);
        void IShowErrorDialog.Show(string text, bool warningOnly) => errors.Add(text);
        void IShowErrorDialog.Show(ExceptionFeedbackArea area, Exception ex, string text, string heading, bool warningOnly) => errors.Add(heading + ": " + text);

        IImportedSampleMetadata Import(string extension, string text)
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
            File.WriteAllText(path, text);
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-GB");
            try
            {
                return new ImportSampleMetadataFromFile(this, this).Import(new DiskFileInfo(path));
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(path);
            }
        }

        [Fact]
        public void SampleListGroupsKnownSamplesByEachColumnsValues()
        {
            var metadata = Import(".csv", "File,Dose,Day\ngel1,high,1\nunknown,low,1\ngel2,high,2\n");

            Assert.Equal(new[] { "Dose", "Day" }, metadata.KeyNames);
            var dose = metadata.GroupByKey("Dose").ToDictionary(g => g.Key, g => g.Value.ToList());
            Assert.Equal(new[] { samples["gel1"], samples["gel2"] }, dose["high"]);
            Assert.False(dose.ContainsKey("low"));
            Assert.Equal(2, metadata.GroupByKey("Day").Count());
            Assert.Empty(errors);
        }

        class Row : java.util.Map
        {
            public object get(object key) => (string)key == "FILE_NAME" ? "gel1" : null;
        }

        class Columns : java.util.List
        {
            public object[] toArray() => new object[] { new com.healthmarketscience.jackcess.Column("FILE_NAME"), new com.healthmarketscience.jackcess.Column("Dose") };
        }

        [Fact]
        public void AccessListCellWithNoValueIsInNoGroup()
        {
            var metadata = new ImportSampleMetadataFromFile(this, this).ExtractMassLynxSampleList<object, Row[]>(null, (database, table) => new[] { new Row() }, table => new Columns());
            Assert.Equal(new[] { "Dose" }, metadata.KeyNames);
            Assert.Empty(metadata.GroupByKey("Dose"));
        }

        [Fact]
        public void UnreadableListsAreReportedAndGiveNothing()
        {
            Assert.Null(Import(".txt", "File,Dose\n"));
            Assert.Null(Import(".csv", "File,Dose\ngel1\n"));
            Assert.Null(Import(".spl", "not an Access file"));
            Assert.Null(Import(".csv", "File,Dose\ngel1,high,extra\n"));
            Assert.Equal("Unrecognised file format.", errors[0]);
            Assert.Equal("Import failed.: Unable to import the sample list.", errors[1]);
            Assert.Equal("Import failed.: Unable to import the sample list", errors[2]);
            Assert.Equal(errors[1], errors[3]);
        }
    }
}
