/*
 * A taggable feature with a maximum fold change and a settable ANOVA p-value.
 */
using Pritelio.Mimelix.DataProviders;

namespace Pritelio.Mimelix.Models
{
    public interface IQuickTaggableFeature : ITaggable
    {
        double MaxFoldChange { get; }
        double AnovaP { get; set; }
    }
}
