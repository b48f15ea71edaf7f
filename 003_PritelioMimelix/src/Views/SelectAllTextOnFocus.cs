/*
 * Attached properties that make a TextBox select all of its text when it gets focus, whether by
 * keyboard or by a click. Turning either property on attaches shared static handlers to that box,
 * and turning it off detaches them. WPF calls the change callbacks only when the value actually
 * changes, so setting the same value twice never subscribes twice. The second property also
 * selects everything on the first text change made while the box has focus, and then that handler
 * removes itself. Clicking an unfocused box focuses it and marks the click handled, so the text
 * box does not move the caret and undo the selection made on focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using JetBrains.Annotations;

namespace Pritelio.Mimelix.Views
{
    public static class SelectAllTextOnFocus
    {
        public static readonly DependencyProperty IsTextSelectedOnFocusProperty =
            DependencyProperty.RegisterAttached("IsTextSelectedOnFocus",
                typeof (bool),
                typeof (SelectAllTextOnFocus),
                new UIPropertyMetadata(false, OnIsTextSelectedOnFocusChanged));

        public static readonly DependencyProperty IsTextSelectedOnFocusAndFirstChangedProperty =
            DependencyProperty.RegisterAttached("IsTextSelectedOnFocusAndFirstChanged",
                typeof (bool),
                typeof (SelectAllTextOnFocus),
                new UIPropertyMetadata(false, OnIsTextSelectedOnFocusAndFirstChanged));

        [UsedImplicitly]
        public static bool GetIsTextSelectedOnFocus(TextBox item)
        {
            return (bool) item.GetValue(IsTextSelectedOnFocusProperty);
        }

        public static void SetIsTextSelectedOnFocus(TextBox item, bool value)
        {
            item.SetValue(IsTextSelectedOnFocusProperty, value);
        }

        [UsedImplicitly]
        public static bool GetIsTextSelectedOnFocusAndFirstChanged(TextBox item)
        {
            return (bool) item.GetValue(IsTextSelectedOnFocusAndFirstChangedProperty);
        }

        public static void SetIsTextSelectedOnFocusAndFirstChanged(TextBox item, bool value)
        {
            item.SetValue(IsTextSelectedOnFocusAndFirstChangedProperty, value);
        }

        /// <summary>
        /// Targets that are not TextBoxes are ignored, so attaching the property to any other
        /// element has no effect.
        /// </summary>
        private static void OnIsTextSelectedOnFocusChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            var item = depObj as TextBox;
            if (item == null)
                return;

            if (!(e.NewValue is bool))
                return;

            if ((bool) e.NewValue)
            {
                item.GotFocus += OnGotKeyboardFocus;
                item.PreviewMouseLeftButtonDown += SelectivelyIgnoreMouseButton;
            }
            else
            {
                item.GotFocus -= OnGotKeyboardFocus;
                item.PreviewMouseLeftButtonDown -= SelectivelyIgnoreMouseButton;
            }
        }

        /// <summary>
        /// Uses the same wiring as above plus a one-shot TextChanged handler. Turning the property
        /// off and on again re-arms that handler for the next text change.
        /// </summary>
        private static void OnIsTextSelectedOnFocusAndFirstChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            var item = depObj as TextBox;
            if (item == null)
                return;

            if (!(e.NewValue is bool))
                return;

            if ((bool) e.NewValue)
            {
                item.TextChanged += OnTextChanged;
                item.GotFocus += OnGotKeyboardFocus;
                item.PreviewMouseLeftButtonDown += SelectivelyIgnoreMouseButton;
            }
            else
            {
                item.TextChanged -= OnTextChanged;
                item.GotFocus -= OnGotKeyboardFocus;
                item.PreviewMouseLeftButtonDown -= SelectivelyIgnoreMouseButton;
            }
        }

        /// <summary>
        /// Selects only if the box has focus, but unsubscribes on the first change either way, so
        /// later typing is not reselected. For example, "abc" bound in while the box has focus is
        /// selected, and the user's next keystroke simply replaces it.
        /// </summary>
        private static void OnTextChanged([UsedImplicitly] object sender, [UsedImplicitly] TextChangedEventArgs e)
        {
            var textBox = (TextBox) sender;
            if (textBox.IsFocused)
                textBox.SelectAll();

            textBox.TextChanged -= OnTextChanged;
        }

        private static void SelectivelyIgnoreMouseButton([UsedImplicitly] object sender, MouseButtonEventArgs e)
        {
            // The click may come from an element inside the TextBox template, so this walks up the
            // visual tree to the nearest TextBox. A source that is not a UIElement leaves nothing
            // to walk, and the click passes through untouched.
            DependencyObject parent = e.OriginalSource as UIElement;
            while (parent != null && !(parent is TextBox))
                parent = VisualTreeHelper.GetParent(parent);

            if (parent != null)
            {
                var textBox = (TextBox) parent;
                // Only the click that brings focus is swallowed. Once focus is inside the box,
                // clicks place the caret normally.
                if (!textBox.IsKeyboardFocusWithin)
                {
                    textBox.Focus();
                    e.Handled = true;
                }
            }
        }

        private static void OnGotKeyboardFocus([UsedImplicitly] object sender, RoutedEventArgs e)
        {
            // GotFocus bubbles, so focus landing on a child element also reaches this handler.
            // Only focus on the TextBox itself triggers the selection.
            if (sender != e.OriginalSource)
                return;

            var textBox = e.OriginalSource as TextBox;
            textBox?.SelectAll();
        }
    }
}
