/*
 * Locates the SelviZa catalog folder on disk and maps steel section types to catalog file paths
 * and display names. GetCatalogPath probes a fixed list of folders and returns the first one that
 * exists. GetSteelCatalogPath appends a per-type file name to that folder. SecTypeFromName and
 * SecTypeNameOf translate between text labels and the integer values of SteelShapeTypes. Unknown
 * types and unknown names fall back to the rectangular tube type, so the type mappings never
 * return an error value.
 */
using Garrolor.Coe.API;
using System;
using System.IO;
using System.Reflection;
using SteelSecType = Garrolor.Coe.Models.SteelShapeTypes;

namespace Garrolor.Coe.Models
{
    public static class CatalogUtility
    {
        /// <summary>
        /// Probes the candidates in order and returns the first folder that exists. The order is
        /// the shared application-data catalog folder, the Program Files library tables folder and
        /// its x86 counterpart, then Catalogs beside the running assembly and one level above it.
        /// Each returned path ends in a backslash, so callers can append a file name directly. An
        /// empty string means none of the folders exist.
        /// </summary>
        public static string GetCatalogPath()
        {
            string catalogPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\SelviZa\Catalogs\";
            if (Directory.Exists(catalogPath))
            {
                return catalogPath;
            }
            catalogPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\SelviZa\Cyclone\Lib\Tables\";
            if (Directory.Exists(catalogPath))
            {
                return catalogPath;
            }
            catalogPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + @"\SelviZa\Cyclone\Lib\Tables\";
            if (Directory.Exists(catalogPath))
            {
                return catalogPath;
            }
            catalogPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\SelviZa\Cyclone\Lib\Tables\";
            if (Directory.Exists(catalogPath))
            {
                return catalogPath;
            }
            // Path.GetDirectoryName drops the assembly file name, so these last two candidates are
            // relative to the folder that holds this assembly.
            catalogPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\Catalogs\";
            if (Directory.Exists(catalogPath))
            {
                return catalogPath;
            }
            catalogPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\..\Catalogs\";
            if (Directory.Exists(catalogPath))
            {
                return catalogPath;
            }
            return "";
        }
        /// <summary>
        /// Joins the catalog folder with a per-type file name that has no extension. For example,
        /// WideFlange under the application-data folder gives ...\SelviZa\Catalogs\Steel - Wide
        /// Flange. Returns empty when GetCatalogPath finds no folder. Any value outside the five
        /// cases gets the rectangular tube catalog.
        /// </summary>
        public static string GetSteelCatalogPath(int secType)
        {
            string catalogPath = CatalogUtility.GetCatalogPath();
            if (catalogPath.IsEmpty())
                return "";
            switch (secType)
            {
                case (int)SteelSecType.WideFlange:
                    return catalogPath + @"Steel - Wide Flange";
                case (int)SteelSecType.Tee:
                    return catalogPath + @"Steel - Tee";
                case (int)SteelSecType.Channel:
                    return catalogPath + @"Steel - Channel";
                case (int)SteelSecType.RectangularTube:
                    return catalogPath + @"Steel - Rectangular Tube";
                case (int)SteelSecType.Angle:
                    return catalogPath + @"Steel - Angle";
            }
            return catalogPath + @"Steel - Rectangular Tube";
        }
        /// <summary>
        /// Full names and word aliases match with case ignored, but the one-letter codes B, I, T,
        /// C, O and L match only in upper case, so "t" is not a Tee and drops to the default. The
        /// bar/rectangle group and the tube group both resolve to RectangularTube. Null and any
        /// unmatched text also resolve to RectangularTube, because string.Compare ranks null below
        /// every string and so never returns 0 here.
        /// </summary>
        public static int SecTypeFromName(string? secTypeName)
        {
            if (string.Compare(secTypeName, "SteelBar", ignoreCase: true) == 0
                || string.Compare(secTypeName, "Rectangle", ignoreCase: true) == 0
                || string.Compare(secTypeName, "Bar", ignoreCase: true) == 0
                || string.Compare(secTypeName, "B") == 0)
            {
                return ((int)SteelSecType.RectangularTube);
            }
            if (string.Compare(secTypeName, "SteelWideFlange", ignoreCase: true) == 0
                || string.Compare(secTypeName, "Wide Flange", ignoreCase: true) == 0
                || string.Compare(secTypeName, "I-beam", ignoreCase: true) == 0
                || string.Compare(secTypeName, "I") == 0)
            {
                return ((int)SteelSecType.WideFlange);
            }
            if (string.Compare(secTypeName, "SteelTee", ignoreCase: true) == 0
                || string.Compare(secTypeName, "Tee", ignoreCase: true) == 0
                || string.Compare(secTypeName, "T") == 0)
            {
                return ((int)SteelSecType.Tee);
            }
            if (string.Compare(secTypeName, "SteelChannel", ignoreCase: true) == 0
                || string.Compare(secTypeName, "Channel", ignoreCase: true) == 0
                || string.Compare(secTypeName, "C") == 0)
            {
                return ((int)SteelSecType.Channel);
            }
            if (string.Compare(secTypeName, "SteelRectangularTube", ignoreCase: true) == 0
                || string.Compare(secTypeName, "Rectangular Tube", ignoreCase: true) == 0
                || string.Compare(secTypeName, "Tube", ignoreCase: true) == 0
                || string.Compare(secTypeName, "O") == 0)
            {
                return ((int)SteelSecType.RectangularTube);
            }
            if (string.Compare(secTypeName, "SteelAngle", ignoreCase: true) == 0
                || string.Compare(secTypeName, "Angle", ignoreCase: true) == 0
                || string.Compare(secTypeName, "L") == 0)
            {
                return ((int)SteelSecType.Angle);
            }
            return ((int)SteelSecType.RectangularTube);
        }
        /// <summary>
        /// Each label returned here is one of the aliases SecTypeFromName accepts, so a round trip
        /// keeps the type: Channel gives "Channel", which maps back to Channel. Values outside the
        /// five cases read as Rectangular Tube.
        /// </summary>
        public static string SecTypeNameOf(int secType)
        {
            switch (secType)
            {
                case (int)SteelSecType.WideFlange:
                    return "Wide Flange";
                case (int)SteelSecType.Tee:
                    return "Tee";
                case (int)SteelSecType.Channel:
                    return "Channel";
                case (int)SteelSecType.RectangularTube:
                    return "Rectangular Tube";
                case (int)SteelSecType.Angle:
                    return "Angle";
            }
            return "Rectangular Tube";
        }
    }
}
