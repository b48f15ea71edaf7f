/*
 * OnFirstLoaded runs an action on the element's first Loaded event only, because the handler
 * unsubscribes itself before running the action. FindVisualParentsOfType lazily walks the visual
 * tree upward and yields ancestors of type T, nearest first, excluding the starting object.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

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

		public static IEnumerable<T> FindVisualParentsOfType<T>( this DependencyObject @this ) where T : DependencyObject
		{
			for( var parent = VisualTreeHelper.GetParent( @this ); parent != null; parent = VisualTreeHelper.GetParent( parent ) )
			{
				var match = parent as T;
				if( match != null ) yield return match;
			}
		}
	}
}
