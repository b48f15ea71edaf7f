/*
 * Code-behind for the step's user control; the constructor only loads the control's XAML markup.
 */
using System.Windows.Controls;

namespace Pritelio.Mimelix.Views
{
    /// <summary>
    /// Interaction logic for AutoReferenceStep.xaml
    /// </summary>
    public partial class AutoReferenceStep : UserControl
    {
        public AutoReferenceStep()
        {
            InitializeComponent();
        }
    }
}
