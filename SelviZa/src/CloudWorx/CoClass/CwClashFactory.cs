namespace SelviZa.CloudWorx.CoClass
{
    /// <summary>
    /// Class for ICwClashFactory, created only by the SDK.
    /// </summary>
    public class CwClashFactory : Interface.ICwClashFactory
    {
        /// <summary>
        /// SDK class constructor
        /// </summary>
        private CwClashFactory() : base() { }
    }
}
