using System.ComponentModel;
using ReactiveUI;

namespace Pritelio.Mimelix.Views
{
    /// <summary>
    /// We have a list of pages, and the user moves sequentially through those lists.
    /// </summary>
    public interface IWizardPageViewModel : INotifyPropertyChanged
    {
        IWizardPageViewModel NextPage { get; }
        /// <summary>
        /// You can go to the next page, and if it is the last page you probably can finish.
        /// </summary>
        bool CanMoveToNextPage { get; }
        /// <summary>
        /// You look for 'This is the last page', mostly to determine what to do to button text.
        /// </summary>
        bool IsLastPage { get; }
    }
}
