/*
 * An experiment condition with a name and a System.Drawing colour.
 */
using System.Drawing;

namespace Pritelio.Mimelix.DataProviders
{
    public interface ISelectableExperimentCondition : IHasAName
    {
        Color Color { get; }
    }
}
