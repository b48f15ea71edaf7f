/*
 * Lets objects register callbacks for when experiment or feature deserialization completes; the
 * experiment callback receives the experiment and this notifier.
 */
using System;
using CALTADEX.Deprecated;

namespace Pritelio.Mimelix.Models
{
    public interface IExperimentDeserializationNotifier
    {
        IFileInfo File { get; }
        void NotifyMeOnExperimentDeserializationCompleted(Action<IExperiment, IExperimentDeserializationNotifier> callBack);
        void NotifyMeOnFeatureDeserializationCompleted(Action callBack);
    }
}
