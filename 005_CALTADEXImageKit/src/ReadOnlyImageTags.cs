using System;
using CALTADEX.ImageKit.Internal;

namespace CALTADEX.ImageKit
{
    public class ReadOnlyImageTags
    {
        internal PolyDictionary Tags { get; set; }

        /// <summary>Gets a tag, or the default value if it doesn't have the requested tag.</summary>
        public T Get<T>(PolyDictionaryKey<T> key)
        {
            T value;
            if (Tags != null && Tags.TryGetValue(key, out value))
                return value;
            else
                return default(T);
        }

        /// <summary>Checks if a key exists in the dictionary.</summary>
        public bool Contains<T>(PolyDictionaryKey<T> key)
        {
            if (Tags == null)
                return false;
            return Tags.Contains(key);
        }
    }
}
