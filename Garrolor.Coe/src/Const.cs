namespace Garrolor.Coe
{
    /// <summary>
    /// Global Variables
    /// </summary>
    public static class Const
    {
        /// <summary>
        /// Name of the product or entity, used internally by the application
        /// </summary>
        public const string PRODUCT_NAME = "Garrolor.Coe";

        /// <summary>
        /// GUID for Revit Application
        /// </summary>
        public const string APP_GUID = "GARROLOR COE";

        /// <summary>
        /// GUID for Revit Command
        /// </summary>
        public const string OBJ_GUID = "COEImporter";
        
        /// <summary>
        /// COE family file naming 
        /// </summary>
        public const string COE_FAMILY_FILE_NAMING = "COE_{0}.rfa";

        /// <summary>
        /// Template used to name families
        /// </summary>
        public const string FAMILY_TEMPLATE = "COE_{0}";

        /// <summary>
        /// Prefix for family names, matching FAMILY_TEMPLATE and COE_FAMILY_FILE_NAMING.
        /// </summary>
        public const string FAMILY_PREPEND = "COE_";
        
        /// <summary>
        /// File extension for family files, the same one used in COE_FAMILY_FILE_NAMING.
        /// </summary>
        public const string FAMILY_FILE_TYPE = ".rfa";
        
        /// <summary>
        /// Base family names; combined with FAMILY_TEMPLATE, Elbow becomes COE_Elbow.
        /// </summary>
        public const string ELBOW_FAMILY       = "Elbow";
        public const string FLANGE_FAMILY      = "Flange";
        public const string NECK_FLANGE_FAMILY = "NeckFlange";

        public const string NECK_FLANGE_FLAT_FACE_FAMILY = "NeckFlange_FlatFace";

        public const string TEE_FAMILY = "Tee";
        public const string REDUCER_FAMILY = "Reducer";
        public const string REDUCING_ELBOW_FAMILY = "ReducingElbow";
        public const string VALVE_FAMILY = "Valve";
        public const string Piping_FAMILY = "Piping";
        /// <summary>
        /// These names contain spaces, so they are used exactly as written.
        /// </summary>
        public const string Structural_Framing_FAMILY = "Structural Framing";
        public const string Structural_Columns_FAMILY = "Structural Columns";


        /// <summary>
        /// Folder names for flange families.
        /// </summary>
        public const string BlindFlangeFolder = "Flange - Blind";
        public const string NeckFlangeFolder = "Flange - Necked";
    }
}
