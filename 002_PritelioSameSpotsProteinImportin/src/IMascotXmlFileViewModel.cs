using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using CALTADEX.Deprecated;

namespace Pritelio.SameSpots.ProteinImporting.MascotXmlProteinImporting;

public interface IMascotXmlFileViewModel : INotifyPropertyChanged
{
    bool ValidateSpotNumberText();

    /// <summary>
    /// Figures out the proteins that fit.
    /// </summary>
    /// <returns>Null if the set is empty. Tuple is spot id, name, species, score, number covered, coverage percent, and accession</returns>
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    Tuple<long, string, string, string, double, double, string> GetProtein();

    /// <summary>
    /// If we have no hits, don't understand our format, or exploded.
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    bool IsBadFile { get; }

    string FileName { get; }
    string FullName { get; }
    string SpotNumberText { get; }

    /// <summary>
    /// Validated spot number.
    /// </summary>
    /// <remarks>An exception is thrown if this is called when the spot number text is not validated.</remarks>
    long ValidatedSpotNumber { get; }

    /// <summary>
    /// Raised when our user clicks the remove button.
    /// </summary>
    event EventHandler<GenericEventArgs<IMascotXmlFileViewModel>> RemovedFile;
}
