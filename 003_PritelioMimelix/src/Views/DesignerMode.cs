/*
 * Reports design-time mode, which is always off.
 */
using System.Windows;

namespace Pritelio.Mimelix.Views
{
	public static class DesignerMode
	{
		public static bool IsActive { get { return false; } }
	}
}
