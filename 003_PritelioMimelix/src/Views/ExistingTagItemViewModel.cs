using System.ComponentModel;
using System.Windows.Media;
using JetBrains.Annotations;
using Pritelio.Atlanta.Extensions;
using Pritelio.Atlanta.MVVM;
using Pritelio.Mimelix.DataProviders;

namespace Pritelio.Mimelix.Views
{
	public class ExistingTagItemViewModel : BindableObject
	{
		private readonly INotifyPropertyChanged _parentViewModel;

		public ExistingTagItemViewModel( INotifyPropertyChanged parentViewModel, ICustomCategory category )
		{
			Tag = category;
			Pie = category.ImageStyle == CustomCategoryImageStyle.Pie;
			_parentViewModel = parentViewModel;
			_parentViewModel.PropertyChanged += ParentViewModelPropertyChanged;
		}

		public ICustomCategory Tag
		{
			get;
			private set;
		}

		public Brush TagColorBrush
		{
			get
			{
				var tagColor = Tag.Color.ToWpfColor();
				var model = _parentViewModel as IImportAsTagViewModel;
				if(model != null && !model.IsUsingExistingTag)
				{
					// Userintention: Because user selected 'Greyscale Image' we render the color
					// of the <see cref="ICustomCategory"/> in grayscale to indicate
					// which colors will be used if/or not user switches back to existing <see cref="ICustomCategory"/> mode
					tagColor = tagColor.SetSaturation(0).MultiplyBrightness(1.5);
				}
				return new SolidColorBrush( tagColor );
			}
		}

		public bool Pie
		{
			get;
			private set;
		}

		public string TagName
		{
			get
			{
				return Tag.Name;
			}
		}

		private void ParentViewModelPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			if(e.PropertyName == "IsUsingExistingTag")
				RaisePropertyChanged( () => TagColorBrush );
		}
	}
}
