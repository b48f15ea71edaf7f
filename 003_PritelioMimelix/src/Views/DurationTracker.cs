/*
 * Measures elapsed time with an injected clock. TrackDuration records the start time immediately
 * and passes the elapsed TimeSpan to the callback when the returned IDisposable is disposed.
 */
using System;
using System.Reactive.Disposables;
using CALTADEX.Deprecated;

namespace Pritelio.Mimelix.Views
{
	public class DurationTracker : ITrackDuration
	{
		private readonly IClock clock;

		public DurationTracker( IClock clock )
		{
			this.clock = clock;
		}

		public IDisposable TrackDuration( Action<TimeSpan> doSomethingWithDuration )
		{
			var startedAt = clock.UtcNow;
			return Disposable.Create( () => doSomethingWithDuration.Invoke( clock.UtcNow - startedAt ) );
		}
	}
}
