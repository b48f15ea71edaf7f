using System.IO;
using System.Linq;
using Pritelio.Atlanta;
using Pritelio.Atlanta.CsvParse;
using Pritelio.SameSpots.ProteinImporting.CsvProteinImporting;
using Xunit;

namespace Tests
{
    // CsvProteinImporter itself cannot load under Mono: its plug-in entry takes WPF's IWin32Window.
    // These tests run its reader with the importer's own settings and its column lookups.
    public class CsvProteinImportTests
    {
        static string[][] ReadAsImporterDoes(string text)
        {
            using (var reader = new CsvReader(new StringReader(text), false, ',', '"', '"', ' ', true))
            {
                reader.SupportsMultiline = false;
                return reader.ToArray();
            }
        }

        [Fact]
        public void ProteinRowsAreFoundByHeaderName()
        {
            var lines = ReadAsImporterDoes("Protein Accession,#,Notes,Protein pI\n\nP1, 12 ,\"big, \"\"red\"\"\",5.5\n");
            var header = lines[0];
            Assert.Equal(2, lines.Length);
            Assert.Equal("12", lines[1].GetItemOrEmpty(header.GetIndexOfOrNull("#")));
            Assert.Equal("big, \"red\"", lines[1].GetItemOrNull(header.GetIndexOfOrNull("Notes")));
            Assert.Null(header.GetIndexOfOrNull("Protein URL"));
            Assert.Equal("", lines[1].GetItemOrEmpty(header.GetIndexOfOrNull("Protein URL")));
            Assert.Null(lines[1].GetItemOrNull(null));
        }

        [Fact]
        public void ShortRowOrUnclosedQuoteIsMalformed()
        {
            Assert.Throws<MissingFieldCsvException>(() => ReadAsImporterDoes("#,Protein Accession\n1\n"));
            Assert.Throws<MalformedCsvException>(() => ReadAsImporterDoes("#,Protein Accession\n1,\"P1\n2,P2\n"));
            Assert.Throws<MalformedCsvException>(() => ReadAsImporterDoes("#,Protein Accession\n1,\"P1\"x\n"));
        }

        [Fact]
        public void SampleListParsesWithTheCultureSeparatorAndCanSkipItsHeader()
        {
            var german = System.Globalization.CultureInfo.GetCultureInfo("de-DE");
            var rows = new StringReader("Name;Dose\nA;1,5\n").ParseCsv(german, true).ToArray();
            Assert.Equal(new[] { "A", "1,5" }, rows.Single());
        }
    }
}
