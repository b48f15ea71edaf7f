/*
 * Something with a thumbnail held as an ImageMemory.
 */
using JetBrains.Annotations;
using CALTADEX.ImageKit;

namespace Pritelio.Mimelix.Models
{
    public interface IPreviewable
    {
        ImageMemory Thumbnail { get; }
    }
}
