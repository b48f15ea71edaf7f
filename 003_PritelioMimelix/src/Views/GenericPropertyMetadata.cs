/*
 * Adapts WPF's untyped property-changed callback to a typed one. It casts the sender to TView and
 * both values to TProperty, with default(TProperty) as the default value.
 */
using System.Windows;

namespace Pritelio.Mimelix.Views
{
	public class GenericPropertyMetadata<TView, TProperty> : PropertyMetadata
		where TView : DependencyObject
	{
		public GenericPropertyMetadata( System.Action<TView, GenericPropertyChangedEventArgs<TProperty>> propertyChangedCallback ) : base( default( TProperty ), ( o, args ) =>
			{
				propertyChangedCallback( ( TView )o, new GenericPropertyChangedEventArgs<TProperty>( ( TProperty )args.OldValue, ( TProperty )args.NewValue ) );
			} )
		{
		}
	}
}
