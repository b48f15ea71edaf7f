/*
 * Members shared by file and directory wrappers: names, full path, existence, attributes, moving
 * and refreshing.
 */
using System.IO;

namespace CALTADEX.Deprecated
{
    public interface IFileSystemInfo
    {
        string Name { get; }
        string NameWithoutExtension { get; }
        string FullName { get; }
        bool Exists { get; }
        FileAttributes Attributes { get; }

        void MoveTo(string destinationName);
        void Refresh();
    }
}
