using System;
using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;

namespace SelviZa.CycloneModel.Geometry
{
    /// <summary>
    /// Surface over polar coordinates of its local XY plane: radii from _StartRadius to
    /// _EndRadius, angles from _StartAngle to _EndAngle.
    /// </summary>
    public abstract class CmPolarSurface : CmSurface
    {
        protected double _StartRadius;
        protected double _EndRadius;
        protected double _StartAngle;
        protected double _EndAngle = 2.0 * Math.PI;

        protected CmPolarSurface()
        {
        }

        protected CmPolarSurface(CmPolarSurface other)
            : base(other)
        {
            _StartRadius = other._StartRadius;
            _EndRadius = other._EndRadius;
            _StartAngle = other._StartAngle;
            _EndAngle = other._EndAngle;
        }

        public void SetRadiusRange(double startRadius, double endRadius)
        {
            _StartRadius = startRadius;
            _EndRadius = endRadius;
        }

        public void SetAngleRange(double startAngle, double endAngle)
        {
            _StartAngle = startAngle;
            _EndAngle = endAngle;
        }

        public override void TransformBy(CmTransform transform)
        {
            base.TransformBy(transform);
            _StartRadius *= transform.Scale;
            _EndRadius *= transform.Scale;
        }

        /// <summary>
        /// The box of the outer circle.
        /// </summary>
        public override bool GetBoundingBox(out CmBbox3d pBox)
        {
            pBox = new CmBbox3d();
            AddCircle(pBox, Origin, _EndRadius);
            return true;
        }

        /// <summary>
        /// The range box is the (axis-aligned) bounding box: a polar surface has no tesselation of
        /// its own, and CmTesselationSet builds its box tesselation from this range box.
        /// </summary>
        public override bool GetRangeBox(out CmRectangularBox range)
        {
            CmBbox3d box;
            bool found = GetBoundingBox(out box);
            range = found ? new CmRectangularBox(box.MinCorner + 0.5 * box.Size, new Quaternion(), box.Size) : null;
            return found;
        }
    }
}
