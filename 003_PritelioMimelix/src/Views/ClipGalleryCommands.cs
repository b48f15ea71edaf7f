/*
 * Declares one routed UI command for adding to the clip gallery, owned by Window and created once
 * in the static constructor.
 */
using System.Windows;
using System.Windows.Input;

namespace Pritelio.Mimelix.Views
{
    public static class ClipGalleryCommands
    {
        public static readonly RoutedCommand AddToClipGallery;

        static ClipGalleryCommands()
        {
            AddToClipGallery = new RoutedUICommand("Add to clip gallery...", "AddToClipGallery", typeof(Window));
        }
    }
}
