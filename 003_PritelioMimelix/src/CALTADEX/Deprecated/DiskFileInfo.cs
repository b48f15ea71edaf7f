using System;
using System.IO;
using System.Linq;

namespace CALTADEX.Deprecated
{
    /// <summary>
    /// The file system interfaces over files and folders on disk.
    /// </summary>
    public abstract class DiskFileSystemInfo : IFileSystemInfo
    {
        protected DiskFileSystemInfo(FileSystemInfo info)
        {
            Info = info;
        }

        protected FileSystemInfo Info { get; }
        public string Name => Info.Name;
        public string NameWithoutExtension => Path.GetFileNameWithoutExtension(Info.Name);
        public string FullName => Info.FullName;
        public bool Exists => Info.Exists;
        public FileAttributes Attributes => Info.Attributes;
        public abstract void MoveTo(string destinationName);
        public void Refresh() => Info.Refresh();

        internal static IFileSystemInfo Wrap(FileSystemInfo info)
        {
            var file = info as FileInfo;
            return file != null ? (IFileSystemInfo)new DiskFileInfo(file) : new DiskDirectoryInfo((DirectoryInfo)info);
        }
    }

    public class DiskFileInfo : DiskFileSystemInfo, IFileInfo
    {
        readonly FileInfo file;

        public DiskFileInfo(string path) : this(new FileInfo(path)) { }

        public DiskFileInfo(FileInfo file) : base(file)
        {
            this.file = file;
        }

        public IDirectoryInfo Directory => new DiskDirectoryInfo(file.Directory);
        public string Extension => file.Extension;
        public long Length => file.Length;
        public string DirectoryName => file.DirectoryName;
        public DateTime LastWriteTimeUtc { get => file.LastWriteTimeUtc; set => file.LastWriteTimeUtc = value; }
        public bool IsReadOnly { get => file.IsReadOnly; set => file.IsReadOnly = value; }
        public DateTime LastWriteTime => file.LastWriteTime;
        public TextReader OpenText() => file.OpenText();
        public IFileInfo CopyTo(string destinationName, bool overwrite = false) => new DiskFileInfo(file.CopyTo(destinationName, overwrite));
        public void Delete() => file.Delete();
        public Stream Open(FileMode mode, FileAccess access, FileShare share) => file.Open(mode, access, share);
        public Stream OpenRead() => file.OpenRead();
        public Stream OpenWrite() => file.OpenWrite();
        public Stream Create() => file.Create();
        public void Replace(string destinationFileName, string destinationBackupFileName) => file.Replace(destinationFileName, destinationBackupFileName);
        public override void MoveTo(string destinationName) => file.MoveTo(destinationName);
    }

    public class DiskDirectoryInfo : DiskFileSystemInfo, IDirectoryInfo
    {
        readonly DirectoryInfo directory;

        public DiskDirectoryInfo(string path) : this(new DirectoryInfo(path)) { }

        public DiskDirectoryInfo(DirectoryInfo directory) : base(directory)
        {
            this.directory = directory;
        }

        public IDirectoryInfo Root => new DiskDirectoryInfo(directory.Root);
        public IDirectoryInfo Parent => directory.Parent == null ? null : new DiskDirectoryInfo(directory.Parent);
        public IFileInfo CreateChildFileInfo(string fileName) => new DiskFileInfo(Path.Combine(directory.FullName, fileName));
        public IDirectoryInfo CreateChildDirectoryInfo(string directoryName) => new DiskDirectoryInfo(Path.Combine(directory.FullName, directoryName));
        public IFileInfo[] GetFiles() => GetFiles("*");
        public IFileInfo[] GetFiles(string pattern) => directory.GetFiles(pattern).Select(f => (IFileInfo)new DiskFileInfo(f)).ToArray();
        public IDirectoryInfo[] GetDirectories() => directory.GetDirectories().Select(d => (IDirectoryInfo)new DiskDirectoryInfo(d)).ToArray();
        public IFileSystemInfo[] GetFileSystemInfos() => GetFileSystemInfos("*");
        public IFileSystemInfo[] GetFileSystemInfos(string pattern) => directory.GetFileSystemInfos(pattern).Select(Wrap).ToArray();
        public bool Contains(string filename) => File.Exists(Path.Combine(directory.FullName, filename));
        public void Create() => directory.Create();
        public void Delete(bool recursive = false) => directory.Delete(recursive);
        public IDirectoryInfo CreateSubdirectory(string directoryName) => new DiskDirectoryInfo(directory.CreateSubdirectory(directoryName));
        public override void MoveTo(string destinationName) => directory.MoveTo(destinationName);
    }
}
