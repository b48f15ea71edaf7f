/*
 * Routed event arguments that carry one typed value, set at construction and read-only afterwards.
 */
using System.Windows;

namespace Pritelio.Mimelix.Views
{
	public class GenericRoutedEventArgs<T> : RoutedEventArgs
	{
		public GenericRoutedEventArgs( RoutedEvent routedEvent, T newValue ) : base( routedEvent )
		{
			NewValue = newValue;
		}

		public T NewValue { get; private set; }
	}
}
