/*
 * View model for merging several tags into one. It exposes the tags being merged, a name for the
 * merged tag and a color. The name is prefilled only when all merged tags share a name. Merging is
 * allowed once the name is non-empty. The color dialog and its command are created lazily and
 * reused.
 */
namespace Pritelio.Mimelix.Views
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Windows.Forms;
	using System.Windows.Input;
	using System.Windows.Media;
	using Pritelio.Atlanta.Extensions;
	using Pritelio.Atlanta.MVVM;
	using Pritelio.Mimelix.DataProviders;
	using Brush = System.Windows.Media.Brush;
	using Color = System.Drawing.Color;

	public class MergeTagsViewModel : BindableObject
	{
		public MergeTagsViewModel(
			IEnumerable<ICustomCategory> tagsToMerge,
			IFriendlyNames friendlyNames,
			Color preferredColor)
		{
			newTagColor = preferredColor;
			PluralFeature = friendlyNames.FriendlyFeatureName.Plural;
			ExistingTags = tagsToMerge.Select(tag => new ExistingTagItemViewModel(this, tag)).ToList();
			// The dialog is built on first use, starting from whatever color is current at that
			// moment.
			colorDialog = new Lazy<ColorDialog>(() => new ColorDialog {Color = newTagColor});
			// Being lazy, the same command instance is returned on every read.
			selectNewTagColor = new Lazy<RelayCommand>(() => new RelayCommand(param => ShowColorDialog()));

			// tagsToMerge must hold at least one tag, because First throws on an empty sequence.
			var firstName = ExistingTags.First().TagName;
			// Example: "Red" and "Red" prefill "Red". "Red" and "Blue" leave the name null, so
			// CanMergeTags is false until the user types one.
			if (ExistingTags.All(t => t.TagName == firstName))
				NewTagName = firstName;
		}

		public ICommand SelectNewTagColor
		{
			get { return selectNewTagColor.Value; }
		}

		public List<ExistingTagItemViewModel> ExistingTags { get; private set; }
		public string PluralFeature { get; private set; }
		private readonly Lazy<ColorDialog> colorDialog;
		private readonly Lazy<RelayCommand> selectNewTagColor;
		private Color newTagColor;
		private string newTagName;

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
				// CanMergeTags is computed from the name, so it is refreshed with it.
				RaisePropertyChanged(() => CanMergeTags);
			}
		}
		#endregion

		#region NewTagColorBrush

		public Brush NewTagColorBrush
		{
			get { return new SolidColorBrush(newTagColor.ToWpfColor()); }
		}
		#endregion

		public bool CanMergeTags
		{
			get { return !String.IsNullOrEmpty(newTagName); }
		}

		public Color NewTagColor
		{
			get { return newTagColor; }
			set
			{
				if (newTagColor != value)
				{
					newTagColor = value;
					RaisePropertyChanged(() => NewTagColor);
					RaisePropertyChanged(() => NewTagColorBrush);
				}
			}
		}

		private void ShowColorDialog()
		{
			// Going through the NewTagColor setter raises change events only when the chosen color
			// differs.
			if (colorDialog.Value.ShowDialog() == DialogResult.OK)
				NewTagColor = colorDialog.Value.Color;
		}
	}
}
