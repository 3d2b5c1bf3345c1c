namespace SelviZa.CloudWorx.CoClass
{
    /// <summary>
    /// Class for ICwClippingManager, created only by the SDK.
    /// </summary>
    public class CwClippingManager : Interface.ICwClippingManager
    {
        /// <summary>
        /// SDK class constructor
        /// </summary>
        private CwClippingManager() : base() { }
    }
}
