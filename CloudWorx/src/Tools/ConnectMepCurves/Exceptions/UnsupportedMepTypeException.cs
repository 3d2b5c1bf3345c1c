/*
 * An ArgumentException with two constructors that share one resource template. One names a runtime
 * class, as ConnectorToolData does for an unmatched curve. The other names a MepSystemType value,
 * as FamiliesLoader and the elbow family name lookup do for an unknown system.
 */
using CloudWorx.Properties;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.UI;
using System;

namespace CloudWorx.Tools.ConnectMepCurves.Exceptions
{
    internal sealed class UnsupportedMepTypeException : ArgumentException
    {
        public UnsupportedMepTypeException(Type objectType)
            : base(string.Format(ResManager.GetString(Resources.UnsupportedMepTypeExceptionMessage), objectType.ToString()))
        { }

        public UnsupportedMepTypeException(MepSystemType mepSystemType)
            : base(string.Format(ResManager.GetString(Resources.UnsupportedMepTypeExceptionMessage), mepSystemType.ToString()))
        { }
    }
}
