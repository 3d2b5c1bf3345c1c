using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;

namespace SelviZa.CycloneModel.Geometry
{
    /// <summary>
    /// Pipe reducer: a circle of Radius1 around Origin and one of Radius2 around Top, both in
    /// planes normal to local Z. Top may lie off the axis (eccentric reducer); Height is its
    /// distance along Z.
    /// </summary>
    public class CmReducer : CmCappableSurface
    {
        private Point3D _Top;
        private double _Radius1;
        private double _Radius2;

        public Point3D Top { get { return _Top; } }
        public double Radius1 { get { return _Radius1; } }
        public double Radius2 { get { return _Radius2; } }
        public double Height { get { return (_Top - Origin).Dot(ZAxis); } }

        public CmReducer(CmReducer other)
            : base(other)
        {
            _Top = other._Top;
            _Radius1 = other._Radius1;
            _Radius2 = other._Radius2;
        }

        public CmReducer(Point3D center, Point3D apex, Vector3D normal, double radius1, double radius2)
        {
            Vector3D zAxis = normal.UnitVector();
            Vector3D xAxis = zAxis.PerpendicularVectorAligned();
            Vector3D yAxis = zAxis.Cross(xAxis);

            Origin = center;
            Rotation = new Quaternion(new Matrix3x3(xAxis, yAxis, zAxis).Transpose());
            _Top = apex;
            _Radius1 = radius1;
            _Radius2 = radius2;
        }

        public override void TransformBy(CmTransform transform)
        {
            base.TransformBy(transform);
            _Top = transform * _Top;
            _Radius1 *= transform.Scale;
            _Radius2 *= transform.Scale;
        }

        protected override double GetCapRadius(int capInd)
        {
            return capInd == 0 ? _Radius1 : (capInd == 1 ? _Radius2 : -1.0);
        }

        /// <summary>
        /// Cap normals point outward: -Z at Origin, +Z at Top.
        /// </summary>
        protected override bool GetCapPlane(int capInd, out CmPlaneWBasis rPlane)
        {
            rPlane = null;
            if (capInd != 0 && capInd != 1)
                return false;
            rPlane = new CmPlaneWBasis();
            rPlane.Set(capInd == 0 ? Origin : _Top, capInd == 0 ? -ZAxis : ZAxis);
            rPlane.SetFirstOrt(XAxis);
            return true;
        }

        public override bool GetBoundingBox(out CmBbox3d pBox)
        {
            pBox = new CmBbox3d();
            AddCircle(pBox, Origin, _Radius1);
            AddCircle(pBox, _Top, _Radius2);
            return true;
        }
    }
}
