/*
 * Turns a path string into a file wrapper through one factory method.
 */
namespace CALTADEX.Deprecated
{
    public interface IFileInfoFactory
    {
        IFileInfo Create(string path);
    }
}
