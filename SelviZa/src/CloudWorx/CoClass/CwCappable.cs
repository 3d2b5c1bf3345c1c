namespace SelviZa.CloudWorx.CoClass
{
    /// <summary>
    /// A cappable is a ScanEntity or a vector. For cappable vectors the only other valid property is color.
    /// ScanEntities are uncolored, and may be capped or not.
    /// </summary>
    public class CwCappable : Interface.ICwCappable
    {
        /// <summary>
        /// SDK class constructor
        /// </summary>
        private CwCappable() : base() { }
    }
}
