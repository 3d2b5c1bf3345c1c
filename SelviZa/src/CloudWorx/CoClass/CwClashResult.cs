namespace SelviZa.CloudWorx.CoClass
{
    /// <summary>
    /// Class for ICwClashResult, created only by the SDK.
    /// </summary>
    public class CwClashResult : Interface.ICwClashResult
    {
        /// <summary>
        /// SDK class constructor
        /// </summary>
        private CwClashResult() : base() { }
    }
}
