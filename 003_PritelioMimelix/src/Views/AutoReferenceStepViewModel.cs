/*
 * Tracks one step of the automatic reference process for the screen. Observable inputs for start,
 * success and failure drive the Running, Succeeded and Failed setters. Those setters move the step
 * out of Pending and turn Running off when the step finishes. The postfix status text is taken
 * only after the step has left Pending. Each notice's HasErrors changes are raised again as the
 * step's own HasErrors. An explicit Dispose ends all subscriptions and also disposes the notices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;

namespace Pritelio.Mimelix.Views
{
    public class AutoReferenceStepViewModel: ReactiveObject, IDisposable
    {
        readonly IEnumerable<AutoReferenceNoticeViewModel> notices;
        readonly string prefixMessage;
        readonly List<IDisposable> subscriptions = new List<IDisposable>();
        readonly bool requested;

        bool failed;
        /// <summary>
        /// A new step starts pending with the placeholder status text below, until a started value
        /// of true arrives.
        /// </summary>
        bool pending = true;
        string postfixMessage = "pending...";
        bool running;
        bool succeeded;

        public AutoReferenceStepViewModel(string prefixMessage,
                                          IObservable<string> postfixMessage,
                                          IObservable<bool> started,
                                          IObservable<bool> succeeded,
                                          IObservable<bool> failed,
                                          bool requested,
                                          List<AutoReferenceNoticeViewModel> notices)
        {
            this.requested = requested;
            this.notices = notices;
            this.prefixMessage = prefixMessage;

            subscriptions.Add(started.Subscribe( value => Running = value));
            subscriptions.Add(succeeded.Subscribe( value => Succeeded = value));
            subscriptions.Add(failed.Subscribe( value => Failed = value));

            // Status messages that arrive while the step is still pending are dropped, so the
            // placeholder stays until the step starts running.
            subscriptions.Add(
                postfixMessage.Where(_ => !Pending).Subscribe(
                    msg => PostfixMessage = msg));

            // Each notice's HasErrors change is passed on as a change of this step's HasErrors,
            // which is worked out over all notices each time it is read.
            subscriptions.AddRange(from notice in notices
                                   select notice.ObservableForProperty(vm => vm.HasErrors, false)
                                                .Subscribe(_ => this.RaisePropertyChanged(me => me.HasErrors))
                                  );

        }

        public bool HasBeenRequested
        {
            get { return requested; }
        }

        public IEnumerable<AutoReferenceNoticeViewModel> Notices {
            get {
                return notices;
            }
        }

        public string PrefixMessage {
            get {
                return prefixMessage;
            }
        }

        public string PostfixMessage {
            get {
                return postfixMessage;
            }
            set {
                this.RaiseAndSetIfChanged(me => me.PostfixMessage, ref postfixMessage, value);
            }
        }

        public bool Pending {
            get {
                return pending;
            }
            set {
                this.RaiseAndSetIfChanged(me => me.Pending, ref pending, value);
            }
        }

        public bool Running {
            get {
                return running;
            }
            set {
                // Starting clears Pending; a later false leaves it cleared, so this setter never
                // makes a started step pending again.
                if (value)
                    Pending = false;

                this.RaiseAndSetIfChanged(me => me.Running, ref running, value);
            }
        }

        public bool Succeeded {
            get {
                return succeeded;
            }
            set {
                // Finishing turns Running off first, so Running's change is raised before
                // Succeeded's.
                StopIfFinished(value);
                this.RaiseAndSetIfChanged(me => me.Succeeded, ref succeeded, value);
            }
        }

        public bool Failed {
            get {
                return failed;
            }
            set {
                StopIfFinished(value);
                this.RaiseAndSetIfChanged(me => me.Failed, ref failed, value);
            }
        }

        public bool HasErrors
        {
            // True when any notice is a visible error; with no notices it is false.
            get { return notices.Any(vm => vm.HasErrors); }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        void StopIfFinished(bool finished)
        {
            if (finished)
                Running = false;
        }

        ~AutoReferenceStepViewModel()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The finalizer releases nothing; an explicit Dispose ends this step's subscriptions
            // and then disposes the notices, which this step owns.
            if (!disposing)
                return;

            foreach (var subscription in subscriptions)
                subscription.Dispose();
            foreach (var notice in notices)
                notice.Dispose();
        }
    }
}
