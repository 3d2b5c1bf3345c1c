/*
 * Derives from ArgumentException, so ArgumentException handlers also catch it. The loaders throw
 * it for a connector type or duct shape they have no family path for, and its message names the
 * connector type.
 */
using CloudWorx.Properties;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.UI;
using System;

namespace CloudWorx.Tools.ConnectMepCurves.Exceptions
{
    internal class FailToLoadConnectorFamilyException : ArgumentException
    {
        public FailToLoadConnectorFamilyException(MepConnectorType mepConnectorType)
            : base(string.Format(ResManager.GetString(Resources.FailToLoadConnectorFamily), mepConnectorType.ToString()))
        { }
    }
}
