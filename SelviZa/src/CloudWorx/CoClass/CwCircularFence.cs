namespace SelviZa.CloudWorx.CoClass
{
    /// <summary>
    /// A circular fence.
    /// </summary> 
    public class CwCircularFence : Interface.ICwCircularFence
    {
        /// <summary>
        /// SDK class constructor
        /// </summary>
        private CwCircularFence() : base() { }
    }
}
