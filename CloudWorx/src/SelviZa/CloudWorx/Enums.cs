/*
 * Groups integer codes as const int fields on static classes instead of enums, so they convert to
 * and from int without casts. The compiler copies each const value into the code that uses it, so
 * changing a value requires rebuilding every assembly that reads it. Several classes also define a
 * range bound or reserve sentinel values such as -1 and 0.
 */
namespace SelviZa.CloudWorx
{
    public static class FenceType
    {
        /// <summary>
        /// Polygon is 0, and Unspecified is 3, the value after the three concrete shapes.
        /// </summary>
        public const int Polygon = 0;           //!< Polygon fence type.
        public const int Rectangle = 1;         //!< Rectangle fence type.
        public const int Circle = 2;            //!< Circle fence type.
        public const int Unspecified = 3;       //!< Fence is not specified.
    }

    public static class FenceOperation
    {
        public const int Hide_Outside = 0;      //!< Hide point outside the fence region.
        public const int Hide_Inside = 1;       //!< Hide point inside the fence region.
    }

    public static class ColormapMode   // Types of Colormap
    {
        public const int Unspecified = 0;       //!< Colormap mode is not specified.
        public const int ColorFromScanner = 1; //!< Use the color information acquired from the scanner.
        public const int IntensityMap = 2; //!< The color depends on the intensity.
        public const int ElevationMap = 3; //!< The color depends on the elevation.
        public const int DistanceMap = 4; //!< The color depends on the distance.
        public const int SingleColor = 5; //!< All points are shown in a single color.
        public const int ClassMap = 6;    //!< The color depends on the classification.
        /// <summary>
        /// Aliases ClassMap (6), so valid modes are 0..6 with 0 meaning unspecified; a mode added
        /// after ClassMap must also move MaxValue.
        /// </summary>
        public const int MaxValue = ClassMap;
    }

    public static class ColormapScheme
    {
        public const int Unspecified = 0;       //!< Colormap scheme is not specified and default is to be used.
        /// <summary>
        /// Has the same value 0 as Unspecified, so a stored 0 reads as either one; the named
        /// schemes run from 1 to 9.
        /// </summary>
        public const int Custom = 0;            //!< A user defined colormap scheme.
        public const int MultiHue = 1;          //!< The multi hue colormap scheme.
        public const int GrayScale = 2;         //!< The gray scale colormap scheme.
        public const int Red = 3;               //!< Shades of red for the colormap scheme.
        public const int Green = 4;             //!< Shades of green for the colormap scheme.
        public const int Blue = 5;              //!< Shades of blue for the colormap scheme.
        public const int Geomatic_BGBrO = 6;    //!< BGBrO colormap scheme.
        public const int Geomatic_BrGW = 7;     //!< BrGW colormap scheme.
        public const int Geomatic_BGYBrPW = 8;  //!< BGYBrPW colormap scheme.
        public const int Geomatic_BGYR = 9;     //!< BGYR colormap scheme.
        /// <summary>
        /// Aliases Geomatic_BGYR (9), the highest scheme value.
        /// </summary>
        public const int MaxValue = ColormapScheme.Geomatic_BGYR;
    }

    public static class M3DPOSETYPE
    {
        /// <summary>
        /// Four pose kinds numbered 0..3 with no gaps.
        /// </summary>
        public const int PINHOLE_CAMERA = 0;
        public const int LUT_CAMERA = 1;
        public const int DUAL_FISHEYE_CAMERA = 2;
        public const int FLAT = 3;
    }

    public static class ActivePointCloudState
    {
        /// <summary>
        /// The values are 0, 1, 3 and 5, and 2 and 4 are unassigned, so code cannot assume these
        /// states are consecutive.
        /// </summary>
        public const int None = 0;
        public const int Cyclone = 1;
        public const int JetStream = 3;
        public const int Recap = 5;
    }

    public static class CatalogObjectType
    {
        /// <summary>
        /// -1 marks no object. The fitting shapes run from 0 to 7 and the steel sections from 8 to
        /// 12; FlangeBlind (4) and FlangeNecked (5) equal the FlangeType values.
        /// </summary>
        public const int None = -1;
        public const int Cylinder = 0;
        public const int Elbow = 1;
        public const int Reducer = 2;
        public const int ReducerEccentric = 3;
        public const int FlangeBlind = 4;
        public const int FlangeNecked = 5;
        public const int Tee = 6;
        public const int Valve = 7;
        public const int SteelWideFlange = 8;
        public const int SteelTee = 9;
        public const int SteelChannel = 10;
        public const int SteelRectangularTube = 11;
        public const int SteelAngle = 12;
    }

    public static class DCBDATA
    {
        /// <summary>
        /// Codes run from 0 to 56 except 20, which no constant uses; a new code must not reuse a
        /// value that is already taken.
        /// </summary>
        public const int DCB_PointCloudChange = 0;
        public const int DCB_ClippingChange = 1;
        public const int DCB_ClippingAlignView = 2;
        public const int DCB_TruSpacePoint = 3;
        public const int DCB_TruSpacePickPoint = 4;
        public const int DCB_TruSpacePickEnd = 5;
        public const int DCB_TruSpaceCamera = 6;
        public const int DCB_TruSpaceLimitBox = 7;
        public const int DCB_SwAlignToScanner = 8;
        public const int DCB_SwFrustumRemove = 9;
        public const int DCB_SwFrustumAdd = 10;
        public const int DCB_SwFrustumRemoveAll = 11;
        public const int DCB_ClashProcess = 12;
        public const int DCB_ClashHilitPoints = 13;
        public const int DCB_ClashFocusCluster = 14;
        public const int DCB_ClashExit = 15;
        public const int DCB_ClashVerify = 16;
        public const int DCB_LimitBoxShow = 17;
        public const int DCB_LimitBoxHide = 18;
        public const int DCB_LimitBoxHideAll = 19;
        public const int DCB_WpGetParam = 21;
        public const int DCB_WpSetParam = 22;
        public const int DCB_WpDoChangeOrigin = 23;
        public const int DCB_PogGetSupportPointType = 24;
        public const int DCB_PogClearFence = 25;
        public const int DCB_PogCreateFence = 26;
        public const int DCB_PogSupportPreview = 27;
        public const int DCB_PogHasPreview = 28;
        public const int DCB_PogClearPreview = 29;
        public const int DCB_PogCreatePreview = 30;
        public const int DCB_PogCreateSmartPoints = 31;
        public const int DCB_UpdateRendering = 32;
        public const int DCB_ClipFenceShow = 33;
        public const int DCB_ClipFenceAlign = 34;
        public const int DCB_ClipFenceHide = 35;
        public const int DCB_ClashGetObjects = 36;
        public const int DCB_ClashGetObjectData = 37;
        public const int DCB_ClashMeshCalculate = 38;
        public const int DCB_ClashGetConfigFlags = 39;
        public const int DCB_ClashGetObstructionList = 40;
        public const int DCB_ClashIsolationSet = 41;
        public const int DCB_ClashIsolationReset = 42;
        public const int DCB_StopMultiLineTool = 43;
        public const int DCB_GetClippedPoints = 44;
        public const int DCB_ApplyPointFilter = 45;
        public const int DCB_ShowPointCloud = 46;
        public const int DCB_SetColorMode = 47;
        public const int DCB_ClearMultiLine = 48;
        public const int DCB_StartMultiLineTool = 49;
        public const int DCB_ShowMultiLine = 50;
        public const int DCB_CreateTemplate = 51;
        public const int DCB_CreateText = 52;
        public const int DCB_GetLineStartEnd = 53;
        public const int DCB_SelectObjects = 54;
        public const int DCB_FPGeomCreate = 55;
        public const int DCB_TruSpaceModel = 56;
    }

    public static class DCBEVENT
    {
        /// <summary>
        /// POSTED is 0x7F (127), well away from the result codes -1..2, so it cannot collide with
        /// them.
        /// </summary>
        public const int POSTED = 0x7F;
        public const int PROCESSED_OK = 0;
        public const int PROCESSED_OTHER = 1;
        public const int TOOL_RUNNING = 2;
        /// <summary>
        /// This is the only negative code here, so any result &gt;= 0 is something other than
        /// UNPROCESSED.
        /// </summary>
        public const int UNPROCESSED = (-1);
    }

    public static class ClashFeatureType
    {
        /// <summary>
        /// Each flag is a single bit, so flags combine with | and are tested with &amp;; 0x0080 is
        /// unassigned, and CLASH_UPDATE_SELECTION sits at 0x0100.
        /// </summary>
        public const int CLASH_SUPPORT_CLASH = 0x0001;
        public const int CLASH_SUPPORT_ANTI_CLASH = 0x0002;
        public const int CLASH_SUPPORT_COLOR = 0x0004;
        public const int CLASH_SUPPORT_TRANSPARENT = 0x0008;
        public const int CLASH_SUPPORT_HIDEOTHER = 0x0010;
        public const int CLASH_SUPPORT_AUTO_DISPLAY = 0x0020;
        public const int CLASH_SUPPORT_COE = 0x0040;
        public const int CLASH_UPDATE_SELECTION = 0x0100;

        /// <summary>
        /// 0x0001 | 0x0040 = 0x0041 (65), which is clash support together with COE.
        /// </summary>
        public const int CLASH_SUPPORT_DEFAULT = (CLASH_SUPPORT_CLASH | CLASH_SUPPORT_COE);
    }

    public static class DefectReportType
    {
        /// <summary>
        /// Null is 0, and the report kinds run from 1001 to 1010 in order.
        /// </summary>
        public const int Null = 0;
        public const int ModulesForPid = 1001;
        public const int ModulesForProc = 1002;
        public const int WantProcessList = 1003;
        public const int WantDriveList = 1004;
        public const int WantSystemInfo = 1005;
        public const int WantSystemVars = 1006;
        public const int WantLicenseFile = 1007;
        public const int WantLog = 1008;
        public const int ExtraInfo = 1009;
        public const int EmailSupport = 1010;
    };
}
