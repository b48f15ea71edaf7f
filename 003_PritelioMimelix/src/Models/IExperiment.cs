/*
 * A disposable, named experiment in a directory; Save reports a SaveResult, Saved carries the
 * written file, and SaveTemporaryExperimentFile writes into a given folder and returns the file.
 */
using System;
using Pritelio.Mimelix.DataProviders;
using CALTADEX.Deprecated;

namespace Pritelio.Mimelix.Models
{
    public interface IExperiment : IHasAName, IDisposable
    {
        bool CanBeSaved { get; }
        IDirectoryInfo Directory { get; }
        bool IsReadOnly { get; }
        SaveResult Save();
        event EventHandler<GenericEventArgs<IFileInfo>> Saved;
        event EventHandler NameChanged;
        IFileInfo SaveTemporaryExperimentFile(IFileSystemInfo temporaryExperimentFileFolder);
        void RegisterExperimentObjects();
    }
}
