namespace SelviZa.CloudWorx.CoClass
{
    /// <summary>
    /// Class for ICwClashTool, created only by the SDK.
    /// </summary>
    public class CwClashTool : Interface.ICwClashTool
    {
        /// <summary>
        /// SDK class constructor
        /// </summary>
        private CwClashTool() : base() { }
    }
}
