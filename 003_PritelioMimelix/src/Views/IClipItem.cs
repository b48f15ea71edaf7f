/*
 * A stored clipboard item with title, description, creation time and clipboard data, loaded from
 * and saved to an XML node plus a storage file.
 */
using System;
using System.Windows;
using System.Xml.Linq;
using CALTADEX.Deprecated;

namespace Pritelio.Mimelix.Views
{
    public interface IClipItem
    {
        string Title { get; set; }
        string Description { get; set; }
        DateTime Created { get; }
        IDataObject ClipboardData { get; }
        IDataObject ClipboardDescription { get; }
        string FileExtension { get; }
        void LoadData(XElement itemNode, IFileInfo storage);
        void SaveData(XElement itemNode, IFileInfo storage);
    }
}
