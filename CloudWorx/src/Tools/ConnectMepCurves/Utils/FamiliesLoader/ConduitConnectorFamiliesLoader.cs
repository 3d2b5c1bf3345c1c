/*
 * Supplies the conduit case of the connector family loader: conduit fittings as the category and,
 * for each connector type, a library path to the elbow, tee or cross family. Both constructors
 * only forward to the base loader; the second fixes the connector type, as FamiliesLoader does
 * when it asks for the default elbow.
 */
using Autodesk.Revit.DB;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.Tools.ConnectMepCurves.Exceptions;
using System.IO;

namespace CloudWorx.Tools.ConnectMepCurves.Utils.FamiliesLoader
{
    internal sealed class ConduitConnectorFamiliesLoader : BaseConnectorFamiliesLoader
    {
        private const string _conduitTeeFamily = "Conduit Junction Box - Tee - PVC";
        private const string _conduitCrossFamily = "Conduit Junction Box - Cross - PVC";

        public ConduitConnectorFamiliesLoader(ConnectorToolData connectorCreatorInputData)
            : base(connectorCreatorInputData)
        { }

        public ConduitConnectorFamiliesLoader(ConnectorToolData connectorCreatorInputData, MepConnectorType mepConnectorType)
            : base(connectorCreatorInputData, mepConnectorType)
        { }

        protected override BuiltInCategory GetCurveCategory() => BuiltInCategory.OST_ConduitFitting;

        protected override string GetPathToConnectorFamily()
        {
            // Elbow, Tee and Cross all resolve through Util.GetPathToLibraryFile against the
            // document; any other type throws FailToLoadConnectorFamilyException.
            switch (_connectorType)
            {
                case MepConnectorType.Elbow:
                    return Util.GetPathToLibraryFile(_document, GetConduitElbowPath());
                case MepConnectorType.Tee:
                    return Util.GetPathToLibraryFile(_document, GetConduitTeePath());
                case MepConnectorType.Cross:
                    return Util.GetPathToLibraryFile(_document, GetConduitCrossPath());
                default:
                    throw new FailToLoadConnectorFamilyException(_connectorType);
            }
        }

        private string GetConduitElbowPath()
        {
            // The same family name that ConnectorToolData uses for conduit radius elbows.
            return GetConduitPath("Conduit Elbow - without Fittings - RNC");
        }

        private string GetConduitTeePath()
        {
            return GetConduitPath(_conduitTeeFamily);
        }

        private string GetConduitCrossPath()
        {
            return GetConduitPath(_conduitCrossFamily);
        }

        private string GetConduitPath(string fileName)
        {
            // Builds the relative path Conduit/Fittings/RNC/, then the GetMetricString prefix,
            // then the file name and .rfa. On Windows the tee gives Conduit\Fittings\RNC\ + prefix
            // + "Conduit Junction Box - Tee - PVC.rfa".
            return $"Conduit{Path.DirectorySeparatorChar}Fittings{Path.DirectorySeparatorChar}RNC{Path.DirectorySeparatorChar}" + GetMetricString() + fileName + ".rfa";
        }
    }
}
