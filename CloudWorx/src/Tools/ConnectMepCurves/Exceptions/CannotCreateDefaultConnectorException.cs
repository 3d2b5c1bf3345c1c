/*
 * Builds its message by filling the CannotCreateDefaultConnectorExceptionMessage resource
 * template, looked up through ResManager, with the connector type's enum name, and keeps an
 * optional inner exception.
 */
using CloudWorx.Properties;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.UI;
using System;

namespace CloudWorx.Tools.ConnectMepCurves.Exceptions
{
    internal sealed class CannotCreateDefaultConnectorException : Exception
    {
        public CannotCreateDefaultConnectorException(MepConnectorType mepConnectorType, Exception innerException = null)
            : base(string.Format(ResManager.GetString(Resources.CannotCreateDefaultConnectorExceptionMessage), mepConnectorType.ToString()), innerException)
        { }
    }
}
