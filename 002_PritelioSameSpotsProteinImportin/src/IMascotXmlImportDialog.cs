using System.Windows;
using System.Windows.Interop;

namespace Pritelio.SameSpots.ProteinImporting.MascotXmlProteinImporting;

public interface IMascotXmlImportDialog
{
    object DataContext { get; set; }
    Window Window { get; }

    /// <summary>
    /// Whether the dialog box was accepted.
    /// </summary>
    /// <remarks>Supports the similar WPF DialogResult property.  Use 'true' for the OK button we use everywhere.</remarks>
    bool? DialogResult { get; set; }

    bool ShowDialog(IWin32Window owner);
}
