/*
 * Lets a form be moved by dragging anywhere on it. Mouse capture is released, then
 * WM_NCLBUTTONDOWN with HTCAPTION is sent, so Windows handles the press as if it were on the title
 * bar.
 */
using System.Windows.Forms;
using TL;

namespace Pritelio.Mimelix.Views
{
	/// <summary>
	/// Points of interest for research:
	/// http://support.microsoft.com/kb/140618/de
	/// http://stackoverflow.com/questions/8439727/resizing-a-borderless-window-on-windows-xp-won-t-resize
	/// http://stackoverflow.com/questions/9485329/window-resizing-issue-with-shell-light-dark-theme-mod-resizable-window-border
	/// http://stackoverflow.com/questions/1592565/determine-if-mouse-is-over-the-nonclient-areaborders-of-a-form
	/// </summary>
	public static class FormExtensions
	{
		public static void PretendLeftMouseButtonDownHappendInNonClientArea( this Form form )
		{
			NativeMethods.ReleaseCapture();
			NativeMethods.SendMessage( form.Handle, NativeMethods.WM_NCLBUTTONDOWN, ( System.IntPtr )NativeMethods.HTCAPTION, System.IntPtr.Zero );
		}	
	}
}
