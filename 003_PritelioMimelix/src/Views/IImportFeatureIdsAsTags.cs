/*
 * Runs an import into the given import-as-tag view model.
 */
using Pritelio.Mimelix.DataProviders;

namespace Pritelio.Mimelix.Views
{
    public interface IImportFeatureIdsAsTags
    {
        void ImportInto(IImportAsTagViewModel viewModel);
    }
}
