/*
 * Shows a task dialog for a view model and returns its nullable result.
 */
namespace Pritelio.Mimelix.Views
{
    public interface IShowTaskDialogs
    {
        bool? ShowDialog(TaskDialogViewModel viewModel);
    }
}
