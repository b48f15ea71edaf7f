/*
 * Produces version information for a given file wrapper.
 */
namespace CALTADEX.Deprecated
{
    public interface IFileVersionInfoFactory
    {
        IFileVersionInfo Create(IFileInfo file);
    }
}
