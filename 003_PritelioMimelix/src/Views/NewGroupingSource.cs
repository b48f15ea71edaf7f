/*
 * Three ways to start a new grouping: copy an existing layout, start empty, or import a file.
 */
namespace Pritelio.Mimelix.Views
{
    public enum NewGroupingSource
    {
        CopyExistingLayout,
        StartWithEmptyLayout,
        ImportFile
    }
}
