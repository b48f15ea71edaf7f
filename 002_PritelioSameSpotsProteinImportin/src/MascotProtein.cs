namespace Pritelio.SameSpots.ProteinImporting.MascotXmlProteinImporting;

/// <summary>
/// A protein hit read from a Mascot XML file; no part reads its members yet.
/// </summary>
public class MascotProtein
{
}
