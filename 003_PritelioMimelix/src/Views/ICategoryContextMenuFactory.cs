/*
 * Builds a basic context menu for selected features from their tag collection and experiment; all
 * three arguments are marked NotNull.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Pritelio.Mimelix.DataProviders;

namespace Pritelio.Mimelix.Views
{
    public interface ICategoryContextMenuFactory
    {
        IContextMenu CreateBasicContextMenu([NotNull] ICustomCategoryCollection customCategories, [NotNull] ITaggableExperiment taggableExperiment, [NotNull] IEnumerable<ITaggable> selectedFeatures);
    }
}
