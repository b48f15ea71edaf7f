using System.Collections.Generic;

namespace Pritelio.Mimelix.DataProviders
{
    // One experiment may have many ExperimentDesigns. Only one is actually in use for that experiment.
    // The experiment is also capable of having one or more ITaggable classes for some, though not necessarily all designs
    // Each sample may be assigned at least one condition without loss of generality
    // This interface should only be consumed by classes that
    // 1. Need to know all possibilities, including those not in use - e.g. experiment design selection dialog
    // 2. Only need read only access to conditions, not tagged classes - e.g. comparison coordinator
    // Don't use this interface if your class only needs to know the ExperimentDesign in use by an experiment. 
    // Just hang on to a Experiment and use its public API for that as experiment design changes can be applied atomically.
    public interface ISelectableExperimentDesign
    {
        string Name { get; set; }
        IEnumerable<ISelectableExperimentCondition> Conditions { get; }
        bool CanBeImportedFromFile { get; }
        string TypeForUseageTracking { get; }
        void CopyLayoutFrom(ISelectableExperimentDesign copyFrom);
        void NewCondition(string conditionName, IEnumerable<ISampleWithMetaData> samples);
    }
}
