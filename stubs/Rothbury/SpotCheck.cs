/*
 * Stand-in for the host program's spot-check (gel similarity) pieces and product constants, which
 * no part holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CALTADEX.Deprecated;
using Pritelio.Rothbury.Common;

namespace Pritelio.Rothbury.Hornet
{
    public interface IGelSimilarityExperiment
    {
        string Name { get; }
    }

    public interface ICreateGelSimilarityExperiment
    {
        IFileInfo BrowseToExistingArchive();
        IGelSimilarityExperiment CreateNewExperiment(IFileInfo referenceExperiment);
    }

    public class ProgenesisGelSimilarityExperiment : IGelSimilarityExperiment
    {
        public ProgenesisGelSimilarityExperiment(HornetExperiment goldStandard, string name)
        {
            GoldStandard = goldStandard;
            Name = name;
        }

        public HornetExperiment GoldStandard { get; }
        public string Name { get; }
        public SpotCheckPassCriteria PassCriteria { get; set; }
    }

    /// <summary>
    /// The attributes of a gold standard's SpotCheck element.
    /// </summary>
    public class SpotCheckPassCriteria
    {
        public IDictionary<string, string> Values { get; } = new Dictionary<string, string>();

        public static SpotCheckPassCriteria FromSpotCheckNode(XElement spotCheck)
        {
            var criteria = new SpotCheckPassCriteria();
            foreach (var attribute in spotCheck.Attributes()) criteria.Values[attribute.Name.LocalName] = attribute.Value;
            return criteria;
        }
    }

    public class SpotCheckReferenceExperimentLoadException : Exception
    {
        public SpotCheckReferenceExperimentLoadException(string message) : base(message) { }
    }

    public class SpotCheckGoldStandardCreator
    {
        public SpotCheckGoldStandardCreator(IRecentExperiment experiment) { }

        /// <summary>
        /// The stand-in creates no gold standard.
        /// </summary>
        public IFileInfo Create() => null;
    }

    public static class ProgenesisSameSpotsProgram
    {
        // The host's real numbers are in no part.
        public const int ProgenesisSameSpotsProductNumber = 0;
        public const int ProgenesisSameSpotsEmbargoNumber = 0;
    }
}
