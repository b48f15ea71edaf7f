/*
 * Wraps the WPF clipboard calls so that a COMException raised while copying is shown through the
 * injected error dialog instead of escaping; other exceptions still reach the caller.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using JetBrains.Annotations;
using Resources = Pritelio.Mimelix.Properties.Resources;

namespace Pritelio.Mimelix.Views
{
    [UsedImplicitly]
    public  class Clipboard : IClipboard
    {
        private readonly IShowErrorDialog errorDialog;

        public Clipboard(IShowErrorDialog errorDialog)
        {
            this.errorDialog = errorDialog;
        }

        public void SetDataObject(IDataObject data, bool keepAfterExit)
        {
            try
            {
                System.Windows.Clipboard.SetDataObject(data, keepAfterExit);
            }
            catch (COMException ex)
            {
                ReportClipboardFailure(ex);
            }
        }

        public void SetText(string text)
        {
            try
            {
                System.Windows.Clipboard.SetText(text);
            }
            catch (COMException ex)
            {
                ReportClipboardFailure(ex);
            }
        }

        private void ReportClipboardFailure(Exception ex)
        {
            // Both setters report through here with the clipboard feedback area, the
            // unable-to-copy resource message and a fixed text.
            errorDialog.Show(ExceptionFeedbackArea.Clipboard, ex,
                Resources.UnableToCopySelection, "Copy to clipboard", true);
        }
    }
}
