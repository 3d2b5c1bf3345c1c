namespace SelviZa.CloudWorx.CoClass
{
    /// <summary>
    /// A Manager for Demolish Volumes. Demolish Volumes behave like a Convex fence on scannables.
    /// </summary>
    public class CwDemolishManager : Interface.ICwDemolishManager
    {
        /// <summary>
        /// SDK class constructor
        /// </summary>
        private CwDemolishManager() : base() { }
    }
}
