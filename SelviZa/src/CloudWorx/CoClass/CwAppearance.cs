namespace SelviZa.CloudWorx.CoClass
{
    /// <summary>
    /// Class for ICwAppearance, created only by the SDK.
    /// </summary>
    public class CwAppearance : Interface.ICwAppearance
    {
        /// <summary>
        /// SDK class constructor
        /// </summary>
        private CwAppearance() : base() { }
    }
}
