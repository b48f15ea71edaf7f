/*
 * Checks that an import file exists on disk. If it does not, shows an error dialog with a single
 * Close button and reports failure. Callers stop their import when it returns false.
 */
namespace Pritelio.Mimelix.Views
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.Windows.Media;
	using Pritelio.Mimelix.Properties;

	public static class ImportFileNameValidator
	{
		public static bool ValidateImportFileName(string fileName, IShowTaskDialogs taskDialogShower)
		{
			if (!File.Exists(fileName))
			{
				// The heading names only the file, while the message shows the full path as
				// entered.
				var errorDialogViewModel = new TaskDialogViewModel
				{
					Heading =
						String.Format(
							CultureInfo.CurrentCulture,
							Resources.FeatureIdListFileNotFoundHeading,
							Path.GetFileName(fileName)),
					Message = String.Format(CultureInfo.CurrentCulture,
						Resources.FeatureIdListFileNotFoundMessage,
						fileName),
					Icon = System.Drawing.SystemIcons.Error.ToImageSource(),
					EscapeButton = TaskDialogButtonIndex.One,
					DefaultButton = TaskDialogButtonIndex.One,
					Button1Label = Resources.CloseButtonText
				};
				taskDialogShower.ShowDialog(errorDialogViewModel);
				return false;
			}
			return true;
		}
	}
}
