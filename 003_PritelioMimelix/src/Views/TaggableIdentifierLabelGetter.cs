/*
 * Supplies an ITaggable's IdentifierLabel as its string identifier.
 */
using Pritelio.Mimelix.DataProviders;

namespace Pritelio.Mimelix.Views
{
    public class TaggableIdentifierLabelGetter : IGetIdentifiers<string, ITaggable>
    {
        public string GetIdentifier(ITaggable identifiable)
        {
            return identifiable.IdentifierLabel;
        }
    }
}
