/*
 * Creates a new experiment that takes reference data from an existing experiment archive. The
 * public CreateNewExperiment overloads pass through the wrapping LoadReferenceExperiment, which
 * runs the inner overload inside a progress dialog. The inner overload extracts the archive into a
 * fresh temporary folder, rejects archives with no features, and builds a new HornetExperiment
 * that receives only the extracted external reference data. The temporary folder is deleted on
 * every exit path. Load and broken-archive failures are shown to the user in a message box and
 * become a null result, so callers must check for null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Microsoft.Practices.Unity;
using Pritelio.Mimelix;
using Pritelio.Mimelix.Models;
using Pritelio.Mimelix.Views;
using Pritelio.Rothbury.Common;
using Pritelio.Rothbury.Hornet;
using CALTADEX.Deprecated;

namespace Pritelio.SameSpots.Launcher
{
    public class ProgenesisBasedOnExistingExperimentCreator : ICreateExperimentsBasedOnExistingOnes
    {
        /// <summary>
        /// Supplies the archive reader, the file extensions and the file browser, so this class
        /// needs no format details of its own.
        /// </summary>
        private readonly IExperimentManager _experimentManager;

        public ProgenesisBasedOnExistingExperimentCreator(IExperimentManager experimentManager)
        {
            _experimentManager = experimentManager;
        }

        public IExperiment CreateNewExperiment(string name, ExperimentSetupType setupType, IFileInfo referenceExperiment)
        {
            // The progress dialog is resolved from the container only when the load starts; the
            // other overload lets a caller supply its own dialog factory.
            return CreateNewExperiment(name, setupType, referenceExperiment, () => DependencyInjector.Container.Resolve<IProgressDialogService>());
        }

        public IFileInfo BrowseToExistingArchive()
        {
            // The options come from the manager, so the browser filters for the same archive
            // format that GetExperimentArchiveReader will later read.
            var opts = new ExperimentBrowserOptions
            {
                DefaultExtension = _experimentManager.ArchiveExtension,
                Filter = _experimentManager.OpenArchiveFilter,
                Title = _experimentManager.OpenExperimentTitle
            };
            return _experimentManager.ExperimentBrowser.Browse(opts);
        }

        public IExperiment CreateNewExperiment(string name, ExperimentSetupType setupType, IFileInfo referenceExperiment, Func<IProgressDialogService> progressFormCreator)
        {
            return LoadReferenceExperiment(referenceExperiment, name, setupType, progressFormCreator);
        }

        private RothburyExperiment LoadReferenceExperiment(IFileInfo referenceExperimentArchive, string name, ExperimentSetupType setupType, Func<IProgressDialogService> progressFormCreator)
        {
            var progressDialog = progressFormCreator.Invoke();
            // Set inside the dialog's callback; it stays null if the inner load returns null or
            // throws.
            RothburyExperiment result = null;
            try
            {
                // The callback always returns true; exceptions other than the two caught below
                // pass on to the caller.
                progressDialog.Run(Properties.Resources.CopyingFromArchive, progress =>
                {
                    result = LoadReferenceExperiment(referenceExperimentArchive, name, setupType, progress);
                    return true;
                });
            }
            catch (ExperimentLoadException e)
            {
                // Both handled failures end here and are not rethrown, so the caller sees only a
                // null experiment.
                ReportExceptionToUser(e);
            }
            catch (BrokenExperimentArchiveException badFile)
            {
                ReportExceptionToUser(badFile);
            }
            return result;
        }

        private static void ReportExceptionToUser(Exception ex)
        {
            // Only the exception varies between calls; the area, texts, buttons and icon are
            // fixed.
            ExceptionFeedbackMessageBox.Show(ExceptionFeedbackArea.LoadingReferenceData, ex, Properties.Resources.FailedLoadReferenceData, Properties.Resources.ReferenceDataLoadingProblemTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, null);
        }

        private CombinedExperiment LoadReferenceExperiment(IFileInfo referenceExperimentArchive, string name, ExperimentSetupType setupType, IProgress progress)
        {
            // The reader is obtained before the temporary folder exists, so a failure here leaves
            // nothing on disk to remove.
            var reader = _experimentManager.GetExperimentArchiveReader(referenceExperimentArchive);
            IDirectoryInfo tempDir = null;
            try
            {
                // A GUID-named subfolder of the system temp path gives each call its own folder,
                // so concurrent or repeated loads never share extracted files.
                tempDir = new DiskDirectoryInfo(Path.GetTempPath()).CreateSubdirectory(Guid.NewGuid().ToString());
                // Every file conflict is answered with Replace, so the restore never stops to ask
                // the user.
                var extractedExperiment = (HornetExperiment)reader.Restore(referenceExperimentArchive.Name, tempDir, (f, d) => ReplaceFileChoice.Replace, progress);
                if (extractedExperiment == null)
                {
                    return null;
                }
                // An archive with zero features is refused with a warning that uses the requested
                // new name, for example "Run2", and returns null just as a failed load does.
                if (extractedExperiment.Features.Count == 0)
                {
                    var msg = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ArchivedExperimentHasNoSpotsChooseAnother, name);
                    var caption = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ExperimentNameHasNoSpots, name);
                    LocaleAwareMessageBox.Show(msg, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, null);
                    return null;
                }
                // The extracted experiment is used only as a source of reference data and is
                // dropped afterwards; the returned experiment carries the caller's name and setup
                // type.
                var experiment = new HornetExperiment(name, _experimentManager.ExperimentExtension, setupType);
                experiment.ExtractExternalReferenceData(extractedExperiment);
                return experiment;
            }
            finally
            {
                // tempDir is still null if CreateSubdirectory threw; otherwise Delete(true)
                // removes the folder and all extracted files, including after an early return or
                // an exception.
                if (tempDir != null)
                {
                    tempDir.Delete(true);
                }
            }
        }
    }
}
