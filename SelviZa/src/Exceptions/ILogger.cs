/*
 * Sink that records an exception together with a logging reason and stack-trace text.
 */
using System;

namespace SelviZa.Exceptions
{
    public interface ILogger
    {
        void LogException(Exception exception, LGExceptionLogging.LogReason reason, string stackTrace);
    }
}
