using System;
using CALTADEX.Deprecated;

namespace Pritelio.Mimelix.Views
{
	public static class GenericEventHandlerExtensions
	{
		/// <summary>
		/// Raises using the specified item
		/// </summary>
		/// <typeparam name="T">Useful T's specified for the native GenericEventHandler</typeparam>
		/// <param name="eventHandler">The eventhandler to raise</param>
		/// <param name="sender">The sender</param>
		/// <param name="item">The item to give to the event args</param>
		public static void Raise<T>( this EventHandler<GenericEventArgs<T>> eventHandler, object sender, T item )
		{
			if(eventHandler != null)
			{
				eventHandler( sender, new GenericEventArgs<T>( item ) );
			}
		}
	}
}
