/*
 * Gets an identifier from a taggable item; out and in variance widen where one implementation
 * fits.
 */
using Pritelio.Mimelix.DataProviders;

namespace Pritelio.Mimelix.Views
{
    public interface IGetIdentifiers<out TIdentifier, in TIdentifiable> where TIdentifiable : ITaggable
    {
        TIdentifier GetIdentifier(TIdentifiable identifiable);
    }
}
