namespace Pritelio.SameSpots.ProteinImporting.MascotXmlProteinImporting;

public interface IReportErrorsToUser
{
    /// <summary>
    /// Reports an error
    /// </summary>
    /// <param name="error">The error message to report</param>
    /// <param name="caption">The window caption</param>
    void Report(string error, string caption);
}
