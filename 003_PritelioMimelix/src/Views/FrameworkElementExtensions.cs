using System;
using System.Windows;

namespace Pritelio.Mimelix.Views
{
	public static class FrameworkElementExtensions
	{
		public static void OnFirstLoaded( this FrameworkElement @this, Action action )
		{
			RoutedEventHandler oneTimeEventHandler = null;
			oneTimeEventHandler = ( a, b ) =>
			{
				@this.Loaded -= oneTimeEventHandler;
				action();
			};
			@this.Loaded += oneTimeEventHandler;
		}
	}
}
