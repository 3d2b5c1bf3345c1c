namespace SelviZa.CloudWorx.CoClass
{
    /// <summary>
    /// A cluster is an ordered grouping of cellRecords.
    /// </summary>
    public class CwCluster : Interface.ICwCluster
    {
        /// <summary>
        /// SDK class constructor
        /// </summary>
        private CwCluster() : base() { }
    }
}
