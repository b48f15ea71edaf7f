/*
 * Publishes timestamped true or false values marking when the UI is blocked.
 */
using System;
using System.Reactive;

namespace Pritelio.Mimelix
{
    public interface IUiBlockedDetector
    {
        IObservable<Timestamped<bool>> UiBlocked { get; }
    }
}
