/*
 * Wraps a directory: it navigates to its root and parent, builds child file and directory wrappers
 * by name, lists contents with or without a pattern, and creates or deletes itself.
 */
namespace CALTADEX.Deprecated
{
    public interface IDirectoryInfo : IFileSystemInfo
    {
        IDirectoryInfo Root { get; }
        IDirectoryInfo Parent { get; }
        IFileInfo CreateChildFileInfo(string fileName);
        IDirectoryInfo CreateChildDirectoryInfo(string directoryName);
        IFileInfo[] GetFiles();
        IFileInfo[] GetFiles(string pattern);
        IDirectoryInfo[] GetDirectories();
        IFileSystemInfo[] GetFileSystemInfos();
        IFileSystemInfo[] GetFileSystemInfos(string pattern);
        bool Contains(string filename);
        void Create();
        void Delete(bool recursive = false);
        IDirectoryInfo CreateSubdirectory(string directoryName);
    }
}
