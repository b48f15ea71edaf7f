/*
 * Declares one method that takes an ICategorizableFeatures and only calls ToString on it.
 */
using Pritelio.Mimelix.DataProviders;

namespace Pritelio.Mimelix.Views
{
    public class TypeThatIsNeverUsedButWeNeedToReferenceInterfacesFromViewsProject 
    {
        public void MethodThatShouldNeverBeCalled(ICategorizableFeatures notUsed1)
        {
            notUsed1.ToString();
        }
    }
}
