namespace Pritelio.Mimelix.DataProviders
{

    // experiments may or may not have been saved to their original location
    // It depends on the install
    public enum SaveResult
    {
        SavedOk,
        TemporaryFileSaved,
        NotSaved
    }
}
