/*
 * Stand-in for the host program's experiment model, which no part holds: experiments, their
 * factory, archive reader and legacy loaders, in the plainest form that lets the launcher run.
 * An experiment archive here is a zip holding "experiment.xml" (an Experiment element with Name
 * and SetupType attributes and one Feature element per feature) and, optionally, "details.xml"
 * (the archive's additional details). A legacy alignment file is an XML file whose Feature
 * elements are its features.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;
using CALTADEX.Deprecated;
using Pritelio.Mimelix.DataProviders;
using Pritelio.Mimelix.Models;
using Pritelio.Rothbury.Common;

namespace Pritelio.Rothbury.Hornet
{
    public abstract class RothburyExperiment : IExperiment
    {
        protected RothburyExperiment(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public bool CanBeSaved => false;
        public IDirectoryInfo Directory => null;
        public bool IsReadOnly => true;
        public event EventHandler<GenericEventArgs<IFileInfo>> Saved { add { } remove { } }
        public event EventHandler NameChanged { add { } remove { } }
        public SaveResult Save() => SaveResult.NotSaved;
        public IFileInfo SaveTemporaryExperimentFile(IFileSystemInfo temporaryExperimentFileFolder) => null;
        public void RegisterExperimentObjects() { }
        public void Dispose() { }
    }

    public class CombinedExperiment : RothburyExperiment
    {
        public CombinedExperiment(string name) : base(name) { }
    }

    public class HornetExperiment : CombinedExperiment
    {
        public HornetExperiment(string name, string extension, ExperimentSetupType setupType) : base(name)
        {
            Extension = extension;
            SetupType = setupType;
        }

        public string Extension { get; }
        public ExperimentSetupType SetupType { get; }
        public IList<string> Features { get; } = new List<string>();

        /// <summary>
        /// Takes on the reference experiment's features.
        /// </summary>
        public void ExtractExternalReferenceData(HornetExperiment reference)
        {
            foreach (var feature in reference.Features) Features.Add(feature);
        }

        /// <summary>
        /// Reads an experiment's XML file; one that is not XML fails to load.
        /// </summary>
        internal static HornetExperiment Load(string path, string name)
        {
            XElement root;
            try
            {
                root = XDocument.Load(path).Root;
            }
            catch (System.Xml.XmlException e)
            {
                throw new ExperimentLoadException(e.Message, e);
            }
            var setupType = (string)root.Attribute("SetupType");
            var experiment = new HornetExperiment((string)root.Attribute("Name") ?? name, ".experiment",
                setupType == null ? ExperimentSetupType.Standard : (ExperimentSetupType)Enum.Parse(typeof(ExperimentSetupType), setupType));
            foreach (var feature in root.Descendants("Feature")) experiment.Features.Add((string)feature.Attribute("Id") ?? feature.Value);
            return experiment;
        }
    }

    public interface IHornetExperimentFactory
    {
        IExperiment CreateInstance(string name, ExperimentSetupType setupType);
    }

    public class HornetExperimentFactory : IHornetExperimentFactory
    {
        public IExperiment CreateInstance(string name, ExperimentSetupType setupType) => new HornetExperiment(name, ".experiment", setupType);
    }

    public enum ReplaceFileChoice
    {
        Replace
    }

    public interface IExperimentArchiveReader
    {
        XDocument AdditionalDetails { get; }
        IExperiment Restore(string name, IDirectoryInfo directory, Func<IFileInfo, IDirectoryInfo, ReplaceFileChoice> replace, IProgress progress);
    }

    public class ExperimentArchiveReader : IExperimentArchiveReader
    {
        readonly IFileInfo archive;

        public ExperimentArchiveReader(IFileInfo archive)
        {
            this.archive = archive;
            using (var zip = Open())
            {
                var details = zip.GetEntry("details.xml");
                if (details != null)
                    using (var stream = details.Open()) AdditionalDetails = XDocument.Load(stream);
            }
        }

        public XDocument AdditionalDetails { get; }

        /// <summary>
        /// Extracts the archive into the directory and loads its experiment, or gives null when the
        /// archive holds none.
        /// </summary>
        public IExperiment Restore(string name, IDirectoryInfo directory, Func<IFileInfo, IDirectoryInfo, ReplaceFileChoice> replace, IProgress progress)
        {
            using (var zip = Open())
            {
                foreach (var entry in zip.Entries)
                {
                    var target = directory.CreateChildFileInfo(entry.FullName);
                    if (target.Exists && replace(target, directory) != ReplaceFileChoice.Replace) continue;
                    entry.ExtractToFile(target.FullName, true);
                }
            }
            var experimentFile = directory.CreateChildFileInfo("experiment.xml");
            if (!experimentFile.Exists) return null;
            return HornetExperiment.Load(experimentFile.FullName, Path.GetFileNameWithoutExtension(name));
        }

        ZipArchive Open()
        {
            try
            {
                return new ZipArchive(archive.OpenRead(), ZipArchiveMode.Read);
            }
            catch (InvalidDataException e)
            {
                throw new BrokenExperimentArchiveException(archive.Name + " is not an experiment archive.", e);
            }
        }
    }

    public class LegacyHornetExperimentLoader<TFactory> where TFactory : IHornetExperimentFactory, new()
    {
    }

    public class LegacyExperimentZipEntryReaderFactory
    {
        public LegacyExperimentZipEntryReaderFactory(LegacyHornetExperimentLoader<HornetExperimentFactory> loader)
        {
            Loader = loader;
        }

        public LegacyHornetExperimentLoader<HornetExperimentFactory> Loader { get; }
    }

    public class LegacyAlignmentExperimentLoader<TFactory> where TFactory : IHornetExperimentFactory, new()
    {
        public IExperiment Load(IFileInfo file, IProgress progress) => HornetExperiment.Load(file.FullName, file.NameWithoutExtension);
    }

    public class ExperimentLoadException : Exception
    {
        public ExperimentLoadException(string message, Exception inner) : base(message, inner) { }
    }

    public class BrokenExperimentArchiveException : Exception
    {
        public BrokenExperimentArchiveException(string message, Exception inner) : base(message, inner) { }
    }
}
