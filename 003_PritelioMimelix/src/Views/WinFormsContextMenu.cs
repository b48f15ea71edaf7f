/*
 * Adapts a WinForms ContextMenuStrip to IContextMenu, converting the WPF point before showing the
 * menu.
 */
using System.Windows;
using System.Windows.Forms;

namespace Pritelio.Mimelix.Views
{
    public class WinFormsContextMenu : IContextMenu
    {
        private readonly ContextMenuStrip winFormsContextMenu;

        public WinFormsContextMenu(ContextMenuStrip winFormsContextMenu)
        {
            this.winFormsContextMenu = winFormsContextMenu;
        }

        public void Show(Point location)
        {
            // ContextMenuStrip.Show takes screen coordinates, so the point passed in must already
            // be in screen space.
            winFormsContextMenu.Show(location.ToWinFormsPoint());
        }
    }
}
