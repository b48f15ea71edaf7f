/*
 * Creates a troubleshooter for the area named by the given string.
 */
using JetBrains.Annotations;

namespace Pritelio.Mimelix
{
    public interface ITroubleshooterFactory
    {
        ITroubleshooter Create(string area);
    }
}
