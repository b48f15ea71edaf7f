/*
 * Base view model for a dialog that tags a set of features by identifier. A derived class gets the
 * user input through GetUserInput and fills FeatureIdentifiers, normally inside OkToAssignTag. The
 * user picks either an existing tag or a new name and color. ImportAsTag then adds that tag to
 * every matching feature that lacks it. The tagOrigin field backs both IsCreatingNewTag and
 * IsUsingExistingTag. Changing UserInput clears FeatureIdentifiers, so identifiers must be loaded
 * again after each input change and before ImportAsTag can tag anything.
 */
namespace Pritelio.Mimelix.Views
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Globalization;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Windows.Forms;
	using System.Windows.Input;
	using System.Windows.Media;
	using Pritelio.Atlanta.Extensions;
	using Pritelio.Atlanta.MVVM;
	using Pritelio.Mimelix.DataProviders;
	using Pritelio.Mimelix.Properties;
	using Brush = System.Windows.Media.Brush;
	using Color = System.Drawing.Color;

	public abstract class ImportAsTagViewModel<T, TTaggableFeature> : BindableObject, IImportAsTagViewModel
		where TTaggableFeature : ITaggable
	{
		/// <summary>
		/// What are the tag's feature IDs?
		/// </summary>
		public IList<T> FeatureIdentifiers { get; protected set; }
		protected IShowTaskDialogs TaskDialogShower { get { return taskDialogShower; } }

		private readonly ICustomCategoryCollection categories;
		private readonly ICustomCategoryFactory customCategoryFactory;
		private readonly IFriendlyNames friendlyNames;
		private readonly IGetIdentifiers<T, TTaggableFeature> getIdentifier;
		private readonly IEnumerable<TTaggableFeature> taggableFeatures;
		private readonly IShowTaskDialogs taskDialogShower;
		/// <summary>
		/// Created on first use and then reused, so reopening it starts from the last chosen color.
		/// </summary>
		private ColorDialog colorDialog;
		private string importFileName;
		private Color newTagColor;
		private string newTagName = String.Empty;
		private ExistingTagItemViewModel selectedExistingTagItem;
		/// <summary>
		/// CreateNew is the enum's first member, so a new tag is the default until the user
		/// switches.
		/// </summary>
		private AssignedTagOrigin tagOrigin;

		protected ImportAsTagViewModel(
			ICustomCategoryCollection categories,
			IEnumerable<TTaggableFeature> taggableFeatures,
			IFriendlyNames friendlyNames,
			IGetIdentifiers<T, TTaggableFeature> getIdentifier,
			ICustomCategoryFactory customCategoryFactory,
			IShowTaskDialogs taskDialogShower)
		{
			this.categories = categories;
			this.taggableFeatures = taggableFeatures;
			this.friendlyNames = friendlyNames;
			this.getIdentifier = getIdentifier;
			this.customCategoryFactory = customCategoryFactory;
			this.taskDialogShower = taskDialogShower;

			// This is a snapshot taken once; categories added later do not show up in this list.
			ExistingTags = categories.Select(tag => new ExistingTagItemViewModel(this, tag)).ToList();
			newTagColor = NiceColors.GetDefaultNewTagColor(categories);
			// Preselects the first tag, so switching to "use existing" starts with a valid
			// selection.
			if (HasExistingTags)
				SelectedExistingTagItem = ExistingTags.First();
		}

		#region Abstract members

		protected abstract string WhatFileFormatHeader { get; }
		protected abstract string ValidFeatureIDFileDescription { get; }
		public abstract string InstructionalText { get; }
		public abstract string FurtherInstructionalTextPrompt { get; }
		public abstract string UserInputPrompt { get; }
		public abstract string NoFeaturesTaggedSuggestionText { get; }

		/// <summary>
		/// Lets a derived class validate the input and load FeatureIdentifiers; returning false
		/// stops the assignment.
		/// </summary>
		public abstract bool OkToAssignTag();
		/// <summary>
		/// A null or blank result is ignored by SetUserInput, so returning nothing keeps the
		/// current input.
		/// </summary>
		protected abstract string GetUserInput();

		#endregion

		#region Properties

		#region UserInput

		public string UserInput
		{
			get { return importFileName; }
			set
			{
				if (value == importFileName)
					return;

				importFileName = value;
				// Drops identifiers loaded from the previous input, so a stale list cannot be
				// applied to the new one.
				FeatureIdentifiers = null;
				RaisePropertyChanged(() => UserInput);
				// IsReadyToImport is computed from the same field, so bindings to it must be told
				// to refresh.
				RaisePropertyChanged(() => IsReadyToImport);
			}
		}
		#endregion

		#region UserInputCommand

		public ICommand UserInputCommand
		{
			// Each read builds a new RelayCommand; the command holds no state of its own.
			get { return new RelayCommand(param => SetUserInput()); }
		}
		#endregion

		#region SelectTagInstructionalText

		public string SelectTagInstructionalText
		{
			get
			{
				// The wording offers the "use existing" option only when there is at least one tag
				// to choose from.
				var text = HasExistingTags
					? Resources.AssignTagByCreatingOrUsingExisting
					: Resources.AssignTagByCreatingOnly;
				return string.Format(CultureInfo.CurrentCulture, text, FriendlyNames.FriendlyFeatureName.Plural);
			}
		}
		#endregion

		#region IsCreatingNewTag

		public bool IsCreatingNewTag
		{
			get { return tagOrigin == AssignedTagOrigin.CreateNew; }
			set
			{
				// IsCreatingNewTag and IsUsingExistingTag are opposite views of tagOrigin. Each
				// setter therefore raises both properties, plus the brush, which depends on the
				// mode.
				if (IsCreatingNewTag == value)
					return;

				tagOrigin = value ? AssignedTagOrigin.CreateNew : AssignedTagOrigin.UseExisting;
				RaisePropertyChanged(() => IsCreatingNewTag);
				RaisePropertyChanged(() => IsUsingExistingTag);
				RaisePropertyChanged(() => NewTagColorBrush);
			}
		}
		#endregion

		#region SelectNewTagColor

		public ICommand SelectNewTagColor
		{
			get { return new RelayCommand(param => ShowColorDialog()); }
		}
		#endregion

		#region NewTagColorBrush

		public Brush NewTagColorBrush
		{
			get
			{
				var color = newTagColor.ToWpfColor();
				// Outside create-new mode the swatch is greyed: saturation drops to 0 and
				// brightness rises by 1.5. This shows the color will not be used.
				if (!IsCreatingNewTag)
					color = color.SetSaturation(0).MultiplyBrightness(1.5);
				return new SolidColorBrush(color);
			}
		}
		#endregion

		#region NewTagName

		public string NewTagName
		{
			get { return newTagName; }
			set
			{
				if (NewTagName == value)
					return;

				newTagName = value;
				RaisePropertyChanged(() => NewTagName);
			}
		}
		#endregion

		#region IsUsingExistingTag

		public bool IsUsingExistingTag
		{
			get { return tagOrigin == AssignedTagOrigin.UseExisting; }
			set
			{
				if (IsUsingExistingTag == value)
					return;

				tagOrigin = value ? AssignedTagOrigin.UseExisting : AssignedTagOrigin.CreateNew;
				RaisePropertyChanged(() => IsUsingExistingTag);
				RaisePropertyChanged(() => IsCreatingNewTag);
				RaisePropertyChanged(() => NewTagColorBrush);
			}
		}
		#endregion

		#region HasExistingTags

		public bool HasExistingTags
		{
			get { return !ExistingTags.IsNullOrEmpty(); }
		}
		#endregion

		public IEnumerable<ExistingTagItemViewModel> ExistingTags { get; private set; }

		#region SelectedExistingTagItem

		public ExistingTagItemViewModel SelectedExistingTagItem
		{
			get { return selectedExistingTagItem; }
			set
			{
				if (SelectedExistingTagItem == value)
					return;

				selectedExistingTagItem = value;
				RaisePropertyChanged(() => SelectedExistingTagItem);
			}
		}
		#endregion

		#region Owner

		/// <summary>
		/// Needed to assign the owner to a modal child dialog.
		/// </summary>
		public System.Windows.Window Owner { get; set; }
		#endregion

		public FriendlyName FriendlyFeatureName { get { return friendlyNames.FriendlyFeatureName; } }

		public IFriendlyNames FriendlyNames { get { return friendlyNames; } }

		#region IsReadyToImport

		/// <summary>
		/// This only checks that the text is non-empty; whether the file exists is checked later in
		/// OkToAssignTag.
		/// </summary>
		public bool IsReadyToImport { get { return !String.IsNullOrEmpty(importFileName); } }
		#endregion

		#region FurtherInstructionalTextCommand

		public ICommand FurtherInstructionalTextCommand
		{
			get
			{
				return new RelayCommand(
					param => ShowFileFormatAssistance());
			}
		}
		#endregion

		#endregion

		/// <summary>
		/// The tag is resolved, and a new one created if needed, even when there are no
		/// identifiers. In that case it is returned without being added to categories, and
		/// TaggedCount keeps its previous value.
		/// </summary>
		public ICustomCategory ImportAsTag()
		{
			var tagToAssign = FindOrCreateTagToAssign();
			if (!FeatureIdentifiers.IsNullOrEmpty())
			{
				if (!categories.Contains(tagToAssign))
					categories.Add(tagToAssign);

				// Example: with identifiers {A, B}, feature A untagged, B already tagged and C not
				// listed, only A's collection is chosen, giving TaggedCount 1. ToList fixes the
				// selection before any Add, because adding the tag changes
				// ContainsMatchingCategory.
				var collectionsToTag =
					taggableFeatures.Where(
						feature =>
							FeatureIdentifiers.Contains(getIdentifier.GetIdentifier(feature)) &&
							!feature.Categories.ContainsMatchingCategory(tagToAssign))
						.Select(feature => feature.Categories)
						.ToList();

				TaggedCount = collectionsToTag.Count();
				foreach (var categoryCollection in collectionsToTag)
					categoryCollection.Add(tagToAssign);
			}
			return tagToAssign;
		}

		public long TaggedCount { get; protected set; }

		private void SetUserInput()
		{
			var userInput = GetUserInput();
			// A blank result, for example from a cancelled file dialog, leaves the current input
			// unchanged.
			if (!String.IsNullOrWhiteSpace(userInput))
				UserInput = userInput;
		}

		private void ShowColorDialog()
		{
			if (colorDialog == null)
				colorDialog = new ColorDialog {Color = newTagColor};

			// NewTagColorBrush is raised only when OK was pressed and the color actually changed.
			if (colorDialog.ShowDialog() == DialogResult.OK && newTagColor != colorDialog.Color)
			{
				newTagColor = colorDialog.Color;
				RaisePropertyChanged(() => NewTagColorBrush);
			}
		}

		/// <summary>
		/// Shows a close-only dialog containing instructions on how to build a compatible
		/// FeatureID list file.
		/// </summary>
		private void ShowFileFormatAssistance()
		{
			// A single Close button acts as both the default and the escape button.
			var infoDialog = new TaskDialogViewModel
			{
				Heading = WhatFileFormatHeader,
				Message = ValidFeatureIDFileDescription,
				Icon = SystemIcons.Information.ToImageSource(),
				EscapeButton = TaskDialogButtonIndex.One,
				DefaultButton = TaskDialogButtonIndex.One,
				Button1Label = Resources.CloseButtonText
			};
			TaskDialogShower.ShowDialog(infoDialog);
		}

		/// <summary>
		/// Creates a new tag to assign, or uses an existing one.
		/// </summary>
		private ICustomCategory FindOrCreateTagToAssign()
		{
			// Both branches are evaluated on every call, so each call in create-new mode builds
			// another tag object. It uses the collection's ImageStyle so the new tag matches the
			// existing ones.
			return IsUsingExistingTag
				? SelectedExistingTagItem.Tag
				: customCategoryFactory.Create(NewTagName, newTagColor, categories.ImageStyle);
		}

		private enum AssignedTagOrigin
		{
			CreateNew,
			UseExisting
		}
	}
}
