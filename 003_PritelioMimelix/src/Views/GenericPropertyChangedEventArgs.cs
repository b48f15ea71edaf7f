/*
 * An immutable pair of old and new values of one type, passed to the typed property-changed
 * callbacks that GenericPropertyMetadata builds.
 */
namespace Pritelio.Mimelix.Views
{
	public class GenericPropertyChangedEventArgs<TProperty>
	{
		private readonly TProperty oldValue;
		private readonly TProperty newValue;

		public GenericPropertyChangedEventArgs( TProperty oldValue, TProperty newValue )
		{
			this.oldValue = oldValue;
			this.newValue = newValue;
		}

		public TProperty OldValue
		{
			get
			{
				return oldValue;
			}
		}

		public TProperty NewValue
		{
			get
			{
				return newValue;
			}
		}
	}
}
