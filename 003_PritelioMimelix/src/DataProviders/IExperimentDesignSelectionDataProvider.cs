/*
 * Exposes the experiment designs and the settable current design, with Unit-valued observables
 * that signal, without data, changes to the current design, the design list or the classes.
 */
using System;
using System.Collections.Generic;

namespace Pritelio.Mimelix.DataProviders
{
    public interface IExperimentDesignSelectionDataProvider
    {
        IObservable<System.Reactive.Unit> CurrentExperimentDesignChanged { get; }
        IObservable<System.Reactive.Unit> ExperimentDesignsChanged { get; }
        IObservable<System.Reactive.Unit> ClassesChanged { get; }
        int ExperimentDesignsCount { get; }
        IEnumerable<ISelectableExperimentDesign> ExperimentDesigns { get; }
        ISelectableExperimentDesign CurrentDesign { get; set; }
    }
}
