/*
 * Shows WPF and WinForms dialogs and message boxes, returning bool? for WPF windows and
 * DialogResult for forms, optionally with an owner control.
 */
using System.Windows;

namespace Pritelio.Mimelix.Views
{
    public interface IShowDialogs
    {
        bool? Show(Window dialog);
        bool? Show(IWindow dialog);
        MessageBoxResult ShowMessageBox(string text, string caption, MessageBoxButton buttons, MessageBoxImage image);
        System.Windows.Forms.DialogResult Show(System.Windows.Forms.Form dialog);
        System.Windows.Forms.DialogResult Show(System.Windows.Forms.Form dialog, System.Windows.Forms.Control owner);
    }
}
