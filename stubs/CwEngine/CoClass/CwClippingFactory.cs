// Stand-in for the point-cloud engine's clipping factory (COM coclass CwClippingFactory): the
// other half of 004's CoClass/CwClippingFactory.cs.
using System;
using SelviZa.CloudWorx.Interface;

namespace SelviZa.CloudWorx.CoClass
{
    public partial class CwClippingFactory
    {
        /// <summary>A rectangular fence in the camera's pixels (ICwFence has no members to read
        /// them back; the engine clips by CwApi_ClipFence).</summary>
        public ICwFence CreateRectangle(ICwViewCamera camera, int x0, int y0, int x1, int y1)
        {
            if (camera == null)
                throw new ArgumentNullException(nameof(camera));
            if (x0 == x1 || y0 == y1)
                throw new ArgumentException("Empty rectangle.");
            return CwSession.New<CwFence>();
        }
    }
}
