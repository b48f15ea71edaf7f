/*
 * Bindable state for a dialog with up to three labelled buttons, an optional link and checkbox,
 * and a title, heading, message and icon. Each setter stores its value and raises change
 * notifications for the property and for every derived flag that reads it, so bound views refresh
 * the visibility, default and cancel flags together. A button, the link or the checkbox counts as
 * visible only when its label is non-empty. Setting Result raises Chosen instead of a property
 * change. Setting EscapeButton also presets the result, so Result reads as the escape button until
 * a choice is made.
 */
using System;
using Pritelio.Atlanta.Extensions;
using Pritelio.Atlanta.MVVM;
using CALTADEX.Deprecated;

namespace Pritelio.Mimelix.Views
{
    public class TaskDialogViewModel : BindableObject
    {
        private string button1Label;
        private string button2Label;
        private string button3Label;
        private bool checkboxChecked;
        private string checkboxLabel;
        private TaskDialogButtonIndex defaultButton;
        private TaskDialogButtonIndex escapeButton;
        private string heading;
        private System.Windows.Media.ImageSource icon;
        private string linkLabel;
        private string message;
        /// <summary>
        /// Written by the Result setter and also by the EscapeButton setter, which does not raise
        /// Chosen.
        /// </summary>
        private TaskDialogButtonIndex result;
        private string title;

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        /// <summary>
        /// Raises Chosen on every assignment, even of the same value. The argument is true unless
        /// the chosen button is the escape button: with EscapeButton set to Two, choosing One sends
        /// true and choosing Two sends false. No PropertyChanged is raised for Result.
        /// </summary>
        public TaskDialogButtonIndex Result
        {
            get
            {
                return result;
            }
            set
            {
                result = value;
                Chosen.Raise(this, result != EscapeButton);
            }
        }

        public string Heading
        {
            get
            {
                return heading;
            }
            set
            {
                heading = value;
                RaisePropertyChanged(() => Heading);
            }
        }

        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                message = value;
                RaisePropertyChanged(() => Message);
            }
        }

        public string LinkLabel
        {
            get
            {
                return linkLabel;
            }
            set
            {
                linkLabel = value;
                RaisePropertyChanged(() => LinkLabel);
                // LinkVisible is computed from the label, so bound views must also be told that it
                // may have changed.
                RaisePropertyChanged(() => LinkVisible);
            }
        }

        public System.Windows.Media.ImageSource Icon
        {
            get
            {
                return icon;
            }
            set
            {
                icon = value;
                RaisePropertyChanged(() => Icon);
            }
        }

        public string Button1Label
        {
            get
            {
                return button1Label;
            }
            set
            {
                button1Label = value;
                RaisePropertyChanged(() => Button1Label);
                RaisePropertyChanged(() => Button1Visible);
            }
        }

        public string Button2Label
        {
            get
            {
                return button2Label;
            }
            set
            {
                button2Label = value;
                RaisePropertyChanged(() => Button2Label);
                RaisePropertyChanged(() => Button2Visible);
                // CloseVisible reads the visibility of buttons 2 and 3, so their setters notify
                // it; button 1 does not affect it.
                RaisePropertyChanged(() => CloseVisible);
            }
        }

        public string Button3Label
        {
            get
            {
                return button3Label;
            }
            set
            {
                button3Label = value;
                RaisePropertyChanged(() => Button3Label);
                RaisePropertyChanged(() => Button3Visible);
                RaisePropertyChanged(() => CloseVisible);
            }
        }

        public TaskDialogButtonIndex DefaultButton
        {
            get
            {
                return defaultButton;
            }
            set
            {
                defaultButton = value;
                RaisePropertyChanged(() => DefaultButton);
                RaisePropertyChanged(() => Button1Default);
                RaisePropertyChanged(() => Button2Default);
                RaisePropertyChanged(() => Button3Default);
            }
        }

        public TaskDialogButtonIndex EscapeButton
        {
            get
            {
                return escapeButton;
            }
            set
            {
                escapeButton = value;
                // Presets the result through the field, without raising Chosen, so Result equals
                // the escape button until a choice is made. Setting EscapeButton after a choice
                // overwrites that choice.
                result = value;
                RaisePropertyChanged(() => EscapeButton);
                RaisePropertyChanged(() => Button1Cancel);
                RaisePropertyChanged(() => Button2Cancel);
                RaisePropertyChanged(() => Button3Cancel);
                RaisePropertyChanged(() => CloseVisible);
            }
        }

        public string CheckboxLabel
        {
            get
            {
                return checkboxLabel;
            }
            set
            {
                checkboxLabel = value;
                RaisePropertyChanged(() => CheckboxLabel);
                RaisePropertyChanged(() => CheckboxVisible);
            }
        }

        public bool CheckboxChecked
        {
            get
            {
                return checkboxChecked;
            }
            set
            {
                checkboxChecked = value;
                RaisePropertyChanged(() => CheckboxChecked);
            }
        }

        /// <summary>
        /// A null or empty label hides the button. The checkbox and link flags below follow the
        /// same rule.
        /// </summary>
        public bool Button1Visible
        {
            get
            {
                return !string.IsNullOrEmpty(button1Label);
            }
        }

        public bool Button2Visible
        {
            get
            {
                return !string.IsNullOrEmpty(button2Label);
            }
        }

        public bool Button3Visible
        {
            get
            {
                return !string.IsNullOrEmpty(button3Label);
            }
        }

        /// <summary>
        /// At most one button is the cancel button. If EscapeButton is not One, Two or Three, none
        /// of these flags is true.
        /// </summary>
        public bool Button1Cancel
        {
            get
            {
                return escapeButton == TaskDialogButtonIndex.One;
            }
        }

        public bool Button2Cancel
        {
            get
            {
                return escapeButton == TaskDialogButtonIndex.Two;
            }
        }

        public bool Button3Cancel
        {
            get
            {
                return escapeButton == TaskDialogButtonIndex.Three;
            }
        }

        /// <summary>
        /// The default flags follow the same rule, checked against DefaultButton.
        /// </summary>
        public bool Button1Default
        {
            get
            {
                return defaultButton == TaskDialogButtonIndex.One;
            }
        }

        public bool Button2Default
        {
            get
            {
                return defaultButton == TaskDialogButtonIndex.Two;
            }
        }

        public bool Button3Default
        {
            get
            {
                return defaultButton == TaskDialogButtonIndex.Three;
            }
        }

        public bool CheckboxVisible
        {
            get
            {
                return !string.IsNullOrEmpty(checkboxLabel);
            }
        }

        public bool LinkVisible
        {
            get
            {
                return !string.IsNullOrEmpty(linkLabel);
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so the close control is hidden only when the escape
        /// button is Close and button 2 or 3 is visible. For example, escape Close with buttons 1
        /// and 2 labelled gives false, escape Close with only button 1 gives true, and escape Two
        /// gives true whatever the labels are.
        /// </summary>
        public bool CloseVisible
        {
            get
            {
                return EscapeButton != TaskDialogButtonIndex.Close || !Button2Visible && !Button3Visible;
            }
        }

        public event EventHandler LinkClicked;

        public event EventHandler<GenericEventArgs<bool>> Chosen;

        /// <summary>
        /// Raises LinkClicked with this model as the sender; the model takes no other action for a
        /// link click.
        /// </summary>
        public void OnLinkClicked()
        {
            LinkClicked.Raise(this);
        }
    }
}
