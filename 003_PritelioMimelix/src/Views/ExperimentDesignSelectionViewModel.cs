/*
 * Exposes the data provider's experiment designs and current design for binding. Setting
 * CurrentExperimentDesign writes through to the provider and raises a notification. When the
 * provider reports a design change, the handler re-raises notifications for all three bound
 * properties and then fires ExperimentDesignsChanged for code-level listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using JetBrains.Annotations;
using Pritelio.Atlanta.Extensions;
using Pritelio.Atlanta.MVVM;
using Pritelio.Mimelix.DataProviders;

namespace Pritelio.Mimelix.Views
{
	public class ExperimentDesignSelectionViewModel : BindableObject
	{
		private readonly IExperimentDesignSelectionDataProvider dataProvider;

		public ExperimentDesignSelectionViewModel( [NotNull] IExperimentDesignSelectionDataProvider dataProvider )
		{
			this.dataProvider = dataProvider;
			SetupExperimentDesignChangesHandler.AddHandler( dataProvider, HandleExperimentDesignsChanged );
		}

		public bool CanChangeExperimentDesign
		{
			get
			{
				// A choice only exists with two or more designs; a count of 0 or 1 gives false.
				return dataProvider.ExperimentDesignsCount > 1;
			}
		}

		public IEnumerable<ISelectableExperimentDesign> ExperimentDesigns
		{
			get
			{
				return dataProvider.ExperimentDesigns;
			}
		}

		public ISelectableExperimentDesign CurrentExperimentDesign
		{
			get
			{
				return dataProvider.CurrentDesign;
			}
			set
			{
				// The comparison is by reference, because operators cannot be defined on
				// interfaces. Assigning the same instance therefore neither writes to the provider
				// nor notifies.
				if(CurrentExperimentDesign == value)
					return;

				dataProvider.CurrentDesign = value;
				RaisePropertyChanged( () => CurrentExperimentDesign );
			}
		}

		public event EventHandler ExperimentDesignsChanged;

		private void HandleExperimentDesignsChanged()
		{
			RaisePropertyChanged( () => CurrentExperimentDesign );
			RaisePropertyChanged( () => ExperimentDesigns );
			RaisePropertyChanged( () => CanChangeExperimentDesign );
			ExperimentDesignsChanged.Raise( this );
		}
	}
}
