/*
 * Base view model for the small message windows, holding an icon, heading, explanation and
 * optional link that subclasses set in their constructors.
 */
using System.Drawing;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Pritelio.SameSpots.ProteinImporting.CsvProteinImporting
{
    public abstract class DefaultMessageViewModel
    {
        Icon systemIcon;
        /// <summary>
        /// Setting it also converts the GDI icon, through its handle, into the WPF BitmapSource
        /// exposed as Icon.
        /// </summary>
        protected Icon SystemIcon
        {
            get { return systemIcon; }
            set
            {
                systemIcon = value;
                Icon = Imaging.CreateBitmapSourceFromHIcon(value.Handle, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
        }
        public BitmapSource Icon { get; private set; }
        public string Heading { get; protected set; }
        public string Explanation { get; protected set; }
        public string LinkText { get; protected set; }
        public ICommand LinkCommand { get; protected set; }
        /// <summary>
        /// True only when a subclass has set LinkText; of the messages here, only the format error
        /// messages set it.
        /// </summary>
        public bool HasLink
        {
            get { return LinkText != null; }
        }
    }
}
