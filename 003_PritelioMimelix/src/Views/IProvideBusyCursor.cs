/*
 * Returns an IDisposable for a busy cursor on the main window.
 */
using System;

namespace Pritelio.Mimelix.Views
{
    public interface IProvideBusyCursor
    {
        IDisposable ForMainWindow();
    }
}
