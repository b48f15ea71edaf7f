/*
 * Adapts one WPF OpenFileDialog to IOpenFileDialogService. The same dialog is reused, so the
 * filter, title and last file name carry over between calls. Set them up before ShowDialog, and
 * read SelectedFile after a true result.
 */
using JetBrains.Annotations;
using Microsoft.Win32;
using CALTADEX.Deprecated;

namespace Pritelio.Mimelix.Views
{
    [UsedImplicitly]
    public class OpenFileDialogService : IOpenFileDialogService
    {
        private readonly OpenFileDialog dialog;

        public OpenFileDialogService()
        {
            // Only files that exist can be confirmed.
            dialog = new OpenFileDialog
            {
                CheckFileExists = true
            };
        }

        public bool? ShowDialog()
        {
            return dialog.ShowDialog();
        }

        public void SetupFilter(string filter)
        {
            dialog.Filter = filter;
        }

        public IFileInfo SelectedFile
        {
            // A new wrapper is built from the dialog's current FileName on every read.
            get { return new DiskFileInfo(dialog.FileName); }
        }

        public void SetupTitle(string title)
        {
            dialog.Title = title;
        }
    }
}
