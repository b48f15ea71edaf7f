using System;

namespace CALTADEX.Deprecated
{
    /// <summary>
    /// Raised by IProgress when its progress changes; the new value is IProgress.Current.
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
    }
}
