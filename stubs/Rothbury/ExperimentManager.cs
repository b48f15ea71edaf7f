/*
 * Stand-in for the host program's experiment manager, workflow, dialogs and message boxes, which
 * no part holds. It has no windows: dialogs accept their defaults, browsing finds no file, and
 * messages and progress go to the error console.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using CALTADEX.Deprecated;
using Microsoft.Practices.Unity;
using Pritelio.Mimelix;
using Pritelio.Mimelix.Models;
using Pritelio.Mimelix.Views;
using Pritelio.Rothbury.Hornet;

namespace Pritelio.Rothbury.Common
{
    public enum ExperimentSetupType
    {
        Standard,
        QualityControl
    }

    public interface IExperimentManagerConfiguration { }
    public interface IShowMissingPluginMessageBoxes { }
    public interface IRothburyWindow { }
    public interface IRegisterCurrentWorkFlowDependencies { }
    public interface IRecentExperiment { }
    public interface IRecentGoldStandard { }

    public class ExperimentManagerConfiguration : IExperimentManagerConfiguration { }
    public class MissingPluginMessageBoxes : IShowMissingPluginMessageBoxes { }
    public class RothburyWindow : IRothburyWindow { }
    public class DefaultAnalysisWorkFlowRegistrar : IRegisterCurrentWorkFlowDependencies { }
    public class SameSpotsGelSimilarityWorkFlowRegistrar : IRegisterCurrentWorkFlowDependencies { }

    public interface ICreateExperimentsBasedOnExistingOnes
    {
        IFileInfo BrowseToExistingArchive();
        IExperiment CreateNewExperiment(string name, ExperimentSetupType setupType, IFileInfo referenceExperiment);
        IExperiment CreateNewExperiment(string name, ExperimentSetupType setupType, IFileInfo referenceExperiment, Func<IProgressDialogService> progressFormCreator);
    }

    public interface IFilesMostRecentlyUsed<T>
    {
        void AddRecentFile(IFileInfo file);
    }

    public class FilesMostRecentlyUsed<T> : IFilesMostRecentlyUsed<T>
    {
        public IList<IFileInfo> Files { get; } = new List<IFileInfo>();
        public void AddRecentFile(IFileInfo file) => Files.Insert(0, file);
    }

    public class ProgressDialogService : IProgressDialogService
    {
        public bool Run(string description, Func<IProgress, bool> work)
        {
            Console.Error.WriteLine(description);
            return work(null);
        }

        public bool RunCancelable(string description, Func<IProgress, bool> work) => Run(description, work);
        public bool RunCancelable(string description, Func<IProgress, bool> work, string cancelButtonText) => Run(description, work);
    }

    public class ExperimentBrowserOptions
    {
        public string DefaultExtension { get; set; }
        public string Filter { get; set; }
        public string Title { get; set; }
    }

    public class ExperimentBrowser
    {
        public IFileInfo Browse(ExperimentBrowserOptions options) => null;
    }

    public interface IExperimentManager
    {
        string ArchiveExtension { get; }
        string ExperimentExtension { get; }
        string OpenArchiveFilter { get; }
        string OpenExperimentTitle { get; }
        ExperimentBrowser ExperimentBrowser { get; }
        IExperimentArchiveReader GetExperimentArchiveReader(IFileInfo archive);
    }

    /// <summary>
    /// What the program has open: the last experiment or spot check started.
    /// </summary>
    public class Workflow
    {
        public object Current { get; private set; }
        public void Open(IExperiment experiment) => Current = experiment;
        public void NewSpotCheck(IGelSimilarityExperiment experiment) => Current = experiment;
    }

    public abstract class SameSpotsExperimentManager : IExperimentManager
    {
        protected SameSpotsExperimentManager(IExperimentManagerConfiguration config, IShowMissingPluginMessageBoxes missingPluginMessageBox, IBrowserForFolderService folderBrowser) { }

        public string SpotCheckOpenFileFilter { get; protected set; }
        public int ProductNumber { get; protected set; }
        public int EmbargoNumber { get; protected set; }
        public IList<LegacyExperimentZipEntryReaderFactory> ExperimentZipEntryReaderFactories { get; } = new List<LegacyExperimentZipEntryReaderFactory>();
        public Workflow Workflow { get; } = new Workflow();
        public ExperimentBrowser ExperimentBrowser { get; } = new ExperimentBrowser();
        public string ArchiveExtension => ".zip";
        public string ExperimentExtension => ".experiment";
        public string OpenArchiveFilter => "Experiment Archives (*.zip)|*.zip";
        public string OpenExperimentTitle => "Open Experiment";
        public virtual bool AllowSpotCheck => false;

        public abstract IExperiment CreateNewExperiment(ExperimentSetupType initialSetupType);
        public abstract IExperiment CreateNewQualityControlExperiment();
        public abstract void OpenSpotCheck(IFileInfo goldStandardFile);
        public abstract IFileInfo CreateSpotCheckGoldStandard(IRecentExperiment experiment);
        protected virtual void AboutToOpenExperiment() { }

        public IExperimentArchiveReader GetExperimentArchiveReader(IFileInfo archive) => new ExperimentArchiveReader(archive);

        /// <summary>
        /// Opens an experiment archive: it is extracted into a new folder and its experiment opened.
        /// </summary>
        public virtual void OpenExperimentFile(IFileInfo file)
        {
            AboutToOpenExperiment();
            var folder = new DiskDirectoryInfo(Path.GetTempPath()).CreateSubdirectory(Guid.NewGuid().ToString());
            OpenWithErrorHandling(file, f => OpenWithoutErrorHandling(f.Name, (p, b) => GetExperimentArchiveReader(f).Restore(f.Name, folder, (a, d) => ReplaceFileChoice.Replace, p)));
        }

        protected void OpenWithErrorHandling(IFileInfo file, Action<IFileInfo> open)
        {
            try
            {
                open(file);
            }
            catch (Exception e) when (e is ExperimentLoadException || e is BrokenExperimentArchiveException || e is IOException)
            {
                LocaleAwareMessageBox.Show(e.Message, "Unable to open " + file.Name, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, null);
            }
        }

        protected void OpenWithoutErrorHandling(string name, Func<IProgress, bool, IExperiment> load)
        {
            IExperiment experiment = null;
            DependencyInjector.Container.Resolve<IProgressDialogService>().Run("Opening " + name, p => (experiment = load(p, false)) != null);
            if (experiment != null) Workflow.Open(experiment);
        }
    }

    public class NewExperimentController
    {
        readonly ExperimentSetupType setupType;

        public NewExperimentController(ExperimentSetupType setupType)
        {
            this.setupType = setupType;
        }

        public IExperiment CreateNewExperiment() => DependencyInjector.Container.Resolve<IHornetExperimentFactory>().CreateInstance("New Experiment", setupType);
    }

    public class NewExperimentDialog
    {
        public ExperimentSetupType SetupType { get; set; }
        public NewExperimentController Controller => new NewExperimentController(SetupType);
        public bool? ShowPopupDialog() => true;
    }

    public class NewGoldStandardExperimentDialogViewModel
    {
        public string ExperimentName { get; set; } = "New Gold Standard";
    }

    public class NewGoldStandardExperimentDialog
    {
        public NewGoldStandardExperimentDialogViewModel ViewModel { get; set; }
        public bool? ShowPopupDialog() => true;
    }

    public static class LocaleAwareMessageBox
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, IWin32Window owner)
        {
            Console.Error.WriteLine("{0}: {1}", caption, text);
            return DialogResult.OK;
        }
    }

    public static class ExceptionFeedbackMessageBox
    {
        public static DialogResult Show(ExceptionFeedbackArea area, Exception exception, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, IWin32Window owner)
        {
            return LocaleAwareMessageBox.Show(text + " (" + exception.Message + ")", caption, buttons, icon, defaultButton, owner);
        }
    }
}
