/*
 * Holds a full torus placed by the inherited pose and computes its axis-aligned box. The ring
 * circle is boxed in the local XY plane, then grown by the tube radius on all three axes.
 * TransformBy lets the base move and turn the pose, then scales both radii by the transform's
 * scale. The miter count is copied and kept as given; neither the box nor the transform reads it.
 */
using System;
using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;

namespace SelviZa.CycloneModel.Geometry
{
    /// <summary>
    /// Full torus around local Z through Origin: tube radius MinorRadius, ring radius
    /// MajorRadius.
    /// </summary>
    public class CmTorus : CmSurface
    {
        private double _MinorRadius;
        private double _MajorRadius;
        private readonly int _MiterCount;

        public double MinorRadius { get { return _MinorRadius; } }
        public double MajorRadius { get { return _MajorRadius; } }
        public int MiterCount { get { return _MiterCount; } }

        public CmTorus(CmTorus other)
            : base(other)
        {
            _MinorRadius = other._MinorRadius;
            _MajorRadius = other._MajorRadius;
            _MiterCount = other._MiterCount;
        }

        public CmTorus(Point3D origin, Quaternion rotation, double minorRadius, double majorRadius, int miterCount)
            : base(origin, rotation)
        {
            _MinorRadius = minorRadius;
            _MajorRadius = majorRadius;
            _MiterCount = miterCount;
        }

        public override void TransformBy(CmTransform transform)
        {
            base.TransformBy(transform);
            // The base call has already dropped the cached box, so the rescaled radii are picked
            // up the next time the box is built.
            _MinorRadius *= transform.Scale;
            _MajorRadius *= transform.Scale;
        }

        /// <summary>
        /// The ring circle's box, grown by the tube radius on every side.
        /// </summary>
        public override bool GetBoundingBox(out CmBbox3d pBox)
        {
            pBox = new CmBbox3d();
            AddCircle(pBox, Origin, _MajorRadius);
            // Abs keeps a negative tube radius, for example after a negative scale, growing the
            // box rather than shrinking it. With major 2, minor 0.5 and local Z equal to world Z,
            // the circle gives x and y in [-2, 2] and z at 0, and inflating gives [-2.5, 2.5] and
            // [-0.5, 0.5].
            pBox.Inflate(new Vector3D(Math.Abs(_MinorRadius)));
            return true;
        }
    }
}
