namespace SelviZa.Exceptions
{
    /// <summary>
    /// Logging contract of the exceptions.
    /// </summary>
    public static class LGExceptionLogging
    {
        /// <summary>
        /// Why an exception is passed to ILogger.LogException.
        /// </summary>
        public enum LogReason
        {
            Thrown,
            Caught,
            Unhandled
        }
    }
}
