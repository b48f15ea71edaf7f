/*
 * Declares a modal folder-picker dialog that can start from a special folder or a directory
 * wrapper; its bool result reports the outcome, and the chosen folder is read from SelectedFolder.
 */
using System;
using System.Windows.Forms;
using System.Windows;

namespace CALTADEX.Deprecated
{
    public interface IBrowserForFolderService
    {
        bool ShowDialog(
            string description, 
            Environment.SpecialFolder startFolder,
            bool showNewFolderButton = false, 
            Window parent = null);

        /// <summary>
        /// Every parameter here is optional, so a call with no arguments binds to this overload.
        /// </summary>
        bool ShowDialog(
            string description = null,
            IDirectoryInfo startFolder = null,
            bool showNewFolderButton = false,
            Window parent = null);

        IDirectoryInfo SelectedFolder { get; }
    }
}
