/*
 * Registers default fitting families by filling the Elbow, Tee or Cross slot of
 * ConnectorToolData.MepCurveType, then checks that the slot is filled. Only empty slots are
 * written, so a default already on the type is kept, and BaseConnectorCreator later retypes the
 * inserted fitting to the chosen symbol. Connector types other than elbow, tee and cross are
 * rejected.
 */
using System;
using Autodesk.Revit.DB;
using CloudWorx.Diagnostics;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.Tools.ConnectMepCurves.Exceptions;
using CloudWorx.Tools.ConnectMepCurves.Utils;

namespace CloudWorx.Tools.ConnectMepCurves.ConnectorCreator;

internal sealed class MepConnectorCreator : BaseConnectorCreator
{
    public MepConnectorCreator(ConnectorToolData connectorToolData)
        : base(connectorToolData)
    {
    }

    protected override void SetDefaultMainConnectorFamily()
    {
        SetDefaultConnectorFamily(_connectorToolData.MepConnector.ConnectorType, _connectorToolData.ConnectorFamilySymbol);
    }

    protected override void ValidateDefaultMainConnectorFamily()
    {
        ValidateDefaultFamily(_connectorToolData.MepConnector.ConnectorType);
    }

    protected override void SetAdditionalElbowFamily(FamilySymbol elbowFamily)
    {
        SetDefaultConnectorFamily(MepConnectorType.Elbow, elbowFamily);
    }

    /// <summary>
    /// Logs the validation exception and returns false, so the base class raises its elbow-specific
    /// exception instead. The check passes whenever any elbow is set, whether or not it is
    /// elbowFamily.
    /// </summary>
    protected override bool ValidateAdditionalElbowFamily(FamilySymbol elbowFamily)
    {
        try
        {
            ValidateDefaultFamily(MepConnectorType.Elbow);
            return true;
        }
        catch (Exception ex)
        {
            CrLog.Write(ex);
            return false;
        }
    }

    /// <summary>
    /// The switch only picks an assignment, which runs in one DoTransaction call and only if the
    /// slot was empty. Every failure, including the UnsupportedConnectorTypeException from the
    /// default branch, is rethrown as CannotCreateDefaultConnectorException for the same type.
    /// </summary>
    private void SetDefaultConnectorFamily(MepConnectorType mepConnectorType, FamilySymbol connectorFamilySymbol)
    {
        try
        {
            Action action = null;
            switch (mepConnectorType)
            {
                case MepConnectorType.Elbow:
                    if (_connectorToolData.MepCurveType.Elbow == null)
                    {
                        action = () => _connectorToolData.MepCurveType.Elbow = connectorFamilySymbol;
                    }

                    break;
                case MepConnectorType.Tee:
                    if (_connectorToolData.MepCurveType.Tee == null)
                    {
                        action = () => _connectorToolData.MepCurveType.Tee = connectorFamilySymbol;
                    }

                    break;
                case MepConnectorType.Cross:
                    if (_connectorToolData.MepCurveType.Cross == null)
                    {
                        action = () => _connectorToolData.MepCurveType.Cross = connectorFamilySymbol;
                    }

                    break;
                default:
                    throw new UnsupportedConnectorTypeException(mepConnectorType);
            }

            if (action != null)
            {
                _document.DoTransaction("Changing connector type", action);
            }
        }
        catch (Exception ex)
        {
            throw new CannotCreateDefaultConnectorException(mepConnectorType, ex);
        }
    }

    /// <summary>
    /// Throws CannotCreateDefaultConnectorException if the slot is still null after setup. Other
    /// connector types get UnsupportedConnectorTypeException, which is not wrapped here.
    /// </summary>
    private void ValidateDefaultFamily(MepConnectorType mepConnectorType)
    {
        switch (mepConnectorType)
        {
            case MepConnectorType.Elbow:
                if (_connectorToolData.MepCurveType.Elbow == null)
                {
                    throw new CannotCreateDefaultConnectorException(MepConnectorType.Elbow, null);
                }

                break;
            case MepConnectorType.Tee:
                if (_connectorToolData.MepCurveType.Tee == null)
                {
                    throw new CannotCreateDefaultConnectorException(MepConnectorType.Tee, null);
                }

                break;
            case MepConnectorType.Cross:
                if (_connectorToolData.MepCurveType.Cross == null)
                {
                    throw new CannotCreateDefaultConnectorException(MepConnectorType.Cross, null);
                }

                break;
            default:
                throw new UnsupportedConnectorTypeException(mepConnectorType);
        }
    }
}
