/*
 * Publishes true when the UI thread has processed no work for 2.5 seconds, and false once it does
 * again. A task pool timer ticks every 0.25 seconds; each tick is timestamped where it is produced
 * and then passed to the UI scheduler. If no tick reaches the UI within the limit, the throttle
 * releases the last delivered tick, and a true stamped with that tick's time is sent. The window
 * holding that tick closes when the next tick reaches the UI, which sends false stamped with the
 * current time.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Pritelio.Mimelix.Views
{
    public class UiBlockedDetector : IUiBlockedDetector
    {
        private readonly IProvideSchedulers schedulers;
        private readonly IObservable<Timestamped<bool>> uiBlocked;
        private bool suspendUiBlockDetection;

        private readonly TimeSpan frequencyToCheckIfUiIsStillBlocked = TimeSpan.FromSeconds(0.25d);
        private readonly TimeSpan timeLimitForBlockedUiBeforeWeAnnounceBlockage = TimeSpan.FromSeconds(2.5);

        public UiBlockedDetector(IProvideSchedulers schedulers)
        {
            this.schedulers = schedulers;
            this.uiBlocked = CreateUiBlockedObservable();
        }

        public IObservable<Timestamped<bool>> UiBlocked
        {
            get
            {
                return this.uiBlocked;
            }
        }

        /// <summary>
        /// The flag is checked only when a blockage is detected, so a blockage found while
        /// suspended reports neither true nor false. Suspensions do not nest: disposing any
        /// returned handle clears the flag.
        /// </summary>
        public IDisposable SuspendUiBlockDetection()
        {
            this.suspendUiBlockDetection = true;

            return Disposable.Create(() => this.suspendUiBlockDetection = false);
        }

        private IObservable<Timestamped<bool>> CreateUiBlockedObservable()
        {
            return Observable.Create((IObserver<Timestamped<bool>> observer) =>
            {
                var producedOnTaskPoolObservedOnUI = Observable.Interval(this.frequencyToCheckIfUiIsStillBlocked, this.schedulers.TaskPoolScheduler)
                    .StartWith(0L)
                    .SubscribeOn(this.schedulers.TaskPoolScheduler)
                    .Timestamp()
                    .ObserveOn(this.schedulers.UiScheduler)
                    .Publish()
                    .RefCount();

                // For example, if the last delivered tick was produced at 10.0 s and the UI
                // freezes until 15.0 s, a true stamped 10.0 s is sent at about 12.5 s, and a false
                // stamped about 15.0 s follows.
                return producedOnTaskPoolObservedOnUI
                    .Throttle(this.timeLimitForBlockedUiBeforeWeAnnounceBlockage, this.schedulers.TaskPoolScheduler) // If we don't get a UI Push within the time limit, the UI is considered blocked.
                    .Window(() => producedOnTaskPoolObservedOnUI)
                    .Subscribe(window =>
                    {
                        window.Subscribe(n =>
                        {
                            if (!this.suspendUiBlockDetection) // Outside of our suspension of blockade detection, push "Blocked" notifications.
                            {
                                observer.OnNext(new Timestamped<bool>(true, n.Timestamp));
                                window.Subscribe(__ => { }, () => observer.OnNext(new Timestamped<bool>(false, this.schedulers.TaskPoolScheduler.Now)));
                            }
                        });
                    });
            }).Publish().RefCount();
        }
    }
}
