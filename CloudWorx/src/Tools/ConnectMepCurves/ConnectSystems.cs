/*
 * Connects two picked MEP curves with a fitting. Execute picks the curves and any insulation,
 * builds a ConnectorToolData from them, runs the analyzer for the curves' system type to find the
 * connector, loads matching family symbols and shows a dialog. The chosen family and ratio are
 * stored and, if the user asked for an elbow, the creator for the system type builds it. Any
 * exception along the way is logged, shown in a message box and turns into Result.Failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx.Commands;
using CloudWorx.Exceptions;
using CloudWorx.Tools.ConnectMepCurves.ConnectorAnalyzers;
using CloudWorx.Tools.ConnectMepCurves.ConnectorCreator;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.Tools.ConnectMepCurves.Exceptions;
using CloudWorx.Tools.ConnectMepCurves.Utils;
using CloudWorx.Tools.ConnectMepCurves.Utils.FamiliesLoader;
using CloudWorx.Tools.ConnectMepCurves.Utils.PickTool;
using CloudWorx.UI;
using CloudWorx.UIDialog;
using CloudWorx.UIDialog.Helpers;
using static CloudWorx.Properties.Resources;
using static System.Math;

namespace CloudWorx.Tools.ConnectMepCurves
{
    [Transaction(TransactionMode.Manual)]
    public sealed class ConnectSystems : CwExternalCommandModeling
    {
        /// <summary>
        /// Shared state filled in Execute and read by the helpers below, so the helpers only work
        /// after the pick succeeds and ConnectorToolData is built.
        /// </summary>
        private ConnectorToolData _connectorToolData;
        private InsulationLiningBase _insulation;

        public override Result Execute(ExternalCommandData commandData)
        {
            try
            {
                var uiDocument = commandData.Application.ActiveUIDocument;
                var document = uiDocument.Document;

                var mepSystemsPickTool = new MepSystemsPickTool(uiDocument);
                // A cancelled or failed pick ends the command before any data is built.
                if (!mepSystemsPickTool.GetElementsForConnection()) return Result.Cancelled;
                _insulation = mepSystemsPickTool.InsulationLiningBase;

                _connectorToolData = new ConnectorToolData(uiDocument, document, mepSystemsPickTool.FirstMepCurve, mepSystemsPickTool.SecondMepCurve);

                var connectorAnalyzer = GetConnectorAnalyzer(uiDocument);
                connectorAnalyzer.Analyze();
                // The analyzed connector must be stored before loading family symbols and building
                // the dialog input, both of which read MepConnector.
                _connectorToolData.SetMepConnector(connectorAnalyzer.MepConnector);
                var familySymbols = FamiliesLoader.GetFamilySymbols(_connectorToolData);

                // Without a family symbol there is nothing to offer, so the dialog is not shown.
                if (familySymbols.Count == 0) return Result.Cancelled;

                using (var connectPipesForm = new ConnectPipesForm(new ConnectTubesInput
                {
                    FamilySymbols = familySymbols,
                    MaxCenterRadiusRatio = GetMaxCenterRadiusRatio(),
                    ConnectorType = _connectorToolData.MepConnector.ConnectorType,
                    Document = document,
                    CanCreateConnector = _connectorToolData.MepConnector.CanBeCreated,
                    MepSystemType = _connectorToolData.MepSystemType
                }))
                {
                    if (connectPipesForm.ShowDialog(UITool.GetRevitWindowHandle(uiDocument)) != DialogResult.OK) return Result.Cancelled;
                    // The chosen family and ratio are stored even when no elbow is created; in
                    // that case the command ends with Succeeded after the dialog is disposed.
                    _connectorToolData.SetConnectorFamily(connectPipesForm.ElbowSymbol, familySymbols, connectPipesForm.ChangeCenterRadiusRatio, connectPipesForm.CenterRadiusRatio);
                    if (connectPipesForm.CreateElbow) return CreateConnector();
                }
            }
            catch (Exception exception)
            {
                // Exceptions from the pick, analyzers, loaders and creators, including
                // UnsupportedMepTypeException, all end here.
                CrLog.Write(exception);
                CrLog.MessageBox(ResManager.GetString(Info), exception.Message);
                return Result.Failed;
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Upper bound the dialog gets for the center radius ratio: the shorter curve length minus
        /// the main curve's size (plus insulation thickness), divided by twice that size. For
        /// example, lengths 10 and 12, size 1 and insulation 0.5 give (10 - 1.5) / 3 = 2.8333 after
        /// rounding to four decimals.
        /// </summary>
        private double GetMaxCenterRadiusRatio()
        {
            var minLength = new List<Line>
            {
                _connectorToolData.MainMepCurve.GetLine(),
                _connectorToolData.SideMepCurve.GetLine()
            }.Min(line => line.Length);

            var curveSize = _connectorToolData.MainMepCurve.GetCurveSize(_connectorToolData.Shape);
            if (_insulation != null) curveSize += _insulation.Thickness;

            var ratio = (minLength - curveSize) / (2 * curveSize);
            return Round(ratio, 4);
        }

        /// <summary>
        /// Chooses the analyzer by system type; conduit, duct and pipe are handled and any other
        /// type throws.
        /// </summary>
        private BaseConnectorAnalyzer GetConnectorAnalyzer(UIDocument uiDocument)
        {
            switch (_connectorToolData.MepSystemType)
            {
                case MepSystemType.Conduit:
                    return new ConduitConnectorAnalyzer(uiDocument, _connectorToolData);
                case MepSystemType.Duct:
                    return new DuctConnectorAnalyzer(uiDocument, _connectorToolData);
                case MepSystemType.Pipe:
                    return new PipeConnectorAnalyzer(uiDocument, _connectorToolData);
                default:
                    throw new UnsupportedMepTypeException(_connectorToolData.MepSystemType);
            }
        }

        /// <summary>
        /// Conduits use the general MepConnectorCreator while ducts and pipes have their own
        /// creators; the returned Result becomes the command's result.
        /// </summary>
        private Result CreateConnector()
        {
            switch (_connectorToolData.MepSystemType)
            {
                case MepSystemType.Conduit:
                    return new MepConnectorCreator(_connectorToolData).CreateMepConnector();
                case MepSystemType.Duct:
                    return new DuctConnectorCreator(_connectorToolData).CreateMepConnector();
                case MepSystemType.Pipe:
                    return new PipeConnectorCreator(_connectorToolData).CreateMepConnector();
                default:
                    throw new UnsupportedMepTypeException(_connectorToolData.MepSystemType);
            }
        }
    }
}
