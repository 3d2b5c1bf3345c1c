/*
 * Base for surfaces that can carry an end cap at index 0 and at index 1, each of type None, Disc,
 * Hemispheric or SemiElliptic. Derived classes supply the cap radius and cap plane by overriding
 * GetCapRadius and GetCapPlane. The base versions return -1 and false, so no cap surface is built
 * unless a derived class overrides them. From those values, GetCapAt builds a CmDisk or
 * CmEllipticCap and GetSignedDistanceToCap measures distance to a cap. GetBoundingBoxOfCaps merges
 * cap boxes into the cached _BoundingBox, which the Cap0 and Cap1 setters clear. Hemispheric caps
 * count for HasCapAt and IsSolid, but GetCapAt builds no surface for them.
 */
using System;
using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;

namespace SelviZa.CycloneModel.Geometry
{
	public abstract class CmCappableSurface : CmSurface
	{
		#region Properties

		// Setting a cap drops the cached bounding box, which holds the caps.
		public CapType Cap0 { get { return _Cap0; } set { _Cap0 = value; _BoundingBox = null; } }
		public CapType Cap1 { get { return _Cap1; } set { _Cap1 = value; _BoundingBox = null; } }
		/// <summary>
		/// Solid means both ends are capped, with any cap type other than None.
		/// </summary>
		public bool IsSolid { get { return (Cap0 != CapType.None && Cap1 != CapType.None); } }

		#endregion

		public enum CapType
		{
			None,
			Disc,
			Hemispheric,
			SemiElliptic
		};
		private CapType _Cap0;
		private CapType _Cap1;

		#region Constructors

		protected CmCappableSurface()
		{
			_Cap0 = CapType.None;
			_Cap1 = CapType.None;
		}


		protected CmCappableSurface(CmCappableSurface other) 
			: base(other)
		{
			_Cap0 = other._Cap0;
			_Cap1 = other._Cap1;
		}

		protected CmCappableSurface(Point3D origin, Quaternion rotation)
			: base(origin, rotation)
		{
			_Cap0 = CapType.None;
			_Cap1 = CapType.None;
		}


		/// <summary>
		/// Sets both caps directly and leaves the base surface at its parameterless constructor.
		/// </summary>
		protected CmCappableSurface(CapType cap0, CapType cap1)
		{
			_Cap0 = cap0;
			_Cap1 = cap1;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Gets the CapType at the given capIndex.
		/// </summary>
		/// <param name="capInd">The Index (0 or 1) of the Cap to get.</param>
		protected CapType GetCapTypeAt(int capInd)
		{
			if (!IsValidCapIndex(capInd))
				throw new ArgumentException();
			return (capInd == 0 ? _Cap0 : _Cap1);
		}

		/// <summary>
		/// Sets the CapType at the given capIndex.
		/// </summary>
		/// <param name="capInd">The Index (0 or 1) of the Cap to set.</param>
		/// <param name="capType">The CapType.</param>
		protected void SetCapTypeAt(int capInd, CapType capType)
		{
			if (!IsValidCapIndex(capInd))
				throw new ArgumentException();
			// Assigns through the properties so that the cached bounding box is cleared.
			if (capInd == 0)
				Cap0 = capType;
			else
				Cap1 = capType;
		}

		/// <summary>
		/// The default cap type is Disc.
		/// </summary>
		protected bool HasDefaultCapAt(int capInd)
		{
			return (GetCapTypeAt(capInd) ==  CapType.Disc);
		}

		
		protected virtual bool HasEllipticCapAt(int capInd)
		{
			return (GetCapTypeAt(capInd) ==  CapType.SemiElliptic);
		}

		protected virtual void SetEllipticCapAt(int capInd)
		{
			SetCapTypeAt(capInd, CapType.SemiElliptic);
		}

		protected virtual bool HasCapAt(int capInd)
		{
			if (!IsValidCapIndex(capInd))
				throw new ArgumentException();
			return (capInd == 0 ? _Cap0 != CapType.None : _Cap1 != CapType.None);
		}

		protected virtual CmSurface GetCapAt(int capInd)
		{
			if (!IsValidCapIndex(capInd))
				throw new ArgumentException();
			// A negative radius means the derived class has no cap geometry, so null is returned.
			double radius = GetCapRadius(capInd);

			if (radius < 0.0)
				return null;

			if (HasDefaultCapAt(capInd))
			{
				CmPlaneWBasis rPlane;
				if (!GetCapPlane(capInd, out rPlane))
					return null;
				var disk = new CmDisk(rPlane, 0.0, radius);
				return disk;
			}
			if (HasEllipticCapAt(capInd))
			{
				CmPlaneWBasis rPlane;
				if (!GetCapPlane(capInd, out rPlane))
					return null;
				var cap = new CmEllipticCap(rPlane, 0.0, radius);
				return cap;
			}
			return null;
		}

		protected virtual double GetCapRadius(int capInd)
		{
			return -1.0;
		}

		protected virtual bool GetCapPlane(int capInd, out CmPlaneWBasis rPlane)
		{
			rPlane = null;
			return false;
		}

		
		protected virtual bool GetSignedDistanceToCap(int capInd, ref Point3D  rPoint, out double rDistance, double distSqrCutoff)
		{
			// rDistance starts as 1.0, or as distSqrCutoff when that is larger, and keeps this
			// value on the invalid-index return.
			rDistance = 1.0;
			if (distSqrCutoff > 1.0)
				rDistance = distSqrCutoff;

			if (!IsValidCapIndex(capInd))
				return false;

			double radius = GetCapRadius(capInd);
			CmPlaneWBasis plane;
			if (radius > 0 && GetCapPlane(capInd, out plane)) 
			{
				if (HasEllipticCapAt(capInd))
				{
					var cap = new CmEllipticCap(plane, 0.0, radius);
					return cap.GetSignedDistanceToSurface(ref rPoint, out rDistance, distSqrCutoff);
				}

				// The flat-disk measure runs for any cap type except SemiElliptic, because the
				// type is not checked here. c is the signed height of the point along the plane
				// normal.
				Vector3D v = rPoint - plane.PlaneOrigin;

				double c = v.Dot(plane.Normal);

				// A point above the plane whose height alone exceeds the cutoff is rejected early,
				// with rDistance set to that height.
				if (c > 0.0 && c * c > distSqrCutoff)
				{
					rDistance = c;
					return false;
				}

				Vector3D w = v - c * plane.Normal;

				double m = w.Dot(w);
				// When the in-plane offset lies inside the disk, the signed height is the distance
				// and is negative below the plane.
				if (m < radius * radius)
				{
					rDistance = c;
					return true;
				}
	
				// Otherwise the distance is measured to the rim: radius 1, in-plane offset 4 and
				// height 4 give sqrt(3²+4²) = 5.
				double r = Math.Sqrt(m) - radius;
				rDistance = Math.Sqrt(r * r + c * c);
				return true;
			}
			
			// This fallback runs only when the radius is not positive or no plane was available;
			// with a negative radius GetCapAt returns null and the result is false.
			if (HasCapAt(capInd))
			{
				CmSurface pCap = GetCapAt(capInd);
				if (pCap != null)
				{
					return pCap.GetSignedDistanceToSurface(ref rPoint, out rDistance, distSqrCutoff);
				}
			}
			return false;
		}

		protected virtual bool GetBoundingBoxOfCaps(out CmBbox3d pBbox)
		{
			// The cached box is returned as the same object, not as a copy.
			if (_BoundingBox != null)
			{
				pBbox = _BoundingBox;
				return true;
			}

			bool bSuccess = false;
			pBbox = CmBbox3d.CreateEmptyBox();
			CmBbox3d tempBBox = CmBbox3d.CreateEmptyBox();
			for (int j = 0; j < 2; j++) //NO-SONAR 0 and 1 caps only
			{
                // Only SemiElliptic caps contribute here, so Disc caps add nothing to this box.
                if (!HasEllipticCapAt(j))
					continue;
                CmSurface pCap = GetCapAt(j);
				CmBbox3d capBox;
				if (pCap == null || !pCap.GetBoundingBox(out capBox))
					continue;
				pBbox = capBox;

				if (j == 0)
				{
					tempBBox = pBbox;
					bSuccess = true;
				}
				else 
				{
					// Merges cap 0's box (or the empty box, if cap 0 was skipped) into cap 1's
					// box.
					pBbox.Add(tempBBox);
					bSuccess = true;
				}
			}

			// The merged box is cached only when at least one cap supplied a box.
			if (bSuccess)
				_BoundingBox = pBbox;

			return bSuccess;
		}
		#endregion

		/// <summary>
		/// Caps exist only at index 0 and index 1; every public-facing cap method checks this
		/// first.
		/// </summary>
		private static bool IsValidCapIndex(int capInd)
		{
			return 0 <= capInd && capInd <= 1;
		}
	}
}
