/*
 * Immutable pair of a score and an accession, ordered by score first and then by accession,
 * ignoring case under the current culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Pritelio.SameSpots.ProteinImporting.MascotXmlProteinImporting;

public class ScoreAndAccession : IComparable<ScoreAndAccession>
{
    private readonly double score;
    private readonly string accession;

    public ScoreAndAccession(double score, string accession)
    {
        this.score = score;
        this.accession = accession;
    }

    /// <summary>
    /// The score
    /// </summary>
    public double Score
    {
        get { return score; }
    }

    /// <summary>
    /// The accession number
    /// </summary>
    public string Accession
    {
        get { return accession; }
    }

    public override string ToString()
    {
        return string.Format(CultureInfo.CurrentCulture, "{0}: {1}", Score, Accession);
    }

    public int CompareTo(ScoreAndAccession other)
    {
        // A null other always sorts before this instance, so nulls come first in an ascending
        // sort.
        if (other == null)
        {
            return 1;
        }

        // For example, if both scores are 42.0 the comparison is 0, so the accession decides, and
        // "abc" against "ABC" then also gives 0.
        var comparison = Comparer<double>.Default.Compare(score, other.score);

        if (comparison != 0)
        {
            return comparison;
        }

        return StringComparer.CurrentCultureIgnoreCase.Compare(accession, other.accession);
    }
}
