namespace Pritelio.Mimelix
{
    /// <summary>
    /// The part of the program where an exception that is reported to the user happened.
    /// </summary>
    public enum ExceptionFeedbackArea
    {
        Clipboard,
        ImportExperimentDesign,
        LoadingReferenceData
    }

    /// <summary>
    /// The details of the licence dongle, sent with a report to customer service.
    /// </summary>
    public class DongleDetails
    {
    }
}
