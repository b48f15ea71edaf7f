using CALTADEX.Deprecated;

namespace CALTADEX.ImageKit.Internal
{
    /// <summary>
    /// An image that may be made up of two files: the image file and its header file.
    /// </summary>
    public interface IImageFileInfo : IFileInfo
    {
        IImageFileInfo HeaderFile { get; }
        bool HasHeaderFile { get; }
    }
}
