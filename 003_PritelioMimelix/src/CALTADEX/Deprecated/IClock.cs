/*
 * Exposes local time, UTC time and today's date behind a replaceable interface.
 */
using System;

namespace CALTADEX.Deprecated
{
    public interface IClock
    {
        DateTime Now { get; }
        DateTime UtcNow { get; }
        DateTime Today { get; }
    }
}
