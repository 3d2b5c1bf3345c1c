namespace SelviZa.CloudWorx.CoClass
{
    /// <summary>
    /// Class for ICwClusterEnumerator, created only by the SDK.
    /// </summary>
    public class CwClusterEnumerator : Interface.ICwClusterEnumerator
    {
        /// <summary>
        /// SDK class constructor
        /// </summary>
        private CwClusterEnumerator() : base() { }
    }
}
