/*
 * Converts sizes between WPF and Windows Forms. Going from WPF to Windows Forms truncates each
 * dimension toward zero, so 10.9 by 3.2 becomes 10 by 3. A size counts as collapsed or empty when
 * either dimension is zero or less.
 */
using System.Windows;

namespace Pritelio.Mimelix.Views
{
    public static class SizeExtensions
    {
        public static System.Drawing.Size ToWinFormsSize(this Size size)
        {
            return new System.Drawing.Size((int)size.Width, (int)size.Height);
        }

        public static Size ToWpfSize(this System.Drawing.Size size)
        {
            return new Size(size.Width, size.Height);
        }

        public static bool IsCollapsedOrEmpty(this Size size)
        {
            return size.Height <= 0d || size.Width <= 0d;
        }
    }
}
