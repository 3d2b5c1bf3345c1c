using System;
using System.Collections.Generic;
using SelviZa.CycloneModel.Geometry;
using SelviZa.CycloneModel.Core;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.GeomFacet
{
	/// <summary>
	/// line or point.tesselation 
	/// </summary>
	public class CmLineTesselation : ICmLineTesselation
	{
		/// <summary>
		/// Not unique: the constructors seed it from the clock's ticks cut to int, so two
		/// tesselations built within one tick share an id until a caller assigns one.
		/// </summary>
		private int _EntityId;
		private double _ApproximationError;

		private readonly CmBbox3d _BBox;
		/// <summary>
		/// Segments, strips and points below all hold indices into this array, so each index must
		/// lie in 0..VertexCount-1 or lookups throw.
		/// </summary>
		private readonly Point3D[] _Vertices;
		private readonly List<int> _Points;

		private readonly List<CmLineSegment> _Segments;
		private readonly List<CmLineStrip> _LineStrips;

		/// <summary>facet geometry entity id</summary>
		public int EntityId { get { return _EntityId; } set { _EntityId = value; } }
		/// <summary>spatial approximation error [in pixels]</summary>
		public double ApproximationError { get { return _ApproximationError; } set { _ApproximationError = value; } }
		/// <summary>bounding box</summary>
		public CmBbox3d BBox { get { return _BBox; } }

		/// <summary>number of positions</summary>
		public int VertexCount { get { return _Vertices.Length; } }
		public Point3D GetVertex(int index) { return _Vertices[index]; }

		/// <summary>number of point indices</summary>
		public int PointCount { get { return _Points.Count; } }
		/// <summary>point indices</summary>
		public IEnumerable<int> GetPoints() { foreach (int pointIndex in _Points) yield return pointIndex; }
		/// <summary>
		/// Returns the live list, so callers can add point indices without going through AddPoint.
		/// </summary>
		public IList<int> Points { get { return _Points; } }
		/// <summary>position according to index [input: 0 to VertexCount-1]</summary>
		public Point3D this[int index] { get { return _Vertices[index]; } }

		/// <summary>line segments</summary>
		public IList<CmLineSegment> LineSegments { get { return _Segments; } }
		public IList<CmLineStrip> LineStrips { get { return _LineStrips; } }
		/// <summary>number of lines</summary>
		public int LineCount
		{
			get
			{
				// Each strip of n vertices adds n-1 lines, so 4 segments plus strips of 3 and 5
				// vertices give 4 + 2 + 4 = 10.
				int total = _Segments.Count;
				foreach (CmLineStrip strip in _LineStrips)
					total += strip.LineCount;
				return total;
			}
		}
		public IEnumerable<CmLineSegment> GetLines()
		{
			int lineCount = _Segments.Count;
			for (int segment = 0; segment < lineCount; segment++)
				yield return _Segments[segment];
			foreach (var strip in _LineStrips)
				foreach (CmLineSegment segment in strip.GetLines())
					yield return segment;
		}

		public CmLineTesselation(IList<Point3D> points)
		{
			// The tick count is cast to int, so only its low 32 bits are kept and the id may come
			// out negative.
			_EntityId = (int)DateTime.Now.Ticks;
			int points_count = points.Count;

			_Vertices = new Point3D[points_count];
			// Copies the positions so that later changes to the caller's list leave the vertices
			// and the bounding box unchanged.
			for (int i = 0; i < points_count; i++) _Vertices[i] = points[i];
			_BBox = new CmBbox3d(_Vertices.Length, _Vertices);

			_Points = new List<int>();
			_Segments = new List<CmLineSegment>();
			_LineStrips = new List<CmLineStrip>();
		}
		public CmLineTesselation(Point3D origin, IList<Point3DFloat> points)
		{
			_EntityId = (int)DateTime.Now.Ticks;
			int points_count = points.Count;

			_Vertices = new Point3D[points_count];
			// Float positions are stored relative to origin and widened to double here before the
			// offset is added, so large world coordinates keep their precision.
			for (int i = 0; i < points_count; i++) _Vertices[i] = origin + (Point3D)points[i];
			_BBox = new CmBbox3d(_Vertices.Length, _Vertices);

			_Points = new List<int>();
			_Segments = new List<CmLineSegment>();
			_LineStrips = new List<CmLineStrip>();
		}
		/// <summary>add a point. point is rendered as a dot</summary>
		public void AddPoint(int pointIndex) { _Points.Add(pointIndex); }
		/// <summary>add a line segment</summary>
		public void AddSegment(CmLineSegment segment) { _Segments.Add(segment); }
		/// <summary>add a line segment</summary>
		public void AddSegment(int lineVertex1, int lineVertex2) { _Segments.Add(new CmLineSegment(lineVertex1, lineVertex2)); }
		public void AddLineStrip(CmLineStrip strip) { _LineStrips.Add(strip); }
		public void AddLineStrip(ICollection<int> vertices) { _LineStrips.Add(new CmLineStrip(vertices)); }

		/// <summary>intersect tesselation with a pick cone</summary>
		/// <param name="pickCone">a pick cone</param>
		/// <param name="hitPoint">point of intersection</param>
		/// <returns>intersection is true or false</returns>
		public virtual bool HitTest(CmPickCone pickCone, out Point3D hitPoint)
		{
			// Lines and strips are tested before points, and every candidate is measured against
			// the best hit so far, so the order of tests never changes the result.
			hitPoint = new Point3D();
			Vector3D pickDir = pickCone.PickRay;

			bool foundPickCandidate = false;
			Point3D candidateHit;

			//check the normal lines
			foreach (CmLineSegment segment in _Segments)
			{
				if (HitTestLine(pickCone, this[segment.Vertex1], this[segment.Vertex2], out candidateHit))
				{
					if (!foundPickCandidate) hitPoint = candidateHit;
					else if ((candidateHit - hitPoint).Dot(pickDir) < 0) hitPoint = candidateHit;
					foundPickCandidate = true;
				}
			}
			//check the linestrips
			foreach (CmLineStrip stripItem in _LineStrips)
			{
				foreach (CmLineSegment segment in stripItem.GetLines())
				{
					if (HitTestLine(pickCone, this[segment.Vertex1], this[segment.Vertex2], out candidateHit))
					{
						if (!foundPickCandidate) hitPoint = candidateHit;
						else if ((candidateHit - hitPoint).Dot(pickDir) < 0) hitPoint = candidateHit;
						foundPickCandidate = true;
					}
				}
			}

			//check all points
			foreach (int index in _Points)
			{
				Point3D vertex = GetVertex(index);
				if (pickCone.Contains(vertex))
				{
					if (!foundPickCandidate) hitPoint = vertex;
					else if ((vertex - hitPoint).Dot(pickDir) < 0) hitPoint = vertex;
					foundPickCandidate = true;
				}
			}
			return foundPickCandidate;
		}
		/// <summary>intersect tesselation with a pick cone</summary>
		/// <param name="pickCone">a pick cone</param>
		/// <param name="hit">point of intersection</param>
		/// <returns>intersection is true or false</returns>
		public virtual bool HitTest(CmPickCone pickCone, ref ICmHitInfo hit)
		{
			Vector3D pickDir = pickCone.PickRay;
			// Starts from any hit the caller already holds, so one hit info can be carried across
			// several tesselations and only a nearer candidate replaces it.
			bool foundPickCandidate = hit.HasHit;
			ICmHitInfo candidateHit;

			//check the normal lines
			foreach (CmLineSegment segment in _Segments)
			{
				if (HitTestLine(pickCone, this[segment.Vertex1], this[segment.Vertex2], out candidateHit))
				{
					if (!foundPickCandidate || (candidateHit.PointOn - hit.PointOn).Dot(pickDir) < 0) hit = candidateHit;
					foundPickCandidate = true;
				}
			}
			//check the linestrips
			foreach (CmLineStrip stripItem in _LineStrips)
			{
				foreach (CmLineSegment segment in stripItem.GetLines())
				{
					if (HitTestLine(pickCone, this[segment.Vertex1], this[segment.Vertex2], out candidateHit))
					{
						if (!foundPickCandidate || (candidateHit.PointOn - hit.PointOn).Dot(pickDir) < 0) hit = candidateHit;
						foundPickCandidate = true;
					}
				}
			}

			//check all points
			foreach (int index in _Points)
			{
				Point3D vertex = GetVertex(index);
				if (pickCone.Contains(vertex))
				{
					// A point hit carries only its position, whereas a line hit also records the
					// EDGE type and the line direction.
					if (!foundPickCandidate || (vertex - hit.PointOn).Dot(pickDir) < 0) hit = new CmHitInfo(vertex);
					foundPickCandidate = true;
				}
			}
			return foundPickCandidate;
		}

		/// <summary>
		/// intersect a line segment with a pick cone
		/// </summary>
		/// <param name="pickCone">a pick cone</param>
		/// <param name="vertex1">first vertex coordinate</param>
		/// <param name="vertex2">second vertex coordinate</param>
		/// <param name="hitPoint">point of intersection</param>
		/// <returns>intersection is true or false</returns>
		private static bool HitTestLine(CmPickCone pickCone, Point3D vertex1, Point3D vertex2, out Point3D hitPoint)
		{
			hitPoint = new Point3D();
			// A zero-length segment has no direction to build a line from, so it is skipped; such
			// a vertex is hit only when it is listed as a point.
			if (vertex1 == vertex2) return false; //no lines, only points

			//segment line
			CmLine3d line = new CmLine3d(vertex1, vertex2);
			return Intersect(pickCone, line, out hitPoint);
		}
		/// <summary>
		/// intersect a line segment with a pick cone
		/// </summary>
		/// <param name="pickCone">a pick cone</param>
		/// <param name="vertex1">first vertex coordinate</param>
		/// <param name="vertex2">second vertex coordinate</param>
		/// <param name="hit">point of intersection</param>
		/// <returns>intersection is true or false</returns>
		private static bool HitTestLine(CmPickCone pickCone, Point3D vertex1, Point3D vertex2, out ICmHitInfo hit)
		{
			hit = null;
			if (vertex1 == vertex2) return false; //no lines, only points

			//segment line
			CmLine3d line = new CmLine3d(vertex1, vertex2);
			Point3D hitPoint;
			if (!Intersect(pickCone, line, out hitPoint)) return false;
			hit = new CmHitInfo(CmHitObjectType.EDGE, hitPoint, line.Direction);
			return true;
		}
		/// <summary>
		/// intersect a line with a pick cone
		/// </summary>
		/// <param name="cone">a pick cone</param>
		/// <param name="line">line</param>
		/// <param name="pt">point of intersection</param>
		/// <returns>intersection is true or false</returns>
		private static bool Intersect(CmPickCone cone, CmLine3d line, out Point3D pt)
		{
			if (cone.IsCone) //cone
			{
				pt = new Point3D();

				Point3D p1 = line.StartPoint;
				Vector3D distance = line.EndPoint - line.StartPoint;
				Vector3D r = distance.UnitVector();                     //direction of line
				Vector3D d = -1 * cone.PickRay;                  //direction cone
				Point3D O = cone.PickOrigin;							//pick point
				double cosAlf = cone.CosineAlf;

				bool hit1 = cone.Contains(line.StartPoint);                //point within the cone
				bool hit2 = cone.Contains(line.EndPoint);                  //point within the cone

				if (hit1 && hit2)
				{
					// When both ends lie inside the cone the whole segment is inside, so the
					// midpoint is reported without solving the quadric.
					pt = (line.StartPoint + line.EndPoint) / 2.0;
					return true;
				}

				Vector3D p1_O = p1 - O;
				double length = line.StartPoint.DistanceTo(line.EndPoint);

				// A = d·dᵀ − cos²α·I, so that (X−O)ᵀA(X−O) = 0 describes the cone surface around
				// the axis d.
				Matrix3x3 A = new Matrix3x3(d.X * d, d.Y * d, d.Z * d);
				double cosAlf2 = cosAlf * cosAlf;
				A -= new Matrix3x3(new Vector3D(cosAlf2, 0, 0), new Vector3D(0, cosAlf2, 0), new Vector3D(0, 0, cosAlf2));

				// Putting X = p1 + t·r into the cone equation gives n·t² + 2m·t + p = 0, solved
				// below for t.
				double m = r.Dot(A * p1_O);
				double n = r.Dot(A * r);
				double p = p1_O.Dot(A * p1_O);

				// -1 marks "no root", and it fails the 0..length range test below; n == 0 or a
				// negative discriminant leaves both roots unset.
				double root1 = -1;
				double root2 = -1;
				if (n != 0)
				{
					double det = m * m - p * n;
					// A discriminant within relative tolerance of zero is treated as a tangent,
					// giving the single root -m/n.
					if (MathUtilities.EqualsWithinRelativeTolerance(det, 0.0, 1e-06))
					{
						root1 = root2 = -m / n;
					}
					else if (det > 0)
					{
						root1 = (-1 * m + Math.Sqrt(det)) / n;
						root2 = (-1 * m - Math.Sqrt(det)) / n;
					}
				}

				// A root counts only when it lies within the segment, 0 <= t <= length, and on the
				// front half of the cone; root1 is
				// tried before root2, so the first root in range is returned.
				if (root1 >= 0 && root1 <= length && ((p1 + root1 * r) - O).Dot(d) <= 0)
				{
					pt = p1 + root1 * r;
					return true;
				}
				if (root2 >= 0 && root2 <= length && ((p1 + root2 * r) - O).Dot(d) <= 0)
				{
					pt = p1 + root2 * r;
					return true;
				}
				return false; //pick in front of the cone, not behind
			}

			//rectangular pyramid
			Point3D P1 = cone.PickOrigin + (cone.PickOrigin - line.StartPoint);
			Vector3D v = cone.PickOrigin - line.StartPoint;
			Point3D p3 = P1 - v.Dot(cone.PickRay) * cone.PickRay;

			Point3D P0 = cone.PickOrigin + (cone.PickOrigin - line.EndPoint);
			v = cone.PickOrigin - line.EndPoint;
			Point3D p2 = P0 - v.Dot(cone.PickRay) * cone.PickRay;

			v = line.StartPoint - line.EndPoint;
			v = v.UnitVector();

			double cosX = v.Dot(cone.PickRay);
			// sinX is 0 for a line parallel to the pick ray, and the division below then gives
			// infinite or NaN coordinates.
			double sinX = Math.Sqrt(1 - cosX * cosX);

			v = p2 - p3;
			Vector3D direction = v.UnitVector();
			v = line.EndPoint - line.StartPoint;
			Vector3D lineDirection = v.UnitVector();
			double maxLength = p3.DistanceTo(p2);

			Point3D sphereOrigin = cone.PickOrigin;
			Vector3D PO = p3 - sphereOrigin;

			double a = direction.Dot(PO) * direction.Dot(PO) - direction.LengthSquared * (PO.LengthSquared - cone.RadiusSquared);
			pt = new Point3D();
			// A non-positive discriminant means the projected line misses the pick circle or only
			// touches it, and a tangent contact is not counted as a hit.
			if (a <= 0) return false;     //no hit with lines

			//calculate both hits with plane
			double l1 = (-1 * direction.Dot(PO) + Math.Sqrt(a));
			double l2 = (-1 * direction.Dot(PO) - Math.Sqrt(a));

			l1 /= direction.LengthSquared;
			l2 /= direction.LengthSquared;
			if (l1 >= 0 && l1 <= maxLength)
			{
				// Divides by sinX to turn the parameter along the projected segment back into a
				// distance along the original line.
				pt = line.StartPoint + l1 * lineDirection / sinX;
				return true;
			}
			else if (l2 >= 0 && l2 <= maxLength)
			{
				pt = line.StartPoint + l2 * lineDirection / sinX;
				return true;
			}
			return false;
		}


		//------------------------------------------------------------------------------------------
		// test routines for screen space
		//------------------------------------------------------------------------------------------

		/// <summary>intersect line with within rectangle</summary>
		public bool Within(CmCamera camera, double sx1, double sy1, double sx2, double sy2)
		{
			// All vertices are tested, including ones no segment uses, and a tesselation with no
			// vertices counts as within.
			foreach (Point3D vertex in _Vertices)
			{
				Point2D screen = camera.WorldToScreen(vertex);   //check if full line is in the rectangle
				if (screen.X > sx2 || screen.X < sx1) return false; //early out
				if (screen.Y > sy2 || screen.Y < sy1) return false; //early out
			}
			return true;
		}
		/// <summary>intersection line with rectangle</summary>
		public bool Crossing(CmCamera camera, double sx1, double sy1, double sx2, double sy2)
		{
			// The rectangle is expected as sx1 <= sx2 and sy1 <= sy2; a swapped pair makes every
			// test fail.
			foreach (CmLineSegment segment in _Segments)
			{
				Point2D start = camera.WorldToScreen(GetVertex(segment.Vertex1));
				Point2D end = camera.WorldToScreen(GetVertex(segment.Vertex2));
				if (TestCrossing(sx1, sy1, sx2, sy2, start, end)) return true; //early out
			}
			foreach (CmLineStrip strip in _LineStrips)
			{
				foreach (CmLineSegment segment in strip.GetLines())
				{
					Point2D start = camera.WorldToScreen(GetVertex(segment.Vertex1));
					Point2D end = camera.WorldToScreen(GetVertex(segment.Vertex2));
					if (TestCrossing(sx1, sy1, sx2, sy2, start, end)) return true; //early out
				}
			}
			return false;
		}

		private const int LEFT = 1;
		private const int RIGHT = 2;
		private const int BOTTOM = 4;
		private const int TOP = 8;

		/// <summary>
		/// Cohen–Sutherland outcode: 0 means inside; LEFT/RIGHT and BOTTOM/TOP each take at most
		/// one bit.
		/// </summary>
		private static int Cohen_encode(double XMIN, double YMIN, double XMAX, double YMAX, double x, double y)
		{
			int cd = 0;
			if (x < XMIN) cd |= LEFT; else if (x > XMAX) cd |= RIGHT;
			if (y < YMIN) cd |= BOTTOM; else if (y > YMAX) cd |= TOP;
			return cd;
		}
		private static bool TestCrossing(double XMIN, double YMIN, double XMAX, double YMAX, 
																		double x1, double y1, double x2, double y2)
		{
			//when one of the points is out of the limits, the line crosses, othrwise, the line is completely outside
			for (int cd1 = Cohen_encode(XMIN, YMIN, XMAX, YMAX, x1, y1), cd2 = Cohen_encode(XMIN, YMIN, XMAX, YMAX, x2, y2);
						cd1 != 0 && cd2 != 0;
						cd1 = Cohen_encode(XMIN, YMIN, XMAX, YMAX, x1, y1))
			{
				if ((cd1 & cd2) != 0) return false;    // same side on viewport clipping plane -> no solution -> NOT IN

				//one point is inside -> check if left & right or top & bottom -> in -> recalc one point -> next check
				int cd_or = cd1 | cd2;
				// 12 is TOP|BOTTOM and 3 is LEFT|RIGHT; with neither end inside and no shared
				// side, the segment spans the whole rectangle on that axis and so crosses it.
				if (cd_or == 12 || cd_or == 3) return true;     // crossing  -> in

				//determin the clipping coordinate (pv) and parameter (py) & recalc the point
				int cd = cd1;
				double px, py;
				if ((cd & LEFT) != 0) { px = XMIN; py = y1 + (y2 - y1) * (px - x1) / (x2 - x1); }
				else if ((cd & RIGHT) != 0) { px = XMAX; py = y1 + (y2 - y1) * (px - x1) / (x2 - x1); }
				else if ((cd & BOTTOM) != 0) { py = YMIN; px = x1 + (x2 - x1) * (py - y1) / (y2 - y1); }
				else /*	(cd & TOP)	!=	0)*/{ py = YMAX; px = x1 + (x2 - x1) * (py - y1) / (y2 - y1); }
				// Only point 1 is clipped to the boundary; its code is recomputed each pass, and
				// the loop stops once either end is inside, which counts as a crossing.
				x1 = px; y1 = py;       //recalc point1
			}
			return true;
		}
		private static bool TestCrossing(double XMIN, double YMIN, double XMAX, double YMAX, Point2D sp1, Point2D sp2)
		{
			return TestCrossing(XMIN, YMIN, XMAX, YMAX, sp1.X, sp1.Y, sp2.X, sp2.Y);
		}
	}
}
