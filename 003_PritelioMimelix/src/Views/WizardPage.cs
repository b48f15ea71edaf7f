/*
 * A headered content control whose static constructor points its default style key at its own type
 * so its theme style applies; the designer skips that override.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Pritelio.Mimelix.Views
{
    public sealed class WizardPage : HeaderedContentControl
    {
        static WizardPage()
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                // we are in design mode
            }
            else
            {
                // we are past design mode
                DefaultStyleKeyProperty.OverrideMetadata(typeof(WizardPage),
                    new FrameworkPropertyMetadata(typeof(WizardPage)));
            }
        }
    }
}
