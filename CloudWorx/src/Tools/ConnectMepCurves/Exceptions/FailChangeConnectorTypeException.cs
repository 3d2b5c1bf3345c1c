/*
 * Carries the FailChangeConnectorType resource string as its message, optionally wrapping the
 * exception that caused it.
 */
using CloudWorx.Properties;
using CloudWorx.UI;
using System;

namespace CloudWorx.Tools.ConnectMepCurves.Exceptions
{
    internal class FailChangeConnectorTypeException : Exception
    {
        public FailChangeConnectorTypeException(Exception innerException = null)
            : base(ResManager.GetString(Resources.FailChangeConnectorType), innerException)
        { }
    }
}
