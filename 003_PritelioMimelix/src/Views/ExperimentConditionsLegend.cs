/*
 * Presents the conditions of the currently selected experiment design as coloured legend entries.
 * Each entry is a name and a colour, held in an observable collection for binding. A handler
 * registered through SetupExperimentDesignChangesHandler rebuilds the collection when designs
 * change. The constructor also builds it once directly.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using JetBrains.Annotations;
using Pritelio.Atlanta.Extensions;
using Pritelio.Atlanta.MVVM;
using Pritelio.Mimelix.DataProviders;

namespace Pritelio.Mimelix.Views
{
	public class ExperimentConditionsLegend : BindableObject, IColouredItemsLegend
	{
		private readonly IExperimentDesignSelectionDataProvider experimentDesignSelectionDataProvider;
		private readonly ObservableCollection<IColorLegendEntry> entries = new ObservableCollection<IColorLegendEntry>();

		public ExperimentConditionsLegend( [NotNull] IExperimentDesignSelectionDataProvider dataProvider )
		{
			this.experimentDesignSelectionDataProvider = dataProvider;
			SetupExperimentDesignChangesHandler.AddHandler( dataProvider, HandleExperimentDesignsChanged );
			// This call fills the entries immediately, so the legend has content before any change
			// notification arrives.
			HandleExperimentDesignsChanged();
		}

		public ObservableCollection<IColorLegendEntry> Entries
		{
			get
			{
				return entries;
			}
		}

		public string Title
		{
			get
			{
				return "Conditions";
			}
		}

		/// <summary>
		/// Clicks on this legend are deliberately ignored.
		/// </summary>
		public void RecordFutileClick( MouseButton button )
		{
		}

		private void HandleExperimentDesignsChanged()
		{
			// Clearing first means that when there is no design, or the design has no conditions,
			// the legend ends up empty rather than stale.
			entries.Clear();
			if(experimentDesignSelectionDataProvider.CurrentDesign == null || experimentDesignSelectionDataProvider.CurrentDesign.Conditions == null)
				return;
			// Conditions are mapped in their given order; each colour is converted to a WPF Color
			// once, at rebuild time.
			entries.AddRange( experimentDesignSelectionDataProvider.CurrentDesign.Conditions.Select( condition => new ConditionEntry( condition.Name, condition.Color.ToWpfColor() ) ) );
		}

		/// <summary>
		/// Each entry is an immutable snapshot of a condition's name and colour, so later edits to
		/// a condition appear only after the next rebuild.
		/// </summary>
		private class ConditionEntry : IColorLegendEntry, IHasAName
		{
			private readonly Color color;
			private readonly string name;

			public ConditionEntry( string conditionName, Color conditionColor )
			{
				name = conditionName;
				color = conditionColor;
			}

			public string Name
			{
				get
				{
					return name;
				}
			}

			public Color Color
			{
				get
				{
					return color;
				}
			}
		}
	}
}
