namespace SelviZa.CloudWorx.CoClass
{
    /// <summary>
    /// This class fences clipping on all dataset/domains.
    /// </summary>
    public class CwClipping : Interface.ICwClipping
    {
        /// <summary>
        /// SDK class constructor
        /// </summary>
        private CwClipping() : base() { }
    }
}
