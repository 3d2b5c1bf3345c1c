/*
 * Wraps a copied planar outline with a height and places it using this surface's own origin and
 * rotation, which are taken from the outline at construction. World vertices come from the surface
 * pose, while the outline keeps only the 2-D shape. TransformBy therefore moves the pose through
 * the base class and passes just the scale to the outline.
 */
using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;

namespace SelviZa.CycloneModel.Geometry
{
    /// <summary>
    /// A planar outline swept Height along its local Z. Direction is the sweep direction in the
    /// local frame as read from the file (Z by default).
    /// </summary>
    public class CmPlanarPolylineExtrusion : CmSurface
    {
        private readonly CmPlanarPatch _Profile;
        private double _Height;
        private readonly Vector3D _Direction;

        public double Height { get { return _Height; } }
        public Vector3D Direction { get { return _Direction; } }
        public int VertexCount { get { return _Profile.VertexCount; } }
        public Point2D[] Point2DList { get { return _Profile.Point2DList; } }

        /// <summary>
        /// Vertex of the base outline in world coordinates.
        /// </summary>
        public Point3D Vertex(int index)
        {
            return Origin + Rotation * new Vector3D(_Profile[index].X, _Profile[index].Y, 0.0);
        }

        public CmPlanarPolylineExtrusion(CmPlanarPolylineExtrusion other)
            : base(other)
        {
            _Profile = new CmPlanarPatch(other._Profile);
            _Height = other._Height;
            _Direction = other._Direction;
        }

        public CmPlanarPolylineExtrusion(CmPlanarPatch profile, double height, Vector3D direction)
            : base(profile.Origin, new Quaternion(profile.Rotation))
        {
            // The profile is copied, so later changes to the caller's patch do not affect the
            // extrusion.
            _Profile = new CmPlanarPatch(profile);
            _Height = height;
            _Direction = direction;
        }

        public override void TransformBy(CmTransform transform)
        {
            base.TransformBy(transform);
            _Profile.TransformBy(new CmTransform(transform.Scale));
            // Height scales by the same factor as the outline, which keeps the proportions of the
            // solid.
            _Height *= transform.Scale;
        }

        public override bool GetBoundingBox(out CmBbox3d pBox)
        {
            pBox = new CmBbox3d();
            // The box holds every base vertex and its copy raised Height along local Z, which
            // covers both end outlines.
            Vector3D rise = _Height * ZAxis;
            for (int i = 0; i < VertexCount; i++)
            {
                pBox.Add(Vertex(i));
                pBox.Add(Vertex(i) + rise);
            }
            return true;
        }
    }
}
