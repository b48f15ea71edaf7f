/*
 * Open-file dialog service: set filter and title, show it, then read SelectedFile.
 */
using CALTADEX.Deprecated;

namespace Pritelio.Mimelix.Views
{
    public interface IOpenFileDialogService
    {
        IFileInfo SelectedFile { get; }
        bool? ShowDialog();
        void SetupFilter(string filter);
        void SetupTitle(string title);
    }
}
