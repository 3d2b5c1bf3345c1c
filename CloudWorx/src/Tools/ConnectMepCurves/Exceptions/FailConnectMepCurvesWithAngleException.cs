/*
 * Fills the FailConnectMepCurvesConnectorWithAngle resource template with the connector type's
 * enum name, optionally wrapping the causing exception. Unlike the sealed exceptions here, it can
 * be subclassed.
 */
using CloudWorx.Properties;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.UI;
using System;

namespace CloudWorx.Tools.ConnectMepCurves.Exceptions
{
    internal class FailConnectMepCurvesWithAngleException : Exception
    {
        public FailConnectMepCurvesWithAngleException(MepConnectorType mepConnectorType, Exception innerException = null)
            : base(string.Format(ResManager.GetString(Resources.FailConnectMepCurvesConnectorWithAngle), mepConnectorType.ToString()), innerException)
        { }
    }
}
