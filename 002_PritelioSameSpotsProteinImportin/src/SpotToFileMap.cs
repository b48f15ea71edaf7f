using System.Collections.Generic;

namespace Pritelio.SameSpots.ProteinImporting.MascotXmlProteinImporting;

/// <summary>
/// The Mascot XML file chosen for each spot number.
/// </summary>
public class SpotToFileMap : Dictionary<long, IMascotXmlFileViewModel>
{
}
