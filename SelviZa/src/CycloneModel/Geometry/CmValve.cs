/*
 * Models a valve as two cones meeting at their tips on the valve axis, a stem cylinder running
 * sideways from that meeting point, and a hand-wheel torus near the stem's end. The constructor
 * derives the pose from three points, and every later point is placed from Origin, the local axes
 * and the stored lengths. Explode and the private Get* builders produce the same four parts.
 * GetSurface feeds those builders to GetBoundingBox, which caches their union. Caps 0 and 1 sit at
 * Bottom and Top, and the signed distance treats the body and the stem as capped cylinders.
 */
using System;
using System.Collections.Generic;
using SelviZa.CycloneModel.Core;
using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Geometry.Exchange;

namespace SelviZa.CycloneModel.Geometry
{
	public class CmValve : CmCappableSurface
	{
		#region Private data memberes
		/// <summary>
		/// Radius at the wide end of each cone; ValveRadius returns this same value.
		/// </summary>
		private double _ConeRadius;
		private double _ValveLength;
		private double _StemLength;
		private double _HandWheelRadius;
		private double _HandWheelOffset;
		private double _StemThickness;
		private double _HandWheelThickness;
		#endregion

		#region Public properties
		public double ConeRadius
		{
			get { return _ConeRadius; }
		}

		public double ValveLength
		{
			get { return _ValveLength; }
		}

		public double StemLength
		{
			get { return _StemLength; }
		}

		public double HandWheelRadius
		{
			get { return _HandWheelRadius; }
		}

		public double HandWheelOffset
		{
			get { return _HandWheelOffset; }
		}

		public double StemThickness
		{
			get { return _StemThickness; }
			set { _StemThickness = value; }
		}

		public double HandWheelThickness
		{
			get { return _HandWheelThickness; }
			set { _HandWheelThickness = value; }
		}
		#endregion

		public Point3D Bottom
		{
			// Bottom and Top lie ValveLength/2 either side of Origin, and Origin is the stem's
			// foot on the axis, so they match the constructor's start and end only when the stem
			// projects onto their midpoint.
			get { return Origin - ValveLength / 2.0 * ZAxis; }
		}

		public Point3D Top
		{
			get { return Origin + ValveLength / 2.0 * ZAxis; }
		}

		public Point3D StemPoint
		{
			get { return Origin + StemLength * YAxis; }
		}

		public Vector3D ValveAxis
		{
			get { return ZAxis; }
		}

		public Vector3D StemAxis
		{
			get { return YAxis; }
		}

		public double ValveRadius
		{
			get { return _ConeRadius; }
		}

		public double Height
		{
			get
			{
				// Always equal to ValveLength, recomputed from the two end points.
				double d = (Bottom - Top).Length;
				return d;
			}
		}

		/// <summary>
		/// Constructor for de-serialization
		/// </summary>
		public CmValve(CmValve other)
			: base(other)
		{
			_ConeRadius = other._ConeRadius;
			_ValveLength = other._ValveLength;
			_StemLength = other._StemLength;
			_HandWheelRadius = other._HandWheelRadius;
			_HandWheelOffset = other._HandWheelOffset;
			_StemThickness = other._StemThickness;
			_HandWheelThickness = other._HandWheelThickness;
		}

		public CmValve(Point3D start, Point3D end, Point3D stem, double radius, double stemLength,
			double handWheelRadius, double handWheelOffset)
		{
			// Requires start and end to differ and the stem point to lie off the start-end line;
			// otherwise a zero vector is normalised.
			Vector3D axis = (end - start).UnitVector();
			
			// Calculate origin and a (new) axis - first, a projection of the stem point
			// onto the line between start and end
			// Because we use stem point for calculation, the valve is not parallel
			// to global Z when exactly vertical, which has no prcatical consequences
			double t = (stem - start).Dot(axis);
			// Example: start (0,0,0), end (0,0,10) and stem (3,0,4) give t = 4 and origin (0,0,4);
			// the length stays 10, so Bottom lands at z = -1 and Top at z = 9.
			Point3D o = start + t * axis;
			// a vector from the new origin to the stem point
			Vector3D sp = (stem - o).UnitVector();
			// y axis computation
			Vector3D y = sp.Cross(axis);
			// Rotation and Origin fix the local axes that every property below reads.
			Rotation = new Quaternion(new Matrix3x3(y, sp, axis).Transpose());
			Origin = o;
			
			_ValveLength = (end - start).Length;
			_ConeRadius = radius;
			_StemLength = stemLength;
			_HandWheelRadius = handWheelRadius;
			_HandWheelOffset = handWheelOffset;
			// Both thicknesses default to a sixth of the wheel radius, so a radius of 0.3 gives
			// 0.05; the nine-argument constructor overwrites them.
			_HandWheelThickness = handWheelRadius / 6.0;
			_StemThickness = handWheelRadius / 6.0;
		}

		public CmValve(Point3D start, Point3D end, Point3D stem, double radius, double stemLength,
			double handWheelRadius, double handWheelOffset, double stemThickness, double handWheelThickness)
			:this(start, end, stem, radius, stemLength, handWheelRadius, handWheelOffset)
		{
			_StemThickness = stemThickness;
			_HandWheelThickness = handWheelThickness;
		}

		public override void TransformBy(CmTransform transform)
		{
			base.TransformBy (transform);
			// After the base transform, every stored length is multiplied by transform.Scale so
			// the dimensions follow a scaling transform.
			double s = transform.Scale;
			_ConeRadius *= s;
			_ValveLength *= s;
			_StemLength *= s;
			_HandWheelRadius *= s;
			_HandWheelOffset *= s;
			_StemThickness *= s;
			_HandWheelThickness *= s;
		}

		/// <summary>
		/// Yields the four parts lazily, in this order: bottom cone, top cone, stem, wheel. Each
		/// cone runs from radius 0 at Origin to ConeRadius at its end, and the valve's Cap0 and
		/// Cap1 are handed to the matching cone.
		/// </summary>
		public override IEnumerable<CmGeometricObj> Explode()
		{
			// Main pipe
			CmCone mainPass1 = new CmCone(Origin, Origin - 0.5 * ValveLength * ZAxis, 0, ConeRadius);
			mainPass1.Cap1 = Cap0;
			yield return mainPass1;
			
			CmCone mainPass2 = new CmCone(Origin, Origin + 0.5 * ValveLength * ZAxis, 0, ConeRadius);
			mainPass2.Cap1 = Cap1;
			yield return mainPass2;
			
			// Stem
			CmCylinder stem = new CmCylinder(Origin, Origin + StemLength*YAxis, StemThickness/2);
			yield return stem;
			
			// Wheel
			Quaternion rotation = new Quaternion(
				new Matrix3x3(ZAxis, XAxis, YAxis).Transpose());
			// The wheel centre sits StemLength - HandWheelOffset along the stem, so 2 - 0.5 gives
			// 1.5 from Origin; its tube radius is half of HandWheelThickness.
			CmTorus wheel = new CmTorus(Origin + (StemLength-HandWheelOffset)*YAxis,
				rotation, HandWheelThickness/2, HandWheelRadius, 0);
			yield return wheel;
		}
		
		protected override double GetCapRadius(int capInd)
		{
			return ValveRadius;
		}

		protected override bool GetCapPlane(int capInd, out CmPlaneWBasis rPlane)
		{
			Point3D point;
			Vector3D normal;

			// Cap 0 faces outward at Bottom with normal -ValveAxis, and cap 1 faces outward at
			// Top; any other index yields false and a null plane. XAxis fixes the in-plane
			// orientation of both.
			if(capInd == 0)
			{
				point = Bottom;
				normal = -ValveAxis;
			}
			else if(capInd == 1)
			{
				point = Top;
				normal = ValveAxis;
			}
			else
			{
				rPlane = null;
				return false;
			}
			rPlane = new CmPlaneWBasis();
			rPlane.Set(point, normal);
			rPlane.SetFirstOrt(XAxis);
			
			
			return true;
		}

		public override bool GetBoundingBox(out CmBbox3d pBbox)
		{
			// The cached box is returned as a copy, so callers cannot alter the cache.
			if (_BoundingBox != null)
			{
				pBbox = new CmBbox3d(_BoundingBox);
				return true;
			}

			// Otherwise the box is the union of the four part surfaces; if any part fails, the
			// method returns null and false and caches nothing.
			int surfCount = SurfaceCount();
			pBbox = new CmBbox3d();
			for (int i = 0; i < surfCount; i++)
			{
				CmSurface pSurf = GetSurface(i);
				CmBbox3d bbs;
				bool ok = pSurf.GetBoundingBox(out bbs);
				if (ok == false)
				{
					pBbox = null;
					return false;
				}
				pBbox.Add(bbs);
			}
			_BoundingBox = new CmBbox3d(pBbox);
			return true;
		}

		public override bool GetSignedDistanceToSurface(ref Point3D rPoint, out double rDistance, double distSqrCutoff)
		{
			// Starts at the larger of distSqrCutoff and 1, so a point outside the body's axial
			// range keeps a large value.
			rDistance = (distSqrCutoff > 1.0) ? distSqrCutoff : 1.0;
		
			// op is measured from Bottom; pProjection is its axial coordinate and normv its radial
			// part.
			Vector3D op = rPoint - (Origin - ZAxis * Height * 0.5);
		
			double pProjection = op.Dot(ZAxis);
			Vector3D normv = op - ZAxis * pProjection;
			
			// Within the body's length, the side distance treats the body as a cylinder of
			// ValveRadius. Example: with Height 10 and radius 1, a point 2 above Bottom and 0.5
			// off the axis gives -0.5, and since 0.5 < min(8, 2) the method returns at once.
			if(pProjection <= Height && pProjection >= 0)
			{
				rDistance = normv.Length - ValveRadius;
				if (rDistance < 0 && (-rDistance) < Math.Min(Height - pProjection, pProjection))
					return true;
			}

			double sdist = (distSqrCutoff > 1.0) ? distSqrCutoff : 1.0;
			
			double halfH = Height*0.5;
			// Distance to the nearer end. Outside the radius it is the distance to the rim circle.
			// Inside the radius it is the signed axial distance past the end plane, negative
			// inside. Elliptic caps are measured by their own surface instead.
			if (pProjection <= halfH && !HasEllipticCapAt(0)) //baseCap
			{
				if (normv.LengthSquared > ValveRadius * ValveRadius)    //if the projection is outside of cylinder
				{
					normv = normv.UnitVector();
					normv *= ValveRadius;
					sdist = (op - normv).Length;
				}
				else
					sdist = -pProjection;
			}
			else if (pProjection >= halfH && !HasEllipticCapAt(1))
			{
				if (normv.LengthSquared > ValveRadius * ValveRadius)    //if the projection is outside of cylinder
				{
					normv = normv.UnitVector();
					normv *= ValveRadius;
					sdist = (op - ZAxis * Height - normv).Length;
				}
				else
					sdist = pProjection - Height;
			}
			else
			{
				CmSurface pSurf = null;

				// Calculate distance to the cap
				if (pProjection <= halfH)
				{
					if (HasEllipticCapAt(0))
						pSurf = GetCapAt(0);
				}
				else
				{
					if (HasEllipticCapAt(1))
						pSurf = GetCapAt(1);
				}
				
				if (pSurf != null)
				{
					// for cutoff we can use lower radius value
					double cutoffSqr = Math.Min(rDistance * rDistance, distSqrCutoff);  //need this optimization because some vertical planes has elliptical caps too
					pSurf.GetSignedDistanceToSurface(ref rPoint, out sdist, cutoffSqr);
				}
			}
			
			
			// When both values are negative the point is inside, and the one closer to zero marks
			// the nearest wall. If rDistance is positive, the smaller of the two is kept.
			if (rDistance < 0 && sdist <= 0)
			{
				rDistance = Math.Max(rDistance, sdist);
				return true;
			}
			
			if (rDistance > 0) //if surface is not valid at all
				rDistance = Math.Min(rDistance, sdist);

			
			// Check stem cylinder
			op = rPoint - Origin;
		
			// The stem is tested the same way, measured from Origin along StemAxis, but as a
			// cylinder of the hand-wheel radius rather than of the stem thickness; a non-negative
			// result returns at once.
			pProjection = op.Dot(StemAxis);
			normv = op - StemAxis * pProjection;
			
			if(pProjection <= StemLength && pProjection >= 0)
			{
				rDistance = Math.Min(rDistance, (normv.Length - _HandWheelRadius));
				if (rDistance >= 0)	// if outside
					return true;
				else if (rDistance < 0 && -rDistance < Math.Min(StemLength - pProjection, pProjection))
					return true;
			}
			
			sdist = (distSqrCutoff > 1.0) ? distSqrCutoff : 1.0;
			
			halfH = StemLength*0.5;
			if (pProjection <= halfH) //baseCap
			{
				if (normv.LengthSquared > _HandWheelRadius * _HandWheelRadius)    //if the projection is outside of cylinder
				{
					normv = normv.UnitVector();
					normv *= _HandWheelRadius;
					sdist = (op - normv).Length;
				}
				else
					sdist = -pProjection;
			}
			else if (pProjection >= halfH)
			{
				if (normv.LengthSquared > _HandWheelRadius * _HandWheelRadius)    //if the projection is outside of cylinder
				{
					normv = normv.UnitVector();
					normv *= _HandWheelRadius;
					sdist = (op - StemAxis * StemLength - normv).Length;
				}
				else
					sdist = pProjection - StemLength;
			}
			
				  
			// Same combination as for the body; the method returns true on every path.
			if (rDistance < 0 && sdist <= 0)
				rDistance = Math.Max(rDistance, sdist);
			else if (rDistance > 0) //if surface is not valid at all
				rDistance = Math.Min(rDistance, sdist);			
			
			return true;
		}

		
		#region Private methods

		/// <summary>
		/// Bottom half of the body: a cone from radius 0 at Origin to ConeRadius at ValveLength/2
		/// along -ValveAxis, given a hemispheric end only when HasDefaultCapAt reports cap 0.
		/// </summary>
		private CmSurface GetInCone()
		{
			Vector3D sAxis = ValveAxis;

			Point3D pt = Origin;
			double length = ValveLength/2;
			
			CmCappableSurface.CapType baseCap = CapType.None;
			if (HasDefaultCapAt(0))
			{
				baseCap = CapType.Hemispheric;
			}
			return new CmCone(0, ConeRadius, length, pt, -sAxis, baseCap);
		}
		/// <summary>
		/// Mirror of GetInCone along +ValveAxis, checking cap 1.
		/// </summary>
		private CmSurface GetOutCone()
		{
			Vector3D sAxis = ValveAxis;

			Point3D pt = Origin;
			double length = ValveLength/2;
			
			CmCappableSurface.CapType baseCap = CapType.None;
			if (HasDefaultCapAt(1))
			{
				baseCap = CapType.Hemispheric;
			}
			return new CmCone(0, ConeRadius, length, pt, sAxis, baseCap);
		}

		private CmSurface GetStem()
		{
			Vector3D sAxis = StemAxis;

			Point3D pt = Origin;
			double length = StemLength;
			
			// The stem radius is half of StemThickness.
			return new CmCylinder(StemThickness/2, length, pt, sAxis, CapType.Hemispheric);

		}
		
		/// <summary>
		/// Places the torus with ValveAxis as U, StemAxis as Z and their cross product as V,
		/// centred as in Explode.
		/// </summary>
		private CmSurface GetWheel()
		{
			Vector3D sAxis = StemAxis; // for Z
			Vector3D u = ValveAxis; // for U
			Vector3D v = sAxis.Cross(u);

			Matrix3x3 matr = new Matrix3x3(u, v, sAxis).Transpose();
			Quaternion quat = new Quaternion(matr);

			Point3D pt = (Point3D)sAxis;
			Point3D origin = Origin + (StemLength-_HandWheelOffset) * pt;
			
			return new CmTorus(origin, quat, _HandWheelThickness/2, _HandWheelRadius, 0);
		}
		

		/// <summary>
		/// Indices 0 to 3 map to the two cones, the stem and the wheel; SurfaceCount must stay
		/// equal to the number of cases, and any other index throws ArgumentException.
		/// </summary>
		private CmSurface GetSurface(int ind)
		{

			CmSurface pRes = null;
			switch(ind)
			{
				case 0:  pRes = GetInCone();   break;
				case 1:  pRes = GetOutCone();   break;
				case 2:  pRes = GetStem();   break;
				case 3:  pRes = GetWheel();   break;
				default: throw (new ArgumentException());
			}
			return pRes;
		}

		private static int SurfaceCount()
		{
			return 4;
		}		
		#endregion Private methods
	}
}
