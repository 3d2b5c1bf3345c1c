using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.Core
{
    /// <summary>
    /// A view: the transform from world coordinates to screen coordinates (X, Y), perspective
    /// divide included.
    /// </summary>
    public class CmCamera
    {
        private readonly CmTransform _WorldToScreen;

        public CmCamera(CmTransform worldToScreen)
        {
            _WorldToScreen = new CmTransform(worldToScreen);
        }

        public Point2D WorldToScreen(Point3D point)
        {
            Point3D screen = _WorldToScreen.Transform(point);
            return new Point2D(screen.X, screen.Y);
        }
    }
}
