/*
 * Runs the given action on the UI thread.
 */
using System;

namespace Pritelio.Mimelix
{
    public interface IInvokeOnUiThread
    {
        void Invoke(Action action);
    }
}
