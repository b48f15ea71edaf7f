/*
 * Declares the read-only Name shared by categories, conditions, experiments, samples and legend
 * entries.
 */
namespace Pritelio.Mimelix.DataProviders
{
    public interface IHasAName
    {
        string Name { get; }
    }
}
