namespace SelviZa.CloudWorx.CoClass
{
    /// <summary>
    /// A 3D circular arc in space, based around start, mid and end points.
    /// </summary>
    public partial class CwArc3d : Interface.ICwArc3d
    {
        /// <summary>
        /// SDK class constructor
        /// </summary>
        private CwArc3d() : base() { }
    }
}
