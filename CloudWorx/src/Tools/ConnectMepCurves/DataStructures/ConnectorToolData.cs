/*
 * Gathers what the connect tool needs about two picked curves: which is main and which is side,
 * the curve type, the system kind and the profile shape, all fixed in the constructor. Later
 * callers attach the connector to build and the fitting family symbol. When a custom center-radius
 * ratio is asked for, the symbol is first looked up among the given candidates, then in the
 * matching elbow family loaded through FamiliesLoader, and as a last step a symbol is duplicated
 * with the new ratio.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using CloudWorx.Tools.ConnectMepCurves.Connectors;
using CloudWorx.Tools.ConnectMepCurves.Connectors.ConnectorIntefaces;
using CloudWorx.Tools.ConnectMepCurves.Exceptions;
using CloudWorx.Tools.ConnectMepCurves.Utils;
using CloudWorx.Tools.ConnectMepCurves.Utils.FamiliesLoader;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CloudWorx.Tools.ConnectMepCurves.DataStructures
{
    internal sealed class ConnectorToolData
    {
        public ConnectorToolData(UIDocument uiDocument, Document document, MEPCurve firstMepCurve, MEPCurve secondMepCurve)
        {
            UIDocument = uiDocument;
            Document = document;
            // A horizontal first curve becomes main; otherwise the second does. If both are
            // horizontal, main is first and side is second; if neither is, main is second and side
            // is first.
            MainMepCurve = firstMepCurve.IsHorizontal() ? firstMepCurve : secondMepCurve;
            SideMepCurve = firstMepCurve.IsHorizontal() ? secondMepCurve : firstMepCurve;
            // Must run after MainMepCurve is set, because the system type is read from it.
            MepSystemType = GetMepSystemType();
            // The type always comes from the first curve given, whichever curve ends up as main.
            MepCurveType = (MEPCurveType)document.GetElement(firstMepCurve.GetTypeId());
            // Only ducts can have a non-round profile; pipes and conduits are treated as Round.
            Shape = MepSystemType == MepSystemType.Duct
                ? FitDuctUtil.GetShape(document, MepCurveType)
                : ConnectorProfileType.Round;
        }

        public Document Document { get; }

        public UIDocument UIDocument { get; }

        public MEPCurve MainMepCurve { get; }

        public MEPCurve SideMepCurve { get; }

        public MEPCurveType MepCurveType { get; }

        public MepSystemType MepSystemType { get; }

        public ConnectorProfileType Shape { get; }

        public FamilySymbol ConnectorFamilySymbol { get; private set; }

        public IBaseMepConnector MepConnector { get; private set; }

        public void SetMepConnector(BaseMepConnector baseMepConnector) => MepConnector = baseMepConnector;

        /// <summary>
        /// Without changeCenterRadiusRatio, the selected symbol is kept as is. With it, the
        /// selection is ignored: the first candidate whose Radius Multiplier matches the ratio
        /// wins, and if none does, a custom elbow symbol is found or created.
        /// </summary>
        public void SetConnectorFamily(FamilySymbol selectedConnectorFamilySymbol, ICollection<FamilySymbol> allFamilySymbols, bool changeCenterRadiusRatio, double centerRadiusRatio)
        {
            ConnectorFamilySymbol = selectedConnectorFamilySymbol;

            if (!changeCenterRadiusRatio)
                return;

            ConnectorFamilySymbol = allFamilySymbols.FirstOrDefault(f => IsFamilyBendRatioValid(f, centerRadiusRatio));

            if (ConnectorFamilySymbol == null)
                ConnectorFamilySymbol = GetCustomBendRatioElbowSymbol(centerRadiusRatio);
        }

        public override string ToString()
        {
            return MepCurveType.ToString().ToLower();
        }

        /// <summary>
        /// Dispatches on the main curve's runtime class; anything not matched throws
        /// UnsupportedMepTypeException naming that class.
        /// </summary>
        private MepSystemType GetMepSystemType()
        {
            if (MainMepCurve is Pipe || MainMepCurve is PipeInsulation)
                return MepSystemType.Pipe;
            if (MainMepCurve is Duct || MainMepCurve is DuctInsulation)
                return MepSystemType.Duct;
            if (MainMepCurve is Conduit)
                return MepSystemType.Conduit;

            throw new UnsupportedMepTypeException(MainMepCurve.GetType());
        }

        /// <summary>
        /// Loads the symbols of this system's radius elbow family; an empty result throws
        /// FailConnectMepCurvesException. A symbol that already matches the ratio is reused.
        /// Otherwise the first symbol is duplicated inside a transaction and its ratio is set.
        /// </summary>
        private FamilySymbol GetCustomBendRatioElbowSymbol(double centerRadiusRatio)
        {
            var centerRadiusFamilyName = GetCustomCenterRadiusFamilyName();

            var familySymbols = FamiliesLoader.GetFamilySymbols(this, centerRadiusFamilyName);

            if (familySymbols.Count() == 0)
                throw new FailConnectMepCurvesException();

            var familySymbol = familySymbols.FirstOrDefault(f => IsFamilyBendRatioValid(f, centerRadiusRatio));

            if (familySymbol != null)
                return familySymbol;

            familySymbol = familySymbols.First();

            Util.DoTransaction(Document, "New Family symbol creation", () =>
            {
                // The new name is the ratio rounded to three places followed by D for round or W
                // for other shapes; for example, ratio 1.23456 on a round duct gives "1.235 D".
                var shape = Shape == ConnectorProfileType.Round ? "D" : "W";
                familySymbol = (FamilySymbol)familySymbol.Duplicate($"{Math.Round(centerRadiusRatio, 3)} {shape}");
                familySymbol.GetParameters("Radius Multiplier")[0].Set(centerRadiusRatio);
            });

            return familySymbol;
        }

        /// <summary>
        /// True only when the symbol has a Radius Multiplier parameter whose value lies within
        /// 0.001 of the ratio; for 1.5, a stored 1.5004 matches but 1.502 does not.
        /// </summary>
        private bool IsFamilyBendRatioValid(FamilySymbol familySymbol, double centerRadiusRatio)
        {
            var parameters = familySymbol.GetParameters("Radius Multiplier");
            return parameters.Count != 0 && Math.Abs(parameters[0].AsDouble() - centerRadiusRatio) < 0.001;
        }

        /// <summary>
        /// Picks the radius elbow family name by system type and, for ducts, by profile shape;
        /// isForProject marks the names that receive the metric prefix below.
        /// </summary>
        private string GetCustomCenterRadiusFamilyName()
        {
            var centerRadiusFamilyName = string.Empty;
            bool isForProject = false;
            switch (MepSystemType)
            {
                case MepSystemType.Duct:
                    if (Shape == ConnectorProfileType.Round)
                    {
                        centerRadiusFamilyName = "Round Elbow";
                        isForProject = true;
                    }
                    else if (Shape == ConnectorProfileType.Oval)
                        centerRadiusFamilyName = "Duct Elbow Oval Radius";
                    else
                    {
                        centerRadiusFamilyName = "Rectangular Elbow - Radius";
                        isForProject = true;
                    }
                    break;
                case MepSystemType.Pipe:
                    centerRadiusFamilyName = "Pipe Elbow Round Radius";
                    break;
                case MepSystemType.Conduit:
                    centerRadiusFamilyName = "Conduit Elbow - without Fittings - RNC";
                    isForProject = true;
                    break;
                default:
                    throw new UnsupportedMepTypeException(MepSystemType);
            }

            // Only the library duct and conduit families get the "M_" prefix in metric documents.
            // The pipe and oval names stay unchanged.
            if (Document.DisplayUnitSystem == DisplayUnit.METRIC && isForProject)
                centerRadiusFamilyName = "M_" + centerRadiusFamilyName;

            return centerRadiusFamilyName;
        }
    }
}
