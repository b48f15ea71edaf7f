using System.Collections.Generic;
using Pritelio.Mimelix.DataProviders;

namespace Pritelio.Mimelix.Models
{
    /// <summary>
    /// The samples of each value of each metadata key, keys in the order of the imported file.
    /// </summary>
    public class ImportedSampleMetadata : IImportedSampleMetadata
    {
        private readonly Dictionary<string, Dictionary<object, IEnumerable<ISampleWithMetaData>>> samplesByValueByKey;

        public ImportedSampleMetadata(Dictionary<string, Dictionary<object, IEnumerable<ISampleWithMetaData>>> samplesByValueByKey)
        {
            this.samplesByValueByKey = samplesByValueByKey;
        }

        public IEnumerable<string> KeyNames
        {
            get { return samplesByValueByKey.Keys; }
        }

        public IEnumerable<KeyValuePair<object, IEnumerable<ISampleWithMetaData>>> GroupByKey(string keyName)
        {
            return samplesByValueByKey[keyName];
        }
    }
}
