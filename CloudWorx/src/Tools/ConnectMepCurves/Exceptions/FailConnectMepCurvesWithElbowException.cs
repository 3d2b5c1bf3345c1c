/*
 * Fills the FailConnectMepCurvesConnectorWithElbow resource template with the connector type's
 * enum name, optionally wrapping the causing exception. It is not sealed, so it can be subclassed.
 */
using CloudWorx.Properties;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.UI;
using System;

namespace CloudWorx.Tools.ConnectMepCurves.Exceptions
{
    internal class FailConnectMepCurvesWithElbowException : Exception
    {
        public FailConnectMepCurvesWithElbowException(MepConnectorType mepConnectorType, Exception innerException = null) 
            : base(string.Format(ResManager.GetString(Resources.FailConnectMepCurvesConnectorWithElbow), mepConnectorType.ToString()), innerException)
        { }
    }
}
