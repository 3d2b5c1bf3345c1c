/*
 * Supplies the pipe case of the connector family loader: pipe fittings as the category and, for
 * each connector type, the family file path. Tee and cross come from the library's generic pipe
 * fittings with the metric prefix. The elbow is the Pipe Elbow Round Radius family that
 * ConnectorToolData uses for custom ratios, taken from the install folder.
 */
using Autodesk.Revit.DB;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.Tools.ConnectMepCurves.Exceptions;
using System.IO;

namespace CloudWorx.Tools.ConnectMepCurves.Utils.FamiliesLoader
{
    internal sealed class PipeConnectorFamiliesLoader : BaseConnectorFamiliesLoader
    {
        public PipeConnectorFamiliesLoader(ConnectorToolData connectorCreatorInputData)
            : base(connectorCreatorInputData)
        { }

        public PipeConnectorFamiliesLoader(ConnectorToolData connectorCreatorInputData, MepConnectorType mepConnectorType)
            : base(connectorCreatorInputData, mepConnectorType)
        { }

        protected override BuiltInCategory GetCurveCategory() => BuiltInCategory.OST_PipeFitting;

        protected override string GetPathToConnectorFamily()
        {
            // Elbow returns the install-folder path directly, without library resolution; Tee and
            // Cross go through Util.GetPathToLibraryFile; any other type throws
            // FailToLoadConnectorFamilyException.
            switch (_connectorType)
            {
                case MepConnectorType.Elbow:
                    return GetPipeElbowPath();
                case MepConnectorType.Tee:
                    return Util.GetPathToLibraryFile(_document, GetPipeTeePath());
                case MepConnectorType.Cross:
                    return Util.GetPathToLibraryFile(_document, GetPipeCrossPath());
                default:
                    throw new FailToLoadConnectorFamilyException(_connectorType);
            }
        }

        private string GetPipeElbowPath()
        {
            return Util.PathToInstallFolder + $"{Path.DirectorySeparatorChar}Piping{Path.DirectorySeparatorChar}Pipe Elbow Round Radius.rfa";
        }

        private string GetPipeTeePath()
        {
            // For example, Pipe/Fittings/Generic/ + GetMetricString prefix + "Tee - Generic.rfa",
            // which is then passed to Util.GetPathToLibraryFile.
            return $"Pipe{Path.DirectorySeparatorChar}Fittings{Path.DirectorySeparatorChar}Generic{Path.DirectorySeparatorChar}" + GetMetricString() + "Tee - Generic.rfa";
        }

        private string GetPipeCrossPath()
        {
            return $"Pipe{Path.DirectorySeparatorChar}Fittings{Path.DirectorySeparatorChar}Generic{Path.DirectorySeparatorChar}" + GetMetricString() + "Cross - Generic.rfa";
        }
    }
}
