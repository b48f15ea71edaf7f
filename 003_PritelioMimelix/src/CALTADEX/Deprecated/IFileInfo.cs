/*
 * Wraps one file on top of the shared file-system entry contract: its metadata, its directory
 * wrapper, and operations to open streams, copy, delete, replace and create it.
 */
using System.IO;

namespace CALTADEX.Deprecated
{
    public interface IFileInfo : IFileSystemInfo
    {
        IDirectoryInfo Directory { get; }
        string Extension { get; }
        long Length { get; }
        string DirectoryName { get; }
        /// <summary>
        /// Only the UTC write time can be set; the local write time is read-only.
        /// </summary>
        System.DateTime LastWriteTimeUtc { get; set; }
        bool IsReadOnly { get; set; }
        System.DateTime LastWriteTime { get; }

        TextReader OpenText();
        IFileInfo CopyTo(string destinationName, bool overwrite = false);
        void Delete();
        Stream Open(FileMode mode, FileAccess access, FileShare share);
        Stream OpenRead();
        Stream OpenWrite();
        Stream Create();
        void Replace(string destinationFileName, string destinationBackupFileName);
    }
}
