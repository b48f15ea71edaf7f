using System.Linq;
using Pritelio.SameSpots.ProteinImporting.MascotXmlProteinImporting;
using Xunit;

namespace Tests
{
    public class MascotTests
    {
        [Fact]
        public void ScoresSortByScoreThenAccessionIgnoringCase()
        {
            var hits = new[] { new ScoreAndAccession(40, "b"), new ScoreAndAccession(12.5, "Z"), new ScoreAndAccession(40, "A") };
            Assert.Equal(new[] { "Z", "A", "b" }, hits.OrderBy(h => h).Select(h => h.Accession));
            Assert.True(hits[0].CompareTo(null) > 0);
            Assert.Equal(0, new ScoreAndAccession(1, "abc").CompareTo(new ScoreAndAccession(1, "ABC")));
        }
    }
}
