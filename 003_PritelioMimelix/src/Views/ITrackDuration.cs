using System;

namespace Pritelio.Mimelix.Views
{
    /// <summary>
    /// Something that lets you hit the Start and Stop button.
    /// </summary>
    public interface ITrackDuration
    {
        IDisposable TrackDuration(Action<TimeSpan> doSomethingWithDuration);
    }
}
