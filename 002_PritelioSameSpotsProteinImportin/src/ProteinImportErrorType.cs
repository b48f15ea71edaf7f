/*
 * Kinds of import failure: none, a bad Mascot file, or a bad spot number.
 */
namespace Pritelio.SameSpots.ProteinImporting.MascotXmlProteinImporting;

public enum ProteinImportErrorType
{
    None,
    MascotFile,
    SpotNumber
}
