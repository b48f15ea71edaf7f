using System;

namespace CALTADEX.Deprecated
{
    public class GenericEventArgs<T> : EventArgs
    {
        public GenericEventArgs(T item)
        {
            Item = item;
        }

        public T Item { get; }
    }
}
