/*
 * Runs an action on the dispatcher's thread: directly if the caller is already on it, otherwise
 * through a synchronous dispatcher call.
 */
namespace Pritelio.Mimelix.Views
{
	using System;
	using System.Windows.Threading;
	using JetBrains.Annotations;

	[UsedImplicitly]
	public class InvokeOnUiThread : IInvokeOnUiThread
	{
		private readonly Dispatcher dispatcher;

		public InvokeOnUiThread(Dispatcher dispatcher)
		{
			this.dispatcher = dispatcher;
		}

		public void Invoke(Action action)
		{
			// Invoking directly when already on the thread skips queuing; dispatcher.Invoke blocks
			// until the action finishes.
			if (dispatcher.CheckAccess())
				action.Invoke();
			else
				dispatcher.Invoke(DispatcherPriority.Normal, action);
		}
	}
}
