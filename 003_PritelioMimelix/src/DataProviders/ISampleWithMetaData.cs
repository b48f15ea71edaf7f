namespace Pritelio.Mimelix.DataProviders
{
    /// <summary>
    /// A sample that metadata imported from a sample list can be attached to.
    /// </summary>
    public interface ISampleWithMetaData
    {
    }
}
