/*
 * Declares three pick states: Pick, NotPick and Unknown.
 */
namespace Pritelio.Mimelix.Models
{
    public enum PickState
    {
        Pick,
        NotPick,
        Unknown
    }
}
