/*
 * Save-file dialog service: set default name, filter, extension, title, overwrite prompt and name
 * validation, show it, then read SelectedFile, open a stream to it or launch it, with Reset
 * alongside.
 */
using System.IO;
using CALTADEX.Deprecated;

namespace Pritelio.Mimelix.Views
{
    public interface ISaveFileDialogService
    {
        IFileInfo SelectedFile { get; }
        bool? ShowDialog();
        void SetupDefaultName(string defaultName);
        void SetupFilter(string filter);
        void SetupDefaultExtension(string defaultExtension);
        Stream OpenFile();
        void LaunchSavedFile();
        void SetupTitle(string title);
        void SetupOverwritePrompt(bool shouldPrompt);
        void SetupValidateNames(bool validateNames);
        void Reset();
    }
}
