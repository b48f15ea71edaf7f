using System;
using JetBrains.Annotations;

namespace Pritelio.Mimelix
{
    // If your exception has custom properties that need to be copied to a new instance
    // then you need to implement this and index your class
    public interface IHaveNonStandardExceptionProperties<out TException> where TException : Exception
    {
        [Pure, NotNull] TException CopyToNewInstance([NotNull] Exception innerException);
    }
}
