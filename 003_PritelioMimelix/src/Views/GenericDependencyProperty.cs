/*
 * Shortens dependency property registration by taking the owner and value types as type
 * parameters. The default value is always default(TProperty).
 */
using System.Windows;

namespace Pritelio.Mimelix.Views
{
	public static class GenericDependencyProperty
	{
		public static DependencyProperty Register<TView, TProperty>( string name )
		{
			// For example, Register<MyView,int>("Count") registers an int property on MyView with
			// default 0.
			return DependencyProperty.Register( name, typeof( TProperty ), typeof( TView ), new PropertyMetadata( default( TProperty ) ) );
		}

		public static DependencyProperty Register<TView, TProperty>( string name, System.Action<TView, GenericPropertyChangedEventArgs<TProperty>> propertyChangedCallback ) where TView : DependencyObject
		{
			// The typed callback is wrapped by GenericPropertyMetadata, which casts the sender and
			// values before calling it.
			return DependencyProperty.Register( name, typeof( TProperty ), typeof( TView ), new GenericPropertyMetadata<TView, TProperty>( propertyChangedCallback ) );
		}
	}
}
