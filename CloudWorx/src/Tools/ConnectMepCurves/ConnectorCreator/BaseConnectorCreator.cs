/*
 * Drives the insertion of one MEP fitting for the connector described by a ConnectorToolData,
 * while subclasses decide how default fitting families are registered and checked.
 * CreateMepConnector first makes the chosen family usable as a default, then takes one of three
 * insertion paths: plain insertion, rotate-insert-rotate back with fitting angles, or
 * rotate-insert followed by separate elbows. Each model change runs through its own DoTransaction
 * call. Failures inside a path are rethrown as the tool's own exception types, mostly carrying the
 * connector type.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx.Diagnostics;
using CloudWorx.Properties;
using CloudWorx.Tools.ConnectMepCurves.Connectors.ConnectorIntefaces;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.Tools.ConnectMepCurves.Exceptions;
using CloudWorx.Tools.ConnectMepCurves.Utils;
using CloudWorx.Tools.ConnectMepCurves.Utils.FamiliesLoader;
using CloudWorx.UI;
using SelviZa.LinearAlgebra;

namespace CloudWorx.Tools.ConnectMepCurves.ConnectorCreator;

internal abstract class BaseConnectorCreator
{
    /// <summary>
    /// Tolerance in degrees around 90: a side angle from 88 to 92 degrees gets no additional
    /// elbows.
    /// </summary>
    private const double invalidAngleValueForElbowConnector = 2d;
    /// <summary>
    /// Applied to every fitting inserted by this class.
    /// </summary>
    protected static readonly Color ModelPipeColor = new Color(0, 50, 185);
    protected readonly Document _document;
    protected readonly ConnectorToolData _connectorToolData;
    protected readonly IBaseMepConnector _baseMepConnector;

    protected BaseConnectorCreator(ConnectorToolData connectorToolData)
    {
        _document = connectorToolData.Document;
        _connectorToolData = connectorToolData;
        _baseMepConnector = connectorToolData.MepConnector;
    }

    /// <summary>
    /// The steps must run in this order. The default family is set and validated before creation
    /// because creation takes its family from the curve type. The result is then switched to the
    /// chosen symbol if it differs. A missing symbol shows a warning and returns Failed without
    /// touching the model. Validation and creation failures propagate as exceptions, and a null
    /// instance returns Failed.
    /// </summary>
    public Result CreateMepConnector()
    {
        if (_connectorToolData.ConnectorFamilySymbol == null)
        {
            CrLog.WarningBox(
                ResManager.GetString(Resources.Warning),
                ResManager.GetString(Resources.FailConnectMepCurvesFamily));
            return Result.Failed;
        }

        SetDefaultMainConnectorFamily();
        ValidateDefaultMainConnectorFamily();
        var instance = CreateConnector();
        if (instance == null)
        {
            return Result.Failed;
        }

        // Creation can pick up a different default already stored on the curve type, so the chosen
        // symbol is applied afterwards.
        if (instance.Symbol.Id != _connectorToolData.ConnectorFamilySymbol.Id)
        {
            ChangeConnectorType(instance, _connectorToolData.ConnectorFamilySymbol);
        }

        PostCreationAction(instance);
        return Result.Succeeded;
    }

    /// <summary>
    /// Makes the chosen symbol available as the default fitting for the connector type.
    /// ValidateDefaultMainConnectorFamily throws if it is still not available.
    /// </summary>
    protected abstract void SetDefaultMainConnectorFamily();

    protected abstract void ValidateDefaultMainConnectorFamily();

    /// <summary>
    /// SetAdditionalElbowFamily registers the default elbow, and ValidateAdditionalElbowFamily
    /// reports success through its return value. The private SetAdditionalElbowFamily() turns false
    /// into an exception.
    /// </summary>
    protected abstract void SetAdditionalElbowFamily(FamilySymbol elbowFamily);

    protected abstract bool ValidateAdditionalElbowFamily(FamilySymbol elbowFamily);
    
    /// <summary>
    /// Hook called only after a fitting was created and, if needed, retyped. The base version does
    /// nothing.
    /// </summary>
    protected virtual void PostCreationAction(FamilyInstance instance)
    {
    }

    /// <summary>
    /// The elbow check comes before the angle check because the elbow connectors derive from the
    /// angle ones and so implement both interfaces. Perpendicular connectors, and ones implementing
    /// neither interface such as ElbowConnector, fall through to plain insertion.
    /// </summary>
    private FamilyInstance CreateConnector()
    {
        if (!_baseMepConnector.IsPerpendicularConnector)
        {
            if (_baseMepConnector is IMepConnectorWithElbow)
            {
                return CreateConnectorWithElbow();
            }

            if (_baseMepConnector is IMepConnectorWithAngle)
            {
                return CreateConnectorWithAngle();
            }
        }

        return CreatePerpendicularConnector();
    }

    private FamilyInstance CreatePerpendicularConnector()
    {
        try
        {
            return InsertPerpendicularConnector();
        }
        catch (Exception ex)
        {
            throw new FailConnectMepCurvesException(ex);
        }
    }

    /// <summary>
    /// The side curves are rotated to 90 degrees and the fitting is inserted. SetConnectorAngle
    /// then rotates them back and sets the fitting's connector angles. The two steps run in
    /// separate DoTransaction calls.
    /// </summary>
    private FamilyInstance CreateConnectorWithAngle()
    {
        if (_baseMepConnector is not IMepConnectorWithAngle mepConnectorWithAngle)
        {
            throw new FailConnectMepCurvesException(null);
        }

        FamilyInstance connectorFamilyInstance = null;
        try
        {
            connectorFamilyInstance = InsertPerpendicularConnector(mepConnectorWithAngle);
            SetConnectorAngle(mepConnectorWithAngle, connectorFamilyInstance);
        }
        catch (Exception ex)
        {
            throw new FailConnectMepCurvesWithAngleException(_connectorToolData.MepConnector.ConnectorType, ex);
        }

        return connectorFamilyInstance;
    }

    /// <summary>
    /// The elbow family is set up first, so a missing default fails before any curve is rotated.
    /// When the side angle is near 90 degrees, the fitting is kept as inserted. Otherwise the side
    /// curves are disconnected from it, rotated back to their original angle and joined to it by
    /// one new elbow each.
    /// </summary>
    private FamilyInstance CreateConnectorWithElbow()
    {
        if (_baseMepConnector is not IMepConnectorWithElbow mepConnectorWithElbow)
        {
            throw new FailConnectMepCurvesException(null);
        }

        try
        {
            SetAdditionalElbowFamily();
            var connectorFamilyInstance = InsertPerpendicularConnector(mepConnectorWithElbow);
            if (!CanInsertAdditionalElbow(mepConnectorWithElbow))
            {
                return connectorFamilyInstance;
            }

            DisconnectSideConnectors(mepConnectorWithElbow, connectorFamilyInstance);
            RotateBack(mepConnectorWithElbow);
            InsertAdditionalElbows(mepConnectorWithElbow, connectorFamilyInstance);
            return connectorFamilyInstance;
        }
        catch (Exception ex)
        {
            throw new FailConnectMepCurvesWithElbowException(_connectorToolData.MepConnector.ConnectorType, ex);
        }
    }

    private void SetAdditionalElbowFamily()
    {
        var elbowFamily = FamiliesLoader.GetDefaultElbowFamily(_connectorToolData);
        if (elbowFamily == null)
        {
            throw new FailConnectMepCurvesWithElbowException(_connectorToolData.MepConnector.ConnectorType, null);
        }
        
        SetAdditionalElbowFamily(elbowFamily);
        if (!ValidateAdditionalElbowFamily(elbowFamily))
        {
            throw new FailConnectMepCurvesWithElbowException(_connectorToolData.MepConnector.ConnectorType, null);
        }
    }

    /// <summary>
    /// Builds the fitting from the current curve geometry without rotating anything.
    /// </summary>
    private FamilyInstance InsertPerpendicularConnector()
    {
        FamilyInstance connectorFamilyInstance = null;
        _document.DoTransaction("Inserting perpendicular " + _connectorToolData.MepConnector + " connector", () =>
        {
            connectorFamilyInstance = _connectorToolData.MepConnector.CreateConnector();
            _document.SetColor(connectorFamilyInstance, ModelPipeColor);
        });
        return connectorFamilyInstance;
    }

    /// <summary>
    /// Rotation and creation share one DoTransaction call, so the fitting is built against the
    /// temporarily perpendicular side curves.
    /// </summary>
    private FamilyInstance InsertPerpendicularConnector(IMepConnectorWithAngle mepConnectorWithAngle)
    {
        FamilyInstance connectorFamilyInstance = null;
        _document.DoTransaction("Inserting perpendicular " + _connectorToolData.MepConnector + " connector", () =>
        {
            mepConnectorWithAngle.RotateToBePerpendicular();
            connectorFamilyInstance = mepConnectorWithAngle.CreateConnector();
            _document.SetColor(connectorFamilyInstance, ModelPipeColor);
        });
        return connectorFamilyInstance;
    }

    private void RotateBack(IMepConnectorWithAngle mepConnectorWithAngle)
    {
        _document.DoTransaction("Rotating the connector back", () => mepConnectorWithAngle.RotateBack());
    }

    private void SetConnectorAngle(IMepConnectorWithAngle mepConnectorWithAngle, FamilyInstance connectorFamilyInstance)
    {
        _document.DoTransaction("Changing " + _connectorToolData.MepConnector + " connector angle",
            () => mepConnectorWithAngle.SetConnectorAngle(connectorFamilyInstance));
    }

    /// <summary>
    /// Example: 60 degrees gives true, so elbows are added. 89.5 gives false because it lies inside
    /// 88..92. Exactly 88 or 92 also gives false.
    /// </summary>
    private bool CanInsertAdditionalElbow(IMepConnectorWithElbow mepConnectorWithElbow)
    {
        var angle = MathUtilities.RadiansToDegrees(mepConnectorWithElbow.Angle);
        return angle < 90 - invalidAngleValueForElbowConnector ||
               angle > 90 + invalidAngleValueForElbowConnector;
    }

    private void DisconnectSideConnectors(IMepConnectorWithElbow mepConnectorWithElbow, FamilyInstance connectorFamilyInstance)
    {
        _document.DoTransaction("Disconnect side connectors",
            () => mepConnectorWithElbow.DisconnectSideConnectors(connectorFamilyInstance));
    }

    /// <summary>
    /// Inserts one elbow per side curve, in GetSideCurves order: one for a tee, two for a cross.
    /// </summary>
    private void InsertAdditionalElbows(IMepConnectorWithElbow mepConnectorWithElbow, FamilyInstance mainConnectorFamilyInstance)
    {
        var sideCurves = mepConnectorWithElbow.GetSideCurves();
        foreach (var curveWrapper in sideCurves)
        {
            InsertElbow(mainConnectorFamilyInstance, curveWrapper);
        }
    }

    private void InsertElbow(FamilyInstance mainConnectorFamilyInstance, MepCurveWrapper curveWrapper)
    {
        _document.DoTransaction("Inserting elbow connector", () =>
        {
            // Links the main fitting connector that GetNearConnector picks for the side curve's
            // far end to that side curve's near connector.
            _document.Create.NewElbowFitting(mainConnectorFamilyInstance.GetNearConnector(curveWrapper.FarConnector.Origin, true), curveWrapper.NearConnector);
        });
    }

    /// <summary>
    /// Any failure of ChangeTypeId is wrapped in FailChangeConnectorTypeException from inside the
    /// DoTransaction callback. Unlike the other paths, this exception carries no connector type.
    /// </summary>
    private void ChangeConnectorType(FamilyInstance instance, FamilySymbol connectorSymbol)
    {
        _document.DoTransaction("Changing connector type", () =>
        {
            try
            {
                instance.ChangeTypeId(connectorSymbol.Id);
            }
            catch (Exception ex)
            {
                throw new FailChangeConnectorTypeException(ex);
            }
        });
    }
}
