namespace SelviZa.CloudWorx.CoClass
{
    /// <summary>
    /// Class for ICwColorMappingFactory, created only by the SDK.
    /// </summary>
    public class CwColorMappingFactory : Interface.ICwColorMappingFactory
    {
        /// <summary>
        /// SDK class constructor
        /// </summary>
        private CwColorMappingFactory() : base() { }
    }
}
