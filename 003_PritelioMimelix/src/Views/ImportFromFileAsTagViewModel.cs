/*
 * Import view model whose input is a file chosen through an open-file dialog. OkToAssignTag first
 * checks that the file exists, then reads identifiers through the abstract Read. Every load
 * failure is turned into a FeatureIdListLoadException and shown as a warning dialog, which may
 * offer to open the file in Notepad. On success FeatureIdentifiers is filled, ready for the base
 * class's ImportAsTag.
 */
namespace Pritelio.Mimelix.Views
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Globalization;
	using System.IO;
	using Pritelio.Atlanta.Extensions;
	using Pritelio.Mimelix.DataProviders;
	using Pritelio.Mimelix.Properties;

	public abstract class ImportFromFileAsTagViewModel<T, TTaggableFeature> : ImportAsTagViewModel<T, TTaggableFeature>
		where TTaggableFeature : ITaggable
	{
		protected ImportFromFileAsTagViewModel(
			ICustomCategoryCollection categories,
			IEnumerable<TTaggableFeature> taggableFeatures,
			IFriendlyNames friendlyNames,
			IGetIdentifiers<T, TTaggableFeature> getIdentifier,
			ICustomCategoryFactory customCategoryFactory,
			IShowTaskDialogs taskDialogShower,
			IOpenFileDialogService openFileDialogService)
			: base(categories, taggableFeatures, friendlyNames, getIdentifier, customCategoryFactory, taskDialogShower)
		{
			this.openFileDialogService = openFileDialogService;
		}

		#region Overrides

		public override string FurtherInstructionalTextPrompt
		{
			get { return Resources.WhatFormatShouldMyFileBeIn; }
		}

		public override string UserInputPrompt
		{
			get { return Resources.BrowsePrompt; }
		}

		public override string NoFeaturesTaggedSuggestionText
		{
			get { return "Please check the file is in the correct format."; }
		}

		public override bool OkToAssignTag()
		{
			if (!ImportFileNameValidator.ValidateImportFileName(UserInput, TaskDialogShower))
				return false;

			// Load failures end in false after the warning. That includes the case where the user
			// opened the file in Notepad: the import must be retried once the file is edited.
			try
			{
				LoadIdentifierList(UserInput);
			}
			catch (FeatureIdListLoadException exception)
			{
				var warningViewModel = new InvalidIdentifierListFormatWarningTaskDialogViewModel(exception, FriendlyNames);
				TaskDialogShower.ShowDialog(warningViewModel);
				if (warningViewModel.RequestedEditInNotepad)
				{
					Process.Start(
						Resources.NotepadExe,
						String.Format(CultureInfo.InvariantCulture, "\"{0}\"", UserInput));
				}
				return false;
			}
			return true;
		}

		protected override string GetUserInput()
		{
			return ShowFileOpenDialog();
		}
		#endregion

		#region Implementation

		private void LoadIdentifierList(string fileName)
		{
			var identifierList = new List<T>();
			try
			{
				// FileShare.ReadWrite allows reading a file that another program still has open
				// for writing.
				using (var fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				using (var reader = new StreamReader(fileStream))
					identifierList.AddRange(Read(reader));
			}
			catch (UnauthorizedAccessException accessException)
			{
				throw new FeatureIdListLoadException(
					String.Format(CultureInfo.CurrentCulture,
						Resources.UnauthorizedAccessToFeatureIdListFile,
						fileName),
					fileName,
					accessException);
			}
			catch (FormatException formatException)
			{
				throw new FeatureIdListLoadException(FormatExceptionMessage, fileName, formatException)
				{
					OfferEditing = true
				};
			}
			catch (Exception exception)
			{
				throw new FeatureIdListLoadException(exception.Message, fileName, exception);
			}

			// A readable file with no identifiers counts as a failure, so nothing is ever imported
			// from an empty list.
			if (identifierList.IsNullOrEmpty())
			{
				throw new FeatureIdListLoadException(EmptyListMessage, fileName)
				{
					OfferEditing = true
				};
			}
			// FeatureIdentifiers is assigned only after a complete, non-empty read; a failed load
			// never replaces it.
			FeatureIdentifiers = identifierList;
		}

		/// <summary>
		/// Derived classes parse one identifier list from the reader. A FormatException they throw
		/// becomes an editable load error using FormatExceptionMessage.
		/// </summary>
		protected abstract IEnumerable<T> Read(StreamReader reader);

		protected abstract string FormatExceptionMessage { get; }
		protected abstract string EmptyListMessage { get; }

		private string ShowFileOpenDialog()
		{
			var friendlyFeatureName = FriendlyNames.FriendlyFeatureName;
			var filter = String.Format(CultureInfo.CurrentCulture, Resources.FeatureIDFileFilter, friendlyFeatureName.Title);
			openFileDialogService.SetupFilter(filter);

			// ShowDialog returns a nullable bool, so a cancel or null result falls through and
			// returns the current input unchanged.
			if (openFileDialogService.ShowDialog() == true)
				return openFileDialogService.SelectedFile.FullName;

			return UserInput;
		}

		private readonly IOpenFileDialogService openFileDialogService;
		#endregion
	}
}
