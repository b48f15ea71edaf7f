/*
 * Specialises SameSpotsExperimentManager for this product. The constructor sets the SpotCheck file
 * filter and the product and embargo numbers, and adds a reader factory for legacy zip entries.
 * Before each create, open and SpotCheck path, a workflow registrar type is registered in the
 * shared container, so that later resolutions of IRegisterCurrentWorkFlowDependencies get the
 * matching workflow. The default analysis registrar is used for experiments and the gel similarity
 * registrar for SpotCheck. OpenExperimentFile chooses the path from the file extension.
 */
using System;
using System.Collections.Generic;
using CALTADEX.Deprecated;
using JetBrains.Annotations;
using Microsoft.Practices.Unity;
using Pritelio.Mimelix.Models;
using Pritelio.Rothbury.Common;
using Pritelio.Rothbury.Hornet;

namespace Pritelio.SameSpots.Launcher
{
    [UsedImplicitly]
    public class ProgenesisExperimentManager : SameSpotsExperimentManager
    {
        public ProgenesisExperimentManager(IExperimentManagerConfiguration config, IShowMissingPluginMessageBoxes missingPluginMessageBox, IBrowserForFolderService folderBrowser)
            : base(config, missingPluginMessageBox, folderBrowser)
        {
            // This produces a filter of the form "Name Experiments|pattern", where the part before
            // the bar is the display name and the part after it is the file pattern.
            SpotCheckOpenFileFilter = string.Format("{0} Experiments|{1}", OemBranding.DisplayProductName, OemBranding.ExperimentExtension);
            ProductNumber = ProgenesisSameSpotsProgram.ProgenesisSameSpotsProductNumber;
            EmbargoNumber = ProgenesisSameSpotsProgram.ProgenesisSameSpotsEmbargoNumber;
            // The factory is appended to the list held by the base class, so older experiment zip
            // entries can be read alongside the current ones.
            ExperimentZipEntryReaderFactories.Add(new LegacyExperimentZipEntryReaderFactory(new LegacyHornetExperimentLoader<HornetExperimentFactory>()));
        }

        /// <summary>
        /// Set by Unity property injection after construction, so it is not yet available inside
        /// the constructor.
        /// </summary>
        [Dependency]
        public IRothburyWindow Window { get; set; }

        public override bool AllowSpotCheck { get { return true; } }

        public override IExperiment CreateNewExperiment(ExperimentSetupType initialSetupType)
        {
            // Registering again replaces the previous mapping in the container; it must happen
            // before the new experiment resolves its workflow dependencies.
            DependencyInjector.Container.RegisterType<IRegisterCurrentWorkFlowDependencies, DefaultAnalysisWorkFlowRegistrar>();
            var dialog = new NewExperimentDialog { SetupType = initialSetupType };

            // ShowPopupDialog returns a nullable bool, so both false and null count as a cancel
            // and yield null.
            if (!dialog.ShowPopupDialog().GetValueOrDefault())
                return null;

            return dialog.Controller.CreateNewExperiment();
        }

        public override IExperiment CreateNewQualityControlExperiment()
        {
            DependencyInjector.Container.RegisterType<IRegisterCurrentWorkFlowDependencies, DefaultAnalysisWorkFlowRegistrar>();
            // A new view model is created for each dialog, so no name carries over from an earlier
            // use.
            var dialog = new NewGoldStandardExperimentDialog { ViewModel = new NewGoldStandardExperimentDialogViewModel() };

            if (!dialog.ShowPopupDialog().GetValueOrDefault())
                return null;

            // The experiment takes its name from what the user entered in the dialog's view model.
            var factory = DependencyInjector.Container.Resolve<IHornetExperimentFactory>();
            return factory.CreateInstance(dialog.ViewModel.ExperimentName, ExperimentSetupType.QualityControl);
        }

        protected override void AboutToOpenExperiment()
        {
            DependencyInjector.Container.RegisterType<IRegisterCurrentWorkFlowDependencies, DefaultAnalysisWorkFlowRegistrar>();
        }

        public override void OpenExperimentFile(IFileInfo file)
        {
            // Extensions are tested in order: .XML, then .SpotCheckGoldStandard, then the base
            // class. The ordinal comparison ignores case, so "run.xml" goes down the alignment
            // path.
            if (IsAlignmentFile(file))
            {
                // LoadLegacyAlignmentFile runs inside OpenWithErrorHandling here, and itself calls
                // OpenWithoutErrorHandling.
                OpenWithErrorHandling(file, LoadLegacyAlignmentFile);
            }
            else if (IsSpotCheckFile(file))
            {
                OpenSpotCheck(file);
            }
            else
            {
                base.OpenExperimentFile(file);
            }
        }

        private static bool IsSpotCheckFile(IFileInfo fileInfo)
        {
            // The extension is compared together with its leading dot.
            return StringComparer.OrdinalIgnoreCase.Equals(fileInfo.Extension, ".SpotCheckGoldStandard");
        }

        private static bool IsAlignmentFile(IFileInfo file)
        {
            return StringComparer.OrdinalIgnoreCase.Equals(file.Extension, ".XML");
        }

        private void LoadLegacyAlignmentFile(IFileInfo file)
        {
            var loader = new LegacyAlignmentExperimentLoader<HornetExperimentFactory>();
            // The second lambda parameter is ignored; the loader receives only the progress
            // argument and the file.
            OpenWithoutErrorHandling(file.Name, (p, b) => loader.Load(file, p));
        }

        public override void OpenSpotCheck(IFileInfo goldStandardFile)
        {
            // Registered before the loader is resolved, so the gel similarity workflow is in place
            // for the experiment it creates.
            DependencyInjector.Container.RegisterType<IRegisterCurrentWorkFlowDependencies, SameSpotsGelSimilarityWorkFlowRegistrar>();

            var loader = DependencyInjector.Container.Resolve<ICreateGelSimilarityExperiment>();
            var gelSimilarityExperiment = loader.CreateNewExperiment(goldStandardFile);
            // A null result means the creator has already reported the problem, so the file is not
            // added to the recent list.
            if (gelSimilarityExperiment == null)
                return;

            var recent = DependencyInjector.Container.Resolve<IFilesMostRecentlyUsed<IRecentGoldStandard>>();
            // Only gold standards that loaded successfully are recorded as recent.
            recent.AddRecentFile(goldStandardFile);

            Workflow.NewSpotCheck(gelSimilarityExperiment);
        }

        public override IFileInfo CreateSpotCheckGoldStandard(IRecentExperiment experiment)
        {
            // A new creator is built for each request and works on the given recent experiment.
            return new SpotCheckGoldStandardCreator(experiment).Create();
        }
    }
}
