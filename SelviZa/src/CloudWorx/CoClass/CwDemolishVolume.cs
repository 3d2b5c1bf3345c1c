namespace SelviZa.CloudWorx.CoClass
{
    /// <summary>
    /// A 3D shape or volume.
    /// </summary>
    public class CwDemolishVolume : Interface.ICwDemolishVolume
    {
        /// <summary>
        /// SDK class constructor
        /// </summary>
        private CwDemolishVolume() : base() { }
    }
}
