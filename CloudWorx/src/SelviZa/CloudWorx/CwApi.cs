/*
 * Exposes the native CwControls.2022.dll library to managed code as one static class: most members
 * are extern declarations bound to CwApi_ entry points, and hand-written wrappers next to some of
 * them turn native conventions into managed ones. The wrappers follow a few patterns.
 * StringBuilder buffers of fixed capacity become strings. Nullable value arguments become optional
 * unmanaged pointers that are allocated before the call and released after it. Native arrays
 * returned as IntPtr are copied into managed arrays, and object[] chunk lists are pinned with
 * GCHandle for the length of one call. The class itself keeps no instance or static state beyond
 * constants; every handle, whether a view number, a writer, a reader, a filter or metadata, is an
 * int or IntPtr that the caller gets from one call and passes to later ones. Most entry points
 * report through an int result, and as the Initialize doc comment says, zero means success and the
 * text for a failure comes from GetLastError.
 */
using System;
using Autodesk.Revit.DB;
using System.Text;
using System.Runtime.InteropServices;

namespace SelviZa.CloudWorx
{
    #region .NET Specific Declaration

    // CwApi class declaration. Header file converted by hhtocs.
    public class CwApi
    {
        // The render purpose
        public enum DrawPurpose
        {
            /// <summary>
            /// Values are implicit: 0 to 3 in declaration order. Inserting or reordering members
            /// changes the number each name stands for.
            /// </summary>
            Summary, // Quick, low fidelity preview, for quick movement over complete the model
            Visible, // "Long term" display, with best fidelity given time constraint, for finial rendering
            Dynamic, // Interactive display, as fast as possible with adequate fidelity, for re-render such as rotation
            Plot     // For plotting, not supported yet
        };

        /// <summary>
        /// There is no UnmanagedFunctionPointer attribute, so the delegate crosses with the
        /// platform default calling convention and its string argument is marshaled as ANSI text. A
        /// delegate handed to native code must stay referenced by the caller for as long as native
        /// code may call it; otherwise the garbage collector can reclaim it.
        /// </summary>
        public delegate int FUNCPRINT(string message);

        /// <summary>
        /// Sequential int codes 0 to 4 for callers to pass wherever an int selector is expected;
        /// nothing in this class reads them itself.
        /// </summary>
        public const int SYNC_STATE = 0;
        public const int SYNC_DATAPOINT = 1;
        public const int SYNC_PICKPOINT = 2;
        public const int SYNC_VIEWPOINT = 3;
        public const int SYNC_QLIMITBOX = 4;

        /// <summary>
        /// Int codes 1 to 3. They are plain constants with no enum type, so the compiler does not
        /// stop a caller from passing an unrelated int in their place.
        /// </summary>
        public const int DM_GEOM_SELECTION_CHANGE = 1;
        public const int DM_UNIT_PREF_CHANGE = 2;
        public const int DM_CLIPPING_CHANGE = 3;

        /// <summary>
        /// Dialog identifiers run from 1 to 26 but skip 17 and 19, so they are not contiguous. Code
        /// must not derive an identifier from a count or a loop index.
        /// </summary>
        public const int DLG_ClippingMgr = 1;
        public const int DLG_ColorMapping = 2;
        public const int DLG_ClashManager = 3;
        public const int DLG_DemolishMgr = 4;
        public const int DLG_PointSourceMgr = 5;
        public const int DLG_SwExplorer = 6;
        public const int DLG_TruSpaceSync = 7;
        public const int DLG_SmartPickView = 8;
        public const int DLG_PointsOnGrid = 9;
        public const int DLG_VisualAlign = 10;
        public const int DLG_FloorPlanner = 11;
        public const int DLG_3DPreview = 12;
        public const int DLG_PipeModeler = 13;
        public const int DLG_PlantModeler = 14;
        public const int DLG_VirtualSurveyor = 15;
        public const int DLG_CableTrayTool = 16;
        public const int DLG_MainFrameTool = 18;
        public const int DLG_PickPointInfo = 20;
        public const int DLG_LimitBoxEdit = 21;
        public const int DLG_PCCategory = 22;
        public const int DLG_SetupVisible = 23;
        public const int DLG_ModelVisible = 24;
        public const int DLG_FloorFlatness = 25;
        public const int DLG_WorkPlaneTools = 26;

        /// <summary>
        /// Initialize an CloudWorx API adapter.
        /// </summary>
        /// <returns>If successful return 0.
        /// Other values indicate there is an error. To get an error message, call CwApi_GetLastError</returns>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_Initialize")]
        public static extern int Initialize();

        /// <summary>
        /// Same shape as Initialize plus one flag. The bool has no MarshalAs, so it crosses as a
        /// 4-byte Win32 BOOL (1 or 0).
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InitializeEx")]
        public static extern int InitializeEx(bool silent);

        /// <summary>
        /// Counterpart of Initialize and InitializeEx; the native int result is returned untouched.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_Uninitialize")]
        public static extern int Uninitialize();

        /// <summary>
        /// Takes the same kind of silent flag as InitializeEx, marshaled as a 4-byte BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InitCyclone")]
        public static extern int InitCyclone(bool silent);

        /// <summary>
        /// Unlike the three Enable declarations that follow, this one returns an int, so its
        /// success can be checked.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_EnableAsyncRendering")]
        public static extern int EnableAsyncRendering(bool bEnable);

        /// <summary>
        /// Declared void, so no result comes back and there is nothing to check after the call.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_EnableRenderServer")]
        public static extern void EnableRenderServer(bool bEnable);

        /// <summary>
        /// Void like EnableRenderServer; the flag crosses as a 4-byte BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_EnableAutoDensity")]
        public static extern void EnableAutoDensity(bool bEnable);

        /// <summary>
        /// The interval is a plain int with no managed range check, so zero or negative values
        /// reach native code unchanged.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetRenderUpdateRate")]
        public static extern void SetRenderUpdateRate(int seconds);

        /// <summary>
        /// Void; the caller gets no confirmation that the mode took effect.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetRenderAsBitmapOnly")]
        public static extern void SetRenderAsBitmapOnly(bool bEnable);

        /// <summary>
        /// Takes an int rather than a bool, so the caller chooses the exact number sent instead of
        /// the marshaler's 1 or 0.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SupportRenderPanoImage")]
        public static extern int SupportRenderPanoImage(int support);

        /// <summary>
        /// CharSet.Ansi converts the language string to the system ANSI code page. Characters that
        /// page cannot represent do not survive the conversion.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetResourceLanguage", CharSet = CharSet.Ansi)]
        public static extern int SetResourceLanguage(string lang);

        /// <summary>
        /// The factor is passed by value as an 8-byte double with no managed validation.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetPointListDensityFactor")]
        public static extern int SetPointListDensityFactor(double factor);

        /// <summary>
        /// Pairs a view number with a wait time in milliseconds; both are forwarded unchanged.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_WaitForRendering")]
        public static extern int WaitForRendering(int view, int millisecond);

        /// <summary>
        /// This query and the next two return an int rather than a bool, so callers compare the
        /// result against the native convention themselves.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_IsFreeViewer")]
        public static extern int IsFreeViewer();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ViewIsReadOnly")]
        public static extern int ViewIsReadOnly();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ViewIsActive")]
        public static extern int ViewIsActive();

        /// <summary>
        /// Returns the project type as a bare int; the Ex form below adds a second output.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetDetailedProjectType")]
        public static extern int GetDetailedProjectType();

        /// <summary>
        /// The out parameter lets native code write containsJS without the caller initializing it
        /// first.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetDetailedProjectTypeEx")]
        public static extern int GetDetailedProjectTypeEx(out int containsJS);

        /// <summary>
        /// ref, not out: C# requires pid to be assigned before the call, and native code may
        /// overwrite it.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_IsCycloneProcessRunning")]
        public static extern int IsCycloneProcessRunning(ref int pid);

        /// <summary>
        /// The wait time in milliseconds goes through as given.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_IsCycloneResponding")]
        public static extern int IsCycloneResponding(int millisec);

        /// <summary>
        /// CharSet.Unicode passes both strings as UTF-16 pointers; a null C# string is passed as a
        /// null pointer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InitLicense", CharSet = CharSet.Unicode)]
        public static extern int InitLicense(string lic, string ver);

        /// <summary>
        /// Same as InitLicense plus a product string, through a separate entry point.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InitLicenseEx", CharSet = CharSet.Unicode)]
        public static extern int InitLicenseEx(string lic, string ver, string product);

        /// <summary>
        /// Adds a second licence-related string between lic and ver; the order of the four string
        /// arguments must match the entry point exactly.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InitLicenseEx2", CharSet = CharSet.Unicode)]
        public static extern int InitLicenseEx2(string lic, string ult, string ver, string product);

        /// <summary>
        /// Takes no arguments, so it works on whatever licence state earlier Init calls set up on
        /// the native side.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LoadLicense")]
        public static extern int LoadLicense();

        /// <summary>
        /// Counterpart of LoadLicense by name; returns the native int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_UnloadLicense")]
        public static extern int UnloadLicense();

        /// <summary>
        /// The result is an int, not a bool, so it may carry more than yes or no.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_IsLicensed")]
        public static extern int IsLicensed();

        /// <summary>
        /// Returns the count as a plain int with no managed interpretation.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LicenseDaysLeft")]
        public static extern int LicenseDaysLeft();

        /// <summary>
        /// Binds to the A-suffixed entry point with CharSet.Ansi. These strings are narrowed to the
        /// ANSI code page, unlike the UTF-16 strings InitLicense sends.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_IsLicensedExA", CharSet = CharSet.Ansi)]
        public static extern int IsLicensedEx(string lic, string ver);

        /// <summary>
        /// ANSI entry point that takes the same lic and ver pair as IsLicensedEx.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LicenseDaysLeftExA", CharSet = CharSet.Ansi)]
        public static extern int LicenseDaysLeftEx(string lic, string ver);

        /// <summary>
        /// ANSI counterpart taking a licence and version pair; compare LoadLicense, which takes
        /// none.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LoadLicenseExA", CharSet = CharSet.Ansi)]
        public static extern int LoadLicenseEx(string lic, string ver);

        /// <summary>
        /// Takes only the licence string, ANSI-encoded.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_UnloadLicenseExA", CharSet = CharSet.Ansi)]
        public static extern int UnloadLicenseEx(string lic);

        /// <summary>
        /// Both identification strings cross as UTF-16.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_TelemetryInit", CharSet = CharSet.Unicode)]
        public static extern int TelemetryInit(string appId, string appInfo);

        // See CwApi_TelemetryEvent
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_TelemetryEventV", CharSet = CharSet.Unicode)]
        public static extern int TelemetryEvent_(string eventName, [In] IntPtr[] properties);

        /// <summary>
        /// Adapts a string array to the V entry point, which takes an array of native string
        /// pointers rather than managed strings.
        /// </summary>
        public static int TelemetryEvent(string eventName, string[] properties)
        {
            // CwUtil.StringArrayToIntPtrArray produces one IntPtr per property string; the true
            // argument is forwarded as given.
            IntPtr[] ps = CwUtil.StringArrayToIntPtrArray(properties, true);
            // The [In] IntPtr[] is handed to native code only for this call; the int result is
            // returned unchanged.
            return TelemetryEvent_(eventName, ps);
        }

        // CloudWorx Cloud License Methods
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetExternalLicenseServer", CharSet = CharSet.Unicode)]
        public static extern int SetExternalLicenseServer(string pServers, bool bPreserveCurrentServer);

        /// <summary>
        /// Takes only the server list string, in UTF-16, unlike SetExternalLicenseServer, which
        /// also takes a flag.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClmSetExternalServer", CharSet = CharSet.Unicode)]
        public static extern int ClmSetExternalServer(string pServers);

        /// <summary>
        /// Takes no arguments and returns the native int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClmInitialize")]
        public static extern int ClmInitialize();

        /// <summary>
        /// Native code writes into the builder. maxlen must not exceed the builder's capacity,
        /// which is why the wrapper below passes the same 128 to both.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClmServerReady", CharSet = CharSet.Unicode)]
        public static extern int ClmServerReady(StringBuilder server, int maxlen);

        /// <summary>
        /// Convenience overload. The native int result is discarded and only the text is returned,
        /// so on failure the caller sees whatever the buffer holds, typically an empty string.
        /// </summary>
        public static string ClmServerReady()
        {
            // 128 characters of capacity, matching the maxlen passed on the next line.
            StringBuilder server = new StringBuilder(128);
            ClmServerReady(server, 128);
            // ToString stops at the builder's length as set by the marshaler, so unused capacity
            // does not appear in the result.
            return server.ToString();
        }

        /// <summary>
        /// The server name crosses as UTF-16; returns the native int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClmChangeServer", CharSet = CharSet.Unicode)]
        public static extern int ClmChangeServer(string clmServer);

        /// <summary>
        /// The bool return is converted from a 4-byte BOOL: any nonzero value becomes true.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetUsingAdobeColors")]
        public static extern bool SetUsingAdobeColors(bool bUse);

        /// <summary>
        /// Takes no arguments; the int result is passed back untouched.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchLicenseNotificationDialog")]
        public static extern int LaunchLicenseNotificationDialog();

        /// <summary>
        /// Both the help file name and the topic cross as UTF-16 strings.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchHelp", CharSet = CharSet.Unicode)]
        public static extern int LaunchHelp(string chmFile, string topic);

        /// <summary>
        /// Raw form: the builder receives the version text and buildNum is read and written through
        /// a pointer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetProductVersion", CharSet = CharSet.Unicode)]
        public static extern int GetProductVersion(StringBuilder version, ref int buildNum);

        /// <summary>
        /// Turns the raw form into two outs. buildNum is set to 0 first because a ref argument must
        /// be assigned and a native call that leaves it alone then yields 0.
        /// </summary>
        public static int GetProductVersion(out string version, out int buildNum)
        {
            // 128 characters of capacity; no length is passed, so the capacity is the only size
            // native code is given.
            StringBuilder v = new StringBuilder(128);
            buildNum = 0;
            int n = GetProductVersion(v, ref buildNum);
            version = v.ToString();
            // The native int is returned after both outputs have been filled.
            return n;
        }

        /// <summary>
        /// Sends a custom version string in UTF-16.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InitProductVersion", CharSet = CharSet.Unicode)]
        public static extern int InitProductVersion(string customVersion);

        /// <summary>
        /// The build number is passed by value as an int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InitProductBuildNumber")]
        public static extern int InitProductBuildNumber(int buildNum);

        /// <summary>
        /// The product name crosses as UTF-16.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InitProductName", CharSet = CharSet.Unicode)]
        public static extern int InitProductName(string productName);

        /// <summary>
        /// Takes only an input string; any path it resolves does not come back through a parameter.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetReleaseNotesPath", CharSet = CharSet.Unicode)]
        public static extern int GetReleaseNotesPath(string productName);

        /// <summary>
        /// The native side keeps the function pointer made from func. The caller must keep the same
        /// delegate instance alive, for example in a static field, or native prints may call into a
        /// collected delegate.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetPrintFunc")]
        public static extern int SetPrintFunc(FUNCPRINT func);

        /// <summary>
        /// Sets an int flag; the previous value is not returned.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetDebugApp")]
        public static extern int SetDebugApp(int debugApp);

        /// <summary>
        /// Reads back the value last given to SetDebugApp, as an int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetDebugApp")]
        public static extern int GetDebugApp();

        /// <summary>
        /// Returns the raw pointer to the native error text; GetLastError below reads it as UTF-16.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetLastError", CharSet = CharSet.Unicode)]
        public static extern IntPtr _GetLastError();

        // Get last error string
        public static unsafe string GetLastError()
        {
            // The pointer is read in place and not freed here, so the text stays owned by the
            // native library.
            IntPtr intPtrBuf = _GetLastError();
            // The cast treats the buffer as UTF-16, matching the CharSet.Unicode declaration.
            char* sError = (char*)intPtrBuf.ToPointer();

            // The string(char*) constructor copies up to the first null character. A zero pointer
            // yields String.Empty, so having no error text gives "" rather than an exception.
            return new string(sError);
        }

        /// <summary>
        /// Numeric counterpart to GetLastError's text.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetLastErrorNo")]
        public static extern int GetLastErrorNo();

        /// <summary>
        /// Passes a window handle by value.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetFrameWindow")]
        public static extern void SetFrameWindow(IntPtr hWnd);

        /// <summary>
        /// Reports a capability as a bool converted from a 4-byte BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SupportHSPC")]
        public static extern bool SupportHSPC();

        /// <summary>
        /// Two independent flags, each a 4-byte BOOL; their order matters because both have the
        /// same type.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SuppressHpcWarnings")]
        public static extern void SuppressHpcWarnings(bool suppressHpcWarning, bool suppressHpcConvert);

        /// <summary>
        /// Sets a mode flag that GetHSPCFastPointListMode reads back.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetHSPCFastPointListMode")]
        public static extern void SetHSPCFastPointListMode(bool bUse);

        /// <summary>
        /// Getter for the flag set by SetHSPCFastPointListMode.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetHSPCFastPointListMode")]
        public static extern bool GetHSPCFastPointListMode();

        // Get SDK Version string
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetSDKVersion", CharSet = CharSet.Ansi)]
        public static extern string GetSDKVersion();

        /// <summary>
        /// The two ints are passed by value; showLic is an int, not a bool.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchAboutDialogEx")]
        public static extern int LaunchAboutDialogEx(int vendor, int showLic); // Obsolete

        /// <summary>
        /// The dialog entry point that takes no arguments.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchAboutDialog")]
        public static extern int LaunchAboutDialog();

        /// <summary>
        /// No arguments; returns the native int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchSnapHideDialog")]
        public static extern int LaunchSnapHideDialog(); // Obsolete

        /// <summary>
        /// First of three clipping dialog entry points. Each later one keeps the earlier flags and
        /// adds one, so the flags are positional booleans.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchClippingDialog")]
        public static extern int LaunchClippingDialog(bool bSupportAlignView);

        /// <summary>
        /// Adds bSupportEditClip after bSupportAlignView; swapping the two arguments compiles but
        /// changes behaviour.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchClippingDialogEx")]
        public static extern int LaunchClippingDialogEx(bool bSupportAlignView, bool bSupportEditClip);

        /// <summary>
        /// Adds bSupportShowFence as a third BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchClippingDialogEx2")]
        public static extern int LaunchClippingDialogEx2(bool bSupportAlignView, bool bSupportEditClip, bool bSupportShowFence);

        /// <summary>
        /// Takes no arguments; returns the native int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchDemolishDialog")]
        public static extern int LaunchDemolishDialog();

        /// <summary>
        /// Plain form; the Ex overload below adds the bLite flag.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchColorMapDialog")]
        public static extern int LaunchColorMapDialog();

        /// <summary>
        /// The single flag crosses as a 4-byte BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchColorMapDialogEx")]
        public static extern int LaunchColorMapDialogEx(bool bLite);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchClashManagerDialog")]
        public static extern int LaunchClashManagerDialog(); // new CYX format

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchClashManagerDialogEx")]
        public static extern int LaunchClashManagerDialogEx(); // proprietary format (.cxz)

        /// <summary>
        /// Takes an int of options instead of selecting a format through a separate entry point.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchClashManagerDialogExt")]
        public static extern int LaunchClashManagerDialogExt(int options);

        /// <summary>
        /// Takes no arguments; returns the native int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchClashSettings")]
        public static extern int LaunchClashSettings();

        /// <summary>
        /// Plain form; the Ex form adds a hide flag and a suppression mask.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchTruSpaceSyncDialog")]
        public static extern int LaunchTruSpaceSyncDialog();

        /// <summary>
        /// suppressMask is a bit mask passed as an int, so several bits can be combined with |.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchTruSpaceSyncDialogEx")]
        public static extern int LaunchTruSpaceSyncDialogEx(bool bHide, int suppressMask);

        /// <summary>
        /// Takes no arguments; returns the native int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchDbConfigDialog")]
        public static extern int LaunchDbConfigDialog();

        /// <summary>
        /// Plain form; LaunchPreferencesDialogEx below chooses panes explicitly.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchPreferencesDialog")]
        public static extern int LaunchPreferencesDialog();

        /// <summary>
        /// Example from the parameter notes: mask 1 with pane 0 shows only the first pane and
        /// starts on it.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchPreferencesDialogEx")]
        public static extern int LaunchPreferencesDialogEx(
            int mask, // bit mask corresponding to panes to show, e.g. 1 shows General (depends on application)
            int pane  // bit number corresponding to pane to show first, 0 starts at first pane
        );

        /// <summary>
        /// The single flag crosses as a 4-byte BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchScanWorldExplorerDialog")]
        public static extern int LaunchScanWorldExplorerDialog(bool bSupportAlignScanner);

        /// <summary>
        /// Extends the plain form with two more positional BOOL flags.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchScanWorldExplorerDialogEx")]
        public static extern int LaunchScanWorldExplorerDialogEx(
            bool bSupportAlignScanner,
           bool bSupportFov,
          bool bSupportPopulate);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchPointInfoDialog")]
        public static extern int LaunchPointInfoDialog(CYPICKPNT pLastPick);

        /// <summary>
        /// Takes no arguments; returns the native int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchPointSourceManagerDialog")]
        public static extern int LaunchPointSourceManagerDialog();

        /// <summary>
        /// The Obsolete attribute with false makes a call a compiler warning, not an error.
        /// </summary>
        [Obsolete("Obsolete please call CwApi.LaunchManageConnections", false)]
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchChangeJetServer")]
        public static extern int LaunchChangeJetServer();

        /// <summary>
        /// Also warns on use; the replacement named in the attribute takes the same iType argument.
        /// </summary>
        [Obsolete("Obsolete please call CwApi.LaunchManageConnections", false)]
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchChangeServer")]
        public static extern int LaunchChangeServer(int iType);

        /// <summary>
        /// iType is passed through unchanged as an int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchManageConnections")]
        public static extern int LaunchManageConnections(int iType);

        /// <summary>
        /// ref lets native code read a starting scale and write a new one into the same variable.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchImportScaleDialog")]
        public static extern int LaunchImportScaleDialog(ref double pScale);

        /// <summary>
        /// Raw form: two outs plus a caller-owned builder whose capacity must be at least maxlen.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchFitSteelDialog")]
        public static extern int LaunchFitSteelDialog(out double rmsError, out int secType, StringBuilder standard, int maxlen);

        /// <summary>
        /// Overload that allocates the buffer and returns the standard as a string.
        /// </summary>
        public static int LaunchFitSteelDialog(out double rmsError, out int secType, out string standard)
        {
            // 80 characters, repeated as maxlen on the next line so the two stay equal.
            StringBuilder s = new StringBuilder(80);
            int n = LaunchFitSteelDialog(out rmsError, out secType, s, 80);
            standard = s.ToString();
            // The native int comes back after standard has been filled.
            return n;
        }

        /// <summary>
        /// flags is an int bit set passed unchanged.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchPickPointInfoDialog")]
        public static extern int LaunchPickPointInfoDialog(int flags);

        /// <summary>
        /// The canDelete flag crosses as a 4-byte BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_BrowseJetWorkspace")]
        public static extern int BrowseJetWorkspace(bool canDelete);

        /// <summary>
        /// The message code is an int; the DM_ constants above are ints of the same kind.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PostMessageToDialogs")]
        public static extern int PostMessageToDialogs(int message);

        /// <summary>
        /// dialogID is an int; the DLG_ constants above have that type.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_IsDialogActive")]
        public static extern int IsDialogActive(
            int dialogID);

        /// <summary>
        /// Raw text form: the builder receives the source text and nSource the count.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetPointSources", CharSet = CharSet.Unicode)]
        public static extern int GetPointSources(out int nSource, StringBuilder buffer, int maxlen);

        /// <summary>
        /// Returns the text as one string. StringBuilder marshaling ends the text at the first null
        /// character, so when names are separated by nulls only the first arrives; the string[]
        /// overload below avoids this.
        /// </summary>
        public static int GetPointSources(out int nSource, out string buffer)
        {
            // 4096 characters of capacity, passed as maxlen on the next line.
            StringBuilder b = new StringBuilder(4096);
            int n = GetPointSources(out nSource, b, 4096);
            buffer = b.ToString();
            return n;
        }

        /// <summary>
        /// Same entry point, but the buffer is a ushort[], so every element native code writes is
        /// kept, including anything after an embedded null.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetPointSources", CharSet = CharSet.Unicode)]
        public static extern int GetPointSources_(out int nSource, [Out] ushort[] buffer, int maxlen);

        /// <summary>
        /// Splits the raw buffer into one string per source.
        /// </summary>
        public static int GetPointSources(out string[] sources)
        {
            // Each ushort holds one UTF-16 code unit; 4096 elements match the maxlen passed below.
            ushort[] b = new ushort[4096];
            int nSource;
            int r = GetPointSources_(out nSource, b, 4096);
            // Conversion happens only on success with at least one source. Example: r = 0 and
            // nSource = 3 gives a string[3].
            if (r == 0 && nSource > 0)
            {
                CwUtil.ArrayToStringArray(b, nSource, out sources);
                return r;
            }
            // For any failure or a zero count the caller gets an empty array, never null, and r
            // still reports the native result.
            sources = new string[0];

            return r;
        }

        /// <summary>
        /// visible comes back as an int through out, so the caller need not initialize it.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetPointSourceVisible")]
        public static extern int GetPointSourceVisible(int index, out int visible);

        /// <summary>
        /// visible is an int, not a bool, so the exact value passed is what native code sees.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetPointSourceVisible")]
        public static extern int SetPointSourceVisible(int index, int visible);

        /// <summary>
        /// Takes an index; the wrapper does no bounds check.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DeletePointSource")]
        public static extern int DeletePointSource(
            int index);

        /// <summary>
        /// Raw form: refPoint and range narrow the search; names and txfs come back as native
        /// buffers.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetScanWorlds", CharSet = CharSet.Unicode)]
        public static extern int GetScanWorlds_(IntPtr refPoint, double range, out int nSetup, out IntPtr names, out IntPtr txfs);

        /// <summary>
        /// Collects every setup without a location filter and copies both native lists into managed
        /// arrays.
        /// </summary>
        public static unsafe int GetScanWorlds(out int nSetup, out string[] names, out SCyRgdBdyTxf[] txfs)
        {
            IntPtr namesBuffer;
            IntPtr txfsBuffer;
            // IntPtr.Zero for the reference point together with range -1.0 is the unfiltered call
            // this wrapper always makes.
            int n = GetScanWorlds_(IntPtr.Zero, -1.0, out nSetup, out namesBuffer, out txfsBuffer);
            // Both arrays are sized from nSetup whatever n says, so a failed call with nSetup 0
            // yields empty arrays.
            names = new string[nSetup];
            txfs = new SCyRgdBdyTxf[nSetup];
            // Fills the preallocated names array from the native pointer list.
            CwUtil.IntPtrToStringArray(namesBuffer, names);
            // The native buffer is read as a packed array of SCyRgdBdyTxf; this relies on the
            // managed struct layout matching the native one.
            SCyRgdBdyTxf* ps = (SCyRgdBdyTxf*)txfsBuffer.ToPointer();
            for (int i = 0; i < nSetup; i++)
            {
                // Each element is copied by value, so the managed array stays valid after the
                // native buffer is freed below.
                txfs[i] = ps[i];
            }
            // Both native buffers are released only after all copying is done; swapping these
            // lines with the loop would read freed memory.
            CwUtil.FreeMem(ref namesBuffer);
            CwUtil.FreeMem(ref txfsBuffer);
            return n;
        }

        /// <summary>
        /// docID is chosen by the caller and forwarded.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_CreateDocument")]
        public static extern int CreateDocument(int docID);

        /// <summary>
        /// Adds a UTF-16 list of supported model types.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_CreateDocumentEx", CharSet = CharSet.Unicode)]
        public static extern int CreateDocumentEx(int docID, string supportedModelTypes);

        /// <summary>
        /// Takes the same docID used with CreateDocument.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_CloseDocument")]
        public static extern int CloseDocument(int docID);

        /// <summary>
        /// Takes a docID; returns the native int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ActivateDocument")]
        public static extern int ActivateDocument(int docID);

        /// <summary>
        /// Accepts either a document or a view number and returns an int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetDocument")]
        public static extern int GetDocument(int docOrViewID);

        /// <summary>
        /// The interactive flag crosses as a BOOL and the file name as UTF-16.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LoadProjectEx", CharSet = CharSet.Unicode)]
        public static extern int LoadProjectEx(bool interactive, string filename);

        /// <summary>
        /// Form without the interactive flag.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LoadProject", CharSet = CharSet.Unicode)]
        public static extern int LoadProject(string filename);

        /// <summary>
        /// The file name crosses as UTF-16.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SaveProject", CharSet = CharSet.Unicode)]
        public static extern int SaveProject(string filename);

        /// <summary>
        /// Takes no arguments; returns the native int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_CanForceCloseProject")]
        public static extern int CanForceCloseProject();

        /// <summary>
        /// Returns a pointer to native text; the wrapper below converts it.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FormatConnectionName", CharSet = CharSet.Unicode)]
        public static extern IntPtr FormatConnectionName_(int iType, string connectionName);

        /// <summary>
        /// Converts the returned pointer with CwUtil.IntPtrToString; the pointer is not freed here.
        /// </summary>
        public static string FormatConnectionName(int iType, string connectionName)
        {
            return CwUtil.IntPtrToString(FormatConnectionName_(iType, connectionName));
        }

        /// <summary>
        /// Direct form: both scale and transform must be supplied because ref arguments cannot be
        /// null.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ImportModelSpaceView", CharSet = CharSet.Unicode)]
        public static extern int ImportModelSpaceView(string connectionName, ref double pScale, ref SCyRgdBdyTxf pTxf);

        /// <summary>
        /// Same entry point with IntPtr parameters, so IntPtr.Zero can stand for an omitted scale
        /// or transform.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ImportModelSpaceView", CharSet = CharSet.Unicode)]
        public static extern int ImportModelSpaceView_(string connectionName, IntPtr pScale, IntPtr pTxf);

        /// <summary>
        /// Lets either output be omitted. A null nullable becomes IntPtr.Zero; a value is copied
        /// into unmanaged memory, passed by address and read back afterwards. Example: pScale 2.0
        /// and pTxf null send one pointer and one zero, and on return pScale holds what native code
        /// left there while pTxf stays null.
        /// </summary>
        public static unsafe int ImportModelSpaceView(string connectionName, ref double? pScale, ref SCyRgdBdyTxf? pTxf)
        {
            IntPtr scaleBuffer = IntPtr.Zero;
            IntPtr txfBuffer = IntPtr.Zero;

            if (pScale.HasValue)
            {
                // Marshal.SizeOf of a double is 8 bytes.
                scaleBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(pScale.Value));
                Marshal.StructureToPtr(pScale.Value, scaleBuffer, false);
            }
            if (pTxf.HasValue)
            {
                txfBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(pTxf.Value));
                Marshal.StructureToPtr(pTxf.Value, txfBuffer, false);
            }

            // Both buffers must stay allocated until this call returns, which is why they are
            // freed only in the blocks below.
            int res = ImportModelSpaceView_(connectionName, scaleBuffer, txfBuffer);

            if (pScale.HasValue)
            {
                double* v1 = (double*)scaleBuffer.ToPointer();
                // Writes the value back into the caller's nullable through ref, so an input
                // becomes an output.
                pScale = *v1;
                // Each buffer is released right after its value is copied out; the HasValue test
                // mirrors the allocation above.
                Marshal.FreeHGlobal(scaleBuffer);
            }
            if (pTxf.HasValue)
            {
                SCyRgdBdyTxf* v2 = (SCyRgdBdyTxf*)txfBuffer.ToPointer();
                // The struct is copied out of unmanaged memory before the buffer is freed on the
                // next line.
                pTxf = *v2;
                Marshal.FreeHGlobal(txfBuffer);
            }
            return res;
        }

        /// <summary>
        /// Direct form with an interactive flag; both scale and transform are required.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_AddModelSpaceView", CharSet = CharSet.Unicode)]
        public static extern int AddModelSpaceView(bool interactive, string connectionName, ref double pScale, ref SCyRgdBdyTxf pTxf);

        /// <summary>
        /// IntPtr form of the same entry point, used by the nullable wrapper.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_AddModelSpaceView", CharSet = CharSet.Unicode)]
        public static extern int AddModelSpaceView_(
            bool interactive,
            string connectionName, IntPtr pScale, IntPtr pTxf);

        /// <summary>
        /// Same optional-pointer pattern as ImportModelSpaceView, with the interactive flag
        /// forwarded.
        /// </summary>
        public static unsafe int AddModelSpaceView(
            bool interactive, string connectionName,
            ref double? pScale,
            ref SCyRgdBdyTxf? pTxf)
        {
            IntPtr scaleBuffer = IntPtr.Zero;
            IntPtr txfBuffer = IntPtr.Zero;

            if (pScale.HasValue)
            {
                // 8 bytes for the double scale.
                scaleBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(pScale.Value));
                Marshal.StructureToPtr(pScale.Value, scaleBuffer, false);
            }
            if (pTxf.HasValue)
            {
                // Sized from the struct's marshaled size, not its managed size.
                txfBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(pTxf.Value));
                Marshal.StructureToPtr(pTxf.Value, txfBuffer, false);
            }

            // The buffers are passed as addresses; a null nullable is sent as IntPtr.Zero.
            int res = AddModelSpaceView_(interactive, connectionName, scaleBuffer, txfBuffer);

            if (pScale.HasValue)
            {
                double* v1 = (double*)scaleBuffer.ToPointer();
                // The value native code wrote is copied back into the caller's nullable.
                pScale = *v1;
                Marshal.FreeHGlobal(scaleBuffer);
            }
            if (pTxf.HasValue)
            {
                SCyRgdBdyTxf* v2 = (SCyRgdBdyTxf*)txfBuffer.ToPointer();
                // The transform is read back before its buffer is freed.
                pTxf = *v2;
                Marshal.FreeHGlobal(txfBuffer);
            }

            return res;
        }

        /// <summary>
        /// Takes the connection name by ref as well as the scale and transform.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SelectModelSpaceView", CharSet = CharSet.Unicode)]
        public static extern int SelectModelSpaceView(ref string connectionName, ref double pScale, ref SCyRgdBdyTxf pTxf);

        /// <summary>
        /// Direct form: every pointer argument is required, and the name and pose arrays are
        /// marshaled with their default size.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ImportModelSpaceView2", CharSet = CharSet.Unicode)]
        public static extern int ImportModelSpaceView2(
            int nUcs, int current,
            string[] names,
            SCyRgdBdyTxf[] poses,
            int useMSV,
            string connectionName,
            ref double pScale,
            ref double pDispScale,
            ref SCyRgdBdyTxf pTxf);

        /// <summary>
        /// IntPtr form with LPArray sizes taken from argument 0 (nUcs), so both arrays must hold at
        /// least nUcs elements.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ImportModelSpaceView2", CharSet = CharSet.Unicode)]
        public static extern int ImportModelSpaceView2_(
            int nUcs, int current, // not supported yet, ignored
                   [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] string[] names, // not supported yet, ignored
       [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] SCyRgdBdyTxf[] poses, // not supported yet, ignored
      int useMSV, // ignored
                        string connectionName, IntPtr pScale, IntPtr pDispScale, IntPtr pTxf);

        /// <summary>
        /// Wrapper that lets scale, display scale and transform each be omitted; every supplied
        /// value travels through its own unmanaged block.
        /// </summary>
        public static unsafe int ImportModelSpaceView2(
       int nUcs, int current,
          string[] names,
          SCyRgdBdyTxf[] poses,
         int useMSV,
                    string connectionName,
       double? pScale,
             double? pDispScale,
            SCyRgdBdyTxf? pTxf)
        {
            IntPtr scaleBuffer = IntPtr.Zero;
            IntPtr dispScaleBuffer = IntPtr.Zero;
            IntPtr txfBuffer = IntPtr.Zero;

            if (pScale.HasValue)
            {
                // 8 bytes for the scale value.
                scaleBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(pScale.Value));
                Marshal.StructureToPtr(pScale.Value, scaleBuffer, false);
            }
            if (pDispScale.HasValue)
            {
                // Separate 8-byte block for the display scale, so the two scales never share
                // memory.
                dispScaleBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(pDispScale.Value));
                Marshal.StructureToPtr(pDispScale.Value, dispScaleBuffer, false);
            }
            if (pTxf.HasValue)
            {
                // Sized by the marshaled size of SCyRgdBdyTxf.
                txfBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(pTxf.Value));
                Marshal.StructureToPtr(pTxf.Value, txfBuffer, false);
            }

            // The name and pose arrays go through as given and their lengths come from nUcs; only
            // the three optional values are turned into pointers.
            int res = ImportModelSpaceView2_(nUcs, current, names, poses, useMSV,
                connectionName, scaleBuffer, dispScaleBuffer, txfBuffer);

            if (pScale.HasValue)
            {
                double* v1 = (double*)scaleBuffer.ToPointer();
                // Reads back the scale before its block is freed.
                pScale = *v1;
                Marshal.FreeHGlobal(scaleBuffer);
            }
            if (pDispScale.HasValue)
            {
                double* v2 = (double*)dispScaleBuffer.ToPointer();
                // Reads back the display scale the same way.
                pDispScale = *v2;
                Marshal.FreeHGlobal(dispScaleBuffer);
            }
            if (pTxf.HasValue)
            {
                SCyRgdBdyTxf* v3 = (SCyRgdBdyTxf*)txfBuffer.ToPointer();
                // Reads back the transform before freeing its block.
                pTxf = *v3;
                Marshal.FreeHGlobal(txfBuffer);
            }

            return res;
        }

        /// <summary>
        /// All three numeric outputs are ref, so none can be omitted in this form.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_AddModelSpaceView2", CharSet = CharSet.Unicode)]
        public static extern int AddModelSpaceView2(
            bool interactive,
               string connectionName,
           ref double pScale,
            ref double pDispScale,
               ref SCyRgdBdyTxf pTxf);

        /// <summary>
        /// Like ImportModelSpaceView2, the arrays are sized by argument 0, nUcs.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SelectModelSpaceView2", CharSet = CharSet.Unicode)]
        public static extern int SelectModelSpaceView2(
            int nUcs, int current, // not supported yet, ignored
               [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] string[] names, // not supported yet, ignored
    [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] SCyRgdBdyTxf[] poses, // not supported yet, ignored
                  ref string connectionName,
             ref double pScale,
      ref double pDispScale,
            ref SCyRgdBdyTxf pTxf);

        /// <summary>
        /// The password crosses as a UTF-16 string.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetPasswordForImport", CharSet = CharSet.Unicode)]
        public static extern int SetPasswordForImport(string password);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ImportDemoFile", CharSet = CharSet.Unicode)]
        public static extern int ImportDemoFile();

        /// <summary>
        /// Takes no arguments; returns the native int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ContentChanged")]
        public static extern int ContentChanged();

        /// <summary>
        /// Returns a double directly rather than a status code.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetLengthScale")]
        public static extern double GetLengthScale();

        /// <summary>
        /// Returns a double like GetLengthScale.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetDisplayScale")]
        public static extern double GetDisplayScale();

        /// <summary>
        /// The color mode name crosses as UTF-16.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetColorMode", CharSet = CharSet.Unicode)]
        public static extern int SetColorMode(string colorMode);

        /// <summary>
        /// pceType is forwarded as an int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ContainsPointCloudOfType")]
        public static extern int ContainsPointCloudOfType(int pceType);

        /// <summary>
        /// Marshals cb as a native function pointer. The caller must keep that delegate instance
        /// referenced while it is registered; arg is an opaque pointer passed alongside it.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetDocumentCallback")]
        public static extern int SetDocumentCallback(
            [MarshalAs(UnmanagedType.FunctionPtr)] DocumentCallback cb,
            IntPtr arg);

        /// <summary>
        /// IntPtr overload of the same entry point. It allows IntPtr.Zero, or a pointer from
        /// Marshal.GetFunctionPointerForDelegate, in place of a delegate.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetDocumentCallback")]
        public static extern int SetDocumentCallback(
            IntPtr cb,
            IntPtr arg);

        /// <summary>
        /// cbData goes by reference, so native code reads the caller's struct in place.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PostDocumentCallback")]
        public static extern int PostDocumentCallback(ref DCB_Data cbData);

        /// <summary>
        /// Registers a notifier delegate together with a handle; the keep-alive rule of
        /// SetDocumentCallback applies to cbNotifier as well.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetDocumentCallbackEvent")]
        public static extern int SetDocumentCallbackEvent(IntPtr arg,
            [MarshalAs(UnmanagedType.FunctionPtr)] DocumentCallback cbNotifier,
            IntPtr handle);

        /// <summary>
        /// Fills the caller's DCB_Data through ref, using the same handle as
        /// SetDocumentCallbackEvent.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetDocumentCallbackEvent")]
        public static extern int GetDocumentCallbackEvent(IntPtr handle, ref DCB_Data cbData);

        /// <summary>
        /// The flag crosses as a 4-byte BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_VerifyCloseProject")]
        public static extern int VerifyCloseProject(bool bAllowCancel);

        /// <summary>
        /// No buffer length is passed, so the builder's capacity is the only size native code
        /// receives.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SaveProjectAs", CharSet = CharSet.Unicode)]
        public static extern int SaveProjectAs(string defaultFilename, StringBuilder outputFilename);

        /// <summary>
        /// Overload that supplies the buffer and returns the chosen name as a string.
        /// </summary>
        public static int SaveProjectAs(string defaultFilename, out string outputFilename)
        {
            // 512 characters of capacity for the output file name.
            StringBuilder sb = new StringBuilder(512);
            int r = SaveProjectAs(defaultFilename, sb);
            outputFilename = sb.ToString();

            return r;
        }

        /// <summary>
        /// Takes a view number; returns the native int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetActiveView")]
        public static extern int SetActiveView(int view);

        /// <summary>
        /// Returns the active view number as an int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetActiveView")]
        public static extern int GetActiveView();

        /// <summary>
        /// Opens a change on one view; EndViewChange takes the same view number.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_BeginViewChange")]
        public static extern int BeginViewChange(int view);

        /// <summary>
        /// Closes the change opened by BeginViewChange on that view.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_EndViewChange")]
        public static extern int EndViewChange(int view);

        /// <summary>
        /// CYUPDATEVIEW form; the overload below passes IntPtr.Zero instead.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InvalidateLoad")]
        public static extern int InvalidateLoad(
            int view,
            CYUPDATEVIEW pView);

        /// <summary>
        /// Same entry point with a raw pointer, so null0 can be IntPtr.Zero.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InvalidateLoad")]
        public static extern int InvalidateLoad(
            int view,
            IntPtr null0);

        /// <summary>
        /// Takes a view number only.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_RenderOnce")]
        public static extern int RenderOnce(
            int view);

        /// <summary>
        /// The int result is not converted to bool here.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ViewIsDirty")]
        public static extern int ViewIsDirty(
            int view);

        /// <summary>
        /// Takes a view number; returns an int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_IsLoading")]
        public static extern int IsLoading(int view);

        /// <summary>
        /// Returns an int for the given view.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ViewIsValid")]
        public static extern int ViewIsValid(int view);

        /// <summary>
        /// ref means level must be assigned before the call and may be overwritten.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetDensityLevel")]
        public static extern int GetDensityLevel(int view, ref int level);

        /// <summary>
        /// The first argument is the view number even though its parameter name differs from the
        /// other declarations.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetDensityLevel")]
        public static extern int SetDensityLevel(int veiw, int level);

        /// <summary>
        /// All three maxima come back through out parameters in one call.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetLoadMax")]
        public static extern int GetLoadMax(out int loadMax, out int displayMax, out int dynamicMax);

        /// <summary>
        /// Takes the same three values, in the same order, as GetLoadMax returns.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetLoadMax")]
        public static extern int SetLoadMax(int loadMax, int displayMax, int dynamicMax);

        /// <summary>
        /// Both outputs are 4-byte BOOLs converted to bool.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetPickVisible")]
        public static extern int GetPickVisible(
            out bool visible,
            out bool pickable);

        /// <summary>
        /// Setter matching GetPickVisible.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PutPickVisible")]
        public static extern int PutPickVisible(
            bool visible,
            bool pickable);

        /// <summary>
        /// out lets native code fill the whole struct without the caller initializing it.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetColormap")]
        public static extern int GetColormap(
            out CYCOLORMAP cmap);

        /// <summary>
        /// Passes the caller's struct by reference.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetColormap")]
        public static extern int SetColormap(ref CYCOLORMAP cmap);

        /// <summary>
        /// Raw form: count and a pointer to count ints.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetColormapLUT")]
        public static extern int SetColormapLUT_(int count, IntPtr rgbTable);

        /// <summary>
        /// Pins the managed array for the call so native code sees its elements directly and no
        /// copy is made.
        /// </summary>
        public static unsafe int SetColormapLUT(int[] rgbTable)
        {
            // The fixed statement pins rgbTable; an empty array gives a null pointer, and a null
            // array makes the Length read on the next line throw NullReferenceException.
            fixed (int* prgb = rgbTable)
            {
                // The count is the array length. Example: an int[256] sends count 256 and the
                // address of element 0.
                return SetColormapLUT_(rgbTable.Length, (IntPtr)prgb);
            }
        }

        /// <summary>
        /// Both outputs are native buffers returned as IntPtr.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetSetupVisibles")]
        public static extern int GetSetupVisibles(out IntPtr ppSetupNames, out IntPtr ppSetupVisibles);

        /// <summary>
        /// Index plus a BOOL flag.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetSetupVisible")]
        public static extern int SetSetupVisible(int setupIdx, bool bVisible);

        /// <summary>
        /// The C# name keeps the CwApi_ prefix, unlike most members, but it binds to the entry
        /// point of the same name.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetSetupLUTVisible")]
        public static extern bool CwApi_GetSetupLUTVisible(int setupIdx);

        /// <summary>
        /// Setter for the per-setup flag read by CwApi_GetSetupLUTVisible.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetSetupLUTVisible")]
        public static extern int CwApi_SetSetupLUTVisible(int setupIdx, bool bVisible);

        /// <summary>
        /// Applies one flag to the setups from startSetupIdx to endSetupIdx.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetSetupLUTVisibleInRange")]
        public static extern int SetSetupLUTVisibleInRange(int startSetupIdx, int endSetupIdx, bool bVisible);

        /// <summary>
        /// The caller supplies an int[2]; native code writes the setup index range into it.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetRunVisible")]
        public static extern int SetRunVisible(
            int runIdx,
            bool bVisible,
            [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 2)]
            int[] setupIdxRange);

        /// <summary>
        /// Same int[2] output as SetRunVisible, plus the visibility state through out.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetRunVisible")]
        public static extern int GetRunVisible(
            int runIdx,
            out int visState,
            [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 2)]
            int[] setupIdxRange);

        /// <summary>
        /// Returns the class model list as a native pointer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetClassModels")]
        public static extern int GetClassModels(out IntPtr ppClassModels);

        /// <summary>
        /// Three native buffers come back for one model index.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetClassVisibles")]
        public static extern int GetClassVisibles(
            int modelIdx,
            out IntPtr ppClassNames,
            out IntPtr ppClassVisibles,
            out IntPtr ppClassColors);

        /// <summary>
        /// Both arrays go as raw pointers with one shared count.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetClassVisibles")]
        public static extern int SetClassVisibles(
            int modelIdx, int count, IntPtr pClassVisibles, IntPtr pClassColors);

        /// <summary>
        /// Sets one class: index pair, BOOL flag and an int color.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetClassVisible")]
        public static extern int SetClassVisible(int modelIdx, int classIdx, bool bVisible, int color);

        /// <summary>
        /// Takes no arguments and returns an int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SupportSilhouette")]
        public static extern int SupportSilhouette();

        /// <summary>
        /// Same query with a silent flag.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SupportSilhouetteEx")]
        public static extern int SupportSilhouetteEx(bool silent);

        /// <summary>
        /// Returns the mode as an int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetSilhouetteMode")]
        public static extern int GetSilhouetteMode();

        /// <summary>
        /// use is an int, matching the int GetSilhouetteMode returns.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetSilhouetteMode")]
        public static extern int SetSilhouetteMode(int use);

        /// <summary>
        /// Takes a view number only.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InvalidateView")]
        public static extern int InvalidateView(
            int view);

        /// <summary>
        /// Both objects are passed without ref, so the [In, Out] attributes are what make the
        /// marshaler copy native changes back into them.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_UpdateView")]
        public static extern int UpdateView(
            int view,
            [In, Out] CYUPDATEVIEW pView,
            [In, Out] CYPROJECTION pProjection);

        /// <summary>
        /// Same entry point with IntPtr.Zero allowed in place of the projection.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_UpdateView")]
        public static extern int UpdateView(
            int view,
            [In, Out] CYUPDATEVIEW pView,
            IntPtr null0);

        /// <summary>
        /// Adds npoint and a PNT3D array; npoint should not exceed ptlist.Length.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_UpdateViewEx")]
        public static extern int UpdateViewEx(
            int view,
            [In, Out] CYUPDATEVIEW pView,
            [In, Out] CYPROJECTION pProjection,
            int npoint, PNT3D[] ptlist);

        /// <summary>
        /// Only the array pointers cross; their lengths are not sent, so each array must hold as
        /// many doubles as native code reads.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_UpdateViewUsingTransforms")]
        public static extern int UpdateViewUsingTransforms(
            int view,                   // IN only
            double[] pViewProjection,   // IN only
            double[] pModelProjection,  // IN only
            int width, int height,      // IN only
            int clip,                   // IN
            int bkColor,                // IN
            int bmpMode);               // IN

        /// <summary>
        /// Same transform arrays, plus an int point list sized by npoint.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_UpdateViewUsingTransformsEx")]
        public static extern int UpdateViewUsingTransformsEx(
            int view,                   // IN only
            double[] pViewProjection,   // IN only
            double[] pModelProjection,  // IN only
            int width, int height,      // IN only
            int clip,                   // IN
            int bkColor,                // IN
            int npoint, int[] ptlist);  // IN

        /// <summary>
        /// uint dynamic is passed unchanged. Each buffer returned through out belongs to the caller
        /// until released as noted.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetViewBitmap")]
        public static extern int GetViewBitmap(
            int view, uint dynamic,
            out int bmpWidth, out int bmpHeight,
            out IntPtr bmpData, // Call CwUtil.FreeMem( ref pBmpData ) to release this buffer.
            out IntPtr zData);  // Call CwUtil.FreeMem( ref pZData ) to release this buffer.

        /// <summary>
        /// Adds numPoint, bounded by the bitmap area as noted.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetViewBitmapEx")]
        public static extern int GetViewBitmapEx(
            int view, uint dynamic,
            out int bmpWidth, out int bmpHeight,
            out IntPtr bmpData, // Call CwUtil.FreeMem( ref pBmpData ) to release this buffer.
            out IntPtr zData,   // Call CwUtil.FreeMem( ref pZData ) to release this buffer.
            out int numPoint);  // <= bmpWidth * bmpHeight

        /// <summary>
        /// Adds a filter handle as a raw IntPtr.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetViewBitmapWithClippingEx")]
        public static extern int GetViewBitmapWithClippingEx(
            int view, uint dynamic,
            out int bmpWidth, out int bmpHeight,
            out IntPtr bmpData,
            out IntPtr zData,
            out int numPoint,
            IntPtr pFilter);

        /// <summary>
        /// The background bitmap comes back as one native buffer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetViewBkBitmap")]
        public static extern int GetViewBkBitmap(
            int view,                   // IN Only
            out int bmpWidth, out int bmpHeight, // REF Only
            out IntPtr bmpData);        // OUT Only

        /// <summary>
        /// The file name crosses as UTF-16.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SaveBitmap", CharSet = CharSet.Unicode)]
        public static extern int SaveBitmap(
            int view,
            string filename);

        /// <summary>
        /// Takes a view and a timeout, both ints.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_RenderToCompletion")]
        public static extern int RenderToCompletion(
            int view,
            int timeout);

        /// <summary>
        /// The plain begin-draw call. The next two entry points take the same view and cursor mode
        /// plus a level-of-detail value and either plane coefficients or a filter handle.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_OnBeginDraw")]
        public static extern int OnBeginDraw(
            int view,
            int cursorMode); // 0: mouse, 1: wait, 2: hand, undefined: selection

        /// <summary>
        /// The planes array is [In] only and nPlane tells native code how many planes it contains.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_OnBeginDrawWithClipPlanes")]
        public static extern int OnBeginDrawWithClipPlanes(
            int view,
            int cursorMode, // 0: mouse, 1: wait, 2: hand, undefined: selection
            int lod,
            [In] double[] planes,
          int nPlane);

        /// <summary>
        /// Takes a filter handle such as those returned by the FilterCreate functions.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_OnBeginDrawWithClipping")]
        public static extern int OnBeginDrawWithClipping(
            int view,
            int cursorMode, // 0: mouse, 1: wait, 2: hand, undefined: selection
            int lod,
            IntPtr pFilter);

        /// <summary>
        /// Each call hands back two native buffers that the caller must release as noted.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MoveNextBatch")]
        public static extern int MoveNextBatch(
            int view,
            out int numPoint,
            out IntPtr points, // Call CwUtil.FreeMem( ref pPoints ) to release this buffer.
            out IntPtr colors); // Call CwUtil.FreeMem( ref pColors ) to release this buffer.

        /// <summary>
        /// Adds the lodChangeIndex and lodChangeCount outputs to the MoveNextBatch outputs.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MoveNextBatchLod")]
        public static extern int MoveNextBatchLod(
            int view,
            out int numPoint,
            out IntPtr points, // Call CwUtil.FreeMem( ref pPoints ) to release this buffer.
            out IntPtr colors, // Call CwUtil.FreeMem( ref pColors ) to release this buffer.
            out int lodChangeIndex,
            out int lodChangeCount);

        /// <summary>
        /// Raw form with the count and a native int buffer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetLodCounts")]
        public static extern int GetLodCounts_(
            int view,
            out int nLod,
            out IntPtr lods); // Call CwUtil.FreeMem( ref pLods ) to release this buffer.

        /// <summary>
        /// Copies the per-level counts into a managed int[]. The native int result is ignored.
        /// </summary>
        public static unsafe int[] GetLodCounts(int view)
        {
            int nLod;
            IntPtr pLod;
            GetLodCounts_(view, out nLod, out pLod);
            // A zero count returns null, not an empty array, so callers must test for null.
            if (nLod == 0)
            {
                return null;
            }
            // The buffer is read as nLod packed ints.
            int* p = (int*)pLod.ToPointer();
            int[] lodCounts = new int[nLod];
            for (int i = 0; i < nLod; i++)
            {
                // Example: nLod 3 yields an int[3] holding the three counts in native order.
                lodCounts[i] = p[i];
            }
            return lodCounts;
        }

        /// <summary>
        /// Takes the view number being closed.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_OnCloseView")]
        public static extern int OnCloseView(
            int view);

        /// <summary>
        /// The three outputs match the pickorg, pickray and error parameters of the A-suffixed pick
        /// and select functions, which take a ray instead of a view and a pixel.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_CreatePickRay")]
        public static extern int CreatePickRay(
            int view,
            int px, int py, int aperture,
            out PNT3D pickorg,
            out PNT3D pickray,
            out double error);

        /// <summary>
        /// ref passes the point's address; pInView reports through a 4-byte BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ProjectPoint")]
        public static extern int ProjectPoint(
            int view,
            ref PNT3D point3d,
            out int px, out int py,
            out bool pInView);

        /// <summary>
        /// Inverse direction: pixel in, 3D point out.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_UnprojectPoint")]
        public static extern int UnprojectPoint(
            int view,
            int px, int py,
            out PNT3D point3d);

        /// <summary>
        /// The flag crosses as a 4-byte BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetPrecisePick")]
        public static extern int SetPrecisePick(
            bool bAccurate);

        /// <summary>
        /// pickRec is passed without ref; [In, Out] makes native changes flow back into the
        /// caller's object.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PickPoint")]
        public static extern int PickPoint(
            int view,
            int px, int py, int aperture, // Aperture is in screen pixel
            [In, Out] CYPICKPNT pickRec
            );

        /// <summary>
        /// Ray form of PickPoint, taking the outputs of CreatePickRay.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PickPointA")]
        public static extern int PickPointA(
            ref PNT3D pickorg,
          ref PNT3D pickray,
              double error,
             int perspective,
             [In, Out] CYPICKPNT pickRec
            );

        // Same as CwApi_PickPoint but ignore smart pick
        
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PickPointNoSmartPick")]
        public static extern int PickPointNoSmartPick(
            int view,
            int px, int py, int aperture,
            [In, Out] CYPICKPNT pickRec
            );

        /// <summary>
        /// Ray form of PickPointNoSmartPick.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PickPointNoSmartPickA")]
        public static extern int PickPointNoSmartPickA(
            ref PNT3D pickorg,
          ref PNT3D pickray,
              double error,
             int perspective,
             [In, Out] CYPICKPNT pickRec
            );

        /// <summary>
        /// Starts from a 3D point and a tolerance rather than a ray.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PickNearSeed")]
        public static extern int PickNearSeed(
            ref PNT3D atpick,
              double error,
             [In, Out] CYPICKPNT pickRec
            );

        /// <summary>
        /// Screen form taking view, pixel and aperture.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PickOnSurface")]
        public static extern int PickOnSurface(
            int view,
            int px, int py, int aperture,
            [In, Out] CYPICKPNT pickRec
            );

        /// <summary>
        /// Ray form of PickOnSurface.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PickOnSurfaceA")]
        public static extern int PickOnSurfaceA(
            ref PNT3D pickorg,
          ref PNT3D pickray,
              double error,
             int perspective,
             [In, Out] CYPICKPNT pickRec
            );

        /// <summary>
        /// cap is an int passed through; points come back as a native buffer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SelectVisible")]
        public static extern int SelectVisible(
            int cap,
            out int numPt,
            out IntPtr pts);

        /// <summary>
        /// Adds a minimum spacing, as a double, to the SelectVisible shape.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QueryVisiblePoints")]
        public static extern int QueryVisiblePoints(int cap, double minSpacing,
            out int numPt,
            out IntPtr pts);

        /// <summary>
        /// corners is [In] only; visibleOnly crosses as a BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SelectByLimitBox")]
        public static extern int SelectByLimitBox(
            [In]PNT3D[] corners,
            bool visibleOnly,
            int cap,
            out int numPt,
            out IntPtr pts);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SelectByPick")]
        public static extern int SelectByPick( // screen select like Pick, seed and surface are ignored
         int view,
         int px, int py, int aperture,
            out int numPt,
            out IntPtr pts);

        /// <summary>
        /// Ray form of SelectByPick.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SelectByPickA")]
        public static extern int SelectByPickA(
            ref PNT3D pickorg,
          ref PNT3D pickray,
              double error,
             int perspective,
            out int numPt,
            out IntPtr pts);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SelectByFence")]
        public static extern int SelectByFence(
         int view,
         int npoint, [In]int[] ptlist,
            out int numPt,
            out IntPtr pts); // Call CwUtil.FreeMem( ref pPts ) to release this buffer.

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SelectByFenceA")]
        public static extern int SelectByFenceA(
            ref PNT3D eye,
            ref PNT3D viewDir,
            int perspective,
            int npoint, PNT3D[] ptlist,
            out int numPt,
            out IntPtr pts); // Call CwUtil.FreeMem( ref pPts ) to release this buffer.

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QueryFence")]
        public static extern int QueryFence(
         int view,
         int npoint, [In]int[] ptlist,
            int cap,
            out int numPt,
            out IntPtr pts); // Call CwUtil.FreeMem( ref pPts ) to release this buffer.

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QueryFenceA")]
        public static extern int QueryFenceA(
           ref PNT3D eye,
           ref PNT3D viewDir,
           int perspective,
           int npoint, PNT3D[] ptlist,
           int cap,
           out int numPt,
           out IntPtr pts); // Call CwUtil.FreeMem( ref pPts ) to release this buffer.

        /// <summary>
        /// The second argument crosses as a BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ContainsPointsInLimitBox")]
        public static extern int ContainsPointsInLimitBox(PNT3D[] corners, bool full);

        /// <summary>
        /// Takes a filter handle and a BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ContainsPointsInClipping")]
        public static extern int ContainsPointsInClipping(IntPtr filter, bool full);

        /// <summary>
        /// Raw release call; the wrapper below guards it.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FreeHandle")]
        public static extern void FreeHandle_(IntPtr handle);

        /// <summary>
        /// Releases a handle at most once through the caller's own variable.
        /// </summary>
        public static void FreeHandle(ref IntPtr handle)
        {
            // A zero handle skips the native call entirely, so calling this twice on the same
            // variable is harmless.
            if (handle != IntPtr.Zero)
            {
                FreeHandle_(handle);
                // Clearing the caller's variable through ref makes a second call hit the zero
                // check above.
                handle = IntPtr.Zero;
            }
        }


        /// <summary>
        /// Turns a handle into an IntPtr.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetPointer")]
        public static extern IntPtr GetPointer(IntPtr handle);

        /// <summary>
        /// Returns an opaque handle as IntPtr; IntPtr.Zero is the value FreeHandle treats as
        /// nothing to release.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreateLine")]
        public static extern IntPtr GeomCreateLine(ref PNT3D start, ref PNT3D end);

        /// <summary>
        /// Three points by reference; returns a handle.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreateArc3P")]
        public static extern IntPtr GeomCreateArc3P(ref PNT3D p1, ref PNT3D p2, ref PNT3D p3);

        /// <summary>
        /// vertexCount should match vertices.Length.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreatePolyline")]
        public static extern IntPtr GeomCreatePolyline(
            int vertexCount,
            [In] PNT3D[] vertices);

        /// <summary>
        /// Same argument shape as GeomCreatePolyline.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreatePatch")]
        public static extern IntPtr GeomCreatePatch(
            int vertexCount,
            [In] PNT3D[] vertices);

        /// <summary>
        /// Takes a handle such as one from GeomCreatePatch plus a height.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreateExtrusion")]
        public static extern IntPtr GeomCreateExtrusion(IntPtr patch, double height);

        /// <summary>
        /// Pose by reference plus a size point.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreateRectangularBox")]
        public static extern IntPtr GeomCreateRectangularBox(ref SCyRgdBdyTxf pose, ref PNT3D size);

        /// <summary>
        /// An overload of the same C# name bound to a different entry point, chosen by the corners
        /// array parameter.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreateRectangularBox2")]
        public static extern IntPtr GeomCreateRectangularBox(PNT3D[] corners);

        /// <summary>
        /// Two end points and a radius.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreateCylinder")]
        public static extern IntPtr GeomCreateCylinder(ref PNT3D bott, ref PNT3D top, double radius);

        /// <summary>
        /// Same end points with two radii.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreateCone")]
        public static extern IntPtr GeomCreateCone(ref PNT3D bott, ref PNT3D top, double radius1, double radius2);

        /// <summary>
        /// Pose, two radii and a top point.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreateReducer")]
        public static extern IntPtr GeomCreateReducer(ref SCyRgdBdyTxf pose, double radius1, double radius2, ref PNT3D top);

        /// <summary>
        /// Center by reference and a radius.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreateSphere")]
        public static extern IntPtr GeomCreateSphere(ref PNT3D center, double radius);

        /// <summary>
        /// The C# name lacks the Geom prefix but binds to CwApi_GeomCreateSteel; secType crosses as
        /// UTF-16 text.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomCreateSteel", CharSet = CharSet.Unicode)]
        public static extern IntPtr CreateSteel(ref SCyRgdBdyTxf pose, string secType, double height, double depth, double width, double flangeThickness, double webThickness);

        /// <summary>
        /// Takes an existing shape handle and returns a handle.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GeomTransformBy")]
        public static extern IntPtr GeomTransformBy(IntPtr shape, ref SCyRgdBdyTxf txf, double scale);

        /// <summary>
        /// corners is [In] only.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FilterCreateLimitBox")]
        public static extern IntPtr FilterCreateLimitBox([In] PNT3D[] corners);

        /// <summary>
        /// Center and normal by reference.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FilterCreateSection")]
        public static extern IntPtr FilterCreateSection(ref PNT3D center, ref PNT3D normal);

        /// <summary>
        /// Adds a thickness to the section arguments.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FilterCreateSlice")]
        public static extern IntPtr FilterCreateSlice(ref PNT3D center, ref PNT3D normal, double thickness);

        /// <summary>
        /// Screen-space fence: npoint ints from ptlist for one view.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FilterCreateFence")]
        public static extern IntPtr FilterCreateFence(int view, int npoint, [In]int[] ptlist);

        /// <summary>
        /// World-space fence built from an eye point and a view direction.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FilterCreateFenceA")]
        public static extern IntPtr FilterCreateFenceA(
            ref PNT3D eye,
            ref PNT3D viewDir,
            int perspective,
            int npoint, [In] PNT3D[] ptlist);

        /// <summary>
        /// nplane sets how many planes native code reads from abcds.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FilterCreatePlanes")]
        public static extern IntPtr FilterCreatePlanes(int nplane, [In]double[] abcds
            );

        /// <summary>
        /// isAccurate comes back through out.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FilterCreateFromGeometry")]
        public static extern IntPtr FilterCreateFromGeometry(IntPtr pGeometricObj, out int isAccurate);

        /// <summary>
        /// The name is marshaled as LPWStr explicitly, in addition to the Unicode CharSet.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FilterSetName", CharSet = CharSet.Unicode)]
        public static extern IntPtr FilterSetName(IntPtr pFilter, [In, MarshalAs(UnmanagedType.LPWStr)] string name);

        /// <summary>
        /// Builds a query from one filter with type, visibility, spacing and cap settings.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QueryCreate")]
        public static extern IntPtr QueryCreate(
            IntPtr pFilter, int desiredTypes, bool visibleOnly, double minSpacing, int cap);

        /// <summary>
        /// Array form; nFilter should not exceed pFilter.Length.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QueryCreateEx")]
        public static extern IntPtr QueryCreateEx(
            IntPtr[] pFilter, int nFilter, int desiredTypes, bool visibleOnly, double minSpacing, int cap);


        /// <summary>
        /// The caller allocates all four [Out] arrays; blittable ones are pinned and written in
        /// place.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QueryMoveNext")]
        public static extern int QueryMoveNext(
            IntPtr pQuery,
            int chunkSize,
            int bmpFormat,
            [Out] PNT3D[] points,
            [Out] float[] intens,
            [Out] byte[] colors,
            [Out] float[] normals);

        /// <summary>
        /// Raw form used by the pinning wrapper below.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QueryMoveNextFields")]
        public static extern int QueryMoveNextFields_(
            IntPtr pQuery,
            int chunkSize,
            int bmpFormat,
            [Out] IntPtr[] ppData);

        /// <summary>
        /// Lets a caller pass any mix of typed arrays as chunk destinations. Each array is pinned
        /// so native code can write into it directly.
        /// </summary>
        public static unsafe int QueryMoveNextFields(IntPtr pQuery, int chunkSize, int bmpFormat, object[] ppChunks)
        {
            // The native side receives a fixed table of 16 pointers.
            const int MAX = 16;

            // Chunk i maps to slot i, so a seventeenth chunk makes the array write below throw
            // IndexOutOfRangeException.
            int nChunk = ppChunks.Length;

            // New IntPtr arrays already hold IntPtr.Zero; the loop below makes that explicit.
            IntPtr[] ppData = new IntPtr[MAX];
            for (int i = 0; i < MAX; i++)
            {
                ppData[i] = IntPtr.Zero;
            }
            // One handle per chunk; slots for skipped chunks stay unallocated.
            GCHandle[] gcHandleArray = new GCHandle[nChunk];
            for (int i = 0; i < nChunk; i++)
            {
                // Null and non-array entries are skipped, leaving IntPtr.Zero in their slot.
                // Example: {PNT3D[], null, float[]} fills slots 0 and 2 only.
                if (ppChunks[i] != null && ppChunks[i] is System.Array)
                {
                    // Pinning keeps the array from moving while native code writes into it.
                    gcHandleArray[i] = GCHandle.Alloc(ppChunks[i], GCHandleType.Pinned);
                    ppData[i] = gcHandleArray[i].AddrOfPinnedObject();
                }
            }
            // The pins are held across the whole native call; freeing them earlier would let the
            // garbage collector move the arrays mid-write.
            int r = QueryMoveNextFields_(pQuery, chunkSize, bmpFormat, ppData);
            for (int i = 0; i < nChunk; i++)
            {
                // Only handles that were allocated are freed; the default struct in a skipped slot
                // reports IsAllocated false.
                if (gcHandleArray[i].IsAllocated)
                {
                    gcHandleArray[i].Free();
                }
            }

            return r;
        }

        /// <summary>
        /// The returned bits use the eQueryPropFlags values below.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QueryPropertyTypes")]
        public static extern int QueryPropertyTypes();

        /// <summary>
        /// Bits returned by QueryPropertyTypes (same values as PM).
        /// </summary>
        public enum eQueryPropFlags
        {
            /// <summary>
            /// Each member takes its value from PM, so the two enums stay in step with those
            /// constants.
            /// </summary>
            Intensity = PM.INTENSITY_DATA,
            RGB = PM.COLOR_DATA,
        }

        /// <summary>
        /// Data a query created by QueryCreate pushes for each point (same values as PM).
        /// </summary>
        public enum eQueryPusher
        {
            /// <summary>
            /// Same values as eQueryPropFlags where the names overlap, plus the XYZ bit.
            /// </summary>
            Points = PM.XYZ_DATA,
            Intensity = PM.INTENSITY_DATA,
            RGB = PM.COLOR_DATA,
        }

        /// <summary>
        /// Aligns the point cloud to the model in the given COE file; returns 0 and the transform
        /// that moves the cloud onto the model on success.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_AlignPcToModelFile", CharSet = CharSet.Unicode)]
        public static extern int AlignPcToModelFile(string coeFile, out SCyRgdBdyTxf pTxf);

        /// <summary>
        /// flags is an int forwarded unchanged.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClearClipping")]
        public static extern int ClearClipping(int flags);

        /// <summary>
        /// Ex form adds cvChange through out.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClearClippingEx")]
        public static extern int ClearClippingEx(int flags, out int cvChange);

        /// <summary>
        /// Center and normal by reference.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClipSection")]
        public static extern int ClipSection(ref PNT3D center, ref PNT3D normal);

        /// <summary>
        /// Adds a thickness to ClipSection's arguments.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClipSlice")]
        public static extern int ClipSlice(ref PNT3D center, ref PNT3D normal, double thickness);

        /// <summary>
        /// forward is an int, not a bool.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClipSliceForward")]
        public static extern int ClipSliceForward(int forward);

        /// <summary>
        /// Ex form adds cvChange.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClipSliceForwardEx")]
        public static extern int ClipSliceForwardEx(int forward, out int cvChange);

        /// <summary>
        /// corners is passed as an array with no count.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClipLimitBox")]
        public static extern int ClipLimitBox(PNT3D[] corners);

        /// <summary>
        /// scale is a double forwarded unchanged.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_InflateLimitBox")]
        public static extern int InflateLimitBox(double scale);

        /// <summary>
        /// Takes a filter handle.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClipUsingFilter")]
        public static extern int ClipUsingFilter(IntPtr pClipping);

        /// <summary>
        /// Adds an inverse flag as a 4-byte BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClipUsingFilterEx")]
        public static extern int ClipUsingFilterEx(IntPtr pClipping, bool inverse);

        // Clip by fence
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClipFence")]
        public static extern int ClipFence(
            int view,
            int operation,
            int fenceType,
            int npoint, [In] int[] ptlist);

        // Clip by fence using world corrdinate
        // Obselete(for compatibility only): Use CwApi_FilterCreateFenceA instead
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClipFenceA")]
        public static extern int ClipFenceA(
            ref PNT3D eye,
            ref PNT3D viewDir,
            int perspective,
            int operation,
            int npoint, [In] PNT3D[] ptlist);

        /// <summary>
        /// The name is LPWStr; corners is [In] only.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_AddOrChangeNamedLimitBox", CharSet = CharSet.Unicode)]
        public static extern int AddOrChangeNamedLimitBox(
            [In, MarshalAs(UnmanagedType.LPWStr)] string name,
            [In] PNT3D[] corners);

        /// <summary>
        /// Raw form: center and normal are pointers so either can be IntPtr.Zero.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_AddOrChangeNamedSlice", CharSet = CharSet.Unicode)]
        public static extern int AddOrChangeNamedSlice(
            [In, MarshalAs(UnmanagedType.LPWStr)] string name,
            IntPtr center,
            IntPtr normal,
            double thickness);

        /// <summary>
        /// Turns optional center and normal values into pointers; a null nullable becomes
        /// IntPtr.Zero. The values are only sent and nothing is read back.
        /// </summary>
        public static unsafe int AddOrChangeNamedSlice(string name, PNT3D? center, PNT3D? normal, double thickness)
        {
            IntPtr centerBuffer = IntPtr.Zero;
            IntPtr normalBuffer = IntPtr.Zero;

            if (center.HasValue)
            {
                // The block is sized by PNT3D's marshaled size.
                centerBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(center.Value));
                Marshal.StructureToPtr(center.Value, centerBuffer, false);
            }
            if (normal.HasValue)
            {
                normalBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(normal.Value));
                Marshal.StructureToPtr(normal.Value, normalBuffer, false);
            }

            // Calls the IntPtr overload; C# picks it because the buffers are IntPtr.
            int res = AddOrChangeNamedSlice(name, centerBuffer, normalBuffer, thickness);

            if (center.HasValue)
            {
                // Freed only when it was allocated, matching the HasValue test above.
                Marshal.FreeHGlobal(centerBuffer);
            }
            if (normal.HasValue)
            {
                Marshal.FreeHGlobal(normalBuffer);
            }

            return res;
        }

        /// <summary>
        /// Both points are passed by value rather than by reference.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_AddOrChangeNamedSection", CharSet = CharSet.Unicode)]
        public static extern int AddOrChangeNamedSection(
            [In, MarshalAs(UnmanagedType.LPWStr)] string name,
            PNT3D center, PNT3D normal);

        /// <summary>
        /// The name is LPWStr; cvChange comes back through out.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ClearNamedClipping", CharSet = CharSet.Unicode)]
        public static extern int ClearNamedClipping(
            [In, MarshalAs(UnmanagedType.LPWStr)] string name,
            out int cvChange);

        /// <summary>
        /// Same shape as ClearNamedClipping.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DisableNamedClipping", CharSet = CharSet.Unicode)]
        public static extern int DisableNamedClipping(
            [In, MarshalAs(UnmanagedType.LPWStr)] string name,
            out int cvChange);

        /// <summary>
        /// The caller allocates corners; [In, Out] lets native code fill it.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetNamedLimitBox", CharSet = CharSet.Unicode)]
        public static extern int GetNamedLimitBox(
            [In, MarshalAs(UnmanagedType.LPWStr)] string name,
            out int enabled,
            [In, Out] PNT3D[] corners);

        /// <summary>
        /// The caller allocates abcd; thickness comes back through out.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetNamedSlice", CharSet = CharSet.Unicode)]
        public static extern int GetNamedSlice(
            [In, MarshalAs(UnmanagedType.LPWStr)] string name,
            out int enabled,
            [In, Out] double[] abcd,
            out double thickness);

        /// <summary>
        /// The caller allocates abcd; enabled and inverse come back as ints.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetNamedSection", CharSet = CharSet.Unicode)]
        public static extern int GetNamedSection(
            [In, MarshalAs(UnmanagedType.LPWStr)] string name,
            out int enabled,
            out int inverse,
            [In, Out] double[] abcd); // half AABBCC

        /// <summary>
        /// npoint should not exceed ptlist.Length; the results come back through out.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FitCylinder")]
        public static extern int FitCylinder(
            int npoint, PNT3D[] ptlist,
            double rmsError,
            out PNT3D pStart,
            out PNT3D pEnd,
            out double pRadius,
            out double deviation);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FitPatch")]
        public static extern int FitPatch(
            int npoint, PNT3D[] ptlist,
            double rmsError, int resShape,
            out int nVertex,
            // use CwUtil.PntArrFromIntPtr( pVertices, nVertex ) to convert them to List<PointD>
            // use CwUtil.FreeMem( ref pVertices ) to release it.
            out IntPtr pVertices,
            out PNT3D origin,
            out PNT3D normal,
            out double deviation);

        /// <summary>
        /// Both arrays are [In, Out] and sized by the caller for numPoint entries.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FitSection")]
        public static extern int FitSection(
            ref PNT3D sliceOrg, ref PNT3D sliceNrm, ref PNT3D sliceRefX,
        [In, Out] PNT3D[] curvePoints,
        [In, Out] int[] curvePointTypes,
            int numPoint,
            bool bShapeIsFixed,
            double rmsError, double curveAccuracy, double intersectTol,
            double perpendTol, double angularGrid, double spatialGrid);

        /// <summary>
        /// nseed should not exceed seeds.Length.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FindSectionLine")]
        public static extern int FindSectionLine(
            ref PNT3D sliceOrg, ref PNT3D sliceNrm, ref PNT3D sliceRefX,
            PNT3D[] seeds, int nseed,
            double rmsError,
            out PNT3D pStart,
            out PNT3D pEnd);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FitPolylineCurve2d")]
        public static extern int FitPolylineCurve2d(
            int nHint, ref PNT2D hintPoints,
            ref PNT2D curvePoints,
        [In, Out] int[] curvePointTypes,
            int numPoint,
            bool bShapeIsFixed,
            double rmsError, double curveAccuracy, double intersectTol,
            double perpendTol, double angularGrid, double spatialGrid);

        /// <summary>
        /// The caller supplies p3s for native code to fill.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FindSectionArc")]
        public static extern int FindSectionArc(
            ref PNT3D sliceOrg, ref PNT3D sliceNrm, ref PNT3D sliceRefX,
                             PNT3D[] seeds, int nseed,
                double rmsError,
       [In, Out] PNT3D[] p3s,
                out PNT3D pCenter);

        /// <summary>
        /// Screen fence input, with the cylinder outputs of FitCylinder.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FitFenceCylinder")]
        public static extern int FitFenceCylinder(
            int view,
            int npoint, [In]int[] ptlist,
            double rmsError,
            out PNT3D pStart,
            out PNT3D pEnd,
            out double pRadius,
            out double deviation);

        /// <summary>
        /// Raw form: radius and axis are pointers so either hint can be IntPtr.Zero.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FitFenceCylinderConstrained")]
        public static extern int FitFenceCylinderConstrained_(
            int view,
            int npoint, int[] ptlist,
            double rmsError,
            IntPtr hRadius,
            IntPtr hAxis,
            out PNT3D pStart,
            out PNT3D pEnd,
            out double pRadius,
            out double deviation);

        /// <summary>
        /// Turns an optional radius and axis hint into pointers; a null hint is sent as
        /// IntPtr.Zero.
        /// </summary>
        public static unsafe int FitFenceCylinderConstrained(
            int view,
            int npoint, int[] ptlist,
            double rmsError,
            double? hRadius,
            PNT3D? hAxis,
            out PNT3D pStart,
            out PNT3D pEnd,
            out double pRadius,
            out double deviation)
        {
            IntPtr radiusBuffer = IntPtr.Zero;
            IntPtr axisBuffer = IntPtr.Zero;

            if (hRadius.HasValue)
            {
                // A double takes exactly 8 bytes.
                radiusBuffer = Marshal.AllocHGlobal(8);
                // BitConverter uses the machine's byte order, which is the order native code on
                // the same machine reads. Example: 0.05 becomes the 8 bytes of that double.
                byte[] a = BitConverter.GetBytes(hRadius.Value);
                Marshal.Copy(a, 0, radiusBuffer, a.Length);
            }
            if (hAxis.HasValue)
            {
                // The axis block is sized by PNT3D's marshaled size.
                axisBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(hAxis.Value));
                Marshal.StructureToPtr(hAxis.Value, axisBuffer, false);
            }

            // Both blocks must stay allocated until this call returns.
            int res = FitFenceCylinderConstrained_(
                view, npoint, ptlist, rmsError,
                radiusBuffer, axisBuffer,
                out pStart, out pEnd, out pRadius, out deviation);

            // Releases only what was allocated; the hint values are not read back.
            if (hRadius.HasValue)
            {
                Marshal.FreeHGlobal(radiusBuffer);
            }
            if (hAxis.HasValue)
            {
                Marshal.FreeHGlobal(axisBuffer);
            }

            return res;
        }

        /// <summary>
        /// Fence form of FitPatch; the vertex buffer notes carry over.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FitFencePatch")]
        public static extern int FitFencePatch(int view,
            int npoint, int[] ptlist,
            double rmsError, int resShape,
            out int nVertex,
            // use CwUtil.PntArrFromIntPtr( pVertices, nVertex ) to convert them to List<PointD>
            // use CwUtil.FreeMem( ref pVertices ) to release it.
            out IntPtr pVertices,
            out PNT3D origin,
            out PNT3D normal,
            out double deviation);

        /// <summary>
        /// Both arrays are caller-allocated and [In, Out]; nCylinders tells native code how many
        /// cylinders they describe.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ConnectCylinders")]
        public static extern int ConnectCylinders(
            int nCylinders,
       [In, Out] PNT3D[] ptlist,
       [In, Out] double[] radii);

        /// <summary>
        /// All inputs go by reference; the seed comes back through out.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FindNextPolylineSeed")]
        public static extern int FindNextPolylineSeed(
            ref PNT3D ptStart, ref PNT3D ptEnd,
            ref PNT3D sliceOrg, ref PNT3D sliceNrm, ref PNT3D sliceRefX,
            double rmsError, out PNT3D ptSeed);

        /// <summary>
        /// Start and direction go in by reference; the cylinder, elbow and next start come back
        /// through out.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FindPipeElbow")]
        public static extern int FindPipeElbow(
            ref PNT3D pStart, ref PNT3D pDirection,
            double rmsError,
            out PNT3D pCylStart, out PNT3D pCylEnd, out double pCylRadius,
            out double pElbowRadius,
            out PNT3D pNewStart, out PNT3D pNewDirection);

        /// <summary>
        /// The points come back as a native buffer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetHilitPoints")]
        public static extern int GetHilitPoints(out int numPoint, out IntPtr pVertices);

        /// <summary>
        /// points is a flat double array; clearOld crosses as a BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_AddHilitPoints")]
        public static extern int AddHilitPoints(bool clearOld, int numPoint, [In] double[] points);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ProcessClash", CharSet = CharSet.Unicode)]
        public static extern int ProcessClash(
            [MarshalAs(UnmanagedType.LPWStr)] string cxgfile,
            [MarshalAs(UnmanagedType.LPWStr)] string enttype,
          [In] int[] pObjectIds,
          int objNum); // objNum objectID, in 3 bytes

        /// <summary>
        /// Screen-pixel form; the A form below takes seeds.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowCylinder")]
        public static extern int GrowCylinder(int view,
            int px, int py, double rmsError,
            out PNT3D pStart, out PNT3D pEnd, out double pRadius);

        /// <summary>
        /// Seed-array form of GrowCylinder.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowCylinderA")]
        public static extern int GrowCylinderA(
            PNT3D[] seeds, int seed, double rmsError,
            out PNT3D pStart, out PNT3D pEnd, out double pRadius);

        /// <summary>
        /// Adds a search range to GrowCylinder's arguments.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowCylinderInRange")]
        public static extern int GrowCylinderInRange(int view,
            int px, int py, double searchRange, double rmsError,
            out PNT3D pStart, out PNT3D pEnd, out double pRadius);

        /// <summary>
        /// Seed-array form with a search range.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowCylinderInRangeA")]
        public static extern int GrowCylinderInRangeA(
            PNT3D[] seeds, int seed, double searchRange, double rmsError,
            out PNT3D pStart, out PNT3D pEnd, out double pRadius);

        /// <summary>
        /// Raw form with pointer hints.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowCylinderConstrainedA")]
        public static extern int GrowCylinderConstrainedA_(
            PNT3D[] seeds, int seed, double rmsError,
            IntPtr hRadius,
            IntPtr hAxis,
            out PNT3D pStart,
            out PNT3D pEnd,
            out double pRadius);

        /// <summary>
        /// Same hint-to-pointer pattern as FitFenceCylinderConstrained, for seeds.
        /// </summary>
        public static unsafe int GrowCylinderConstrainedA(
            PNT3D[] seeds, int seed, double rmsError,
            double? hRadius,
            PNT3D? hAxis,
            out PNT3D pStart,
            out PNT3D pEnd,
            out double pRadius)
        {
            IntPtr radiusBuffer = IntPtr.Zero;
            IntPtr axisBuffer = IntPtr.Zero;

            if (hRadius.HasValue)
            {
                // 8 bytes for the double radius.
                radiusBuffer = Marshal.AllocHGlobal(8);
                // Converted with BitConverter, which uses the machine byte order.
                byte[] a = BitConverter.GetBytes(hRadius.Value);
                Marshal.Copy(a, 0, radiusBuffer, a.Length);
            }
            if (hAxis.HasValue)
            {
                // Sized by PNT3D's marshaled size.
                axisBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(hAxis.Value));
                Marshal.StructureToPtr(hAxis.Value, axisBuffer, false);
            }

            // Both hint blocks stay alive for the call.
            int res = GrowCylinderConstrainedA_(seeds, seed, rmsError,
                radiusBuffer, axisBuffer,
                out pStart, out pEnd, out pRadius);
            // Hints are freed without being read back.
            if (hRadius.HasValue)
            {
                Marshal.FreeHGlobal(radiusBuffer);
            }
            if (hAxis.HasValue)
            {
                Marshal.FreeHGlobal(axisBuffer);
            }

            return res;
        }

        /// <summary>
        /// Screen form; the vertex buffer must be released as noted.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowPatch")]
        public static extern int GrowPatch(
            int view,
            int px, int py, double rmsError, int resShape,
            out int nVertex,
            // use CwUtil.PntArrFromIntPtr( pVertices, nVertex ) to convert them to List<PointD>
            // use CwUtil.FreeMem( ref pVertices ) to release it.
            out IntPtr pVertices,
            out PNT3D origin,
            out PNT3D normal);

        /// <summary>
        /// Seed form of GrowPatch.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowPatchA")]
        public static extern int GrowPatchA(
            PNT3D[] seeds, int nseed, double rmsError, int resShape,
            out int nVertex,
            // use CwUtil.PntArrFromIntPtr( pVertices, nVertex ) to convert them to List<PointD>
            // use CwUtil.FreeMem( ref pVertices ) to release it.
            out IntPtr pVertices,
            out PNT3D origin,
            out PNT3D normal);

        /// <summary>
        /// Screen form with a search range.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowPatchInRange")]
        public static extern int GrowPatchInRange(
            int view,
            int px, int py, double searchRange, double rmsError, int resShape,
            out int nVertex,
            // use CwUtil.PntArrFromIntPtr( pVertices, nVertex ) to convert them to List<PointD>
            // use CwUtil.FreeMem( ref pVertices ) to release it.
            out IntPtr pVertices,
            out PNT3D origin,
            out PNT3D normal);

        /// <summary>
        /// Seed form with a search range.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowPatchInRangeA")]
        public static extern int GrowPatchInRangeA(
            PNT3D[] seeds, int nseed,
            double searchRange, double rmsError, int resShape,
            out int nVertex,
            // use CwUtil.PntArrFromIntPtr( pVertices, nVertex ) to convert them to List<PointD>
            // use CwUtil.FreeMem( ref pVertices ) to release it.
            out IntPtr pVertices,
            out PNT3D origin,
            out PNT3D normal);

        /// <summary>
        /// axisEstimate is passed by reference and may be read in place.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowFlange")]
        public static extern int GrowFlange(
            int view,
            int px, int py,
            ref PNT3D axisEstimate,
             double rmsError,
            out PNT3D pStart,
            out PNT3D pEnd,
            out double pRadius,
            out double pFlangeRadius,
            out double pFlangeHeight);

        /// <summary>
        /// Seed form of GrowFlange.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowFlangeA")]
        public static extern int GrowFlangeA(
            PNT3D[] seeds, int seed,
            ref PNT3D axisEstimate,
             double rmsError,
            out PNT3D pStart,
            out PNT3D pEnd,
            out double pRadius,
            out double pFlangeRadius,
            out double pFlangeHeight);

        /// <summary>
        /// Raw form where ponAxis can be IntPtr.Zero.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowFlangeEx")]
        public static extern int GrowFlangeEx_(
            int view,
            int px, int py,
            ref PNT3D axisEstimate, IntPtr ponAxis,
             double rmsError,
            out PNT3D pStart,
            out PNT3D pEnd,
            out double pRadius,
            out double pFlangeRadius,
            out double pFlangeHeight);

        /// <summary>
        /// Makes the point-on-axis hint optional; a null value sends IntPtr.Zero.
        /// </summary>
        public static int GrowFlangeEx(
            int view,
            int px, int py,
            ref PNT3D axisEstimate,
            PNT3D? ponAxis,
             double rmsError,
            out PNT3D pStart,
            out PNT3D pEnd,
            out double pRadius,
            out double pFlangeRadius,
            out double pFlangeHeight)
        {
            IntPtr ptr = IntPtr.Zero;

            if (ponAxis.HasValue)
            {
                // The block is sized by PNT3D's marshaled size.
                ptr = Marshal.AllocHGlobal(Marshal.SizeOf(ponAxis.Value));
                Marshal.StructureToPtr(ponAxis.Value, ptr, false);
            }

            // axisEstimate goes through by ref.
            int res = GrowFlangeEx_(view, px, py, ref axisEstimate, ptr, rmsError,
                out pStart, out pEnd, out pRadius, out pFlangeRadius, out pFlangeHeight);
            if (ponAxis.HasValue)
            {
                // Freed only when allocated; not read back.
                Marshal.FreeHGlobal(ptr);
            }

            return res;
        }

        /// <summary>
        /// Raw seed form with an optional pointer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowFlangeExA")]
        public static extern int GrowFlangeExA_(
            PNT3D[] seeds, int seed,
            ref PNT3D axisEstimate, IntPtr ponAxis,
             double rmsError,
            out PNT3D pStart,
            out PNT3D pEnd,
            out double pRadius,
            out double pFlangeRadius,
            out double pFlangeHeight);

        /// <summary>
        /// Seed counterpart of GrowFlangeEx, with the same optional hint.
        /// </summary>
        public static int GrowFlangeExA(
            PNT3D[] seeds, int seed,
            ref PNT3D axisEstimate,
            PNT3D? ponAxis,
             double rmsError,
            out PNT3D pStart,
            out PNT3D pEnd,
            out double pRadius,
            out double pFlangeRadius,
            out double pFlangeHeight)
        {
            IntPtr ptr = IntPtr.Zero;

            if (ponAxis.HasValue)
            {
                // Sized by PNT3D's marshaled size.
                ptr = Marshal.AllocHGlobal(Marshal.SizeOf(ponAxis.Value));
                Marshal.StructureToPtr(ponAxis.Value, ptr, false);
            }

            // The seeds array and the axisEstimate ref are forwarded unchanged.
            int res = GrowFlangeExA_(seeds, seed, ref axisEstimate, ptr, rmsError,
                out pStart, out pEnd, out pRadius, out pFlangeRadius, out pFlangeHeight);
            if (ponAxis.HasValue)
            {
                // Released only when allocated.
                Marshal.FreeHGlobal(ptr);
            }

            return res;
        }

        /// <summary>
        /// The caller allocates corners for native code to fill.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowAlignedBox")]
        public static extern int GrowAlignedBox(
            PNT3D[] seeds, int nseed, double rmsError,
       [In, Out] PNT3D[] corners);

        /// <summary>
        /// The catalog name crosses as LPWStr; the section results come back through out.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GrowSteel", CharSet = CharSet.Unicode)]
        public static extern int GrowSteel(
            [MarshalAs(UnmanagedType.LPWStr)] string catalog,
            PNT3D[] seeds, int nseed, double rmsError, int secType,
            out PNT3D pStart, out PNT3D pEnd, out PNT3D pRefX,
            out double width, out double height, out double flangeThickness, out double webThickness);

        /// <summary>
        /// One maxName covers both builders, so each must have at least maxName capacity.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LastCatalogSpec", CharSet = CharSet.Unicode)]
        public static extern int LastCatalogSpec(
            double param,
            StringBuilder item,
            StringBuilder standard,
            int maxName);

        /// <summary>
        /// Allocates two 80-character buffers, equal to the single maxName passed.
        /// </summary>
        public static int LastCatalogSpec(double param, out string item, out string standard)
        {
            StringBuilder a = new StringBuilder(80);
            StringBuilder s = new StringBuilder(80);
            // The same 80 serves as the limit for both item and standard.
            int n = LastCatalogSpec(param, a, s, 80);
            item = a.ToString();
            standard = s.ToString();
            // The native int comes back after both strings are filled.
            return n;
        }

        /// <summary>
        /// The caller supplies the builder and its capacity.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetCatalogPath", CharSet = CharSet.Unicode)]
        public static extern int GetCatalogPath(StringBuilder path, int maxlen);

        /// <summary>
        /// Returns only the path; the native int is discarded.
        /// </summary>
        public static string GetCatalogPath()
        {
            // 512 characters, passed as maxlen.
            StringBuilder s = new StringBuilder(512);
            GetCatalogPath(s, 512);
            return s.ToString();
        }

        /// <summary>
        /// The section type selects which catalog path is written.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetSteelCatalogPath", CharSet = CharSet.Unicode)]
        public static extern int GetSteelCatalogPath(int secType, StringBuilder path, int maxlen);

        /// <summary>
        /// Like GetCatalogPath, but for a section type; the native int is dropped.
        /// </summary>
        public static string GetSteelCatalogPath(int secType)
        {
            // 512 characters, passed as maxlen.
            StringBuilder s = new StringBuilder(512);
            GetSteelCatalogPath(secType, s, 512);
            return s.ToString();
        }

        /// <summary>
        /// Raw form returning a native list pointer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetSteelCatalogs", CharSet = CharSet.Unicode)]
        public static extern int GetSteelCatalogs_(int secType, out IntPtr catalogs);

        /// <summary>
        /// Converts the native list and releases it before returning.
        /// </summary>
        public static int GetSteelCatalogs(int secType, out string[] catalogs)
        {
            IntPtr ptr;
            int n = GetSteelCatalogs_(secType, out ptr);
            // This CwUtil.IntPtrToStringArray overload returns the array it builds.
            catalogs = CwUtil.IntPtrToStringArray(ptr);
            // The native buffer is released only after conversion.
            CwUtil.FreeMem(ref ptr);
            return n;
        }

        /// <summary>
        /// Same builder and capacity contract as the other path getters.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_CatalogGetPath", CharSet = CharSet.Unicode)]
        public static extern int CatalogGetPath(int catType, StringBuilder path, int maxlen);

        /// <summary>
        /// Returns only the path; the int is discarded.
        /// </summary>
        public static string CatalogGetPath(int catType)
        {
            // 512 characters, passed as maxlen.
            StringBuilder s = new StringBuilder(512);
            CatalogGetPath(catType, s, 512);
            return s.ToString();
        }

        /// <summary>
        /// Raw form returning a native list pointer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_CatalogGetStandards", CharSet = CharSet.Unicode)]
        public static extern int CatalogGetStandards_(int catType, out IntPtr standards);

        /// <summary>
        /// Same convert-then-free sequence as GetSteelCatalogs.
        /// </summary>
        public static int CatalogGetStandards(int catType, out string[] standards)
        {
            IntPtr ptr;
            // ptr is written by native code.
            int n = CatalogGetStandards_(catType, out ptr);
            standards = CwUtil.IntPtrToStringArray(ptr);
            // Freed after the managed array exists.
            CwUtil.FreeMem(ref ptr);
            return n;
        }

        /// <summary>
        /// The standard name crosses as LPWStr.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_CatalogSetStandard", CharSet = CharSet.Unicode)]
        public static extern int CatalogSetStandard(int catType, [MarshalAs(UnmanagedType.LPWStr)] string standard);

        /// <summary>
        /// prms is both read and written; nParam should not exceed its length.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_CatalogMatchParams", CharSet = CharSet.Unicode)]
        public static extern int CatalogMatchParams(
             [In, Out] double[] prms, int nParam, StringBuilder catalogItem, int maxlen);

        /// <summary>
        /// Allocates an 80-character item buffer and returns its text.
        /// </summary>
        public static int CatalogMatchParams(
            [In, Out] double[] prms, int nParam, out string catalogItem)
        {
            // 80 characters, passed as maxlen.
            StringBuilder s = new StringBuilder(80);
            // prms is the caller's array, so values native code writes are visible to the caller.
            int n = CatalogMatchParams(prms, nParam, s, 80);
            catalogItem = s.ToString();
            return n;
        }

        /// <summary>
        /// The image file name crosses as LPWStr; the fence and ucs arrays go in only.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PublishOthoImage", CharSet = CharSet.Unicode)]
        public static extern int PublishOthoImage(
            int view,
            int npoint, [In]int[] ptlist,
            [In] PNT3D[] ucs,
            int imageWidth,
            bool silhouette,
            int pointSize,
            int bkColor,
            [MarshalAs(UnmanagedType.LPWStr)] string fileName);

        /// <summary>
        /// Same fence and ucs arguments as PublishOthoImage, without the output settings.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchOthoImageDialog")]
        public static extern int LaunchOthoImageDialog(int view, int npoint, int[] ptlist, PNT3D[] ucs);

        /// <summary>
        /// Takes no arguments.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchFloorFlatnessDialog")]
        public static extern int LaunchFloorFlatnessDialog();

        /// <summary>
        /// Takes no arguments.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchPointCloudPreview")]
        public static extern int LaunchPointCloudPreview();

        /// <summary>
        /// Takes no arguments.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchFloorPlanner")]
        public static extern int LaunchFloorPlanner();

        /// <summary>
        /// Takes a view number.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchPipeModeler")]
        public static extern int LaunchPipeModeler(int view);

        /// <summary>
        /// Convenience overload that passes -1 as the view number.
        /// </summary>
        public static int LaunchPipeModeler()
        {
            // The literal -1 is what callers of the parameterless form always send.
            return LaunchPipeModeler(-1);
        }

        /// <summary>
        /// The title crosses as UTF-16.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchVirtualSurveyor", CharSet = CharSet.Unicode)]
        public static extern int LaunchVirtualSurveyor(
            int view,
            string title);

        /// <summary>
        /// The default value lets callers omit the flag; the compiler then inserts false.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchConsole")]
        public static extern void LaunchConsole(bool bTestCmdLineArgs = false);

        /// <summary>
        /// The caller allocates pLines; nPoint and nStride come back through out.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ToolGetLineDraw")]
        public static extern int ToolGetLineDraw(
            int view,
            int nInput, PNT3D[] pInputPts,
            [Out] PNT3D[] pLines, out int nPoint, out int nStride);

        /// <summary>
        /// Takes a view number.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ToolApply")]
        public static extern int ToolApply(
            int view);

        /// <summary>
        /// Takes a view number, like ToolApply.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ToolCancel")]
        public static extern int ToolCancel(
            int view);

        /// <summary>
        /// Cdecl matches the entry point's calling convention; ap is a pointer to a prepared
        /// argument list, not a managed array.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DefectReportV", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int DefectReport_(
            [In, MarshalAs(UnmanagedType.LPWStr)] string extrainfo, IntPtr ap);

        /// <summary>
        /// Packs managed arguments into an argument list that the native V-style function can read.
        /// </summary>
        public static int DefectReportV(
            [In, MarshalAs(UnmanagedType.LPWStr)] string extrainfo, params object[] args)
        {
            // An empty or null argument list returns -1 without calling native code.
            if (args == null || args.Length == 0)
            {
                return -1;
            }
            // The using block keeps the packed list alive and pinned for the native call and
            // releases it afterwards.
            using (VaList vaList = new VaList(true, args))
            {
                // The list's address is taken inside the using block so it is still valid during
                // the call.
                return DefectReport_(extrainfo, vaList.AddrOfPinnedObject());
            }
        }

        /// <summary>
        /// Forwards a fixed three-element argument list, so the -1 early return in DefectReportV
        /// cannot happen from here.
        /// </summary>
        public static int DefectReport(
            [In, MarshalAs(UnmanagedType.LPWStr)] string extrainfo,
              string email)
        {
            // The three values are passed in this order exactly; email sits between two numeric
            // literals.
            return DefectReportV(extrainfo, 1010, email, 0);
        }

        /// <summary>
        /// Every GetVariable overload is Cdecl. With that convention the caller removes the
        /// arguments, which is what lets one entry point be declared with these different argument
        /// shapes.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetVariable", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetVariable(
            int vtype,
            StringBuilder rStr,
            int length);

        /// <summary>
        /// Output as a transform, selected by vtype.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetVariable", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetVariable(
            int vtype,
            ref SCyRgdBdyTxf rRef);

        /// <summary>
        /// Output as a bounding box.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetVariable", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetVariable(
            int vtype,
            ref CYBBOX rBox);

        /// <summary>
        /// Output as an array of corners passed by ref.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetVariable", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetVariable(
            int vtype,
            ref PNT3D[] rCorners);

        /// <summary>
        /// Output as an int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetVariable", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetVariable(
            int vtype,
            ref int rValue);

        /// <summary>
        /// Output as a long, with a third int argument.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetVariable", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetVariable(
            int vtype,
            ref long rValue,
            int iRef);

        /// <summary>
        /// Output as a double.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetVariable", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GetVariable(
            int vtype,
            ref double rValue);

        /// <summary>
        /// String form backed by a 512-character builder.
        /// </summary>
        public static int GetVariable(int vtype, ref string rValue)
        {
            // 512 characters, passed as the length argument.
            StringBuilder s = new StringBuilder(512);
            int n = GetVariable(vtype, s, 512);
            rValue = s.ToString();
            return n;
        }

        /// <summary>
        /// Two-argument long form that supplies -1 as iRef.
        /// </summary>
        public static int GetVariable(int vtype, ref long rValue)
        {
            // C# selects the three-argument extern because of the extra int.
            return GetVariable(vtype, ref rValue, -1);
        }

        /// <summary>
        /// Cdecl like GetVariable; this overload sends an int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetVariable", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetVariable(
            int vtype,
            int value);

        /// <summary>
        /// Sends a double.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetVariable", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetVariable(
            int vtype,
            double value);

        /// <summary>
        /// An object parameter with no MarshalAs is marshaled as a COM VARIANT.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetVariable", CallingConvention = CallingConvention.Cdecl)]
        public static extern int SetVariable(
            int vtype,
             object arg);

        /// <summary>
        /// flags is an int forwarded unchanged.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchVisualAlignDialog")]
        public static extern int LaunchVisualAlignDialog(int flags);

        /// <summary>
        /// Adds a point cloud index to the flags.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchVisualAlignDialogEx")]
        public static extern int LaunchVisualAlignDialogEx(int flags, int iPointCloud);

        [DllImport("CwControls.2022.dll", CharSet = CharSet.Unicode, EntryPoint = "CwApi_GetModelFiles")]
        public static extern int GetModelFiles_(
         [In, MarshalAs(UnmanagedType.LPWStr)] string supportedTypes,
      ref IntPtr ppTypes, // use CwUtil.StringArrayFromIntPtr( pTypes, n ) to convert them to List<string>
      ref IntPtr ppNames, // use CwUtil.StringArrayFromIntPtr( pNames, n ) to convert them to List<string>
      ref IntPtr ppFilenames, // use CwUtil.StringArrayFromIntPtr( pFilenames, n ) to convert them to List<string>
      ref IntPtr ppTxfs); // Convert it to SCyRgdBdyTxf[] using this loop: for( int i = 0; i < n; i++ ), use CwUtil.FreeMem( ref ppTxfs ) to release them.

        /// <summary>
        /// Fetches only the lists the caller asks for. Passing null for a list skips it; passing
        /// any array, even an empty one, requests it, and the array is replaced by a new one of the
        /// result count. Example: types = new string[0] and names = null leave names null and make
        /// types a string[n].
        /// </summary>
        public static unsafe int GetModelFiles(string supportedTypes, ref string[] types, ref string[] names, ref string[] fileNames, ref SCyRgdBdyTxf[] txfs)
        {
            IntPtr typesBuffer = IntPtr.Zero;
            IntPtr namesBuffer = IntPtr.Zero;
            IntPtr fileNamesBuffer = IntPtr.Zero;
            IntPtr txfsBuffer = IntPtr.Zero;

            if (types != null)
            {
                // An 8-byte HGlobal block makes this pointer non-zero; that is what marks the
                // types list as wanted in the call below.
                typesBuffer = Marshal.AllocHGlobal(8);
            }
            if (names != null)
            {
                // Same non-zero marker for names.
                namesBuffer = Marshal.AllocHGlobal(8);
            }
            if (fileNames != null)
            {
                // Same marker for file names.
                fileNamesBuffer = Marshal.AllocHGlobal(8);
            }
            if (txfs != null)
            {
                // Same marker for transforms.
                txfsBuffer = Marshal.AllocHGlobal(8);
            }
            // n is both the list length and the success indicator for the copying below.
            int n = GetModelFiles_(supportedTypes, ref typesBuffer, ref namesBuffer, ref fileNamesBuffer, ref txfsBuffer);
            // When n is zero or negative the caller's arrays are left exactly as passed in.
            if (n > 0)
            {
                if (types != null)
                {
                    // The request array is replaced, not filled; its original length does not
                    // matter.
                    types = new string[n];
                    CwUtil.IntPtrToStringArray(typesBuffer, types);
                }
                if (names != null)
                {
                    names = new string[n];
                    CwUtil.IntPtrToStringArray(namesBuffer, names);
                }
                if (fileNames != null)
                {
                    fileNames = new string[n];
                    CwUtil.IntPtrToStringArray(fileNamesBuffer, fileNames);
                }
                if (txfs != null)
                {
                    txfs = new SCyRgdBdyTxf[n];
                    // The transform buffer is read as n packed SCyRgdBdyTxf structs.
                    SCyRgdBdyTxf* p = (SCyRgdBdyTxf*)txfsBuffer.ToPointer();
                    for (int i = 0; i < n; i++)
                    {
                        // Copied by value before the buffer is released below.
                        txfs[i] = p[i];
                    }
                }
            }
            if (typesBuffer != IntPtr.Zero)
            {
                CwUtil.FreeMem(ref typesBuffer);
                Marshal.FreeHGlobal(typesBuffer);
            }
            if (namesBuffer != IntPtr.Zero)
            {
                CwUtil.FreeMem(ref namesBuffer);
                Marshal.FreeHGlobal(namesBuffer);
            }
            if (fileNamesBuffer != IntPtr.Zero)
            {
                CwUtil.FreeMem(ref fileNamesBuffer);
                Marshal.FreeHGlobal(fileNamesBuffer);
            }
            if (txfsBuffer != IntPtr.Zero)
            {
                CwUtil.FreeMem(ref txfsBuffer);
                Marshal.FreeHGlobal(txfsBuffer);
            }
            return n;
        }

        [DllImport("CwControls.2022.dll", CharSet = CharSet.Unicode, EntryPoint = "CwApi_GetModelVisibles")]
        public static extern int GetModelVisibles_(out int numModel,
         ref IntPtr ppModelNames, // use CwUtil.StringArrayFromIntPtr( pModelNames, numModel ) to convert them to List<string>
      ref IntPtr ppModelVis); // use CwUtil.FreeMem( ref ppModelVis ) to release it.

        /// <summary>
        /// Same request-by-non-null pattern as GetModelFiles, keyed on numModel rather than the
        /// returned int.
        /// </summary>
        public static unsafe int GetModelVisibles(out int numModel,
            ref string[] modelNames,  // Leave modelNames to null if un-needed
            ref int[] modelVis) // Leave modelVis to null if un-needed
        {
            IntPtr modelNamesBuffer = IntPtr.Zero;
            IntPtr modelVisBuffer = IntPtr.Zero;

            if (modelNames != null)
            {
                // A non-zero pointer marks the names as wanted.
                modelNamesBuffer = Marshal.AllocHGlobal(8);
            }
            if (modelVis != null)
            {
                // A non-zero pointer marks the visibility values as wanted.
                modelVisBuffer = Marshal.AllocHGlobal(8);
            }
            int n = GetModelVisibles_(out numModel, ref modelNamesBuffer, ref modelVisBuffer);
            // numModel, not n, decides whether anything is copied.
            if (numModel > 0)
            {
                if (modelNames != null)
                {
                    modelNames = new string[numModel];
                    CwUtil.IntPtrToStringArray(modelNamesBuffer, modelNames);
                }
                if (modelVis != null)
                {
                    modelVis = new int[numModel];
                    // The buffer is read as numModel packed ints.
                    int* p = (int*)modelVisBuffer.ToPointer();
                    for (int i = 0; i < numModel; i++)
                    {
                        modelVis[i] = p[i];
                    }
                }
            }
            if (modelNamesBuffer != IntPtr.Zero)
            {
                CwUtil.FreeMem(ref modelNamesBuffer);
                Marshal.FreeHGlobal(modelNamesBuffer);
            }
            if (modelVisBuffer != IntPtr.Zero)
            {
                CwUtil.FreeMem(ref modelVisBuffer);
                Marshal.FreeHGlobal(modelVisBuffer);
            }

            // The native int is returned whether or not anything was copied.
            return n;
        }

        /// <summary>
        /// The model name crosses as UTF-16; visible is an int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetModelVisible", CharSet = CharSet.Unicode)]
        public static extern int SetModelVisible(string modelName, int visible);

        /// <summary>
        /// The builder's capacity must be at least maxlen.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetImageLayerNames", CharSet = CharSet.Unicode)]
        public static extern int GetImageLayerNames(int swId, StringBuilder layers, int maxlen);

        /// <summary>
        /// Returns the layer text in a 512-character buffer.
        /// </summary>
        public static int GetImageLayerNames(int swId, out string layers)
        {
            // 512 characters, passed as maxlen.
            StringBuilder s = new StringBuilder(512);
            int n = GetImageLayerNames(swId, s, 512);
            layers = s.ToString();
            return n;
        }

        /// <summary>
        /// The layer name crosses as LPWStr.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetDesiredCubeImageLayer", CharSet = CharSet.Unicode)]
        public static extern int SetDesiredCubeImageLayer(
            [MarshalAs(UnmanagedType.LPWStr)] string layer);

        /// <summary>
        /// The trackId and swIndex outputs are the two arguments HasPanoImage takes.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FindScanWorld")]
        public static extern int FindScanWorld(
            [In] ref PNT3D origin, out long trackId, out int swIndex);

        /// <summary>
        /// Takes the pair produced by FindScanWorld; returns a bool converted from BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_HasPanoImage")]
        public static extern bool HasPanoImage(long trackId, int swIndex);

        /// <summary>
        /// dlgType is forwarded as an int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchPccDialog")]
        public static extern int LaunchPccDialog(int dlgType);

        /// <summary>
        /// Transform by reference plus a BOOL that controls clipping.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetTransformation")]
        public static extern int SetTransformation(ref SCyRgdBdyTxf pTxf, bool bApplyClipping);

        /// <summary>
        /// One-argument overload that always passes true for bApplyClipping.
        /// </summary>
        public static int SetTransformation(ref SCyRgdBdyTxf pTxf)
        {
            // The literal true here is the only difference from the two-argument form.
            return SetTransformation(ref pTxf, true);
        }

        /// <summary>
        /// ref lets native code write the current transform into the caller's struct.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetTransformation")]
        public static extern int GetTransformation(ref SCyRgdBdyTxf rTxf);

        /// <summary>
        /// Per point cloud form of SetTransformation; no overload fills in the flag.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetTransformationFor")]
        public static extern int SetTransformationFor(int iPointCloud, ref SCyRgdBdyTxf pTxf, bool bApplyClipping);

        /// <summary>
        /// Per point cloud form of GetTransformation.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetTransformationFor")]
        public static extern int GetTransformationFor(int iPointCloud, ref SCyRgdBdyTxf rTxf);

        /// <summary>
        /// View plus screen coordinates.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_TruSpaceOpenAtPick")]
        public static extern int TruSpaceOpenAtPick(int view, int sx, int sy);

        /// <summary>
        /// A world point by reference.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_TruSpaceOpen")]
        public static extern int TruSpaceOpen(ref PNT3D point);

        /// <summary>
        /// Takes no arguments.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_TruSpaceClose")]
        public static extern int TruSpaceClose();

        /// <summary>
        /// Both outputs are ref ints, so the caller must initialize them.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_TruSpaceGetVisible")]
        public static extern int TruSpaceGetVisible(ref int isOpen, ref int isVisible);

        /// <summary>
        /// visible is an int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_TruSpaceSetVisible")]
        public static extern int TruSpaceSetVisible(int visible);

        /// <summary>
        /// Selector, state and a double parameter by value.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_TruSpaceSetSyncState")]
        public static extern int TruSpaceSetSyncState(int syncWhat, int state, double param);

        /// <summary>
        /// Reads back into ref variables, which must be initialized first.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_TruSpaceGetSyncState")]
        public static extern int TruSpaceGetSyncState(int syncWhat, ref int state, ref double param);

        /// <summary>
        /// Takes no arguments.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_KeyPlanOpen")]
        public static extern int KeyPlanOpen();

        /// <summary>
        /// Takes no arguments.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_KeyPlanClose")]
        public static extern int KeyPlanClose();

        /// <summary>
        /// mode is ANSI. The caller allocates both [Out] arrays, and each must hold at least
        /// maxPoint entries.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SmartPickPoints", CharSet = CharSet.Ansi)]
        public static extern int SmartPickPoints(
            ref PNT3D seed, // in
            ref PNT3D pickDir, // in
            [In, MarshalAs(UnmanagedType.LPStr)] string mode, // in
            double radius, // in
            int maxPoint, // in
            [Out] PNT3D[] oPoints, // out
            [Out] double[] oErrors); // out

        /// <summary>
        /// Seed in by reference, pick out.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SmartPickPoint")]
        public static extern int SmartPickPoint(ref PNT3D seed, out PNT3D pick);

        /// <summary>
        /// Takes no arguments.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchSmartView")]
        public static extern int LaunchSmartView();

        /// <summary>
        /// Takes no arguments.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchSmartConfigure")]
        public static extern int LaunchSmartConfigure();

        /// <summary>
        /// Takes no arguments.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SmartViewNext")]
        public static extern int SmartViewNext();

        /// <summary>
        /// Takes no arguments.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SmartViewPrev")]
        public static extern int SmartViewPrev();

        /// <summary>
        /// The mode string is ANSI because of the CharSet.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetSmartPickParams", CharSet = CharSet.Ansi)]
        public static extern int SetSmartPickParams(string mode, double radius, ref PNT3D smartDir);

        /// <summary>
        /// out string expects native code to hand back a string pointer, which the marshaler copies
        /// into a managed string.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetSmartPickParams", CharSet = CharSet.Ansi)]
        public static extern int GetSmartPickParams(out string mode, out double pRadius, out PNT3D pSmartDir);

        /// <summary>
        /// Returns an int.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_IsSmartViewActive")]
        public static extern int IsSmartViewActive();

        /// <summary>
        /// Takes no arguments.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LaunchPointsOnGridTool")]
        public static extern int LaunchPointsOnGridTool();

        /// <summary>
        /// The transform is passed by value; the pogs pointer comes back through out.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ComputePointsOnGrid", CharSet = CharSet.Ansi)]
        public static extern int ComputePointsOnGrid(
            int nFence,
            [In] PNT3D[] fencePts, // nFence
            [In, MarshalAs(UnmanagedType.LPStr)] string mode, // in
            double smartRadius, // in
            SCyRgdBdyTxf wpTxf, // in
            double gridSize, // in
            bool interact, // in
            out int nPog, // out
            out IntPtr pogs); // nPog * 2

        /// <summary>
        /// The location string crosses as LPWStr.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetRegistryKey", CharSet = CharSet.Unicode)]
        public static extern int SetRegistryKey(
            [MarshalAs(UnmanagedType.LPWStr)] string location);

        /// <summary>
        /// The directory string crosses as LPWStr.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetApplicationDir", CharSet = CharSet.Unicode)]
        public static extern int SetApplicationDir(
            [MarshalAs(UnmanagedType.LPWStr)] string appDir);

        /// <summary>
        /// defValue is ref, so the default must be assigned before the call.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetProfileInt", CharSet = CharSet.Unicode)]
        public static extern int GetProfileInt(int level,
            [MarshalAs(UnmanagedType.LPWStr)] string section,
            [MarshalAs(UnmanagedType.LPWStr)] string key, out int keyValue, ref int defValue);

        /// <summary>
        /// Setter matching GetProfileInt.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetProfileInt", CharSet = CharSet.Unicode)]
        public static extern int SetProfileInt(int level,
            [MarshalAs(UnmanagedType.LPWStr)] string section,
            [MarshalAs(UnmanagedType.LPWStr)] string key, int keyValue);

        /// <summary>
        /// The builder's capacity must be at least maxlen; the default is a plain LPWStr.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetProfileString", CharSet = CharSet.Unicode)]
        public static extern int GetProfileString(int level,
            [MarshalAs(UnmanagedType.LPWStr)] string section,
            [MarshalAs(UnmanagedType.LPWStr)] string key, StringBuilder keyValue, int maxlen,
            [MarshalAs(UnmanagedType.LPWStr)] string defValue);

        /// <summary>
        /// All three strings cross as LPWStr.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetProfileString", CharSet = CharSet.Unicode)]
        public static extern int SetProfileString(int level,
            [MarshalAs(UnmanagedType.LPWStr)] string section,
            [MarshalAs(UnmanagedType.LPWStr)] string key,
            [MarshalAs(UnmanagedType.LPWStr)] string keyValue);

        /// <summary>
        /// Double form of GetProfileInt; defValue is ref.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetProfileDouble", CharSet = CharSet.Unicode)]
        public static extern int GetProfileDouble(int level,
            [MarshalAs(UnmanagedType.LPWStr)] string section,
            [MarshalAs(UnmanagedType.LPWStr)] string key, out double keyValue, ref double defValue);

        /// <summary>
        /// Double setter.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SetProfileDouble", CharSet = CharSet.Unicode)]
        public static extern int SetProfileDouble(int level,
            [MarshalAs(UnmanagedType.LPWStr)] string section,
            [MarshalAs(UnmanagedType.LPWStr)] string key, double keyValue);

        /// <summary>
        /// This function is obsolete please call CwApi.GetServerAndPort.
        /// </summary>
        [Obsolete("Obsolete please call CwApi.GetServerAndPort.", false)]
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetJetServerAndPort", CharSet = CharSet.Unicode)]
        public static extern int GetJetServerAndPort(StringBuilder server, int maxlen, out int port);

        /// <summary>
        /// This function is obsolete please call CwApi.GetServerAndPort.
        /// </summary>
        [Obsolete("Obsolete please call CwApi.GetServerAndPort.", false)]
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetJetServerVersion")]
        public static extern int GetJetServerVersion();

        /// <summary>
        /// This function is obsolete please call CwApi.ConnectServer.
        /// </summary>
        [Obsolete("Obsolete please call CwApi.ConnectServer.", false)]
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ConnectJetServer", CharSet = CharSet.Unicode)]
        public static extern int ConnectJetServer(string pServerName, int portNum, StringBuilder errorMsg);

        /// <summary>
        /// This function is obsolete please call CwApi.DisconnectServer
        /// </summary>
        [Obsolete("Obsolete please call CwApi.DisconnectServer", false)]
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DisconnectJetServer", CharSet = CharSet.Unicode)]
        public static extern int DisconnectJetServer(StringBuilder errorMsg);

        /// <summary>
        /// This function is obsolete please call CwApi.VerifProjectName
        /// </summary>
        [Obsolete("Obsolete please call CwApi.VerifProjectName", false)]
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_VerifyJetProjectName", CharSet = CharSet.Unicode)]
        public static extern int VerifyJetProjectName(string pServerName, int portNum, string projectName,
            StringBuilder errorMsg);

        /// <summary>
        /// Raw form with a builder plus port and version outputs.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetServerAndPort", CharSet = CharSet.Unicode)]
        public static extern int GetServerAndPort(int iType, StringBuilder server, int maxlen,
            out int port, out int version);

        /// <summary>
        /// Returns the server name in a 128-character buffer.
        /// </summary>
        public static int GetServerAndPort(int iType, out string server, out int port, out int version)
        {
            // 128 characters, passed as maxlen.
            StringBuilder s = new StringBuilder(128);
            int n = GetServerAndPort(iType, s, 128, out port, out version);
            server = s.ToString();
            return n;
        }

        /// <summary>
        /// No length is passed for errorMsg, so the builder's capacity is its only bound.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_ConnectServer", CharSet = CharSet.Unicode)]
        public static extern int ConnectServer(int iType, string pServerName, int portNum, StringBuilder errorMsg);

        /// <summary>
        /// Supplies a 512-character error buffer and returns its text.
        /// </summary>
        public static int ConnectServer(int iType, string pServerName, int portNum, out string errorMsg)
        {
            // 512 characters for the error text.
            StringBuilder s = new StringBuilder(512);
            int n = ConnectServer(iType, pServerName, portNum, s);
            errorMsg = s.ToString();

            return n;
        }

        /// <summary>
        /// Same error-buffer contract as ConnectServer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DisconnectServer", CharSet = CharSet.Unicode)]
        public static extern int DisconnectServer(int iType, StringBuilder errorMsg);

        /// <summary>
        /// 512-character error buffer wrapper.
        /// </summary>
        public static int DisconnectServer(int iType, out string errorMsg)
        {
            // 512 characters.
            StringBuilder s = new StringBuilder(512);
            int n = DisconnectServer(iType, s);
            errorMsg = s.ToString();

            return n;
        }

        /// <summary>
        /// Same argument shape as ConnectServer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LoginServer", CharSet = CharSet.Unicode)]
        public static extern int LoginServer(int iType, string pServerName, int portNum, StringBuilder errorMsg);

        /// <summary>
        /// Wraps LoginServer with a 512-character error buffer.
        /// </summary>
        public static int LoginServer(int iType, string pServerName, int portNum, out string errorMsg)
        {
            // 512 characters.
            StringBuilder s = new StringBuilder(512);
            int n = LoginServer(iType, pServerName, portNum, s);
            errorMsg = s.ToString();

            return n;
        }

        /// <summary>
        /// Same error-buffer contract as DisconnectServer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_LogoutServer", CharSet = CharSet.Unicode)]
        public static extern int LogoutServer(int iType, StringBuilder errorMsg);

        /// <summary>
        /// 512-character wrapper.
        /// </summary>
        public static int LogoutServer(int iType, out string errorMsg)
        {
            // 512 characters.
            StringBuilder s = new StringBuilder(512);
            int n = LogoutServer(iType, s);
            errorMsg = s.ToString();

            return n;
        }

        /// <summary>
        /// Three builders with no lengths passed; their capacities are the only bounds.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SessionLogin", CharSet = CharSet.Unicode)]
        public static extern int SessionLogin(int iType, string pServerName, int portNum,
            string appName, string userName, string password,
            StringBuilder token, StringBuilder refreshToken, StringBuilder errorMsg);

        /// <summary>
        /// Allocates the three output buffers and returns their text.
        /// </summary>
        public static int SessionLogin(int iType, string pServerName, int portNum,
            string appName, string userName, string password,
            out string token, out string refreshToken, out string errorMsg)
        {
            // 128 characters for the token.
            StringBuilder t = new StringBuilder(128);
            // 128 characters for the refresh token.
            StringBuilder r = new StringBuilder(128);
            // 512 characters for the error text.
            StringBuilder e = new StringBuilder(512);
            int n = SessionLogin(iType, pServerName, portNum, appName, userName, password, t, r, e);
            token = t.ToString();
            refreshToken = r.ToString();
            errorMsg = e.ToString();

            return n;
        }

        /// <summary>
        /// Two builders with no lengths passed.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SessionRenew", CharSet = CharSet.Unicode)]
        public static extern int SessionRenew(int iType, string pServerName, int portNum,
            string appName, string secret, string token, string refreshToken,
            StringBuilder newRefreshToken, StringBuilder errorMsg);

        /// <summary>
        /// Allocates the refresh and error buffers.
        /// </summary>
        public static int SessionRenew(int iType, string pServerName, int portNum,
            string appName, string secret, string token, string refreshToken,
            out string newRefreshToken, out string errorMsg)
        {
            // 128 characters for the new refresh token.
            StringBuilder r = new StringBuilder(128);
            // 512 characters for the error text.
            StringBuilder e = new StringBuilder(512);
            int n = SessionRenew(iType, pServerName, portNum, appName, secret, token, refreshToken, r, e);
            newRefreshToken = r.ToString();
            errorMsg = e.ToString();

            return n;
        }

        /// <summary>
        /// Token in, error text out through a builder.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SessionLogout", CharSet = CharSet.Unicode)]
        public static extern int SessionLogout(int iType, string pServerName, int portNum,
            string token, StringBuilder errorMsg);

        /// <summary>
        /// 512-character error wrapper.
        /// </summary>
        public static int SessionLogout(int iType, string pServerName, int portNum,
            string token, out string errorMsg)
        {
            // 512 characters.
            StringBuilder s = new StringBuilder(512);
            int n = SessionLogout(iType, pServerName, portNum, token, s);
            errorMsg = s.ToString();

            return n;
        }

        /// <summary>
        /// Connects using a token; the error goes into the builder.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SessionConnect", CharSet = CharSet.Unicode)]
        public static extern int SessionConnect(int iType, string pServerName, int portNum, string token,
            StringBuilder errorMsg);

        /// <summary>
        /// 512-character error wrapper.
        /// </summary>
        public static int SessionConnect(int iType, string pServerName, int portNum, string token, out string errorMsg)
        {
            // 512 characters.
            StringBuilder s = new StringBuilder(512);
            int n = SessionConnect(iType, pServerName, portNum, token, s);
            errorMsg = s.ToString();

            return n;
        }

        /// <summary>
        /// Same error-buffer contract as SessionConnect.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SessionDisconnect", CharSet = CharSet.Unicode)]
        public static extern int SessionDisconnect(int iType, string pServerName, int portNum,
            StringBuilder errorMsg);

        /// <summary>
        /// 512-character error wrapper.
        /// </summary>
        public static int SessionDisconnect(int iType, string pServerName, int portNum, out string errorMsg)
        {
            // 512 characters.
            StringBuilder s = new StringBuilder(512);
            int n = SessionDisconnect(iType, pServerName, portNum, s);
            errorMsg = s.ToString();

            return n;
        }

        /// <summary>
        /// Server, port and project name in; error text out.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_VerifyProjectName", CharSet = CharSet.Unicode)]
        public static extern int VerifyProjectName(int iType, string pServerName, int portNum, String projectName,
            StringBuilder errorMsg);

        /// <summary>
        /// 512-character error wrapper.
        /// </summary>
        public static int VerifyProjectName(int iType, string pServerName, int portNum, string projectName,
            out string errorMsg)
        {
            // 512 characters.
            StringBuilder s = new StringBuilder(512);
            int n = VerifyProjectName(iType, pServerName, portNum, projectName, s);
            errorMsg = s.ToString();

            return n;
        }

        // Jet Server Writer
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterCreate")]
        public static extern IntPtr JsWriterCreate(double scale, ref int error);

        /// <summary>
        /// An overload of JsWriterCreate bound to a separately named entry point and chosen by the
        /// extra iType argument.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterCreate2")]
        public static extern IntPtr JsWriterCreate(double scale, int iType, ref int error);

        /// <summary>
        /// Raw form returning a count and a native string list.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterVerifyServer", CharSet = CharSet.Unicode)]
        public static extern int JsWriterVerifyServer_(
            IntPtr writer,
            [In, MarshalAs(UnmanagedType.LPWStr)] string pServerName,
            int portNum,
            out int pNumLocation,
            out IntPtr ppLocations);

        /// <summary>
        /// Converts the location list into a string array and frees the native list.
        /// </summary>
        public static int JsWriterVerifyServer(IntPtr writer,
                                [In, MarshalAs(UnmanagedType.LPWStr)] string pServerName,
                                   int portNum,
                                out int pNumLocation,
                                out string[] ppLocations)
        {
            IntPtr ptr;
            // ptr receives the native list.
            int r = JsWriterVerifyServer_(writer, pServerName, portNum, out pNumLocation, out ptr);
            // Sized from pNumLocation whatever r says, so a failure that reports 0 yields an empty
            // array.
            ppLocations = new string[pNumLocation];
            CwUtil.IntPtrToStringArray(ptr, ppLocations);
            // Freed after conversion so the strings are already managed copies.
            CwUtil.FreeMem(ref ptr);

            return r;
        }

        /// <summary>
        /// All strings cross as LPWStr.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterVerifyProjectName", CharSet = CharSet.Unicode)]
        public static extern int JsWriterVerifyProjectName(
            IntPtr writer,
            [In, MarshalAs(UnmanagedType.LPWStr)] string serverName,
            int portNum,
            [In, MarshalAs(UnmanagedType.LPWStr)] string projectName,
            [In, MarshalAs(UnmanagedType.LPWStr)] string projectId);

        /// <summary>
        /// The path crosses as LPWStr.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterSetTempPath", CharSet = CharSet.Unicode)]
        public static extern int JsWriterSetTempPath(
            IntPtr writer,
            [In, MarshalAs(UnmanagedType.LPWStr)] string tempPath);

        /// <summary>
        /// The password crosses as LPWStr.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterSetPassword", CharSet = CharSet.Unicode)]
        public static extern int JsWriterSetPassword(
            IntPtr writer,
            [In, MarshalAs(UnmanagedType.LPWStr)] string password);

        /// <summary>
        /// Metadata and image go as raw pointers.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterSetProjectInfo", CharSet = CharSet.Unicode)]
        public static extern int JsWriterSetProjectInfo(
            IntPtr writer,
            IntPtr pMetadata,
            IntPtr pImage);

        /// <summary>
        /// Server, port, storage, name and id, in that order.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterBeginProject", CharSet = CharSet.Unicode)]
        public static extern int JsWriterBeginProject(
            IntPtr writer,
            [In, MarshalAs(UnmanagedType.LPWStr)] string serverName,
            int portNum,
            [In, MarshalAs(UnmanagedType.LPWStr)] string storage,
            [In, MarshalAs(UnmanagedType.LPWStr)] string projectName,
            [In, MarshalAs(UnmanagedType.LPWStr)] string projectId);

        /// <summary>
        /// File-based begin call taking a file name, project name and id.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterBeginBririvoProject", CharSet = CharSet.Unicode)]
        public static extern int JsWriterBeginBririvoProject(
            IntPtr writer,
            [In, MarshalAs(UnmanagedType.LPWStr)] string fileName,
            [In, MarshalAs(UnmanagedType.LPWStr)] string projectName,
            [In, MarshalAs(UnmanagedType.LPWStr)] string projectId);

        /// <summary>
        /// bCommit crosses as a BOOL.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterEndProject")]
        public static extern int JsWriterEndProject(
            IntPtr writer, bool bCommit);

        /// <summary>
        /// The bounding box goes by reference and the point count as a 64-bit long.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterBeginProperties")]
        public static extern int JsWriterBeginProperties(
            IntPtr writer,
            int propertyMask,
            double voxel,
            ref CYBBOX bbox,
            long pointCount,
            IntPtr pMetadata);

        /// <summary>
        /// Two ints: the type mask and the byte size.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterSetBuiltInPropertyType")]
        public static extern int JsWriterSetBuiltInPropertyType(
            IntPtr writer,
            int typeMask,
            int nBytes);

        /// <summary>
        /// The name is LPWStr, then a mask and a byte size.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterSetExtendedPropertyType", CharSet = CharSet.Unicode)]
        public static extern int JsWriterSetExtendedPropertyType(
            IntPtr writer,
            [In, MarshalAs(UnmanagedType.LPWStr)] string name,
            int userTypeMask,
            int nBytes);

        /// <summary>
        /// Takes only the writer handle.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterEndProperties")]
        public static extern int JsWriterEndProperties(
            IntPtr writer);

        /// <summary>
        /// All arrays are [In] only; nPoint tells native code how many entries to read from each.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddPropertyData")]
        public static extern int JsWriterAddPropertyData(
            IntPtr writer,
            int nPoint,
            [In] PNT3D[] pts,
            [In] float[] intensities,
            [In] int[] colors,
            [In] float[] normals,
            [In] byte[] extData);

        /// <summary>
        /// Variant with double coordinates, ushort intensities and byte colors.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddPropertyData2")]
        public static extern int JsWriterAddPropertyData2(
            IntPtr writer,
            int nPoint,
            [In] double[] pts,
            [In] ushort[] intensities,
            [In] byte[] colors,
            [In] float[] normals,
            [In] byte[] extData);

        /// <summary>
        /// Raw form taking a fixed table of data pointers.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddPropertyFields")]
        public static extern int JsWriterAddPropertyFields_(
            IntPtr writer,
            int nPoint,
            [In] IntPtr[] ppData);

        /// <summary>
        /// Pins each chunk array for one native call, the same pattern as QueryMoveNextFields.
        /// </summary>
        public static unsafe int JsWriterAddPropertyFields(IntPtr writer, int nPoint, object[] ppChunks)
        {
            // The table has 16 pointer slots.
            const int MAX = 16;

            // Chunk i goes to slot i.
            int nChunk = ppChunks.Length;

            // Slots with no chunk stay IntPtr.Zero.
            IntPtr[] ppData = new IntPtr[MAX];
            for (int i = 0; i < MAX; i++)
            {
                ppData[i] = IntPtr.Zero;
            }
            // One pin handle per chunk; skipped chunks keep an unallocated handle.
            GCHandle[] gcHandleArray = new GCHandle[nChunk];
            for (int i = 0; i < nChunk; i++)
            {
                // Only non-null arrays are pinned.
                if (ppChunks[i] != null && ppChunks[i] is System.Array)
                {
                    // Pinning lets native code read the array in place.
                    gcHandleArray[i] = GCHandle.Alloc(ppChunks[i], GCHandleType.Pinned);
                    ppData[i] = gcHandleArray[i].AddrOfPinnedObject();
                }
            }
            // The pins are held for the whole call.
            int r = JsWriterAddPropertyFields_(writer, nPoint, ppData);
            for (int i = 0; i < nChunk; i++)
            {
                // Only allocated handles are freed.
                if (gcHandleArray[i].IsAllocated)
                {
                    gcHandleArray[i].Free();
                }
            }

            return r;
        }

        /// <summary>
        /// The count should not exceed pSetupVisibles.Length.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterPutSetupLUT")]
        public static extern int JsWriterPutSetupLUT(
            IntPtr writer,
            int count,
            [In] int[] pSetupVisibles);

        /// <summary>
        /// ppNames holds native string pointers, not managed strings; ranges is an int array.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterPutClassModels")]
        public static extern int JsWriterPutClassModels(
            IntPtr writer,
            int count,
            [In] IntPtr[] ppNames,
            [In] int[] ranges);

        /// <summary>
        /// Per-model name list as native pointers.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterPutClassNames")]
        public static extern int JsWriterPutClassNames(
            IntPtr writer,
            int modelIdx,
            int count,
            [In] IntPtr[] ppNames);

        /// <summary>
        /// Visibility and color arrays sized by count.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterPutClassVisibles")]
        public static extern int JsWriterPutClassVisibles(
            IntPtr writer,
            int modelIdx,
            int count,
            [In] int[] visibles,
            [In] int[] colors);

        /// <summary>
        /// info goes by reference; trajectoryId comes back as a long.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterBeginRun")]
        public static extern int JsWriterBeginRun(
            IntPtr writer,
            ref CYTRAJECTORYINFO info,
            out long trajectoryId,
            int nVertex,
            [In] CYTRAJECTORYVERTEX[] path,
            IntPtr pMetadata);

        /// <summary>
        /// typeName is LPWStr; lut is a raw pointer to nBytes bytes.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddLUTImage", CharSet = CharSet.Unicode)]
        public static extern int JsWriterAddLUTImage(IntPtr writer,
            [In, MarshalAs(UnmanagedType.LPWStr)] string typeName,
            int nBytes,
            IntPtr lut);

        /// <summary>
        /// Takes only the writer handle.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterEndRun")]
        public static extern int JsWriterEndRun(
            IntPtr writer);

        /// <summary>
        /// Takes only the writer handle.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterBeginSetups")]
        public static extern int JsWriterBeginSetups(
            IntPtr writer);

        /// <summary>
        /// Takes only the writer handle.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterEndSetups")]
        public static extern int JsWriterEndSetups(
            IntPtr writer);

        /// <summary>
        /// info goes by reference; setupID comes back as a long.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterBeginSetup")]
        public static extern int JsWriterBeginSetup(
            IntPtr writer,
            ref CYSETUPINFO info,
            IntPtr pMetadata,
            out long setupID);

        /// <summary>
        /// Takes only the writer handle.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterEndSetup")]
        public static extern int JsWriterEndSetup(
            IntPtr writer);

        /// <summary>
        /// target goes by reference; targetID comes back as a long.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddTarget")]
        public static extern int JsWriterAddTarget(
            IntPtr writer,
            ref CYTARGETINFO target,
            IntPtr pMetadata,
            out long targetID);

        /// <summary>
        /// The image blob and the thumbnail each go as a byte count with a raw pointer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddSetupCamera", CharSet = CharSet.Unicode)]
        public static extern int JsWriterAddSetupCamera(
            IntPtr writer,
            ref CYSETUPCAMERAINFO setupCamera,
            [In, MarshalAs(UnmanagedType.LPWStr)] string typeName,
            int nBytes,
            IntPtr blob,
            int nThumbnailBytes,
            IntPtr thumbnail,
            IntPtr pMetadata);

        /// <summary>
        /// assetId is a long, the same type JsWriterAddAsset returns through out.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddGeotag")]
        public static extern int JsWriterAddGeotag(
            IntPtr writer,
            ref CYGEOTAG geotag,
            long assetId,
            IntPtr pMetadata,
            out long geotagID);

        /// <summary>
        /// Takes a single asset pointer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddAsset")]
        public static extern int JsWriterAddAsset(
            IntPtr writer,
            IntPtr pAsset);

        // Call JsWriterAddAsset( CyAssetImageBlob ) to deliver and release the returned pointer
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterCreateImage", CharSet = CharSet.Unicode)]
        public static extern IntPtr JsWriterCreateImage(
            IntPtr writer,
            int width, int height, int widthInBytes,
            ImagePixelType pixType,
            byte[] pixels);

        // Call JsWriterAddAsset( CyAssetImageBlob ) to deliver and release the returned pointer
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterCreateImage", CharSet = CharSet.Unicode)]
        public static extern IntPtr JsWriterCreateImage(
            IntPtr writer,
            int width, int height, int widthInBytes,
            ImagePixelType pixType,
            IntPtr pixels);

        /// <summary>
        /// Named-file form; assetId comes back through out.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddAsset", CharSet = CharSet.Unicode)]
        public static extern int JsWriterAddAsset(
            IntPtr writer,
            [In, MarshalAs(UnmanagedType.LPWStr)] string name,
            [In, MarshalAs(UnmanagedType.LPWStr)] string fileName,
            [In, MarshalAs(UnmanagedType.LPWStr)] string pType,
            IntPtr thumbnail,
            IntPtr pMetadata,
            out long assetId);

        /// <summary>
        /// The model id comes back through out; that value is what JsWriterAddModelNode takes as
        /// modelId.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddModel", CharSet = CharSet.Unicode)]
        public static extern int JsWriterAddModel(
            IntPtr writer,
            out long rModelId,
            [In, MarshalAs(UnmanagedType.LPWStr)] string name,
            ref SCyRgdBdyTxf txf,
            double scale,
            [In, MarshalAs(UnmanagedType.LPWStr)] string modelFile,
            [In, MarshalAs(UnmanagedType.LPWStr)] string sceneFile,
            int numRef,
            IntPtr refFiles); // IntPtr to a array of string pointers

        /// <summary>
        /// Attaches a node to a model id, with a transform by reference.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddModelNode", CharSet = CharSet.Unicode)]
        public static extern int JsWriterAddModelNode(
            IntPtr writer,
            out long rNodeId,
            long modelId,
            [In, MarshalAs(UnmanagedType.LPWStr)] string name,
            ref SCyRgdBdyTxf txf);

        /// <summary>
        /// Byte-array form of the pixel data.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddPanoImage")]
        public static extern int JsWriterAddPanoImage(
            IntPtr writer,
            int width, int height, int widthInBytes,
            ImagePixelType pixType,
            byte[] panoImage);

        /// <summary>
        /// Raw-pointer form of the same entry point.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddPanoImage")]
        public static extern int JsWriterAddPanoImage(
            IntPtr writer,
            int width, int height, int widthInBytes,
            ImagePixelType pixType, // Should only be PixelRGB
            IntPtr panoImage);

        // faces is a array of six faces, e.g.
        // -  byte[][] faces = new byte[6][]{ face0, face1, face2, face3, face4, face5 };
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddCubeImage", CharSet = CharSet.Unicode)]
        public static extern int JsWriterAddCubeImage(
            IntPtr writer,
            [In, MarshalAs(UnmanagedType.LPWStr)] string layer, // or name of image layer
            ref SCyRgdBdyTxf txfFromSetup,
            int width, int widthInBytes,
            ImagePixelType pixType,
            byte[][] faces);

        // Note: "faces" is an array of six pointers( top, bottom, left, right, back, front ) to the six faces of cube color map image
        // - pixType only supports ImagePixelType.PixelRGB, the order of component is R, G, B.
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddCubeImage", CharSet = CharSet.Unicode)]
        public static extern int JsWriterAddCubeImage(
            IntPtr writer,
            [In, MarshalAs(UnmanagedType.LPWStr)] string layer, // or name of image layer
            ref SCyRgdBdyTxf txfFromSetup,
            int width, int widthInBytes,
            ImagePixelType pixType,
            IntPtr[] faces);

        /// <summary>
        /// The color map goes by reference.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddColorMapping")]
        public static extern int JsWriterAddColorMapping(
            IntPtr writer,
            ref CYCOLORMAP over);

        /// <summary>
        /// Full form with an active flag, name, WKT text and transform.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddCoordSystem", CharSet = CharSet.Unicode)]
        public static extern int JsWriterAddCoordSystem(
            IntPtr writer,
            bool isActive,
            [In, MarshalAs(UnmanagedType.LPWStr)] string name,
            [In, MarshalAs(UnmanagedType.LPWStr)] string wkt,
            ref SCyRgdBdyTxf txf);

        /// <summary>
        /// Shortcut that passes isActive false and an empty WKT string.
        /// </summary>
        public static int JsWriterAddCoordSystem(IntPtr writer, string name, ref SCyRgdBdyTxf txf)
        {
            // The empty string is sent as an empty UTF-16 string, not as null.
            return JsWriterAddCoordSystem(writer, false, name, "", ref txf);
        }

        /// <summary>
        /// Every LPArray takes its size from argument 2, nClip, so each array must hold at least
        /// nClip entries.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddClipStack", CharSet = CharSet.Unicode)]
        public static extern int JsWriterAddClipStack(
            IntPtr writer,
            [In, MarshalAs(UnmanagedType.LPWStr)] string name,
            int nClip,
            [In, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] IntPtr[] clips,
            bool bActive,
            [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] int[] pEnable,
            [Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] int[] pInverse);

        /// <summary>
        /// Raw-pointer bitmap form.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddSitemap")]
        public static extern int JsWriterAddSitemap(
            IntPtr writer,
            IntPtr bmpData,
            int bmpWidth, int bmpHeight,
            [In] double[] world2screen);

        /// <summary>
        /// int[] bitmap form of the same entry point.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddSitemap")]
        public static extern int JsWriterAddSitemap(
            IntPtr writer,
            [In] int[] bmpData,
            int bmpWidth, int bmpHeight,
            [In] double[] world2screen);

        /// <summary>
        /// Takes only the writer handle.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterAddDefaultSitemap")]
        public static extern int JsWriterAddDefaultSitemap(
            IntPtr writer);

        /// <summary>
        /// Takes only the writer handle.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterChooseStorage")]
        public static extern int JsWriterChooseStorage(
            IntPtr writer);

        /// <summary>
        /// The description crosses as LPWStr.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterSetProjectDescription", CharSet = CharSet.Unicode)]
        public static extern int JsWriterSetProjectDescription(
            IntPtr writer,
            [In, MarshalAs(UnmanagedType.LPWStr)] string projectDescription);

        /// <summary>
        /// The builder's capacity must be at least maxlen.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsWriterGetLastError", CharSet = CharSet.Unicode)]
        public static extern int JsWriterGetLastError(IntPtr writer, StringBuilder pError, int maxlen);

        /// <summary>
        /// Returns the writer's error text in a 512-character buffer.
        /// </summary>
        public static int JsWriterGetLastError(IntPtr writer, out string error)
        {
            // 512 characters, passed as maxlen.
            StringBuilder s = new StringBuilder(512);
            int n = JsWriterGetLastError(writer, s, 512);
            error = s.ToString();

            return n;
        }

        // Jet Server Reader
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderCreate")]
        public static extern IntPtr JsReaderCreate(ref int error);

        /// <summary>
        /// Opens whatever the native side considers active; no name is given.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderOpenActive")]
        public static extern int JsReaderOpenActive(
            IntPtr reader);

        /// <summary>
        /// The name and password cross as LPWStr, followed by a scale factor.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderOpen", CharSet = CharSet.Unicode)]
        public static extern int JsReaderOpen(
            IntPtr reader,
            [In, MarshalAs(UnmanagedType.LPWStr)] string projectName,
            [In, MarshalAs(UnmanagedType.LPWStr)] string password,
            double scanUnitPerMeter);

        /// <summary>
        /// Returns an int bit set.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderQueryPropertyTypes")]
        public static extern int JsReaderQueryPropertyTypes(
            IntPtr reader);

        /// <summary>
        /// Takes only the reader handle.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderClose")]
        public static extern int JsReaderClose(
            IntPtr reader);

        /// <summary>
        /// The count comes back through out.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumRuns")]
        public static extern int JsReaderEnumRuns(
            IntPtr reader,
            out int numRun);

        /// <summary>
        /// Takes only the reader handle.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEndRuns")]
        public static extern int JsReaderEndRuns(
            IntPtr reader);

        /// <summary>
        /// Raw form returning the path as a native pointer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderMoveNextRun")]
        public static extern int JsReaderMoveNextRun_(
            IntPtr reader,
            out long trajectoryId,
            out CYTRAJECTORYINFO info,
            out int nVertex,
            out IntPtr ppPath,
            out IntPtr pMetadata);

        /// <summary>
        /// Copies the run path into a managed array.
        /// </summary>
        public static unsafe int JsReaderMoveNextRun(IntPtr reader, out long trajectoryId,
            out CYTRAJECTORYINFO info,
            out int nVertex,
            out CYTRAJECTORYVERTEX[] path,
            out IntPtr pMetadata)
        {
        // path stays null unless the call succeeds with vertices.
        path = null;
        IntPtr ptr;
        // The metadata pointer is passed straight through to the caller.
        int r = JsReaderMoveNextRun_(reader, out trajectoryId, out info, out nVertex, out ptr, out pMetadata);
        // Example: r 0 with nVertex 4 yields a path of 4 vertices; any other result leaves path
        // null.
        if (r == 0 && nVertex > 0)
        {
            path = new CYTRAJECTORYVERTEX[nVertex];
            // The buffer is read as packed CYTRAJECTORYVERTEX structs.
            CYTRAJECTORYVERTEX* v = (CYTRAJECTORYVERTEX*)ptr.ToPointer();
            for (int i = 0; i < nVertex; i++)
            {
                path[i] = v[i];
            }
        }

        return r;
    }

    /// <summary>
    /// Raw form; pLocation can be IntPtr.Zero.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumSetups")]
    public static extern int JsReaderEnumSetups_(
        IntPtr reader,
                        IntPtr pLocation,
                          double range,
        out int pNumSetup);

    /// <summary>
    /// Makes the location optional; a null value sends IntPtr.Zero.
    /// </summary>
    public static int JsReaderEnumSetups(
        IntPtr reader,
        PNT3D? pLocation,
          double range,
        out int pNumSetup)
    {
        IntPtr ptr = IntPtr.Zero;

        if (pLocation.HasValue)
        {
            // Sized by PNT3D's marshaled size.
            ptr = Marshal.AllocHGlobal(Marshal.SizeOf(pLocation.Value));
            Marshal.StructureToPtr(pLocation.Value, ptr, false);
        }

        // range is forwarded unchanged.
        int res = JsReaderEnumSetups_(reader, ptr, range, out pNumSetup);
        if (pLocation.HasValue)
        {
            pLocation = (PNT3D)Marshal.PtrToStructure(ptr, typeof(PNT3D));
            // Freed only when allocated.
            Marshal.FreeHGlobal(ptr);
        }
        return res;
    }

    /// <summary>
    /// Takes only the reader handle.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEndSetups")]
    public static extern int JsReaderEndSetups(
        IntPtr reader);

    /// <summary>
    /// Metadata comes back as a pointer through out.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderMoveNextSetup")]
    public static extern int JsReaderMoveNextSetup(
        IntPtr reader,
        out long setupId,
        ref CYSETUPINFO pSetup,
        out IntPtr pMetadata);

    /// <summary>
    /// Same entry point, but the last argument is a plain pointer value rather than the address of
    /// one, so a caller can pass IntPtr.Zero there.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderMoveNextSetup")]
    public static extern int JsReaderMoveNextSetup2(
        IntPtr reader,
        out long setupId,
        ref CYSETUPINFO pSetup,
        IntPtr pMetadata);

    /// <summary>
    /// The builder receives the type name; the size and pointer come back through out.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetLUTImage", CharSet = CharSet.Unicode)]
    public static extern int JsReaderGetLUTImage(
        IntPtr reader,
        StringBuilder typeName,
        out int nBytes,
        out IntPtr lut);

    /// No need to call CwUtil.FreeMem for the returned IntPtr
    public static int JsReaderGetLUTImage(
        IntPtr reader,
        out string typeName,
        out int nBytes,
        out IntPtr lut)
    {
        // 128 characters for the type name; no length is passed to native code.
        StringBuilder s = new StringBuilder(128);
        int n = JsReaderGetLUTImage(reader, s, out nBytes, out lut);
        typeName = s.ToString();

        // The lut pointer is returned as given.
        return n;
    }

    /// <summary>
    /// Per-setup form of JsReaderGetLUTImage.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetLUTImageOfSetup", CharSet = CharSet.Unicode)]
    public static extern int JsReaderGetLUTImageOfSetup(
        IntPtr reader,
        long setupId,
        StringBuilder typeName,
        out int nBytes,
        out IntPtr lut);

    /// No need to call CwUtil.FreeMem for the returned IntPtr
    public static int JsReaderGetLUTImageOfSetup(
        IntPtr reader,
        long setupId,
        out string typeName,
        out int nBytes,
        out IntPtr lut)
    {
        // 128 characters for the type name.
        StringBuilder s = new StringBuilder(128);
        int n = JsReaderGetLUTImageOfSetup(reader, setupId, s, out nBytes, out lut);
        typeName = s.ToString();

        return n;
    }

    /// <summary>
    /// The count comes back through out.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumTarget")]
    public static extern int JsReaderEnumTarget(
        IntPtr reader,
        out int pNumTarget);

    /// <summary>
    /// Per-setup form of JsReaderEnumTarget.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumTargetOfSetup")]
    public static extern int JsReaderEnumTargetOfSetup(
        IntPtr reader,
        long setupId,
        out int pNumTarget);

    /// <summary>
    /// pTarget goes by ref and metadata comes back through out.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderMoveNextTarget")]
    public static extern int JsReaderMoveNextTarget(
        IntPtr reader,
        out long targetId,
        ref CYTARGETINFO pTarget,
        out IntPtr pMetadata);

    /// <summary>
    /// The count comes back through out.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumSetupCamera")]
    public static extern int JsReaderEnumSetupCamera(
        IntPtr reader,
        out int pNumSetupCamera);

    /// <summary>
    /// Per-setup form of JsReaderEnumSetupCamera.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumSetupCameraOfSetup")]
    public static extern int JsReaderEnumSetupCameraOfSetup(
        IntPtr reader,
        long setupId,
        out int pNumSetupCamera);

    /// <summary>
    /// The id comes back through out; the info struct goes by ref.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderMoveNextSetupCamera")]
    public static extern int JsReaderMoveNextSetupCamera(
        IntPtr reader,
        out long pSetupCameraId,
        ref CYSETUPCAMERAINFO pSetupCamera,
        out IntPtr pMetadata);

    /// <summary>
    /// Two images, each a length and a pointer.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetSetupCameraImage", CharSet = CharSet.Unicode)]
    public static extern int JsReaderGetSetupCameraImage(
        IntPtr reader, StringBuilder typeName,
        out int lengthInBytes, out IntPtr pImage,
        out int lengthThumb, out IntPtr pThumbImage);

    /// pImage and pThumbImage no need to release with CwUtil.FreeMem()
    public static int JsReaderGetSetupCameraImage(
        IntPtr reader,
        out string typeName,
        out int lengthInBytes,
        out IntPtr pImage,
        out int lengthThumb,
        out IntPtr pThumbImage)
    {
        // 128 characters for the type name; no length is passed.
        StringBuilder s = new StringBuilder(128);
        int n = JsReaderGetSetupCameraImage(reader, s, out lengthInBytes, out pImage, out lengthThumb, out pThumbImage);
        typeName = s.ToString();

        return n;
    }

    /// <summary>
    /// The count comes back through out.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumGeotags")]
    public static extern int JsReaderEnumGeotags(
        IntPtr reader,
        out int pNumGeotag);

    /// <summary>
    /// Per-setup form of JsReaderEnumGeotags.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumGeotagsOfSetup")]
    public static extern int JsReaderEnumGeotagsOfSetup(
        IntPtr reader,
        long setupId,
        out int pNumGeotag);

    /// <summary>
    /// The geotag struct goes by ref.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderMoveNextGeotag")]
    public static extern int JsReaderMoveNextGeotag(
        IntPtr reader,
        out long geotagId,
        ref CYGEOTAG pGeotag,
        out IntPtr pMetadata);

    /// <summary>
    /// Both arrays are caller-allocated with no count passed.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetSetupLUT")]
    public static extern int JsReaderGetSetupLUT(
        IntPtr reader,
        [Out] int[] pSetupRevIndexs,
        [Out] int[] pSetupLUTVis);

    /// <summary>
    /// The count comes back through out.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumSitemaps")]
    public static extern int JsReaderEnumSitemaps(
        IntPtr reader,
        out int pNumSitemap);

    /// <summary>
    /// world2screen must be a caller-allocated double[6].
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderMoveNextSitemapImage")]
    public static extern int JsReaderMoveNextSitemapImage(
        IntPtr reader,
        out int width, out int height, out int widthInBytes,
        out ImagePixelType pixelType,
        out IntPtr pRgbData,
        [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 6)]
        double[] world2screen);

    /// <summary>
    /// The count comes back through out.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumAssets")]
    public static extern int JsReaderEnumAssets(
        IntPtr reader,
        out int pNumAsset);

    /// <summary>
    /// Adds bGetAll as a BOOL.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumAssetsEx")]
    public static extern int JsReaderEnumAssetsEx(
        IntPtr reader,
        out int pNumAsset,
        bool bGetAll);

    /// <summary>
    /// Each call yields one asset id.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderMoveNextAsset")]
    public static extern int JsReaderMoveNextAsset(
        IntPtr reader,
        out long assetId);

    /// <summary>
    /// Fills the asset struct for the given id.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetAsset")]
    public static extern int JsReaderGetAsset(
        IntPtr reader,
        long assetId,
        ref CYASSET pAsset,
        out IntPtr pMetadata);

    /// <summary>
    /// path is [In, Out], so it carries text both in and out.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderExportAsset", CharSet = CharSet.Unicode)]
    public static extern int JsReaderExportAsset(
        IntPtr reader,
        long assetId,
        [In, Out] StringBuilder path,
        int maxLenPath);

    /// <summary>
    /// Sends an optional starting path and returns what native code leaves in the buffer.
    /// </summary>
    public static int JsReaderExportAsset(
        IntPtr reader,
        long assetId,
        ref string path)
    {
        // 512 characters, passed as maxPath.
        StringBuilder s = new StringBuilder(512);
        // path must not be null; reading Length on a null string throws NullReferenceException.
        if (path.Length > 0)
        {
            // A non-empty path is placed in the buffer for native code to read.
            s.Append(path);
        }
        int n = JsReaderExportAsset(reader, assetId, s, 512);
        // The caller's variable is replaced with the buffer text.
        path = s.ToString();

        return n;
    }

    /// <summary>
    /// The name builder is bounded by maxLenName.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsGetAssetAsImage", CharSet = CharSet.Unicode)]
    public static extern int JsGetAssetAsImage(
        IntPtr reader,
        long assetId,
        StringBuilder pName,
        int maxLenName,
        out int width, out int height, out int widthInBytes,
        out ImagePixelType pixelType,
        out IntPtr pImage);

    /// <summary>
    /// Wraps the raw form with a 256-character name buffer.
    /// </summary>
    public static int JsGetAssetAsImage(
        IntPtr reader,
        long assetId,
        out string pName,
        out int width, out int height, out int widthInBytes,
        out ImagePixelType pixelType,
        out IntPtr pImage)
    {
        // 256 characters, passed as maxLenName.
        StringBuilder s = new StringBuilder(256);
        int n = JsGetAssetAsImage(reader, assetId, s, 256,
           out width, out height, out widthInBytes, out pixelType, out pImage);
        // The image pointer is handed back as given.
        pName = s.ToString();

        return n;
    }

    /// <summary>
    /// Thumbnail form without a name buffer.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsGetAssetThumbImage")]
    public static extern int JsGetAssetThumbImage(
        IntPtr reader,
        long assetId,
        out int width, out int height, out int widthInBytes,
        out ImagePixelType pixelType,
        out IntPtr pImage);

    /// <summary>
    /// Takes a reader and an asset id.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderShowAsset")]
    public static extern int JsReaderShowAsset(
        IntPtr pReader,
        long assetId);

    /// <summary>
    /// The id list comes back as a native pointer.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetModelNodes")]
    public static extern int JsReaderGetModelNodes(
        IntPtr reader,
        out int pNumModelNode,
        out IntPtr ppModelNodeIds);

    /// <summary>
    /// The node info goes by ref; metadata and child ids come back as pointers.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetModelNodeInfo")]
    public static extern int JsReaderGetModelNodeInfo(
        IntPtr reader,
        long nodeId,
        ref CYMODELNODEINFO pNodeInfo,
        out IntPtr pMetadata,
        out IntPtr ppChildIds);

    /// <summary>
    /// The model info goes by ref; referenced asset ids come back as a pointer.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetModelInfo")]
    public static extern int JsReaderGetModelInfo(
        IntPtr reader,
        long modelId,
        ref CYMODELINFO pModelInfo,
        out IntPtr ppRefAssetIds);

    /// <summary>
    /// Image dimensions and pixel type come back through out.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetPanoImage")]
    public static extern int JsReaderGetPanoImage(
        IntPtr reader,
        out int width, out int height, out int widthInBytes,
        out ImagePixelType pixelType,
        out IntPtr panoImage);

    // Call CwUtil.FreeMem() for the returned image pointers.
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetCubeImage", CharSet = CharSet.Unicode)]
    public static extern int JsReaderGetCubeImage(
        IntPtr reader,
        [MarshalAs(UnmanagedType.LPWStr)] string pLayer, // or name to get
        out SCyRgdBdyTxf txfFromSetup,
        out int width, out int height, out int widthInBytes,
        out ImagePixelType pixelType,
        IntPtr[] cubeImages);

    /// <summary>
    /// The color map struct goes by ref.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetColorMapping")]
    public static extern int JsReaderGetColorMapping(
        IntPtr reader,
        ref CYCOLORMAP over);

    /// <summary>
    /// typeMask and name go in; the byte size comes back.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetPropertyTypeInfo", CharSet = CharSet.Unicode)]
    public static extern int JsReaderGetPropertyTypeInfo(
        IntPtr reader,
        int typeMask,
        [MarshalAs(UnmanagedType.LPWStr)] string name,
        out int nBytes);

    /// <summary>
    /// Requests points with a type mask, a subsample value and a BOOL visibility filter.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumPoints")]
    public static extern int JsReaderEnumPoints(
        IntPtr reader,
        int desiredTypes,
        int subSample,
        bool visible);

    /// <summary>
    /// The caller allocates all [Out] arrays for chunkSize points.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderMoveNextPoints")]
    public static extern int JsReaderMoveNextPoints(
        IntPtr reader,
        int chunkSize,
        int bmpFormat,
        [Out] PNT3D[] points,
        [Out] float[] intens,
        [Out] byte[] colors,
        [Out] float[] normals);

    /// <summary>
    /// Raw form taking a 16-slot pointer table.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderMoveNextFields")]
    public static extern int JsReaderMoveNextFields_(
        IntPtr reader,
        int chunkSize,
        int bmpFormat,
        [Out] IntPtr[] ppData);

    /// <summary>
    /// Reader counterpart of JsWriterAddPropertyFields; the first argument is the reader handle
    /// despite its parameter name.
    /// </summary>
    public static unsafe int JsReaderMoveNextFields(IntPtr writer, int chunkSize, int bmpFormat, object[] ppChunks)
    {
        // Same fixed 16-slot table.
        const int MAX = 16;

        // Chunk i maps to slot i.
        int nChunk = ppChunks.Length;

        // Slots with no chunk remain IntPtr.Zero.
        IntPtr[] ppData = new IntPtr[MAX];

        for (int i = 0; i < MAX; i++)
        {
            ppData[i] = IntPtr.Zero;
        }

        // One pin handle per chunk.
        GCHandle[] gcHandleArray = new GCHandle[nChunk];
        for (int i = 0; i < nChunk; i++)
        {
            // Only non-null arrays are pinned.
            if (ppChunks[i] != null && ppChunks[i] is System.Array)
            {
                // Pinned so native code can write into the array.
                gcHandleArray[i] = GCHandle.Alloc(ppChunks[i], GCHandleType.Pinned);
                ppData[i] = gcHandleArray[i].AddrOfPinnedObject();
            }
        }
        // The pins last for the whole call.
        int r = JsReaderMoveNextFields_(writer, chunkSize, bmpFormat, ppData);
        for (int i = 0; i < nChunk; i++)
        {
            // Skipped slots have unallocated handles and are not freed.
            if (gcHandleArray[i].IsAllocated)
            {
                gcHandleArray[i].Free();
            }
        }

        return r;

    }

    /// <summary>
    /// The count comes back through out.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderEnumCoordSystems")]
    public static extern int JsReaderEnumCoordSystems(
        IntPtr reader,
        out int pNumCs);

    /// <summary>
    /// Two builders, each with its own max length.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderMoveNextCoordSystems", CharSet = CharSet.Unicode)]
    public static extern int JsReaderMoveNextCoordSystems(
        IntPtr reader,
        out bool pActive,
        [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pName,
        int maxName,
        [In, Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pWkt,
        int maxWkt,
        out SCyRgdBdyTxf pTxf);

    /// <summary>
    /// Returns the coordinate system's name and WKT text as strings.
    /// </summary>
    public static int JsReaderMoveNextCoordSystems(
        IntPtr reader,
        out bool pActive,
        out string pName,
        out string pWkt,
        out SCyRgdBdyTxf pTxf)
    {
        // 128 characters for the name.
        StringBuilder nameBuffer = new StringBuilder(128);
        // 1024 characters for the WKT text, passed as maxWkt.
        StringBuilder wktBuffer = new StringBuilder(1024);
        int n = JsReaderMoveNextCoordSystems(reader, out pActive, nameBuffer, 128, wktBuffer, 1024, out pTxf);
        pName = nameBuffer.ToString();
        pWkt = wktBuffer.ToString();

        return n;
    }

    /// <summary>
    /// The point count is a long; the bbox goes by ref.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetMetadata")]
    public static extern int JsReaderGetMetadata(
        IntPtr reader,
        out long pPointCount,
        ref CYBBOX pBbox,
        out IntPtr pMetadata);

    /// <summary>
    /// The builder's capacity must be at least maxlen.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetLastError", CharSet = CharSet.Unicode)]
    public static extern int JsReaderGetLastError(
        IntPtr reader,
        StringBuilder pError,
        int maxlen);

    /// <summary>
    /// 512-character wrapper for the reader's error text.
    /// </summary>
    public static int JsReaderGetLastError(IntPtr reader, out string error)
    {
        // 512 characters.
        StringBuilder s = new StringBuilder(512);
        int n = JsReaderGetLastError(reader, s, 512);
        error = s.ToString();

        return n;
    }

    /// <summary>
    /// Metadata and the image come back as pointers, with dimensions.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetProjectInfo", CharSet = CharSet.Unicode)]
    public static extern int JsReaderGetProjectInfo(
        IntPtr reader,
        out IntPtr pMetadata,
        out int width, out int height, out int widthInBytes,
        out ImagePixelType pixType,
        out IntPtr panoImage);

    /// <summary>
    /// The builder's capacity must be at least maxlen.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_JsReaderGetProjectDescription", CharSet = CharSet.Unicode)]
    public static extern int JsReaderGetProjectDescription(
        IntPtr reader,
        StringBuilder pDesc,
        int maxlen);

    /// <summary>
    /// 512-character wrapper.
    /// </summary>
    public static int JsReaderGetProjectDescription(IntPtr reader, out string pDesc)
    {
        // 512 characters.
        StringBuilder s = new StringBuilder(512);
        int n = JsReaderGetProjectDescription(reader, s, 512);
        pDesc = s.ToString();

        return n;
    }

    // Metadata

    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaCreateInstance")]
    public static extern IntPtr MetaCreateInstance();

    /// <summary>
    /// Returns a new handle distinct from pMetadata.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaClone")]
    public static extern IntPtr MetaClone(IntPtr pMetadata);

    /// <summary>
    /// Metadata names cross as ANSI LPStr, unlike the UTF-16 strings elsewhere.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaRemove", CharSet = CharSet.Ansi)]
    public static extern int MetaRemove(
        IntPtr pMetadata,
        [In, MarshalAs(UnmanagedType.LPStr)] string pName);

    /// <summary>
    /// Returns an int for the name lookup.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaHas", CharSet = CharSet.Ansi)]
    public static extern int MetaHas(
        IntPtr pMetadata,
        [In, MarshalAs(UnmanagedType.LPStr)] string pName);

    /// <summary>
    /// Takes only the handle.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaReset")]
    public static extern int MetaReset(
        IntPtr pMetadata);

    /// <summary>
    /// No length is passed; the builder's capacity is the only bound.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaMoveNext", CharSet = CharSet.Ansi)]
    public static extern int MetaMoveNext(IntPtr pMetadata, StringBuilder name, out int pType);

    /// <summary>
    /// Returns each entry name in a 128-character buffer.
    /// </summary>
    public static int MetaMoveNext(IntPtr pMetadata, out string name, out int pType)
    {
        // 128 characters.
        StringBuilder s = new StringBuilder(128);
        int n = MetaMoveNext(pMetadata, s, out pType);
        name = s.ToString();

        return n;
    }


    /// <summary>
    /// The ANSI name selects the value; the bool crosses as a BOOL.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaGetBool", CharSet = CharSet.Ansi)]
    public static extern int MetaGetBool(
        IntPtr pMetadata,
        [In, MarshalAs(UnmanagedType.LPStr)] string name,
        out bool pValue);

    /// <summary>
    /// Int getter.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaGetInt", CharSet = CharSet.Ansi)]
    public static extern int MetaGetInt(
        IntPtr pMetadata,
        [In, MarshalAs(UnmanagedType.LPStr)] string name,
        out int pValue);

    /// <summary>
    /// 64-bit getter.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaGetInt64", CharSet = CharSet.Ansi)]
    public static extern int MetaGetInt64(
        IntPtr pMetadata,
        [In, MarshalAs(UnmanagedType.LPStr)] string name,
        out long pValue);

    /// <summary>
    /// Double getter.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaGetDouble", CharSet = CharSet.Ansi)]
    public static extern int MetaGetDouble(
        IntPtr pMetadata,
        [In, MarshalAs(UnmanagedType.LPStr)] string name,
        out double pValue);

    /// <summary>
    /// The PNT3D goes by ref.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaGetDouble3", CharSet = CharSet.Ansi)]
    public static extern int MetaGetDouble3(
        IntPtr pMetadata,
        [In, MarshalAs(UnmanagedType.LPStr)] string name,
        ref PNT3D pValue);

    /// <summary>
    /// The name is ANSI but the value buffer is a ushort[], one UTF-16 unit per element.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaGetString", CharSet = CharSet.Ansi)]
    public static extern int MetaGetString_(
        IntPtr pMetadata,
        [In, MarshalAs(UnmanagedType.LPStr)] string name,
        [Out] ushort[] pValue,
        int maxLength);

    /// <summary>
    /// Reads a metadata string, retrying once with a larger buffer. Results: negative means failure
    /// and gives "", zero means the text fit, positive means the buffer was too small.
    /// </summary>
    public static int MetaGetString(IntPtr pMetadata, string name, out string pValue, int maxLength = 128)
    {
        // The first attempt uses maxLength elements, 128 by default.
        ushort[] chars = new ushort[maxLength];
        int r = MetaGetString_(pMetadata, name, chars, maxLength);
        // A failure returns the code with an empty string.
        if (r < 0)
        {
            pValue = "";
            return r;
        }
        // A positive result is taken as the needed length.
        if (r > 0) //length insufficient
        {
            // Four elements of margin over the reported length. Example: 128 too short and r = 300
            // gives a 304-element retry.
            maxLength = r + 4;
            chars = new ushort[maxLength];
            // The retry's result replaces r and is what the caller receives.
            r = MetaGetString_(pMetadata, name, chars, maxLength);
        }
        // Converts using the current buffer length.
        pValue = CwUtil.ArrayToString(chars, maxLength);
        return r;
    }

    /// <summary>
    /// QUA4D goes by ref.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaGetDouble4", CharSet = CharSet.Ansi)]
    public static extern int MetaGetDouble4(
        IntPtr pMetadata,
        [In, MarshalAs(UnmanagedType.LPStr)] string name,
        ref QUA4D pValue);

    /// <summary>
    /// The nested handle comes back through out.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaGetMetadata", CharSet = CharSet.Ansi)]
    public static extern int MetaGetMetadata(
        IntPtr pMetadata,
        [In, MarshalAs(UnmanagedType.LPStr)] string name,
        out IntPtr pMetadataOut);

    /// <summary>
    /// Adds a bool under an ANSI name.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaAddBool", CharSet = CharSet.Ansi)]
    public static extern int MetaAddBool(
        IntPtr pMetadata,
        [In, MarshalAs(UnmanagedType.LPStr)] string name,
        bool value);

    /// <summary>
    /// Int adder.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaAddInt", CharSet = CharSet.Ansi)]
    public static extern int MetaAddInt(
        IntPtr pMetadata,
        [In, MarshalAs(UnmanagedType.LPStr)] string name,
        int value);

    /// <summary>
    /// 64-bit adder.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaAddInt64", CharSet = CharSet.Ansi)]
    public static extern int MetaAddInt64(
        IntPtr pMetadata,
        [In, MarshalAs(UnmanagedType.LPStr)] string name,
        long value);

    /// <summary>
    /// Double adder.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaAddDouble", CharSet = CharSet.Ansi)]
    public static extern int MetaAddDouble(
        IntPtr pMetadata,
        [In, MarshalAs(UnmanagedType.LPStr)] string name,
        double value);

    /// <summary>
    /// The value is a ushort[] of UTF-16 units rather than a marshaled string.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaAddString", CharSet = CharSet.Ansi)]
    public static extern int MetaAddString_(
        IntPtr pMetadata,
        [In, MarshalAs(UnmanagedType.LPStr)] string name,
        [In] ushort[] pValue);

    /// <summary>
    /// Converts the managed string with CwUtil.StringToArray before the call.
    /// </summary>
    public static int MetaAddString(IntPtr pMetadata, string name, string pValue)
    {
        ushort[] chars = CwUtil.StringToArray(pValue);
        return MetaAddString_(pMetadata, name, chars);
    }

    /// <summary>
    /// The PNT3D goes by ref.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaAddDouble3", CharSet = CharSet.Ansi)]
    public static extern int MetaAddDouble3(
        IntPtr pMetadata,
        [In, MarshalAs(UnmanagedType.LPStr)] string name,
        ref PNT3D pValue);

    /// <summary>
    /// QUA4D by ref.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaAddDouble4", CharSet = CharSet.Ansi)]
    public static extern int MetaAddDouble4(
        IntPtr pMetadata,
        [In, MarshalAs(UnmanagedType.LPStr)] string name,
        ref QUA4D pValue);

    /// <summary>
    /// Nests one metadata handle inside another under a name.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MetaAddMetadata", CharSet = CharSet.Ansi)]
    public static extern int MetaAddMetadata(
        IntPtr pMetadata,
        [In, MarshalAs(UnmanagedType.LPStr)] string name,
        IntPtr pMetadataIn);

    // Database Browser

    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_EnumCycloneDBs")]
    public static extern IntPtr EnumCycloneDBs();

    /// <summary>
    /// The info struct goes by ref.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MoveNextDb")]
    public static extern int MoveNextDb(
        IntPtr pEnum,
        ref CYDBINFOREF pDbInfo);

    /// <summary>
    /// Raw form where the db info pointer can be IntPtr.Zero.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_EnumModelSpaceViews")]
    public static extern IntPtr EnumModelSpaceViews_(IntPtr dbInfoPtr, bool isRegistration, bool shortcutOnly);

    /// <summary>
    /// Makes the db info optional; a null value sends IntPtr.Zero.
    /// </summary>
    public static IntPtr EnumModelSpaceViews(CYDBINFOREF? dbInfo, bool isRegistration, bool shortcutOnly)
    {
        IntPtr ptr = IntPtr.Zero;
        if (dbInfo.HasValue)
        {
            // Sized by the struct's marshaled size.
            ptr = Marshal.AllocHGlobal(Marshal.SizeOf(dbInfo.Value));
            Marshal.StructureToPtr(dbInfo.Value, ptr, false);
        }

        // The enumeration handle is returned to the caller.
        IntPtr res = EnumModelSpaceViews_(ptr, isRegistration, shortcutOnly);
        if (dbInfo.HasValue)
        {
            // Freed right after the call; the enumeration handle does not keep this block.
            Marshal.FreeHGlobal(ptr);
        }

        return res;
    }

    /// <summary>
    /// The view struct goes by ref.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MoveNextModelSpaceView")]
    public static extern int MoveNextModelSpaceView(
        IntPtr pEnum,
        ref CYMSVIEWREF pMsView);

    /// <summary>
    /// The connection string crosses as UTF-16.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_EnumJetProjects", CharSet = CharSet.Unicode)]
    public static extern IntPtr EnumJetProjects(string connectStr);

    /// <summary>
    /// Builder bounded by maxlen; flags come back through out.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_MoveNextJetProject", CharSet = CharSet.Unicode)]
    public static extern int MoveNextJetProject(IntPtr pEnum, StringBuilder pProject, int maxlen,
        out int flags);

    /// <summary>
    /// Overload for callers that do not need flags.
    /// </summary>
    public static int MoveNextJetProject(IntPtr pEnum, StringBuilder pProject, int maxlen)
    {
        int flags;
        // flags is a local and is discarded.
        return MoveNextJetProject(pEnum, pProject, maxlen, out flags);
    }

    /// <summary>
    /// Returns the project name in a 512-character buffer along with the flags.
    /// </summary>
    public static int MoveNextJetProject(IntPtr pEnum, out string pProject, out int flags)
    {
        // 512 characters, passed as maxlen.
        StringBuilder s = new StringBuilder(512);
        int n = MoveNextJetProject(pEnum, s, 512, out flags);
        pProject = s.ToString();

        return n;
    }

    /// <summary>
    /// Image dimensions and pointer come back through out.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetThumbImage", CharSet = CharSet.Unicode)]
    public static extern int GetThumbImage(
        string connectionStr,
        out int width, out int height, out int widthInBytes,
        out ImagePixelType pixelType,
        out IntPtr pImage);

    /// <summary>
    /// Raw form with native name and transform buffers.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetUcsList", CharSet = CharSet.Unicode)]
    public static extern int GetUcsList_(string connectionStr, out int numUcs, out int current,
        out IntPtr names, out IntPtr txfs);

    /// <summary>
    /// Same convert-then-free sequence as GetScanWorlds, for a connection string.
    /// </summary>
    public static unsafe int GetUcsList(string connectionStr, out int numUcs, out int current,
            out string[] names, out SCyRgdBdyTxf[] txfs)
    {
        IntPtr namesBuffer;
        IntPtr txfsBuffer;
        // current is passed straight through.
        int n = GetUcsList_(connectionStr, out numUcs, out current, out namesBuffer, out txfsBuffer);
        // Sized from numUcs whatever n says.
        names = new string[numUcs];
        txfs = new SCyRgdBdyTxf[numUcs];
        CwUtil.IntPtrToStringArray(namesBuffer, names);
        // Read as numUcs packed transforms.
        SCyRgdBdyTxf* p = (SCyRgdBdyTxf*)txfsBuffer.ToPointer();
        for (int i = 0; i < numUcs; i++)
        {
            txfs[i] = p[i];
        }
        // Both buffers are freed after the copying finishes.
        CwUtil.FreeMem(ref namesBuffer);
        CwUtil.FreeMem(ref txfsBuffer);

        return n;
    }

    /// <summary>
    /// Takes no arguments; DemolishEndModification is its counterpart by name.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishBeginModification")]
    public static extern int DemolishBeginModification();

    /// <summary>
    /// noApply crosses as a BOOL.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishEndModification")]
    public static extern int DemolishEndModification(bool noApply);

    /// <summary>
    /// nBox boxes of corners; the name comes back through the builder.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishByLimitBoxes", CharSet = CharSet.Unicode)]
    public static extern int DemolishByLimitBoxes(
        int nBox,
        [In] PNT3D[] corners,
     StringBuilder name);

    /// <summary>
    /// 128-character name wrapper.
    /// </summary>
    public static int DemolishByLimitBoxes(
        int nBox,
       [In] PNT3D[] corners,
        out string name)
    {
        // 128 characters; no length is passed.
        StringBuilder s = new StringBuilder(128);
        int n = DemolishByLimitBoxes(nBox, corners, s);
        name = s.ToString();

        return n;
    }

    /// <summary>
    /// Takes a filter handle and a name builder.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishByClipping", CharSet = CharSet.Unicode)]
    public static extern int DemolishByClipping(
        IntPtr filter,
     StringBuilder name);

    /// <summary>
    /// 128-character name wrapper.
    /// </summary>
    public static int DemolishByClipping(
        IntPtr filter,
        out string name)
    {
        // 128 characters.
        StringBuilder s = new StringBuilder(128);
        int n = DemolishByClipping(filter, s);
        name = s.ToString();

        return n;
    }

    /// <summary>
    /// Writes only a name.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishByActiveClippings", CharSet = CharSet.Unicode)]
    public static extern int DemolishByActiveClippings(
     StringBuilder name);

    /// <summary>
    /// 128-character name wrapper.
    /// </summary>
    public static int DemolishByActiveClippings(out string name)
    {
        // 128 characters.
        StringBuilder s = new StringBuilder(128);
        int n = DemolishByActiveClippings(s);
        name = s.ToString();

        return n;
    }

    /// <summary>
    /// Old and new names cross as UTF-16.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishRename", CharSet = CharSet.Unicode)]
    public static extern int DemolishRename(string oldName, string newName);

    /// <summary>
    /// The enable flag crosses as a BOOL.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishEnableNamed", CharSet = CharSet.Unicode)]
    public static extern int DemolishEnableNamed(string name, bool enable);

    /// <summary>
    /// The name crosses as UTF-16.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishClearNamed", CharSet = CharSet.Unicode)]
    public static extern int DemolishClearNamed(string name);

    /// <summary>
    /// Takes no arguments.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishClearAll")]
    public static extern int DemolishClearAll();

    /// <summary>
    /// Returns the count as an int.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishGetCount")]
    public static extern int DemolishGetCount();

    /// <summary>
    /// The caller allocates corners; the enabled and box flags come back as BOOLs.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishGetAt", CharSet = CharSet.Unicode)]
    public static extern int DemolishGetAt(
        int i,
     StringBuilder name,
      [In, Out] PNT3D[] corners,
     out bool bEnabled,
     out bool bLimitBox);

    /// <summary>
    /// 128-character name wrapper; corners passes through unchanged.
    /// </summary>
    public static int DemolishGetAt(
        int i,
     out string name,
      PNT3D[] corners,
     out bool bEnabled,
     out bool bLimitBox)
    {
        // 128 characters.
        StringBuilder s = new StringBuilder(128);
        int n = DemolishGetAt(i, s, corners, out bEnabled, out bLimitBox);
        name = s.ToString();

        return n;
    }

    // The returned filter handle does not consume clipping memory,
    // call CwUtil.FreeHandle( ref pFilter ) to free it.
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishSetAt")]
    public static extern int DemolishSetAt(int i, IntPtr filter);

    /// <summary>
    /// Takes no arguments.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishChanged")]
    public static extern int DemolishChanged();

    /// <summary>
    /// Takes no arguments.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishLoadDiscard")]
    public static extern int DemolishLoadDiscard();

    /// <summary>
    /// Takes no arguments.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_DemolishLoadMerge")]
    public static extern int DemolishLoadMerge();

    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QuickSliceFloorWall")]
    public static extern int QuickSliceFloorWall(PNT3D[] origins, PNT3D[] normals); // Obseleted, please call CwApi_QuickSliceFromPlane.

    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QuickSliceWallWall")]
    public static extern int QuickSliceWallWall(PNT3D[] origins, PNT3D[] normals); // Obseleted, please call CwApi_QuickSliceFromPlane.

    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QuickSliceWall")]
    public static extern int QuickSliceWall(PNT3D[] origins, PNT3D[] normals); // Obseleted

    /// <summary>
    /// Origin, normal and reference X axis by reference.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QuickSliceFromPlane")]
    public static extern int QuickSliceFromPlane(ref PNT3D origin, ref PNT3D normal, ref PNT3D refX);

    /// <summary>
    /// Origin by reference.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QuickSliceChangeOrigin")]
    public static extern int QuickSliceChangeOrigin(ref PNT3D origin);

    /// <summary>
    /// A double thickness.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QuickSliceChangeThickness")]
    public static extern int QuickSliceChangeThickness(double thickness);

    /// <summary>
    /// Raw form with two optional pointers.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QuickSliceFromSlice")]
    public static extern int QuickSliceFromSlice_(IntPtr refViewDir, IntPtr refX);

    /// <summary>
    /// Turns optional direction vectors into pointers; a null value sends IntPtr.Zero.
    /// </summary>
    public static int QuickSliceFromSlice(PNT3D? refViewDir, PNT3D? refX)
    {
        IntPtr refViewDirBuffer = IntPtr.Zero;
        IntPtr refXBuffer = IntPtr.Zero;

        if (refViewDir.HasValue)
        {
            // Sized by PNT3D's marshaled size.
            refViewDirBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(refViewDir.Value));
            Marshal.StructureToPtr(refViewDir.Value, refViewDirBuffer, false);
        }
        if (refX.HasValue)
        {
            // Same sizing for refX.
            refXBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(refX.Value));
            Marshal.StructureToPtr(refX.Value, refXBuffer, false);
        }

        // Both blocks stay alive for the call.
        int res = QuickSliceFromSlice_(refViewDirBuffer, refXBuffer);

        if (refViewDir.HasValue)
        {
            // Freed only when allocated; nothing is read back.
            Marshal.FreeHGlobal(refViewDirBuffer);
        }
        if (refX.HasValue)
        {
            Marshal.FreeHGlobal(refXBuffer);
        }

        return res;
    }

    /// <summary>
    /// Takes no arguments.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QuickSliceOff")]
    public static extern int QuickSliceOff();

    /// <summary>
    /// Origin, three axes and thickness come back through out.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_QuickSliceGet")]
    public static extern int QuickSliceGet(out PNT3D pOrigin, out PNT3D vx, out PNT3D vy, out PNT3D vz,
        out double pThick);

    /// <summary>
    /// Same outputs as QuickSliceGet; the attribute produces a compiler warning on use.
    /// </summary>
    [Obsolete("Obsolete please call CwApi.QuickSliceGet", false)]
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_GetSlicePlaneCs")]
    public static extern int GetSlicePlaneCs(out PNT3D pOrigin, out PNT3D vx, out PNT3D vy, out PNT3D vz,
        out double pThick);

    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SketchFitLines")]
    public static extern int SketchFitLines(int np, [In, Out] PNT3D[] pts); // pts[np]

    /// <summary>
    /// Start and end go by reference.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SketchFitLine")]
    public static extern int SketchFitLine(ref PNT3D pStart, ref PNT3D pEnd);

    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SketchFitArc")]
    public static extern int SketchFitArc([In, Out] PNT3D[] p3s, out PNT3D pCenter); // p3s[3]

    /// <summary>
    /// nseed should not exceed seeds.Length.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SketchGrowLine")]
    public static extern int SketchGrowLine([In] PNT3D[] seeds, int nseed, out PNT3D pStart, out PNT3D pEnd);

    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_SketchGrowArc")]
    public static extern int SketchGrowArc([In] PNT3D[] seeds, int nseed, [In, Out] PNT3D[] p3s, // p3s[3]
        out PNT3D pCenter);

    /// <summary>
    /// No Pline call takes a handle, so the polyline they act on is held on the native side between
    /// calls.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineBegin")]
    public static extern int PlineBegin(bool bGrow);

    /// <summary>
    /// Flag as a BOOL.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineSetAutoAdvance")]
    public static extern int PlineSetAutoAdvance(bool bAutoAdvance);

    /// <summary>
    /// segType is an int; PlineGetStates reports it back through out.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineSetSegmentType")]
    public static extern int PlineSetSegmentType(int segType);

    /// <summary>
    /// Bounded by maxlen.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineGetPrompt", CharSet = CharSet.Unicode)]
    public static extern int PlineGetPrompt(StringBuilder prompt, int maxlen);

    /// <summary>
    /// Returns the prompt, or "" on any nonzero native result.
    /// </summary>
    public static string PlineGetPrompt()
    {
        // 256 characters; the builder's Capacity is passed as maxlen.
        StringBuilder s = new StringBuilder(256);
        if (PlineGetPrompt(s, s.Capacity) != 0)
        {
            return "";
        }
        return s.ToString();
    }

    /// <summary>
    /// All five values come back through out.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineGetStates")]
    public static extern int PlineGetStates(
        out int segType,
        out bool isClosed, out bool canSketch, out bool canUndo, out bool canClose); // isClosed

    /// <summary>
    /// Two native buffers, each with a count.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineGetWorldDraw")]
    public static extern int PlineGetWorldDraw(
        out int nLens, out IntPtr pLens,
        out int nVertex, out IntPtr vertices);

    /// <summary>
    /// Copies the drawing lists into managed arrays.
    /// </summary>
    public static unsafe int PlineGetWorldDraw(out int[] pLens, out PNT3D[] vertices)
    {
        // Both outputs start null so a failure leaves them null.
        pLens = null;
        vertices = null;
        int nLen, nVer;
        IntPtr pLen, pVer;
        int r = PlineGetWorldDraw(out nLen, out pLen, out nVer, out pVer);
        // Any nonzero result returns early, before any buffer is read.
        if (r != 0)
        {
            return r;
        }
        pLens = new int[nLen];
        // pLen is read as nLen packed ints.
        int* p = (int*)pLen.ToPointer();
        for (int i = 0; i < nLen; i++)
        {
            pLens[i] = p[i];
        }
        vertices = new PNT3D[nVer];
        // pVer is read as nVer packed PNT3D structs. Example: nLen 2 and nVer 5 give an int[2] and
        // a PNT3D[5].
        PNT3D* p2 = (PNT3D*)pVer.ToPointer();
        for (int i = 0; i < nVer; i++)
        {
            vertices[i] = p2[i];
        }
        // Both buffers are freed only after copying.
        CwUtil.FreeMem(ref pLen);
        CwUtil.FreeMem(ref pVer);

        // Success always returns 0 here instead of r.
        return 0;
    }

    /// <summary>
    /// Point by reference.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineSetTentativePoint")]
    public static extern int PlineSetTentativePoint(ref PNT3D point);

    /// <summary>
    /// Point by reference.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineAppendVertex")]
    public static extern int PlineAppendVertex(ref PNT3D point);

    /// <summary>
    /// Takes no arguments.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineUndoSegment")]
    public static extern int PlineUndoSegment();

    /// <summary>
    /// Takes no arguments.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineSketchOnce")]
    public static extern int PlineSketchOnce();

    /// <summary>
    /// Takes no arguments.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineClose")]
    public static extern int PlineClose();

    /// <summary>
    /// One count, nVtx, covers both buffers.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineGetVertices")]
    public static extern int PlineGetVertices(
        out int nVtx,
        out IntPtr vTypes,
        out IntPtr vertices);

    /// <summary>
    /// Copies the vertex types and positions, which share one count.
    /// </summary>
    public static unsafe int PlineGetVertices(out int[] vTypes, out PNT3D[] vertices)
    {
        // Both outputs stay null on failure.
        vTypes = null;
        vertices = null;
        int nVtx;
        IntPtr pVType, pVer;
        int r = PlineGetVertices(out nVtx, out pVType, out pVer);
        // A nonzero result returns before any buffer is read.
        if (r != 0)
        {
            return r;
        }
        vTypes = new int[nVtx];
        vertices = new PNT3D[nVtx];
        int* p = (int*)pVType.ToPointer();
        PNT3D* p2 = (PNT3D*)pVer.ToPointer();
        // One loop fills both arrays because they share nVtx.
        for (int i = 0; i < nVtx; i++)
        {
            vTypes[i] = p[i];
            vertices[i] = p2[i];
        }
        // Freed after copying.
        CwUtil.FreeMem(ref pVType);
        CwUtil.FreeMem(ref pVer);

        // Returns 0 on success rather than r.
        return 0;
    }

    /// <summary>
    /// Takes no arguments.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_PlineEnd")]
    public static extern int PlineEnd();

    /// <summary>
    /// The parameters struct and wall normal go in by reference; the result comes back through out.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FitWindowFence")]
    public static extern int FitWindowFence(
       int view,
       int npoint, [In] int[] ptlist,
      [In] ref CYWINDOWFITPARAM parameters,
      [In] ref PNT3D wallNormal,
      out CYWINDOWINFO result);

    /// <summary>
    /// Seed form of FitWindowFence.
    /// </summary>
    [DllImport("CwControls.2022.dll", EntryPoint = "CwApi_FitWindowPick")]
    public static extern int FitWindowPick(
        [In] PNT3D[] seeds, int nseed,
        [In] ref CYWINDOWFITPARAM parameters,
        [In] ref PNT3D wallNormal,
        out CYWINDOWINFO result);

    }

    #endregion .NET Specific Declaration

}
