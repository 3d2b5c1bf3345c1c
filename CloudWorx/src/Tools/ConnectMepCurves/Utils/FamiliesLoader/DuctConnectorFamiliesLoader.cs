/*
 * Supplies the duct case of the connector family loader: duct fittings as the category, a filter
 * that drops symbols of other profile shapes, and a family path chosen by profile shape and
 * connector type. Round and rectangular families, and every tee and cross, come from the library
 * through Util.GetPathToLibraryFile with the metric prefix in the file name. Only the oval elbow
 * comes from the install folder.
 */
using Autodesk.Revit.DB;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.Tools.ConnectMepCurves.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CloudWorx.Tools.ConnectMepCurves.Utils.FamiliesLoader
{
    internal sealed class DuctConnectorFamiliesLoader : BaseConnectorFamiliesLoader
    {
        /// <summary>
        /// The profile shape taken from the tool data; it chooses both the path branch and which
        /// loaded symbols survive filtering.
        /// </summary>
        private readonly ConnectorProfileType _shape;

        public DuctConnectorFamiliesLoader(ConnectorToolData connectorCreatorInputData)
            : base(connectorCreatorInputData)
        {
            // Both constructors read the shape the same way; they differ only in whether a
            // connector type is passed to the base.
            _shape = connectorCreatorInputData.Shape;
        }

        public DuctConnectorFamiliesLoader(ConnectorToolData connectorCreatorInputData, MepConnectorType mepConnectorType)
            : base(connectorCreatorInputData, mepConnectorType)
        {
            _shape = connectorCreatorInputData.Shape;
        }

        /// <summary>
        /// Keeps only symbols whose family name contains the shape's enum name; for example, Round
        /// keeps "Round Elbow" and drops "Rectangular Tee". The result is an array, so the filter
        /// runs once.
        /// </summary>
        protected override ICollection<FamilySymbol> FilterFamilySymbols(IEnumerable<FamilySymbol> familySymbols)
        {
            return familySymbols.Where(f => IsFamilyNameContainsShapeName(f)).ToArray();
        }

        protected override BuiltInCategory GetCurveCategory() => BuiltInCategory.OST_DuctFitting;

        protected override string GetPathToConnectorFamily()
        {
            // Dispatches first on shape, then on connector type; shapes other than Round, Oval and
            // Rectangular throw FailToLoadConnectorFamilyException with the connector type.
            switch (_shape)
            {
                case ConnectorProfileType.Round:
                    return GetPathToDuctRoundConnectorFamily();
                case ConnectorProfileType.Oval:
                    return GetPathToDuctOvalConnectorFamily();
                case ConnectorProfileType.Rectangular:
                    return GetPathToDuctRectangularConnectorFamily();
                default:
                    throw new FailToLoadConnectorFamilyException(_connectorType);
            }
        }

        private bool IsFamilyNameContainsShapeName(FamilySymbol familySymbol)
        {
            // A case-insensitive substring test: Oval matches both "Duct Elbow Oval Radius" and
            // "Oval Tee - Straight".
            return familySymbol.FamilyName.IndexOf(_shape.ToString(), StringComparison.OrdinalIgnoreCase) > -1;
        }

        private string GetPathToDuctRoundConnectorFamily()
        {
            switch (_connectorType)
            {
                case MepConnectorType.Elbow:
                    // For example, Round Elbow gives Duct/Fittings/Round/Elbows/ + prefix + "Round
                    // Elbow.rfa" before library resolution.
                    return Util.GetPathToLibraryFile(_document, GetDuctElbowRoundPath());
                case MepConnectorType.Tee:
                    return Util.GetPathToLibraryFile(_document, GetDuctTeeRoundPath());
                case MepConnectorType.Cross:
                    return Util.GetPathToLibraryFile(_document, GetDuctCrossRoundPath());
                default:
                    throw new FailToLoadConnectorFamilyException(_connectorType);
            }
        }

        private string GetPathToDuctOvalConnectorFamily()
        {
            switch (_connectorType)
            {
                case MepConnectorType.Elbow:
                    // The oval elbow is the only duct family taken from the install folder rather
                    // than the library, and it gets no library resolution.
                    return DuctElbowOvalPath;
                case MepConnectorType.Tee:
                    return Util.GetPathToLibraryFile(_document, GetDuctTeeOvalPath());
                case MepConnectorType.Cross:
                    return Util.GetPathToLibraryFile(_document, GetDuctCrossOvalPath());
                default:
                    throw new FailToLoadConnectorFamilyException(_connectorType);
            }
        }

        private string GetPathToDuctRectangularConnectorFamily()
        {
            switch (_connectorType)
            {
                case MepConnectorType.Elbow:
                    return Util.GetPathToLibraryFile(_document, GetDuctElbowRectangularPath());
                case MepConnectorType.Tee:
                    return Util.GetPathToLibraryFile(_document, GetDuctTeeRectangularPath());
                case MepConnectorType.Cross:
                    return Util.GetPathToLibraryFile(_document, GetDuctCrossRectangularPath());
                default:
                    throw new FailToLoadConnectorFamilyException(_connectorType);
            }
        }

        /// <summary>
        /// Library paths follow Duct/Fittings/&lt;shape&gt;/&lt;Elbows|Tees|Crosses&gt;/, then the
        /// GetMetricString prefix and the file name.
        /// </summary>
        private string GetDuctElbowRoundPath()
        {
            return $"Duct{Path.DirectorySeparatorChar}Fittings{Path.DirectorySeparatorChar}Round{Path.DirectorySeparatorChar}Elbows{Path.DirectorySeparatorChar}" + GetMetricString() + "Round Elbow.rfa";
        }

        private string DuctElbowOvalPath
        {
            // An absolute path under the install folder's Piping directory, with no metric prefix;
            // the file name matches the oval family name that ConnectorToolData looks up.
            get => Util.PathToInstallFolder + $"{Path.DirectorySeparatorChar}Piping{Path.DirectorySeparatorChar}Duct Elbow Oval Radius.rfa";
        }

        private string GetDuctElbowRectangularPath()
        {
            return $"Duct{Path.DirectorySeparatorChar}Fittings{Path.DirectorySeparatorChar}Rectangular{Path.DirectorySeparatorChar}Elbows{Path.DirectorySeparatorChar}" + GetMetricString() + "Rectangular Elbow - Radius.rfa";
        }

        private string GetDuctTeeRoundPath()
        {
            return $"Duct{Path.DirectorySeparatorChar}Fittings{Path.DirectorySeparatorChar}Round{Path.DirectorySeparatorChar}Tees{Path.DirectorySeparatorChar}" + GetMetricString() + "Round Tee.rfa";
        }

        private string GetDuctTeeOvalPath()
        {
            // Oval tees and crosses use the Straight variants.
            return $"Duct{Path.DirectorySeparatorChar}Fittings{Path.DirectorySeparatorChar}Oval{Path.DirectorySeparatorChar}Tees{Path.DirectorySeparatorChar}" + GetMetricString() + "Oval Tee - Straight.rfa";
        }

        private string GetDuctTeeRectangularPath()
        {
            return $"Duct{Path.DirectorySeparatorChar}Fittings{Path.DirectorySeparatorChar}Rectangular{Path.DirectorySeparatorChar}Tees{Path.DirectorySeparatorChar}" + GetMetricString() + "Rectangular Tee.rfa";
        }

        private string GetDuctCrossRoundPath()
        {
            return $"Duct{Path.DirectorySeparatorChar}Fittings{Path.DirectorySeparatorChar}Round{Path.DirectorySeparatorChar}Crosses{Path.DirectorySeparatorChar}" + GetMetricString() + "Round Cross.rfa";
        }

        private string GetDuctCrossOvalPath()
        {
            return $"Duct{Path.DirectorySeparatorChar}Fittings{Path.DirectorySeparatorChar}Oval{Path.DirectorySeparatorChar}Crosses{Path.DirectorySeparatorChar}" + GetMetricString() + "Oval Cross - Straight.rfa";
        }

        private string GetDuctCrossRectangularPath()
        {
            return $"Duct{Path.DirectorySeparatorChar}Fittings{Path.DirectorySeparatorChar}Rectangular{Path.DirectorySeparatorChar}Crosses{Path.DirectorySeparatorChar}" + GetMetricString() + "Rectangular Cross.rfa";
        }
    }
}
