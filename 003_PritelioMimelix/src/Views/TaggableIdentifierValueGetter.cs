/*
 * Supplies the IdentifierValue of an item that is both ITaggable and IIdentifiable as its long
 * identifier.
 */
using Pritelio.Mimelix.DataProviders;

namespace Pritelio.Mimelix.Views
{
    public class TaggableIdentifierValueGetter<TIdentifiableTaggable> : IGetIdentifiers<long, TIdentifiableTaggable>
        where TIdentifiableTaggable : ITaggable, IIdentifiable
    {
        public long GetIdentifier(TIdentifiableTaggable identifiable)
        {
            return identifiable.IdentifierValue;
        }
    }
}
