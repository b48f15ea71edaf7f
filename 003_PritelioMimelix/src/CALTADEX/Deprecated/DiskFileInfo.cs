using System;
using System.IO;
using System.Linq;

namespace CALTADEX.Deprecated
{
    /// <summary>
    /// The file system interfaces over files and folders on disk.
    /// </summary>
    public abstract class DiskFileSystemInfo<TInfo> : IFileSystemInfo where TInfo : FileSystemInfo
    {
        protected DiskFileSystemInfo(TInfo info)
        {
            Info = info;
        }

        protected TInfo Info { get; }
        public string Name => Info.Name;
        public string NameWithoutExtension => Path.GetFileNameWithoutExtension(Info.Name);
        public string FullName => Info.FullName;
        public bool Exists => Info.Exists;
        public FileAttributes Attributes => Info.Attributes;
        public abstract void MoveTo(string destinationName);
        public void Refresh() => Info.Refresh();
    }

    public class DiskFileInfo : DiskFileSystemInfo<FileInfo>, IFileInfo
    {
        public DiskFileInfo(string path) : this(new FileInfo(path)) { }

        public DiskFileInfo(FileInfo file) : base(file) { }

        public IDirectoryInfo Directory => new DiskDirectoryInfo(Info.Directory);
        public string Extension => Info.Extension;
        public long Length => Info.Length;
        public string DirectoryName => Info.DirectoryName;
        public DateTime LastWriteTimeUtc { get => Info.LastWriteTimeUtc; set => Info.LastWriteTimeUtc = value; }
        public bool IsReadOnly { get => Info.IsReadOnly; set => Info.IsReadOnly = value; }
        public DateTime LastWriteTime => Info.LastWriteTime;
        public TextReader OpenText() => Info.OpenText();
        public IFileInfo CopyTo(string destinationName, bool overwrite = false) => new DiskFileInfo(Info.CopyTo(destinationName, overwrite));
        public void Delete() => Info.Delete();
        public Stream Open(FileMode mode, FileAccess access, FileShare share) => Info.Open(mode, access, share);
        public Stream OpenRead() => Info.OpenRead();
        public Stream OpenWrite() => Info.OpenWrite();
        public Stream Create() => Info.Create();
        public void Replace(string destinationFileName, string destinationBackupFileName) => Info.Replace(destinationFileName, destinationBackupFileName);
        public override void MoveTo(string destinationName) => Info.MoveTo(destinationName);
    }

    public class DiskDirectoryInfo : DiskFileSystemInfo<DirectoryInfo>, IDirectoryInfo
    {
        public DiskDirectoryInfo(string path) : this(new DirectoryInfo(path)) { }

        public DiskDirectoryInfo(DirectoryInfo directory) : base(directory) { }

        public IDirectoryInfo Root => new DiskDirectoryInfo(Info.Root);
        public IDirectoryInfo Parent => Info.Parent == null ? null : new DiskDirectoryInfo(Info.Parent);
        public IFileInfo CreateChildFileInfo(string fileName) => new DiskFileInfo(Path.Combine(Info.FullName, fileName));
        public IDirectoryInfo CreateChildDirectoryInfo(string directoryName) => new DiskDirectoryInfo(Path.Combine(Info.FullName, directoryName));
        public IFileInfo[] GetFiles() => GetFiles("*");
        public IFileInfo[] GetFiles(string pattern) => Info.GetFiles(pattern).Select(f => (IFileInfo)new DiskFileInfo(f)).ToArray();
        public IDirectoryInfo[] GetDirectories() => Info.GetDirectories().Select(d => (IDirectoryInfo)new DiskDirectoryInfo(d)).ToArray();
        public IFileSystemInfo[] GetFileSystemInfos() => GetFileSystemInfos("*");
        public IFileSystemInfo[] GetFileSystemInfos(string pattern) => Info.GetFileSystemInfos(pattern).Select(Wrap).ToArray();
        public bool Contains(string filename) => File.Exists(Path.Combine(Info.FullName, filename));
        public void Create() => Info.Create();
        public void Delete(bool recursive = false) => Info.Delete(recursive);
        public IDirectoryInfo CreateSubdirectory(string directoryName) => new DiskDirectoryInfo(Info.CreateSubdirectory(directoryName));
        public override void MoveTo(string destinationName) => Info.MoveTo(destinationName);

        static IFileSystemInfo Wrap(FileSystemInfo info)
        {
            var file = info as FileInfo;
            return file != null ? (IFileSystemInfo)new DiskFileInfo(file) : new DiskDirectoryInfo((DirectoryInfo)info);
        }
    }
}
