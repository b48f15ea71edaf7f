/*
 * Turns a path string into a directory wrapper through one factory method.
 */
namespace CALTADEX.Deprecated
{
    public interface IDirectoryInfoFactory
    {
        IDirectoryInfo Create(string path);
    }
}
