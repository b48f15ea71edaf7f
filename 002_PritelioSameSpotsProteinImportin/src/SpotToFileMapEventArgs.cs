/*
 * Event payload that links a spot number to a file view model; both properties can still be set
 * after construction.
 */
using System;

namespace Pritelio.SameSpots.ProteinImporting.MascotXmlProteinImporting;

public class SpotToFileMapEventArgs : EventArgs
{
    public long SpotNumber { get; set; }
    public IMascotXmlFileViewModel File { get; set; }

    public SpotToFileMapEventArgs(long spotNumber, IMascotXmlFileViewModel file)
    {
        SpotNumber = spotNumber;
        File = file;
    }
}
