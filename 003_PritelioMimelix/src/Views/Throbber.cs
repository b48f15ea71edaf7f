/*
 * Code-behind for a WPF throbber control whose constructor only loads its XAML-defined content.
 */
namespace Pritelio.Mimelix.Views
{
    using System.Windows.Controls;
    using System.Windows.Markup;

    using Pritelio.Mimelix;

    /// <summary>
    /// Interaction logic for Throbber.xaml
    /// </summary>
    public partial class Throbber
    {
        public Throbber()
        {
            this.InitializeComponent();
        }
    }
}
