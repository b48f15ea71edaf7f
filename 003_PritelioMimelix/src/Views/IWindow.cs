using System.Windows;

namespace Pritelio.Mimelix.Views
{
    /// <summary>
    /// Expresses a Window. Allows a passive field to hold the window. A ViewModel can rely on an object
    /// that uses this interface.
    /// </summary>
    public interface IWindow
    {
        Window Owner { get; set; }
        WindowStartupLocation WindowStartupLocation { get; set; }
        bool? ShowDialog();
        bool? DialogResult { get; set; }
    }
}
