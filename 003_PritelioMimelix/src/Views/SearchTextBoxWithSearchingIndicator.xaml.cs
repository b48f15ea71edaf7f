/*
 * Shows a search text box next to a busy spinner hosted in a Windows Forms picture box. The inner
 * box's ApplySearch event is raised again as this control's own ApplySearch, with this control as
 * the sender. PromptText is a dependency property that defaults to "Search".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;
using Pritelio.Atlanta;
using Pritelio.Atlanta.Extensions;
using Pritelio.Mimelix.Properties;

namespace Pritelio.Mimelix.Views
{
    /// <summary>
    /// Interaction logic for SearchTextBoxWithSearchingIndicator.xaml
    /// </summary>
    public partial class SearchTextBoxWithSearchingIndicator : UserControl
    {
        public static readonly DependencyProperty PromptTextProperty = DependencyProperty.Register(nameof(PromptText), typeof(string), typeof(SearchTextBoxWithSearchingIndicator), new PropertyMetadata("Search"));

        public SearchTextBoxWithSearchingIndicator()
        {
            InitializeComponent();
            // InitializeComponent creates the picture box field, so the spinner image can only be
            // assigned after that call.
            busySearching.Image = Properties.Resources.busySpinner;
        }

        public string PromptText
        {
            get
            {
                return (string)GetValue(PromptTextProperty);
            }
            set
            {
                SetValue(PromptTextProperty, value);
            }
        }

        public event EventHandler ApplySearch;

        /// <summary>
        /// The markup wires this handler to the inner SearchTextBox. The original sender and
        /// arguments are dropped, and this control becomes the sender.
        /// </summary>
        private void ApplySearchFilter([UsedImplicitly] object sender, [UsedImplicitly] EventArgs e)
        {
            ApplySearch.Raise(this);
        }
    }
}
