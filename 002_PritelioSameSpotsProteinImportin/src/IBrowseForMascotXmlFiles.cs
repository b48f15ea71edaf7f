/*
 * Contract for letting the user choose Mascot XML files for given spots, returning file view
 * models.
 */
using System.Collections.Generic;
using System.Windows;

namespace Pritelio.SameSpots.ProteinImporting.MascotXmlProteinImporting;

public interface IBrowseForMascotXmlFiles
{
    IEnumerable<IMascotXmlFileViewModel> Browse(Window owner, IEnumerable<long> spotNumbers, SpotToFileMap spotToFileMap);
}
