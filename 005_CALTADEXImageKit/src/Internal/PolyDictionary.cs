using System.Collections.Generic;

namespace CALTADEX.ImageKit.Internal
{
    class PolyDictionary
    {
        private readonly Dictionary<object, object> dictionary = new Dictionary<object, object>();

        public void Add<T>(PolyDictionaryKey<T> key, T value)
        {
            dictionary.Add(key, value);
        }

        public bool Contains<T>(PolyDictionaryKey<T> key)
        {
            return dictionary.ContainsKey(key);
        }

        public void Remove<T>(PolyDictionaryKey<T> key)
        {
            dictionary.Remove(key);
        }

        public bool TryGetValue<T>(PolyDictionaryKey<T> key, out T value)
        {
            object valueObject;
            if (dictionary.TryGetValue(key, out valueObject))
            {
                value = (T)valueObject;
                return true;
            }
            else
            {
                value = default(T);
                return false;
            }
        }

        public void Set<T>(PolyDictionaryKey<T> key, T value)
        {
            dictionary[key] = value;
        }        

        public void Add(PolyDictionary source)
        {
            foreach (var pair in source.dictionary)
                dictionary.Add(pair.Key, pair.Value);
        }
    }

    /// <summary>
    /// A fake dictionary key that is used to store objects of specified type in use with PolyDictionary.
    /// </summary>
    /// <remarks>
    /// In order to ensure safety of type casts, construct unique lightweight instances of this type.
    /// You can override GetHashCode and Equals methods, but you needn't. The references are compared by default.
    /// </remarks>
    public sealed class PolyDictionaryKey<T>
    {        
    }
}
