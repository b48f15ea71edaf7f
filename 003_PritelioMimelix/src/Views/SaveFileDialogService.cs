/*
 * Wraps one save dialog that callers configure through the Setup methods, show, then read back;
 * the chosen path feeds SelectedFile, OpenFile and LaunchSavedFile. Reset swaps in a fresh dialog,
 * dropping every earlier setting.
 */
#region using

using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using JetBrains.Annotations;
using Microsoft.Win32;
using CALTADEX.Deprecated;

#endregion

namespace Pritelio.Mimelix.Views
{
    [UsedImplicitly]
    public class SaveFileDialogService : ISaveFileDialogService
    {
        private SaveFileDialog dialog;

        /// <summary>
        /// Calling Reset here means dialog is never null.
        /// </summary>
        public SaveFileDialogService() { Reset(); }

        public bool? ShowDialog() { return dialog.ShowDialog(); }

        public void SetupDefaultName(string defaultName) { dialog.FileName = defaultName; }

        public void SetupDefaultExtension(string defaultExtension) { dialog.DefaultExt = defaultExtension; }

        public void SetupFilter(string filter) { dialog.Filter = filter; }

        /// <summary>
        /// Builds a new wrapper on each read from the dialog's current FileName.
        /// </summary>
        public IFileInfo SelectedFile { get { return new DiskFileInfo(dialog.FileName); } }

        public Stream OpenFile() { return dialog.OpenFile(); }

        public void LaunchSavedFile()
        {
            // A Win32Exception, such as when no program is associated, falls back to Explorer with
            // the file selected.
            try { Process.Start(dialog.FileName); }
            catch (Win32Exception) { Process.Start("explorer.exe", string.Format(CultureInfo.CurrentCulture, "/select,\"{0}\"", dialog.FileName)); }
        }

        public void SetupTitle(string title) { dialog.Title = title; }

        public void SetupOverwritePrompt(bool shouldPrompt) { dialog.OverwritePrompt = shouldPrompt; }

        public void SetupValidateNames(bool validateNames) { dialog.ValidateNames = validateNames; }

        public void Reset() { dialog = new SaveFileDialog(); }
    }
}
