namespace CALTADEX.Deprecated
{
    /// <summary>
    /// The version details of a file, made by IFileVersionInfoFactory.
    /// </summary>
    public interface IFileVersionInfo
    {
    }
}
