/*
 * Gives the time since the last user input; the result may be null.
 */
using System;

namespace Pritelio.Mimelix
{
    public interface IGetTimeSinceLastUserInput
    {
        TimeSpan? GetTimeSinceLastInput();
    }
}
