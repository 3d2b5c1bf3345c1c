namespace SelviZa.CloudWorx.CoClass
{
    /// <summary>
    /// Class for ICwClippingFactory, created only by the SDK.
    /// </summary>
    public partial class CwClippingFactory : Interface.ICwClippingFactory
    {
        /// <summary>
        /// SDK class constructor
        /// </summary>
        private CwClippingFactory() : base() { }
    }
}
