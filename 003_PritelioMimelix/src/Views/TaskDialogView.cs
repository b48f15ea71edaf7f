/*
 * Code-behind for a WPF task dialog that keeps a view model as its data context and turns
 * hyperlink and button clicks into calls on it or writes to its Result. Whenever the view gets
 * focus, it moves focus to the button that the view model marks as default.
 */
namespace Pritelio.Mimelix.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;

    using Pritelio.Mimelix;

    /// <summary>
    /// Interaction logic for TaskDialogView.xaml
    /// </summary>
    public partial class TaskDialogView
    {
        private TaskDialogViewModel viewModel;

        public TaskDialogView()
        {
            this.InitializeComponent();
        }

        public TaskDialogViewModel ViewModel
        {
            get
            {
                return this.viewModel;
            }

            set
            {
                this.viewModel = value;
                // Bindings in the XAML follow whatever model is assigned here, so replacing the
                // model rebinds the whole dialog.
                this.DataContext = this.viewModel;
            }
        }

        private void HyperlinkClick(object sender, RoutedEventArgs e)
        {
            this.viewModel.OnLinkClicked();
        }

        private void Button1Click(object sender, RoutedEventArgs e)
        {
            this.viewModel.Result = TaskDialogButtonIndex.One;
        }

        private void Button2Click(object sender, RoutedEventArgs e)
        {
            this.viewModel.Result = TaskDialogButtonIndex.Two;
        }

        private void Button3Click(object sender, RoutedEventArgs e)
        {
            this.viewModel.Result = TaskDialogButtonIndex.Three;
        }

        private void ViewGotFocus(object sender, RoutedEventArgs e)
        {
            PutFocusOnDefaultButton();
        }

        private void PutFocusOnDefaultButton()
        {
            // Focus can arrive before any model is assigned, and reading the default flags would
            // then throw.
            if (this.viewModel == null)
            {
                return;
            }

            Button buttonToFocus;
            // The third button is checked first, so it wins if both Button3Default and
            // Button2Default are true; with neither set, button1 gets focus.
            if (this.viewModel.Button3Default)
            {
                buttonToFocus = this.button3;
            }
            else
            {
                if (this.viewModel.Button2Default)
                {
                    buttonToFocus = this.button2;
                }
                else
                {
                    buttonToFocus = this.button1;
                }
            }

            FocusManager.SetFocusedElement(this, buttonToFocus);
        }
    }
}
