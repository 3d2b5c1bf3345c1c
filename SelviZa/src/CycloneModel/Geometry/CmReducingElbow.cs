using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;

namespace SelviZa.CycloneModel.Geometry
{
    /// <summary>
    /// Elbow whose pipe radius goes from MinorRadius at the start to MinorRadius2 at the end.
    /// </summary>
    public class CmReducingElbow : CmElbow
    {
        private double _MinorRadius2;

        public double MinorRadius2 { get { return _MinorRadius2; } }

        public CmReducingElbow(CmReducingElbow other)
            : base(other)
        {
            _MinorRadius2 = other._MinorRadius2;
        }

        public CmReducingElbow(Point3D origin, Quaternion rotation, double minorRadius, double minorRadius2,
                               double majorRadius, double endAngle, int miterCount)
            : base(origin, rotation, minorRadius, majorRadius, endAngle, miterCount)
        {
            _MinorRadius2 = minorRadius2;
        }

        public override void TransformBy(CmTransform transform)
        {
            base.TransformBy(transform);
            _MinorRadius2 *= transform.Scale;
        }

        /// <summary>
        /// The end cap takes the end radius.
        /// </summary>
        protected override double GetCapRadius(int capInd)
        {
            return capInd == 1 ? _MinorRadius2 : base.GetCapRadius(capInd);
        }
    }
}
