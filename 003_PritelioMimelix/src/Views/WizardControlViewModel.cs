/*
 * Drives a wizard: CurrentPage is the shown page, a history list of earlier pages backs MoveBack,
 * and MoveToNext pushes the current page then follows its NextPage. Command availability comes
 * from Rx streams over CurrentPage: back needs history, next follows the page's CanMoveToNextPage,
 * and Finish needs that plus IsLastPage. Cancel is created with no condition, so it is always
 * enabled, and neither Finish nor Cancel has a handler here.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Xaml;

namespace Pritelio.Mimelix.Views
{
    public sealed class WizardControlViewModel : ReactiveObject
    {
        private readonly ReactiveCommand cancel;
        private readonly ReactiveCommand finish;
        private readonly ReactiveCommand moveBack;
        private readonly ReactiveCommand moveToNext;
        private readonly ReactiveCollection<IWizardPageViewModel> previousPages;
        private IWizardPageViewModel currentPage;

        public WizardControlViewModel()
        {
            previousPages = new ReactiveCollection<IWizardPageViewModel>();
            // CollectionCountChanged fires only on change, so StartWith(false) disables back
            // before any page is pushed.
            var canMoveBack = previousPages.CollectionCountChanged.Select(count => count > 0).StartWith(false);
            var notNullCurrentPage = this.WhenAny(me => me.CurrentPage, change => change.Value).Where(page => null != page);
            var lastPage = notNullCurrentPage.Select(page => page.IsLastPage);
            // IsAtLastPage is computed, so its change notice is raised by hand whenever a non-null
            // page arrives.
            notNullCurrentPage.Subscribe(_ => this.RaisePropertyChanged(me => me.IsAtLastPage));
            // Switch keeps only the newest page's CanMoveToNextPage stream, and StartWith supplies
            // that page's current value at once.
            var canMoveToNextPage = notNullCurrentPage
                .Select(page => Observable2.FromPropertyChangedPattern(page, p => p.CanMoveToNextPage).StartWith(page.CanMoveToNextPage)).Switch();
            cancel = new ReactiveCommand(null);

            // CombineLatest waits for both streams; e.g. last true and can-move false keeps Finish
            // disabled.
            var canFinishChanges = lastPage.CombineLatest(canMoveToNextPage, (last, canFinish) => last && canFinish);

            finish = new ReactiveCommand(canFinishChanges);
            moveToNext = new ReactiveCommand(canMoveToNextPage);
            moveToNext.Subscribe(_ =>
                                     {
                                         previousPages.Add(CurrentPage);
                                         CurrentPage = CurrentPage.NextPage;
                                     });
            moveBack = new ReactiveCommand(canMoveBack);
            moveBack.Subscribe(_ =>
                                   {
                                       // Runs only when history is non-empty; e.g. history [A, B]
                                       // with C current leaves B current and history [A].
                                       var newCurrentPage = previousPages.Last();
                                       previousPages.RemoveAt(previousPages.Count - 1);
                                       CurrentPage = newCurrentPage;
                                   });
        }

        public IWizardPageViewModel CurrentPage
        {
            get { return currentPage; }
            // Raises only when the value differs, which is what feeds the WhenAny streams above.
            set { this.RaiseAndSetIfChanged(me => me.CurrentPage, ref currentPage, value); }
        }

        public ReactiveCommand MoveToNext
        {
            get { return moveToNext; }
        }

        public ReactiveCommand MoveBack
        {
            get { return moveBack; }
        }

        public ReactiveCommand Finish
        {
            get { return finish; }
        }

        public ReactiveCommand Cancel
        {
            get { return cancel; }
        }

        public bool IsAtLastPage
        {
            get { return CurrentPage != null && CurrentPage.IsLastPage; }
        }
    }
}
