/*
 * Turns a GDI+ Icon into a WPF ImageSource by copying it through its native handle, so WPF dialogs
 * can show system icons.
 */
namespace Pritelio.Mimelix.Views
{
	using System.Drawing;
	using System.Windows;
	using System.Windows.Interop;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;

	public static class IconExtensions
	{
		public static ImageSource ToImageSource(this Icon icon)
		{
			var imageSource = Imaging.CreateBitmapSourceFromHIcon(
				icon.Handle,
				Int32Rect.Empty,
				BitmapSizeOptions.FromEmptyOptions());

			// Freezing makes the bitmap read-only, which lets WPF share it across threads.
			imageSource.Freeze();
			return imageSource;
		}
	}
}
