/*
 * A do-nothing tagger view model: it contributes no File menu controls and leaves the menu builder
 * untouched.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using JetBrains.Annotations;

namespace Pritelio.Mimelix.Views
{
    [UsedImplicitly]
    public class NullExternalTaggerViewModel : IExternalTaggerViewModel
    {
        public IEnumerable<Control> CreateFileMenu()
        {
            return Enumerable.Empty<Control>();
        }

        public void AddToFileMenu(FileMenuBuilder builder)
        {
        }
    }
}
