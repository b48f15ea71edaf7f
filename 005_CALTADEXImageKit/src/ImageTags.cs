using System.Collections.Generic;
using CALTADEX.ImageKit.Internal;

namespace CALTADEX.ImageKit
{
    /// <summary>
    /// Unlike the ReadOnlyImageTags class, ImageTag lets you add tags to the image.
    /// Because in many cases the ImageTags collection is empty, some memory is saved by
    /// allocating the dictionary only when needed.
    /// </summary>
    public class ImageTags : ReadOnlyImageTags
    {
        public void AddRange(ReadOnlyImageTags source)
        {
            if (source.Tags != null)
            {
                if (Tags == null)
                    Tags = new PolyDictionary();
                Tags.Add(source.Tags);
            }
        }

        public void Add<T>(PolyDictionaryKey<T> key, T value)
        {
            if (Tags == null)
                Tags = new PolyDictionary();
            Tags.Add(key, value);
        }

        public void AddOrReplace<T>(PolyDictionaryKey<T> key, T value)
        {
            if (Tags == null)
                Tags = new PolyDictionary();
            Tags.Set(key, value);
        }

        /// <summary>
        /// removes a key if it exists, ignores removal if the key doesn't exist.
        /// </summary>
        public void Remove<T>(PolyDictionaryKey<T> key)
        {
            if (Tags != null)
                Tags.Remove(key);
        }
    }
}
