/*
 * Streaming context data giving the source file and a callback hook for when experiment
 * deserialization completes.
 */
using System;
using CALTADEX.Deprecated;

namespace Pritelio.Mimelix.Models
{
    public interface IExperimentStreamingContextData
    {
        IFileInfo File { get; }
        void NotifyMeWhenExperimentDeserializationComplected(Action callback);
    }
}
