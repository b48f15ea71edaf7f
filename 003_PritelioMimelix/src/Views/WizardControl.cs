/*
 * A control whose static constructor points its default style key at its own type, so its theme
 * style applies at run time; in the designer that override is skipped.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;

namespace Pritelio.Mimelix.Views
{
    public sealed class WizardControl : Control
    {
        static WizardControl()
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                // we are in design mode
            }
            else
            {
                // we are past design mode
                DefaultStyleKeyProperty.OverrideMetadata(typeof(WizardControl),
                    new FrameworkPropertyMetadata(typeof(WizardControl)));
            }
        }
    }
}
