/*
 * Opens SpotCheck gold standard archives as gel similarity experiments. BrowseToExistingArchive
 * lets the user pick a file through the manager's browser using a fixed filter.
 * CreateNewExperiment runs LoadReferenceExperiment under a progress dialog. That method first
 * checks that the archive's additional details contain a SpotCheck element, then restores the
 * archive into a unique temporary folder. It wraps the result with pass criteria read from that
 * element. Three exception types are reported to the user and turned into a null result.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using JetBrains.Annotations;
using Microsoft.Practices.Unity;
using Pritelio.Mimelix;
using Pritelio.Mimelix.Views;
using Pritelio.Rothbury.Common;
using Pritelio.Rothbury.Hornet;
using CALTADEX.Deprecated;

namespace Pritelio.SameSpots.Launcher
{
    [UsedImplicitly]
    internal class ProgenesisGelSimilarityExperimentCreator : ICreateGelSimilarityExperiment
    {
        private readonly IExperimentManager _experimentManager;

        public ProgenesisGelSimilarityExperimentCreator(IExperimentManager experimentManager)
        {
            _experimentManager = experimentManager;
        }

        public IFileInfo BrowseToExistingArchive()
        {
            // These title and filter texts are literal English strings, not taken from the
            // resources.
            const string title = "Open SpotCheck Gold Standard";
            const string filter = "SpotCheck Gold Standard (*.SpotCheckGoldStandard)|*.SpotCheckGoldStandard";
            var options = new ExperimentBrowserOptions
            {
                DefaultExtension = ".SpotCheckGoldStandard",
                Title = title,
                Filter = filter
            };
            return _experimentManager.ExperimentBrowser.Browse(options);
        }

        public IGelSimilarityExperiment CreateNewExperiment(IFileInfo referenceExperiment)
        {
            var dialogService = DependencyInjector.Container.Resolve<IProgressDialogService>();
            ProgenesisGelSimilarityExperiment result = null;
            try
            {
                // result stays null if the load returns null or throws one of the handled
                // exceptions; any other exception passes on to the caller.
                dialogService.Run("Opening gold standard", progress =>
                {
                    result = LoadReferenceExperiment(referenceExperiment, progress);
                    return true;
                });
            }
            catch (ExperimentLoadException e)
            {
                ReportExceptionToUser(e);
            }
            catch (SpotCheckReferenceExperimentLoadException e)
            {
                // Only this exception supplies its own message, such as the not-a-gold-standard
                // text, as the message body; the other two use the generic resource text.
                ReportExceptionToUser(e, e.Message);
            }
            catch (BrokenExperimentArchiveException e)
            {
                ReportExceptionToUser(e);
            }
            return result;
        }

        private ProgenesisGelSimilarityExperiment LoadReferenceExperiment(IFileInfo experiment, IProgress progress)
        {
            var reader = _experimentManager.GetExperimentArchiveReader(experiment);
            // The check runs before anything is extracted, so a file that is not a gold standard
            // fails without writing to disk.
            if (!IsSpotCheckReferenceExperiment(reader))
            {
                throw new SpotCheckReferenceExperimentLoadException("This file is not a valid SpotCheck gold standard");
            }
            var tempDir = new DiskDirectoryInfo(Path.GetTempPath()).CreateSubdirectory(Guid.NewGuid().ToString());
            // Every file conflict is answered with Replace, so the restore never asks the user.
            var extractedExperiment = (HornetExperiment)reader.Restore(experiment.Name, tempDir, (f, d) => ReplaceFileChoice.Replace, progress);
            if (extractedExperiment == null)
            {
                return null;
            }
            // First cannot fail here, because the earlier check found at least one SpotCheck
            // element; if there are several, the first in document order is used.
            var spotCheckXml = reader.AdditionalDetails.Descendants().First(e => e.Name == "SpotCheck");
            // The experiment is named after the file without its extension, so
            // "Gel1.SpotCheckGoldStandard" becomes "Gel1".
            return new ProgenesisGelSimilarityExperiment(extractedExperiment, Path.GetFileNameWithoutExtension(experiment.Name))
            {
                PassCriteria = SpotCheckPassCriteria.FromSpotCheckNode(spotCheckXml)
            };
        }

        private static bool IsSpotCheckReferenceExperiment(IExperimentArchiveReader reader)
        {
            // Null additional details count as not a gold standard. Descendants searches the whole
            // tree, and the name must equal "SpotCheck" with no namespace.
            return reader.AdditionalDetails != null && reader.AdditionalDetails.Descendants().Any(e => e.Name == "SpotCheck");
        }

        private static void ReportExceptionToUser(Exception ex, string messageBody)
        {
            ExceptionFeedbackMessageBox.Show(ExceptionFeedbackArea.LoadingReferenceData, ex, messageBody, Properties.Resources.ReferenceDataLoadingProblemTitle, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, null);
        }

        private static void ReportExceptionToUser(Exception ex)
        {
            // Uses the generic failed-load text as the message body.
            ReportExceptionToUser(ex, Properties.Resources.FailedLoadReferenceData);
        }
    }
}
