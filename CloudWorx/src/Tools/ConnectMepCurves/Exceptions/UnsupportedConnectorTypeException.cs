/*
 * An ArgumentException whose message fills the FailToCreateConnector resource template with the
 * connector type's enum name; it takes no inner exception.
 */
using CloudWorx.Properties;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.UI;
using System;

namespace CloudWorx.Tools.ConnectMepCurves.Exceptions
{
    internal sealed class UnsupportedConnectorTypeException : ArgumentException
    {
        public UnsupportedConnectorTypeException(MepConnectorType mepConnectorType)
            : base(string.Format(ResManager.GetString(Resources.FailToCreateConnector), mepConnectorType.ToString()))
        { }
    }
}
