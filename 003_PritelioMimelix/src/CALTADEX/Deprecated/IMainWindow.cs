/*
 * Exposes a main window as a Windows Forms IWin32Window, usable as a dialog owner.
 */
using System.Windows.Forms;

namespace CALTADEX.Deprecated
{
    public interface IMainWindow
    {
        IWin32Window MainWindow { get; }
    }
}
