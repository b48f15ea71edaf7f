using System.Runtime.Serialization;

namespace CALTADEX.Deprecated
{
    public static class SerializationInfoExtensions
    {
        public static T Get<T>(this SerializationInfo info, string name)
        {
            return (T)info.GetValue(name, typeof(T));
        }

        public static bool TryGetValue<T>(this SerializationInfo info, string name, out T value)
        {
            foreach (SerializationEntry entry in info)
            {
                if (entry.Name == name)
                {
                    value = info.Get<T>(name);
                    return true;
                }
            }
            value = default(T);
            return false;
        }

        public static T GetValueOrDefault<T>(this SerializationInfo info, string name, T defaultValue)
        {
            T value;
            return info.TryGetValue(name, out value) ? value : defaultValue;
        }
    }
}
