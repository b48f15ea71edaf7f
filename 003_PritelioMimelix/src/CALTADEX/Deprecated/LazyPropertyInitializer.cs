/*
 * Parameterless delegate that produces a value of type T when invoked.
 */
namespace CALTADEX.Deprecated
{
    public delegate T LazyPropertyInitializer<T>();
}
