/*
 * Supplies file menu items, either as controls or added through a FileMenuBuilder.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Pritelio.Mimelix.Views
{
    public interface IExternalTaggerViewModel
    {
        IEnumerable<Control> CreateFileMenu();
        void AddToFileMenu(FileMenuBuilder builder);
    }
}
