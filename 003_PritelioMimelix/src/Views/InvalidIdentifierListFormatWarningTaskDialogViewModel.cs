/*
 * Builds the warning dialog for a failed identifier-list load. The heading names the feature type
 * and the file, and the message comes from the exception. Errors that editing can fix get an extra
 * Edit in Notepad button.
 */
namespace Pritelio.Mimelix.Views
{
	using System;
	using System.Globalization;
	using System.IO;
	using Properties;

	public sealed class InvalidIdentifierListFormatWarningTaskDialogViewModel : TaskDialogViewModel
	{
		public InvalidIdentifierListFormatWarningTaskDialogViewModel(
			FeatureIdListLoadException loadException,
			IFriendlyNames friendlyNames)
		{
			var friendlyFeatureName = friendlyNames.FriendlyFeatureName;
			Heading =
				String.Format(CultureInfo.CurrentCulture,
					Resources.CannotLoadFeatureIdListFile,
					friendlyFeatureName.Single,
					Path.GetFileName(loadException.FileName));
			Message = loadException.Message;

			// When editing is offered, Edit is button one and Close is button two, so Escape maps
			// to Close.
			if (loadException.OfferEditing)
			{
				Button1Label = Resources.EditInNotepadButtonText;
				Button2Label = Resources.CloseButtonText;
				EscapeButton = TaskDialogButtonIndex.Two;
				return;
			}
			Button1Label = Resources.CloseButtonText;
			EscapeButton = TaskDialogButtonIndex.One;
		}

		/// <summary>
		/// Any result other than the escape button counts as a request. Without editing, Close is
		/// both the only button and the escape button, so this stays false.
		/// </summary>
		public bool RequestedEditInNotepad { get { return Result != EscapeButton; } }
	}
}
