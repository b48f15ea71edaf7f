/*
 * Runs work under a progress dialog; the work gets an IProgress and returns a bool, and one
 * cancelable overload sets the cancel-button text.
 */
using System;
using CALTADEX.Deprecated;

namespace Pritelio.Mimelix.Views
{
    public interface IProgressDialogService
    {
        bool Run(string description, Func<IProgress, bool> work);
        bool RunCancelable(string description, Func<IProgress, bool> work);
        bool RunCancelable(string description, Func<IProgress, bool> work, string cancelButtonText);
    }
}
