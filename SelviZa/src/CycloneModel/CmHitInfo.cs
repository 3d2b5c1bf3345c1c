/*
 * Holds the result of a hit query: the kind of object hit, a point on it, a reference point and a
 * unit direction. Every field is set only in a constructor and read back through getters, so an
 * instance does not change once built. HasHit and HasDirection are derived only from the hit type.
 */
using System.Reflection;
using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.GeomFacet;

namespace SelviZa.CycloneModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public sealed class CmHitInfo :
	ICmHitInfo
	{
		private CmHitObjectType _ObjectType;
		private Point3D         _PointOn;
	    private Point3D         _PointRef;
        private Vector3D        _Direction;

		public CmHitObjectType ObjectType { get { return _ObjectType; } }
		public Point3D    PointOn  { get { return _PointOn;  } }
		public Point3D    PointRef { get { return _PointRef; } }
		public Vector3D   Direction{ get { return _Direction;} }

		public bool HasHit       { get { return _ObjectType != CmHitObjectType.NONE;      } }
		/// <summary>
		/// This depends on the enum's declared order. Types at or above INTERSECT count as
		/// directional. Lower types report false even though Direction still returns a vector, such
		/// as the Z-axis placeholder.
		/// </summary>
		public bool HasDirection { get { return _ObjectType >= CmHitObjectType.INTERSECT; } }

		public CmHitInfo()
		{
			_ObjectType = CmHitObjectType.NONE;
			_PointOn    = _PointRef = Point3D.Origin;
			_Direction  = Vector3D.ZAxis;
		}

		public CmHitInfo(ICmHitInfo other)
		{
			_ObjectType = other.ObjectType;
			_PointOn    = other.PointOn;
			_PointRef   = other.PointRef;
			_Direction  = other.Direction;
		}

		public CmHitInfo(Point3D hitPoint)
		{
			_ObjectType = CmHitObjectType.POINT;
			_PointOn    = hitPoint;
			_PointRef   = _PointOn;
			_Direction  = Vector3D.ZAxis;
		}

		public CmHitInfo(CmHitObjectType sot, Point3D hitPoint, Vector3D dir)
		{
			_ObjectType = sot;
			_PointOn    = hitPoint;
			_PointRef   = hitPoint;
			// The direction is normalised here, so callers may pass it at any nonzero length.
			_Direction  = dir.UnitVector();
		}

        public CmHitInfo(CmHitObjectType sot, Point3D hitPoint, Point3D refPt, Vector3D dir)
        {
            _ObjectType = sot;
            _PointOn    = hitPoint;
            _PointRef   = refPt;
            _Direction  = dir.UnitVector();
        }
	}
}
