namespace SelviZa.CloudWorx.CoClass
{
    /// <summary>
    /// Class for ICwClipPlanes, created only by the SDK.
    /// </summary>
    public class CwClipPlanes : Interface.ICwClipPlanes
    {
        /// <summary>
        /// SDK class constructor
        /// </summary>
        private CwClipPlanes() : base() { }
    }
}
