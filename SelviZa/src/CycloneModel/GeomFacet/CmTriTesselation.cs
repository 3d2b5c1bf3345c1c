using System;
using System.Collections.Generic;

using SelviZa.CycloneModel.Core;
using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.GeomFacet
{
  public class CmTriTesselation : CmLineTesselation, ICmTriTesselation
  {
    public Vector3DFloat GetNormal(int index) { return _Normals[index]; }
    public IList<CmTriFace> Faces { get { return _Faces; } }
    public IList<CmTriStrip> TriStrips { get { return _TriStrips; } }

    public bool OneSided { get { return _OneSided; } set { _OneSided = value; } }

    /// <summary>
    /// Counts the loose faces plus every face made by the strips.
    /// </summary>
    public int FaceCount 
    { 
      get 
      { 
        int faceCount = _Faces.Count;
        foreach (CmTriStrip strip in _TriStrips)
        {
          faceCount += strip.FaceCount;
        }
        return faceCount;
      }
    }

    /// <summary>
    /// Loose faces come first, then strip faces; strip faces hold positions within their strip, not
    /// point indices.
    /// </summary>
    public IEnumerable<CmTriFace> GetFaces()
    {
      int faceCount = _Faces.Count;
      for (int i = 0; i < faceCount; ++i)
      {
        yield return _Faces[i];
      }

      foreach (CmTriStrip strip in _TriStrips)
      {
        foreach (CmTriFace face in strip.GetFaces())
        {
          yield return face;
        }
      }
    }

    public bool HasNormal { get { return _Normals != null; } }
    public bool HasColor { get { return _Colors != null; } }
    /// <summary>
    /// Returns blue when no colours are stored, which the second constructor only allows when
    /// per-point normals were given.
    /// </summary>
    public RGBA GetColor(int index) { return (HasColor) ? _Colors[index] : RGBA.Blue; }

    /// <summary>
    /// In theory, the number of points and the number of normals needs to be the same.
    /// </summary>
    public CmTriTesselation(IList<Point3D> points, IList<Vector3DFloat> normals)
      : base(points)
    {
      _Colors = null;
      // Unlike the other constructor, this one copies the normals without checking their count
      // against the points, and a null list throws.
      int length = normals.Count;
      _Normals = new Vector3DFloat[length];
      for (int i = 0; i < length; ++i)
      {
        _Normals[i] = normals[i];
      }

      _Faces = new List<CmTriFace>();
      _TriStrips = new List<CmTriStrip>();

      _OneSided = false;
    }

    public CmTriTesselation(Point3D origin, IList<Point3DFloat> points, IList<RGBA> colors, IList<Vector3DFloat> normals, RGBA singleColor) : base(origin, points)
    {
      _Colors = null;
      // Colours are kept only when there is exactly one per point; a list of any other length is
      // ignored.
      if ((colors != null) && (colors.Count == points.Count))
      {
        int colorCount = colors.Count;
        _Colors = new RGBA[colorCount];
        for (int i = 0; i < colorCount; ++i)
        {
          _Colors[i] = colors[i];
        }
      }

      _Normals = null;
      // Normals follow the same rule: a count that differs from the point count drops them all.
      if ((normals != null) && (normals.Count == points.Count))
      {
        int normLength = normals.Count;
        _Normals = new Vector3DFloat[normLength];
        for (int i = 0; i < normLength; ++i)
        {
          _Normals[i] = normals[i];
        }
      }
      
      // With neither colours nor normals, every point gets the single colour, so the face still
      // has something to draw with.
      if (_Normals == null && _Colors == null)
      {
        int length = points.Count;
        _Colors = new RGBA[length];
        for (int i = 0; i < length; ++i)
        {
          _Colors[i] = singleColor;
        }
      }

      _Faces = new List<CmTriFace>();
      _TriStrips = new List<CmTriStrip>();

      _OneSided = false;
    }

    public void AddFace(CmTriFace face)
    {
      _Faces.Add(face);
    }

    public void AddFace(int faceVertex1, int faceVertex2, int faceVertex3)
    {
      _Faces.Add(new CmTriFace(faceVertex1, faceVertex2, faceVertex3));
    }

    public void AddTriStrip(CmTriStrip strip)
    {
      _TriStrips.Add(strip);
    }

    #region HitTest

    /// <summary>
    /// If the pick cone intersects a face, use the hitpoint from that intersection,
    /// otherwise use the hitpoint from the overridden version.
    /// </summary>
    /// <returns>false in case of no hit</returns>
    public override bool HitTest(CmPickCone pickCone, out Point3D hitPoint)
    {
      hitPoint = new Point3D();

      Point3D pickOrigin = pickCone.PickOrigin;
      Vector3D pickRay = pickCone.PickRay;

      bool hasFirstHit = false;

      // first handle the face hits
      foreach (CmTriFace face in _Faces)
      {
        Point3D hitTestPoint;
        bool hit = HitTestTriangle(pickOrigin, pickRay, this[face.Vertex1],
          this[face.Vertex2], this[face.Vertex3], out hitTestPoint);

        if (hit)
        {
          if (!hasFirstHit)
          {
            hitPoint = hitTestPoint;
          }
          else  // take the nearest hit
          {
            // A negative projection onto the ray means the new point lies before the current one
            // along the ray direction, so it is nearer the pick origin. Distances are compared
            // along the ray, not as Euclidean distance.
            if ((hitTestPoint - hitPoint).Dot(pickRay) < 0.0)
            {
              hitPoint = hitTestPoint;
            }
          }

          hasFirstHit = true;
        }
      }

      // then handle the triangle strips
      foreach (CmTriStrip strip in TriStrips)
      {
        foreach (CmTriFace face in strip.GetFaces())
        {
          Point3D hitTestPoint;
          // Strip faces hold positions within the strip, so each one is mapped through the strip
          // to a point index before the lookup.
          bool hit = HitTestTriangle(pickOrigin, pickRay, this[strip[face.Vertex1]],
            this[strip[face.Vertex2]], this[strip[face.Vertex3]], out hitTestPoint);

          if (hit)
          {
            if (!hasFirstHit)
            {
              hitPoint = hitTestPoint;
            }
            else  // take the nearest hit
            {
              if ((hitTestPoint - hitPoint).Dot(pickRay) < 0.0)
              {
                hitPoint = hitTestPoint;
              }
            }

            hasFirstHit = true;
          }
        }
      }

      // The base test runs only when no triangle was hit; a face hit always wins over the base
      // result, even one further away.
      if (!hasFirstHit)
      {
        hasFirstHit = base.HitTest(pickCone, out hitPoint);
      }

      return hasFirstHit;
    }

    /// <summary>
    /// If the pick cone intersects a face, use the hitpoint from that intersection,
    /// otherwise use the hitpoint from the overridden version.
    /// </summary>
    /// <returns>false in case of no hit</returns>
    public override bool HitTest(CmPickCone pickCone, ref ICmHitInfo hit)
    {
      Point3D pickOrigin = pickCone.PickOrigin;
      Vector3D pickRay = pickCone.PickRay;

      // A hit already present in the passed info counts as the current nearest, so a face hit
      // replaces it only if it lies nearer along the ray.
      bool hasFirstHit = hit.HasHit;

      // first handle the face hits
      ICmHitInfo hitTestInfo;
      foreach (CmTriFace face in _Faces)
      {
        bool intersect = HitTestTriangle(pickOrigin, pickRay, this[face.Vertex1],
          this[face.Vertex2], this[face.Vertex3], out hitTestInfo);

        if (intersect)
        {
          if (!hasFirstHit)
          {
            hit = hitTestInfo;
          }
          else  // take the nearest hit
          {
            if ((hitTestInfo.PointOn - hit.PointOn).Dot(pickRay) < 0.0)
            {
              hit = hitTestInfo;
            }
          }

          hasFirstHit = true;
        }
      }

      // then handle the triangle strips
      foreach (CmTriStrip strip in TriStrips)
      {
        foreach (CmTriFace face in strip.GetFaces())
        {
          bool intersect = HitTestTriangle(pickOrigin, pickRay, this[strip[face.Vertex1]],
            this[strip[face.Vertex2]], this[strip[face.Vertex3]], out hitTestInfo);

          if (intersect)
          {
            if (!hasFirstHit)
            {
              hit = hitTestInfo;
            }
            else  // take the nearest hit
            {
              if ((hitTestInfo.PointOn - hit.PointOn).Dot(pickRay) < 0.0)
              {
                hit = hitTestInfo;
              }
            }

            hasFirstHit = true;
          }
        }
      }

      if (!hasFirstHit)
      {
        // The base test runs only when no face or strip was hit, so a face hit always takes
        // precedence over the base result.
        hasFirstHit = base.HitTest(pickCone, ref hit);
      }

      return hasFirstHit;
    }

    private static bool HitTestTriangle(Point3D origin, Vector3D dir,
      Point3D vertex1, Point3D vertex2, Point3D vertex3, out Point3D hitPoint)
    {
      hitPoint = new Point3D();

      // quick overview of this algorithm:
      //  for a triangle v1,v2,v3 and a ray from S in direction D, the hit point
      //  satisfies S + t*D = V1 + u*(V2-V1) + v*(V3-V1)
      //  where (u >= 0, v >= 0, u+v <= 1) means the hit
      //  point is within the triangle rather than on
      //  the triangle's defining plane.
      //  the variables are
      //  -t     : the distance along the ray dir to the hit point
      //  -u,v   : barycentric coordinates of the hit point

      Vector3D edge1 = vertex2 - vertex1;    // E1
      Vector3D edge2 = vertex3 - vertex1;    // E2
      Vector3D tvec = origin - vertex1;      // T

      Vector3D pvec = dir.Cross(edge2);      // P
      Vector3D qvec = tvec.Cross(edge1);     // Q

      // The determinant is near zero when the ray is parallel to the triangle's plane or the
      // triangle is degenerate; dividing by it would be meaningless.
      double diskr = pvec.Dot(edge1);        // determinent

      if (MathUtilities.EqualsWithinRelativeTolerance(diskr, 0.0))
      {
        return false;
      }

      // The u and v tests exit early so that t is only computed for rays that cross the triangle.
      double u = pvec.Dot(tvec) / diskr;
      if (u < 0.0)
        return false;

      double v = qvec.Dot(dir) / diskr;
      if (v < 0.0)
      {
        return false;
      }

      if (u + v > 1.0)
        return false;

      // t is not checked for sign, so a triangle behind the pick origin still counts as a hit,
      // giving a point with t < 0.
      double t = qvec.Dot(edge2) / diskr;

      hitPoint = origin + t * dir;

      return true;
    }

    private static bool HitTestTriangle(Point3D origin, Vector3D dir,
      Point3D vertex1, Point3D vertex2, Point3D vertex3, out ICmHitInfo hit)
    {
      hit = null;

      Vector3D edge1 = vertex2 - vertex1;    // E1
      Vector3D edge2 = vertex3 - vertex1;    // E2
      Vector3D tvec = origin - vertex1;      // T

      Vector3D pvec = dir.Cross(edge2);      // P
      Vector3D qvec = tvec.Cross(edge1);     // Q

      double diskr = pvec.Dot(edge1);        // determinent

      if (MathUtilities.EqualsWithinRelativeTolerance(diskr, 0.0))
      {
        return false;
      }

      double u = pvec.Dot(tvec) / diskr;
      if (u < 0.0)
        return false;

      double v = qvec.Dot(dir) / diskr;
      if (v < 0.0)
      {
        return false;
      }

      if (u + v > 1.0)
        return false;

      double t = qvec.Dot(edge2) / diskr;

      Point3D hitPoint = origin + t * dir;

      // The normal follows the winding v1, v2, v3 and is then turned towards the viewer, so it
      // always opposes the ray; e.g. with dir (0,0,-1) the result has z >= 0.
      Vector3D normal = (edge1.Cross(edge2)).UnitVector();

      if (normal.Dot(dir) > 0.0)
        normal = -normal;

      hit = new CmHitInfo(CmHitObjectType.PLANE,
        hitPoint, normal);

      return true;
    }

    #endregion

    private readonly Vector3DFloat[] _Normals;
    private readonly RGBA[] _Colors;

    private readonly List<CmTriFace> _Faces;
    private readonly List<CmTriStrip> _TriStrips;

    private bool _OneSided;
  }
}
