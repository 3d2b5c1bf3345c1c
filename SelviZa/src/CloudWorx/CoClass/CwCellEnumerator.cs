namespace SelviZa.CloudWorx.CoClass
{
    /// <summary>
    /// Class for ICwCellEnumerator, created only by the SDK.
    /// </summary>
    public class CwCellEnumerator : Interface.ICwCellEnumerator
    {
        /// <summary>
        /// SDK class constructor
        /// </summary>
        private CwCellEnumerator() : base() { }
    }
}
