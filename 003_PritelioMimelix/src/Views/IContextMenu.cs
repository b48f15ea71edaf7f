/*
 * Shows a context menu at a given point.
 */
using System.Windows;

namespace Pritelio.Mimelix.Views
{
    public interface IContextMenu
    {
        void Show(Point location);
    }
}
