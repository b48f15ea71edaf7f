using System;
using System.Collections.Generic;
using CALTADEX.Deprecated;
using CALTADEX.Deprecated.SameSpotsClippers;
using Microsoft.Practices.Unity;
using Mono.Options;
using Pritelio.Mimelix.Views;
using Pritelio.Rothbury.Common;
using Pritelio.Rothbury.Hornet;

namespace Pritelio.SameSpots.Launcher
{
    /// <summary>
    /// Builds the container with the launcher's parts and runs the jobs the command line names.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var container = DependencyInjector.Container;
            container.RegisterType<IFeatureAvailability, ProgenesisSameSpotsFeatureAvailability>();
            container.RegisterType<IClippers, NullClippers>();
            container.RegisterType<IExperimentManagerConfiguration, ExperimentManagerConfiguration>();
            container.RegisterType<IShowMissingPluginMessageBoxes, MissingPluginMessageBoxes>();
            // Its members take WPF windows, which do not load here; the stand-in manager never asks for one.
            container.RegisterType<IBrowserForFolderService>(new InjectionFactory(c => null));
            container.RegisterType<IRothburyWindow, RothburyWindow>();
            container.RegisterType<IProgressDialogService, ProgressDialogService>();
            container.RegisterType<IHornetExperimentFactory, HornetExperimentFactory>();
            container.RegisterType<IFilesMostRecentlyUsed<IRecentGoldStandard>, FilesMostRecentlyUsed<IRecentGoldStandard>>(new ContainerControlledLifetimeManager());
            container.RegisterType<IExperimentManager, ProgenesisExperimentManager>(new ContainerControlledLifetimeManager());
            container.RegisterType<ICreateGelSimilarityExperiment, ProgenesisGelSimilarityExperimentCreator>();
            container.RegisterType<ICreateExperimentsBasedOnExistingOnes, ProgenesisBasedOnExistingExperimentCreator>();

            bool reportFeatures = false, help = false;
            var newExperiments = new List<ExperimentSetupType>();
            var goldStandards = new List<string>();
            string basedOn = null, name = "New Experiment";
            var options = new OptionSet
            {
                { "features", "report which features this product offers", v => reportFeatures = v != null },
                { "new=", "create a new experiment of the {SETUP} type (Standard or QualityControl)", v => newExperiments.Add((ExperimentSetupType)Enum.Parse(typeof(ExperimentSetupType), v, true)) },
                { "gel-similarity=", "create a gel-similarity experiment from a gold standard {FILE}", v => goldStandards.Add(v) },
                { "based-on=", "create an experiment from the reference data of an archived experiment {FILE}", v => basedOn = v },
                { "name=", "the {NAME} of the experiment --based-on creates", v => name = v },
                { "h|help", "show this help; other arguments are files to open: experiments, legacy alignment XML or SpotCheck gold standards", v => help = v != null },
            };
            List<string> files;
            try
            {
                files = options.Parse(args);
            }
            catch (Exception e) when (e is OptionException || e is ArgumentException)
            {
                Console.Error.WriteLine(e.Message);
                return 2;
            }
            if (help || args.Length == 0)
            {
                options.WriteOptionDescriptions(Console.Out);
                return 0;
            }
            if (reportFeatures)
            {
                var features = container.Resolve<IFeatureAvailability>();
                foreach (var property in typeof(IFeatureAvailability).GetProperties())
                    Console.WriteLine("{0}: {1}", property.Name, property.GetValue(features));
            }
            var manager = (ProgenesisExperimentManager)container.Resolve<IExperimentManager>();
            foreach (var setupType in newExperiments)
            {
                var experiment = setupType == ExperimentSetupType.QualityControl ? manager.CreateNewQualityControlExperiment() : manager.CreateNewExperiment(setupType);
                Console.WriteLine("New {0} experiment: {1}", setupType, experiment == null ? "cancelled" : experiment.Name);
            }
            foreach (var goldStandard in goldStandards)
            {
                var experiment = container.Resolve<ICreateGelSimilarityExperiment>().CreateNewExperiment(new DiskFileInfo(goldStandard));
                Console.WriteLine("Gel-similarity experiment from {0}: {1}", goldStandard, experiment == null ? "not created" : experiment.Name);
            }
            if (basedOn != null)
            {
                var experiment = container.Resolve<ICreateExperimentsBasedOnExistingOnes>().CreateNewExperiment(name, ExperimentSetupType.Standard, new DiskFileInfo(basedOn));
                Console.WriteLine("Experiment based on {0}: {1}", basedOn, experiment == null ? "not created" : experiment.Name);
            }
            foreach (var file in files)
            {
                var before = manager.Workflow.Current;
                manager.OpenExperimentFile(new DiskFileInfo(file));
                var opened = manager.Workflow.Current == before ? null : manager.Workflow.Current;
                Console.WriteLine("Opened {0}: {1}", file, opened == null ? "nothing" : opened is IGelSimilarityExperiment ? "spot check " + ((IGelSimilarityExperiment)opened).Name : "experiment " + ((Pritelio.Mimelix.DataProviders.IHasAName)opened).Name);
            }
            return 0;
        }
    }
}
