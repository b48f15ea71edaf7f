/*
 * Finds samples by name, either from metadata or as aligned images.
 */
using Pritelio.Mimelix.DataProviders;

namespace Pritelio.Mimelix.Models
{
    public interface ILookupSamples
    {
        ISampleWithMetaData FromMetadataByName(string name);
        ISampleWithMetaData AlignedImageFromMetadataByName(string name);
    }
}
