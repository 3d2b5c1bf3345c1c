/*
 * Carries the inputs that ConnectPipesForm needs: the document, candidate symbols, connector and
 * system kinds, connector permission, and the radius ratio's upper bound.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;

namespace CloudWorx.UIDialog
{
    internal class ConnectTubesInput
    {
        public double MaxCenterRadiusRatio { get; set; }

        public ICollection<FamilySymbol> FamilySymbols { get; set; }

        public MepConnectorType ConnectorType { get; set; }
       
        public Document Document { get; set; }

        public bool CanCreateConnector { get; set; }

        public MepSystemType MepSystemType { get; set; }
    }
}
