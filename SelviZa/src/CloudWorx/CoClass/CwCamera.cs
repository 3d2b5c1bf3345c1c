namespace SelviZa.CloudWorx.CoClass
{
    /// <summary>
    /// A perspective 3D camera.
    /// </summary>
    public class CwCamera : Interface.ICwCamera
    {
        /// <summary>
        /// SDK class constructor
        /// </summary>
        private CwCamera() : base() { }
    }
}
