using System.Collections.Generic;
using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;

namespace SelviZa.CycloneModel.Geometry
{
    /// <summary>
    /// Pipe tee: a run of radius Radius along local Z, centred on Origin and Height long, and a
    /// branch of radius BranchRadius from Origin along local X, BranchHeight long. Cap 0 closes
    /// the run, cap 1 the branch.
    /// </summary>
    public class CmTee : CmCappableSurface
    {
        private double _Radius;
        private double _BranchRadius;
        private double _Height;
        private double _BranchHeight;

        public double Radius { get { return _Radius; } }
        public double BranchRadius { get { return _BranchRadius; } }
        public double Height { get { return _Height; } }
        public double BranchHeight { get { return _BranchHeight; } }

        public CmTee(CmTee other)
            : base(other)
        {
            _Radius = other._Radius;
            _BranchRadius = other._BranchRadius;
            _Height = other._Height;
            _BranchHeight = other._BranchHeight;
        }

        public CmTee(Point3D origin, Quaternion rotation, double radius, double branchRadius, double height, double branchHeight)
            : base(origin, rotation)
        {
            _Radius = radius;
            _BranchRadius = branchRadius;
            _Height = height;
            _BranchHeight = branchHeight;
        }

        public override void TransformBy(CmTransform transform)
        {
            base.TransformBy(transform);
            double scale = transform.Scale;
            _Radius *= scale;
            _BranchRadius *= scale;
            _Height *= scale;
            _BranchHeight *= scale;
        }

        /// <summary>
        /// The run and the branch as two cylinders.
        /// </summary>
        public override IEnumerable<CmGeometricObj> Explode()
        {
            Vector3D halfRun = 0.5 * _Height * ZAxis;
            CmCylinder run = new CmCylinder(Origin - halfRun, Origin + halfRun, _Radius);
            run.Cap0 = run.Cap1 = Cap0;
            CmCylinder branch = new CmCylinder(Origin, Origin + _BranchHeight * XAxis, _BranchRadius);
            branch.Cap1 = Cap1;
            return new List<CmGeometricObj> { run, branch };
        }

        public override bool GetBoundingBox(out CmBbox3d pBox)
        {
            pBox = new CmBbox3d();
            foreach (CmGeometricObj part in Explode())
            {
                CmBbox3d partBox;
                if (part.GetBoundingBox(out partBox))
                    pBox.Add(partBox);
            }
            return true;
        }
    }
}
