/*
 * A labelled item with a numeric identifier and an event raised when its label changes.
 */
using System;
using JetBrains.Annotations;

namespace Pritelio.Mimelix.DataProviders
{
    public interface IIdentifiable : ILabelled
    {
        long IdentifierValue { get; }
        event EventHandler IdentifierLabelChanged;
    }
}
