/*
 * Mirrors one notice of an automatic reference step for the screen: a visibility stream drives
 * IsVisible and a message stream drives Message, and both subscriptions are kept so that Dispose
 * can end them. HasErrors combines the fixed notice type with visibility, so a change to it is
 * raised whenever visibility is set.
 */
using System;
using System.Collections.Generic;
using ReactiveUI;

namespace Pritelio.Mimelix.Views
{
    public class AutoReferenceNoticeViewModel: ReactiveObject, IDisposable
    {
        readonly NoticeType noticeType;
        readonly IList<IDisposable> subscriptions = new List<IDisposable>();

        bool isVisible;
        string message;

        public AutoReferenceNoticeViewModel(NoticeType noticeType,
                                            IObservable<bool> visibilityChanges,
                                            IObservable<string> messages)
        {
            this.noticeType = noticeType;
            subscriptions.Add(visibilityChanges.Subscribe(b => IsVisible = b));
            subscriptions.Add(
                messages.Subscribe(
                    p =>
                        {
                            // Messages that arrive while the notice is hidden are dropped and not
                            // replayed when it becomes visible, so Message keeps the last text
                            // received while visible.
                            if (IsVisible)
                                Message = p;
                        }));
        }

        public bool IsVisible { 
            get {
                return isVisible;
            }
            private set
            {
                this.RaiseAndSetIfChanged(me => me.IsVisible, ref isVisible, value);
                // HasErrors depends on IsVisible, so its change is raised on every set, even when
                // the visibility value did not change.
                this.RaisePropertyChanged(me => me.HasErrors);
            }
        }

        public string Message {
            get {
                return message;
            }
            private set {
                this.RaiseAndSetIfChanged(me => me.Message, ref message, value);
            }
        }

        public NoticeType NoticeType {
            get {
                return noticeType;
            }
        }

        public bool HasErrors
        {
            get { return noticeType == NoticeType.ERROR && IsVisible; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~AutoReferenceNoticeViewModel()
        {
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            foreach (var subscription in subscriptions)
                subscription.Dispose();
        }
    }

}
