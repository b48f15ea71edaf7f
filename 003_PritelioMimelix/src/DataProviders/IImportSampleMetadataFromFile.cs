using CALTADEX.Deprecated;

namespace Pritelio.Mimelix.DataProviders
{
    public interface IImportSampleMetadataFromFile
    {
        IImportedSampleMetadata Import(IFileInfo file);
    }

    // This class provides the ISamples Metadata filled from a ISampleMetadataImporter.
    // It provides access to the sample metadata, preserving the original metadata keys order that was found in the imported file.
    public interface IImportedSampleMetadata
    {
        // retrieve all metadata key names, in the order they were in the imported file.
        System.Collections.Generic.IEnumerable<string> KeyNames { get; }

        // Group the samples that have the same values for the specified keyName.
        // The returned IEnumerable will contain one grouping (IGrouping) per metadata value.
        // Each group is itself enumerable, and provides access to the samples having that value.
        // Note that one or more of the samples may not have the specified keyName set, string.Empty is used as the Key in that case.
        System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<object, System.Collections.Generic.IEnumerable<ISampleWithMetaData>>> GroupByKey(string keyName);
    }
}
