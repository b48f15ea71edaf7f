/*
 * ALL and ANY choices for combining several comparisons.
 */
namespace Pritelio.Mimelix.Views
{
    public enum MultiComparison
    {
        ALL,ANY
    }
}
