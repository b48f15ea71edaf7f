/*
 * Turns repainting of a Windows Forms control off or on by sending it the Win32 WM_SETREDRAW
 * message, with a wParam of zero to suspend and one to resume.
 */
using System.Windows.Forms;
using TL;

namespace Pritelio.Mimelix.Views
{
	public static class ControlExtensions
	{
		public static void AllowControlToBePainted( this Control control, bool allowPainting )
		{
			if ( allowPainting )
			{
				NativeMethods.SendMessage( control.Handle, NativeMethods.WM_SETREDRAW, System.IntPtr.Zero + 1, System.IntPtr.Zero );
			}
			else
			{
				NativeMethods.SendMessage( control.Handle, NativeMethods.WM_SETREDRAW, System.IntPtr.Zero, System.IntPtr.Zero );
			}
		}	
	}
}
