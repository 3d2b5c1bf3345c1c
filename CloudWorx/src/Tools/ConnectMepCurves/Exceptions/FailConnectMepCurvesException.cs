/*
 * Carries the FailConnectMepCurves resource string as its message, optionally wrapping the causing
 * exception; ConnectorToolData throws it when no radius elbow symbols load.
 */
using CloudWorx.Properties;
using CloudWorx.UI;
using System;

namespace CloudWorx.Tools.ConnectMepCurves.Exceptions
{
    internal sealed class FailConnectMepCurvesException : Exception
    {
        public FailConnectMepCurvesException(Exception innerException = null)
            : base(ResManager.GetString(Resources.FailConnectMepCurves), innerException)
        { }
    }
}
