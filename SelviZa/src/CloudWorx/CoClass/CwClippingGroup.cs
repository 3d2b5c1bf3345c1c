namespace SelviZa.CloudWorx.CoClass
{
    /// <summary>
    /// Class for ICwClippingGroup, created only by the SDK.
    /// </summary>
    public class CwClippingGroup : Interface.ICwClippingGroup
    {
        /// <summary>
        /// SDK class constructor
        /// </summary>
        private CwClippingGroup() : base() { }
    }
}
