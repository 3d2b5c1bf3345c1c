using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;

namespace SelviZa.CycloneModel.Geometry
{
    /// <summary>
    /// Box centred on Origin; Size holds its extents along local X (Depth), Y (Width) and Z
    /// (Height).
    /// </summary>
    public class CmRectangularBox : CmSurface
    {
        private Vector3D _Size;

        public Vector3D Size { get { return _Size; } }
        public double Depth { get { return _Size.X; } }
        public double Width { get { return _Size.Y; } }
        public double Height { get { return _Size.Z; } }

        /// <summary>
        /// The eight corners: 0-3 counter-clockwise around local -Z starting at (-X, -Y), 4-7
        /// above them, so 0 and 6 are opposite.
        /// </summary>
        public Point3D[] Corners
        {
            get
            {
                double[] sx = { -1, 1, 1, -1, -1, 1, 1, -1 };
                double[] sy = { -1, -1, 1, 1, -1, -1, 1, 1 };
                double[] sz = { -1, -1, -1, -1, 1, 1, 1, 1 };
                Vector3D x = 0.5 * Depth * XAxis, y = 0.5 * Width * YAxis, z = 0.5 * Height * ZAxis;
                Point3D[] corners = new Point3D[8];
                for (int i = 0; i < 8; i++)
                    corners[i] = Origin + sx[i] * x + sy[i] * y + sz[i] * z;
                return corners;
            }
        }

        public CmRectangularBox(CmRectangularBox other)
            : base(other)
        {
            _Size = other._Size;
        }

        public CmRectangularBox(Point3D center, Quaternion rotation, Vector3D size)
            : base(center, rotation)
        {
            _Size = size;
        }

        public override void TransformBy(CmTransform transform)
        {
            base.TransformBy(transform);
            _Size *= transform.Scale;
        }

        public override bool GetBoundingBox(out CmBbox3d pBox)
        {
            pBox = new CmBbox3d(8, Corners);
            return true;
        }

        /// <summary>
        /// The box is its own range box.
        /// </summary>
        public override bool GetRangeBox(out CmRectangularBox range)
        {
            range = new CmRectangularBox(this);
            return true;
        }
    }
}
