namespace SelviZa.CloudWorx
{
    /// <summary>
    /// CwApi.GetVariable ids read into a CYBBOX (same ids as VarType.CWV_BBOX/CWV_VBOX).
    /// </summary>
    public static class CwVar
    {
        /// <summary>Box of all points of the project.</summary>
        public const int WORLD_EXTENTS = VarType.CWV_BBOX;
        /// <summary>Box of the points already sampled for display.</summary>
        public const int BBOX_BIN = VarType.CWV_VBOX;
    }

    /// <summary>
    /// Return codes of the engine entry points.
    /// </summary>
    public static class ReturnCode
    {
        public const int Success = 0;
    }

    /// <summary>
    /// Enumerations of the engine's TruSpace viewer calls.
    /// </summary>
    public static class CloudWorxApiEnums
    {
        public enum TruSpaceSyncState
        {
            Sync_State_Toggle = 0,
            Sync_State_Dark = 1,
            Sync_State_Box_On = 2,
            Sync_State_Annotations = 3,
            Sync_State_Surfaces = 4,
        }

        public enum TruSpaceVisibilityEnums
        {
            TS_Normal_Visibility = 1,
        }
    }
}
