/*
 * Runs a search action supplied by the caller, either half a second after the search term stops
 * changing or at once when the term is cleared or an immediate search is requested. IsSearching
 * becomes true on each non-empty edit and false once the action returns. The constructor wires all
 * of this as observable streams, with the delay timed on the UI scheduler.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using ReactiveUI;
using ReactiveUI.Xaml;
using CALTADEX.Deprecated;

namespace Pritelio.Mimelix.Views
{
    public class TextSearchViewModel : ReactiveObject
    {
        private bool isSearching;
        private readonly Subject<Unit> performSearchNow = new Subject<Unit>();
        private string searchTerm = string.Empty;

        public TextSearchViewModel(Action performSearch, IProvideSchedulers schedulers, string nameForUsageTracker)
        {
            var changedSearchtext = this.FromPropertyChangedPattern(x => x.SearchTerm);
            changedSearchtext.Subscribe(_ => this.RaisePropertyChanged(me => me.HasSearchTerm));

            var searchNowIfRequested = changedSearchtext.Where(e => string.IsNullOrEmpty(e))
                .ToOfUnit()
                .Merge(performSearchNow);

            // Throttle passes on only the last edit after 0.5 seconds of quiet. For example,
            // typing "a", "ab", "abc" 0.2 seconds apart runs a single search 0.5 seconds after
            // "abc".
            var delayedSearch = changedSearchtext.Where(e => !string.IsNullOrEmpty(e))
                .Do(_ => this.IsSearching = true)
                .Throttle(SearchDelay, schedulers.UiScheduler)
                .ToOfUnit();

            // Each immediate trigger starts a fresh sequence that fires at once and then follows
            // delayed searches. Switch drops the previous sequence, so a throttled search that is
            // still pending is discarded. The outer StartWith lets delayed searches run before any
            // immediate trigger has happened.
            searchNowIfRequested.Select(i => delayedSearch.StartWith(i))
                .StartWith(delayedSearch)
                .Switch()
                .Subscribe(_ =>
                {
                    performSearch();
                    IsSearching = false;
                });
        }

        public static TimeSpan SearchDelay
        {
            get
            {
                return TimeSpan.FromSeconds(0.5);
            }
        }

        public string SearchTerm
        {
            get
            {
                return searchTerm;
            }
            set
            {
                this.RaiseAndSetIfChanged(me => me.SearchTerm, ref searchTerm, value);
            }
        }

        public ICommand PerformSearchNowCommand
        {
            get
            {
                // Builds a new command that can always execute each time this property is read.
                return ReactiveCommand.Create(_ => true, _ => PerformSearchNow());
            }
        }

        public bool HasSearchTerm
        {
            get
            {
                return !string.IsNullOrEmpty(SearchTerm);
            }
        }

        public bool IsSearching
        {
            get
            {
                return isSearching;
            }
            set
            {
                this.RaiseAndSetIfChanged(me => me.IsSearching, ref isSearching, value);
            }
        }

        public void PerformSearchNow()
        {
            performSearchNow.OnNext(Unit.Default);
        }

        public bool MatchesFilter(string text)
        {
            return !HasSearchTerm || text.MatchesSearchBoxFilter(SearchTerm);
        }
    }
}
