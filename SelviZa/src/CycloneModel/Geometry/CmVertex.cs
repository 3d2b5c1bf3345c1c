/*
 * Represents a single point as a degenerate curve. PointAt returns that point for any parameter,
 * while start, end and parametric evaluation throw NotSupportedException. The bounding box is
 * cached on first request and cleared whenever the point is transformed.
 */
using System;
using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;
using SelviZa.CycloneModel.Geometry.Exchange;

namespace SelviZa.CycloneModel.Geometry
{
	public class CmVertex : CmCurve3d
	{
		#region Private data members
		private Point3D _Vertex;
		#endregion

		#region Public properties
		public Point3D Vertex
		{
			get { return _Vertex; }
		}
		#endregion

		#region Constructors and destructors
		/// <summary>
		/// Constructor for de-serialization
		/// </summary>
		public CmVertex(CmVertex other) : base(other)
		{
			_Vertex = other._Vertex;
		}

		public CmVertex(Point3D point)
		{
			_Vertex = point;
		}
		#endregion

		public override bool IsClosed
		{
			get { return false; }
		}

		public override Point3D PointAt(double u)
		{
			return _Vertex;
		}

		protected override Point3D EvalPoint(double param)
		{
			throw (new NotSupportedException());
		}

		public override Point3D GetStartPoint()
		{
			throw (new NotSupportedException());
		}

		public override Point3D GetEndPoint()
		{
			throw (new NotSupportedException());
		}

		public override void TransformBy(CmTransform transform)
		{
			// Clearing the cache makes the next GetBoundingBox rebuild the box from the moved
			// point.
			_Vertex = transform*_Vertex;
			_BoundingBox = null;
		}
		
		public override bool  GetBoundingBox(out CmBbox3d pBox)
		{
			if (_BoundingBox != null)
			{
				// Returns a copy so callers cannot change the cached box.
				pBox = new CmBbox3d(_BoundingBox);
				return true;
			}

			pBox = new CmBbox3d();
			pBox.Add(_Vertex);
			_BoundingBox = new CmBbox3d(pBox);			
			return true;			
		}

		public override bool GetSignedDistanceToSurface(ref Point3D rPoint, out double rDistance, double distSqrCutoff)
		{
			double rDistSqr = (rPoint - _Vertex).LengthSquared;
			// Unsigned distance capped at the square root of the cutoff; a point 3 away with
			// cutoff 4 gives 2.
			rDistance = (rDistSqr < distSqrCutoff) ? Math.Sqrt(rDistSqr) : Math.Sqrt(distSqrCutoff);
			
			return true;
		}

		
	}
}
