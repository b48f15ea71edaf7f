/*
 * Declares a read-only identifier label, the base of IIdentifiable and ITaggable.
 */
namespace Pritelio.Mimelix.DataProviders
{
    public interface ILabelled
    {
        string IdentifierLabel { get; }
    }
}
