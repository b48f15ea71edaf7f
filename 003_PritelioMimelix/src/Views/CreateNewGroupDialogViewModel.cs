/*
 * Backs a dialog that names a new experiment design, fills in its layout and publishes it once
 * through an observable. The user picks one of three sources: an empty layout, a copy of an
 * existing design of the same runtime type, or sample metadata imported from a file and grouped by
 * a chosen key. Property-change streams for the name, grouping and source decide when Create is
 * enabled. Create writes the name and layout into the design passed in, emits it and completes the
 * stream, while Cancel completes the stream without emitting. The suggested name follows the
 * selected grouping and is kept unique among the existing designs, but a name the user has edited
 * is kept.
 */
using Pritelio.Atlanta;
using Pritelio.Atlanta.Extensions;
using Pritelio.Mimelix.DataProviders;
using Pritelio.Mimelix.Properties;
using ReactiveUI;
using ReactiveUI.Xaml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using TL;

namespace Pritelio.Mimelix.Views
{
	public class CreateNewGroupDialogViewModel : ReactiveObject
	{
		readonly bool allowImport;
		readonly ReactiveCommand browseForImportPathCommand;
		readonly ReactiveCommand cancelCommand;
		readonly ReactiveCommand createCommand;
		/// <summary>
		/// The dialog fills in and emits this instance in place; it never creates a new design.
		/// </summary>
		readonly ISelectableExperimentDesign design;
		readonly IList<ISelectableExperimentDesign> designs;
		readonly IImportSampleMetadataFromFile importSampleMetadata;
		readonly IOpenFileDialogService openFiles;
		/// <summary>
		/// Emits at most one design and then completes. Cancel completes it with no value, so a
		/// subscriber tells create from cancel by whether a value arrived.
		/// </summary>
		readonly Subject<ISelectableExperimentDesign> result = new Subject<ISelectableExperimentDesign>();
		readonly IShowErrorDialog showErrors;

		ISelectableExperimentDesign copyFrom;
		string defaultName;
		IEnumerable<string> groupings;
		bool haveGroups;
		string importPath;
		/// <summary>
		/// Set only after a successful import, and read by SetupNewDesign when the source is
		/// ImportFile.
		/// </summary>
		IImportedSampleMetadata importedData;
		string name;
		NewGroupingSource newGroupingSource;
		string selectedGrouping;

		public CreateNewGroupDialogViewModel(string filter, ISelectableExperimentDesign design, IEnumerable<ISelectableExperimentDesign> designs, IOpenFileDialogService openFiles, IImportSampleMetadataFromFile importSampleMetadata, IShowErrorDialog showErrors)
		{
			this.design = design;
			this.designs = designs.AsList();
			allowImport = design.CanBeImportedFromFile; 
			this.openFiles = openFiles;
			this.importSampleMetadata = importSampleMetadata;
			this.showErrors = showErrors;

			openFiles.SetupFilter(filter);
			openFiles.SetupTitle("Open Experiment Definition");

			var nameIsOk = this.FromPropertyChangedPattern(me => me.Name).Select(HasValue);
			var groupingIsOk = this.FromPropertyChangedPattern(me => me.SelectedGrouping).Select(HasValue);
			var canImport = this.FromPropertyChangedPattern(me => me.NewGroupingSource).Select(source => source == Views.NewGroupingSource.ImportFile);
			// Create needs a non-empty name, plus a chosen grouping when import is selected. For
			// example, Name "Dose", source ImportFile and SelectedGrouping "" give true && (!true
			// || false), which is false.
			var enableCreateCommand = nameIsOk.CombineLatest(canImport)
				.CombineLatest(groupingIsOk)
				.Select(t => new
				{
					NameIsOk = t.Item1,
					ImportSelected = t.Item2,
					GroupingIsOk = t.Item3,
				})
				.Select(x => x.NameIsOk && (!x.ImportSelected || x.GroupingIsOk));

			// IsDefaultName is computed from Name, so its change must be announced by hand
			// whenever Name changes.
			this.ObservableForProperty(me => me.Name).Subscribe(_ => this.RaisePropertyChanged(me => me.IsDefaultName));
			createCommand = new ReactiveCommand(enableCreateCommand);
			createCommand.Subscribe(_ => SetupNewDesign());

			browseForImportPathCommand = new ReactiveCommand(canImport);
			browseForImportPathCommand.Subscribe(_ => BrowseForImportPath());
			cancelCommand = new ReactiveCommand();
			cancelCommand.Subscribe(_ => result.OnCompleted());

			// These assignments run after the commands are built, so the property streams feeding
			// the commands see the initial values.
			CopyFrom = CopyFromList.FirstOrDefault();
			NewGroupingSource = Views.NewGroupingSource.StartWithEmptyLayout;
			ImportPath = string.Empty;
			SelectedGrouping = string.Empty;

			// Before this line, setting SelectedGrouping to empty left Name and the default both
			// at the unique form of "", so the name still counts as default. Here it moves to "New
			// Design", or to "New Design 2" if that name is taken.
			DefaultName = NextUniqueName("New Design");
		}

		public bool IsDefaultName { get { return Name == DefaultName; } }

		string DefaultName
		{
			get { return defaultName; }
			set
			{
				// The old default is compared before it is overwritten, so an untouched name
				// follows the new suggestion while a typed one survives. For example, if Name is
				// "New Design" and the grouping "Dose" is chosen, Name becomes "Dose"; if the user
				// had typed "Trial", it stays "Trial".
				var isDefault = IsDefaultName;
				defaultName = value;
				if (isDefault)
					Name = DefaultName;
			}
		}

		public IEnumerable<string> Groupings
		{
			get { return groupings; }
			private set { this.RaiseAndSetIfChanged(me => me.Groupings, ref groupings, value); }
		}

		public bool HaveGroups
		{
			get { return haveGroups; }
			private set
			{
				this.RaiseAndSetIfChanged(me => me.HaveGroups, ref haveGroups, value);
			}
		}

		public string SelectedGrouping
		{
			get { return selectedGrouping; }
			set
			{
				this.RaiseAndSetIfChanged(me => me.SelectedGrouping, ref selectedGrouping, value);
				// This runs on every assignment, even an unchanged one, and always re-suggests a
				// name built from the grouping key.
				DefaultName = NextUniqueName(selectedGrouping);
			}
		}

		public IEnumerable<ISelectableExperimentDesign> CopyFromList
		{
			get { return designs.Where(d => d.GetType() == design.GetType()); }
		}

		public IObservable<ISelectableExperimentDesign> ExperimentDesign
		{
			get { return result; }
		}

		public NewGroupingSource NewGroupingSource
		{
			get { return newGroupingSource; }
			set { this.RaiseAndSetIfChanged(me => me.NewGroupingSource, ref newGroupingSource, value); }
		}

		public ISelectableExperimentDesign CopyFrom
		{
			get { return copyFrom; }
			set { this.RaiseAndSetIfChanged(me => me.CopyFrom, ref copyFrom, value); }
		}

		public string Name
		{
			get { return name; }
			set { this.RaiseAndSetIfChanged(me => me.Name, ref name, value); }
		}

		public string ImportPath
		{
			get { return importPath; }
			set { this.RaiseAndSetIfChanged(me => me.ImportPath, ref importPath, value); }
		}

		public bool CanCopyLayout { get { return CopyFromList.Any(); } }

		public ICommand CreateCommand { get { return createCommand; } }

		public ICommand CancelCommand
		{
			get { return cancelCommand; }
		}

		public ICommand BrowseForImportPathCommand
		{
			get { return browseForImportPathCommand; }
		}

		public ICommand ResetNameCommand
		{
			// A new command is built on each read. It is always executable and puts back the
			// current suggested name.
			get { return ReactiveCommand.Create(_ => true, _ => Name = DefaultName); }
		}

		public bool AllowImport { get { return allowImport; } }

		static bool HasValue(string text)
		{
			return !string.IsNullOrEmpty(text);
		}

		void BrowseForImportPath()
		{
			// ShowDialog returns a nullable result, so a null result is treated as a cancel, the
			// same as false.
			if (openFiles.ShowDialog() == true)
			{
				var metadata = importSampleMetadata.Import(openFiles.SelectedFile);
				if (metadata != null)
				{
					importedData = metadata;
					ImportPath = openFiles.SelectedFile.NameWithoutExtension;
					// Keeps only the keys under which at least one group holds any samples.
					Groupings = importedData.KeyNames
					.Where(k => importedData.GroupByKey(k).Any(g => g.Value.Any()))
					.ToList();
					HaveGroups = Groupings.Any();
					// This is null when no key qualifies. Assigning it also re-suggests the name.
					SelectedGrouping = Groupings.FirstOrDefault();
				}

			// This runs whenever the file dialog was accepted, including when Import returned
			// null, so HaveGroups may still hold the result of an earlier import.
			if (!HaveGroups)
			showErrors.Show(Resources.NoGroupingsFound, true);  
			}
		}

		string NextUniqueName(string baseName)
		{
			var nameToUse = baseName;
			var iteration = 2;
			// The comparison ignores case under the current culture. For example, with existing
			// designs "New Design" and "new design 2", the loop tries both and returns "New Design
			// 3".
			while (designs.Any(d => d.Name.Equals(nameToUse, StringComparison.CurrentCultureIgnoreCase)))
			{
				nameToUse = string.Format("{0} {1}", baseName, iteration);
				iteration++;
			}
			return nameToUse;
		}

		public void SetupNewDesign()
		{
			// StartWithEmptyLayout has no case below, so with that source the design keeps
			// whatever layout it already has.
			design.Name = Name;
			switch (newGroupingSource)
			{
				case Views.NewGroupingSource.ImportFile:
					GroupExperiment(design, importedData, selectedGrouping);
					break;
				case Views.NewGroupingSource.CopyExistingLayout:
					// copyFrom is null when no design of the same type exists, and then nothing is
					// copied.
					if (copyFrom != null)
						design.CopyLayoutFrom(copyFrom);
					break;
			}
			result.OnNext(design);
			result.OnCompleted();
		}

		static void GroupExperiment(ISelectableExperimentDesign design, IImportedSampleMetadata metadata, string key)
		{
			// Adds one condition for each group under the key, named by the group key as
			// current-culture text and holding that group's samples.
			foreach (var condition in metadata.GroupByKey(key))
			{
				design.NewCondition(string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}", condition.Key), condition.Value);
			}
		}
	}
}
