/*
 * Contract for reading one file into a sequence of Mascot protein records.
 */
using System.Collections.Generic;
using System.IO;

namespace Pritelio.SameSpots.ProteinImporting.MascotXmlProteinImporting;

public interface IImportMascotXmlProteins
{
    IEnumerable<MascotProtein> Import(FileInfo file);
}
