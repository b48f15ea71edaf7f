/*
 * Calls the handler once for every notification from any of the provider's three change streams.
 * The subscription is not returned, so the caller cannot end it.
 */
using System;
using System.Reactive.Linq;
using Pritelio.Mimelix.DataProviders;

namespace Pritelio.Mimelix.Views
{
    public static class SetupExperimentDesignChangesHandler
    {
        public static void AddHandler(IExperimentDesignSelectionDataProvider dataProvider, Action handler)
        {
            Observable.Merge(dataProvider.CurrentExperimentDesignChanged, dataProvider.ExperimentDesignsChanged, dataProvider.ClassesChanged).Subscribe(_ => handler());
        }
    }
}
