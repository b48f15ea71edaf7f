/*
 * Puts a data object or text on the clipboard; keepAfterExit defaults to false.
 */
using System.Windows;

namespace Pritelio.Mimelix.Views
{
    public interface IClipboard
    {
        void SetDataObject(IDataObject data, bool keepAfterExit = false);
        void SetText(string text);
    }
}
