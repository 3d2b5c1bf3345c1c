/*
 * Picks the duct, pipe or conduit loader from the tool data's system type and asks it for
 * connector family symbols: for the loader's own connector type, for a named family, or for the
 * default elbow. A new loader is built on each call, so nothing is kept here between calls.
 */
using Autodesk.Revit.DB;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.Tools.ConnectMepCurves.Exceptions;
using System.Collections.Generic;
using System.Linq;

namespace CloudWorx.Tools.ConnectMepCurves.Utils.FamiliesLoader
{
    internal static class FamiliesLoader
    {
        public static ICollection<FamilySymbol> GetFamilySymbols(ConnectorToolData connectorCreatorInputData)
        {
            return GetBaseConnectorLoader(connectorCreatorInputData).GetConnectorFamilies();
        }

        /// <summary>
        /// ConnectorToolData uses this to fetch the radius elbow family by name; the result may be
        /// empty, which that caller turns into an exception.
        /// </summary>
        public static IEnumerable<FamilySymbol> GetFamilySymbols(ConnectorToolData connectorCreatorInputData, string familyName)
        {
            return GetBaseConnectorLoader(connectorCreatorInputData).GetConnectorFamilies(familyName);
        }

        /// <summary>
        /// Builds the loader with the connector type forced to Elbow, whatever the tool data holds,
        /// and returns the first loaded symbol, or null when none load.
        /// </summary>
        public static FamilySymbol GetDefaultElbowFamily(ConnectorToolData connectorCreatorInputData)
        {
            BaseConnectorFamiliesLoader baseConnectorFamiliesLoader;
            switch (connectorCreatorInputData.MepSystemType)
            {
                case MepSystemType.Duct:
                    baseConnectorFamiliesLoader = new DuctConnectorFamiliesLoader(connectorCreatorInputData, MepConnectorType.Elbow);
                    break;
                case MepSystemType.Pipe:
                    baseConnectorFamiliesLoader = new PipeConnectorFamiliesLoader(connectorCreatorInputData, MepConnectorType.Elbow);
                    break;
                case MepSystemType.Conduit:
                    baseConnectorFamiliesLoader = new ConduitConnectorFamiliesLoader(connectorCreatorInputData, MepConnectorType.Elbow);
                    break;
                default:
                    throw new UnsupportedMepTypeException(connectorCreatorInputData.MepSystemType);
            }

            var loadedFamilySymbols = baseConnectorFamiliesLoader.GetConnectorFamilies();
            return loadedFamilySymbols.Count != 0 ? loadedFamilySymbols.First() : null;
        }

        /// <summary>
        /// Uses the constructors without a connector type, leaving that choice to the base loader;
        /// an unknown system type throws UnsupportedMepTypeException.
        /// </summary>
        private static BaseConnectorFamiliesLoader GetBaseConnectorLoader(ConnectorToolData connectorCreatorInputData)
        {
            switch (connectorCreatorInputData.MepSystemType)
            {
                case MepSystemType.Duct:
                    return new DuctConnectorFamiliesLoader(connectorCreatorInputData);
                case MepSystemType.Pipe:
                    return new PipeConnectorFamiliesLoader(connectorCreatorInputData);
                case MepSystemType.Conduit:
                    return new ConduitConnectorFamiliesLoader(connectorCreatorInputData);
                default:
                    throw new UnsupportedMepTypeException(connectorCreatorInputData.MepSystemType);
            }
        }
    }
}
