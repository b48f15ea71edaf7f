/*
 * Lookups on a CSV row by optional column index, and a search for the index of a heading.
 */
using System.Collections.Generic;
using System.Linq;

namespace Pritelio.SameSpots.ProteinImporting.CsvProteinImporting
{
    public static class StringListExtensions
    {
        public static string GetItemOrEmpty(this IList<string> line, int? index)
        {
            return line.GetItemOrDefault(index, string.Empty);
        }
        public static string GetItemOrNull(this IList<string> line, int? index)
        {
            return line.GetItemOrDefault(index, null);
        }
        /// <summary>
        /// A null index, meaning the column was absent from the header, returns the default;
        /// otherwise the plain indexer is used, so an index past the end of a short row throws.
        /// </summary>
        private static string GetItemOrDefault(this IList<string> line, int? index, string defaultValue)
        {
            if (!index.HasValue)
                return defaultValue;
            return line[index.Value];
        }

        public static int? GetIndexOfOrNull(this IList<string> line, string value)
        {
            // The cast to int? makes FirstOrDefault return null rather than 0 when no heading
            // matches. Matching is exact and case-sensitive and finds the first occurrence: for
            // ["#", "Notes"], "Notes" gives 1 and "notes" gives null.
            return Enumerable.Range(0, line.Count).Cast<int?>().FirstOrDefault(x => line[x.Value] == value);
        }

    }

}
