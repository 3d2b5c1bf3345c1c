/*
 * Abstract base for 3D curves. StartPoint and EndPoint read through the abstract GetStartPoint and
 * GetEndPoint, while subclasses supply evaluation by parameter through PointAt and EvalPoint, and
 * report whether the curve is closed.
 */
using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;

namespace SelviZa.CycloneModel.Geometry
{
    public abstract class CmCurve3d : CmGeometricObj
    {
        #region public properties
        public Point3D StartPoint
        {
            get { return GetStartPoint(); }
        }

        public Point3D EndPoint
        {
            get { return GetEndPoint(); }
        }

        public abstract bool IsClosed { get; }
        #endregion

        #region public methods
        public abstract Point3D PointAt(double u);
        #endregion

        #region protected methods
        /// <summary>
        /// Protected evaluation hook beside the public PointAt; what the parameter means is left to
        /// each subclass.
        /// </summary>
        protected abstract Point3D EvalPoint(double param);
        #endregion

        #region intlt
        public abstract Point3D GetStartPoint();
        public abstract Point3D GetEndPoint();
        #endregion

        #region constructors
        // for internal use
        protected CmCurve3d()
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        protected CmCurve3d(CmCurve3d other)
          : base(other)
        {
        }
        #endregion
    }
}
