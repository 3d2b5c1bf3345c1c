using System;


namespace SelviZa.CloudWorx.CoClass
{
    /// <summary>
    /// Object providing access to a bitmap with depth information, received from a ScreenShot.
    /// </summary>
    public class CwBitmapWithDepth : Interface.ICwBitmapWithDepth
    {
        /// <summary>
        /// SDK class constructor
        /// </summary>
        private CwBitmapWithDepth() : base() { }
    }
}
