/*
 * Keeps an ordered list of vertex indices that describe connected triangles, either as a strip or
 * as a fan around the first entry. GetFaces expands the list into triangles whose three numbers
 * are positions in the list rather than the stored indices, so callers map each one through the
 * indexer, as the tessellation hit test does. The static factories fill the list with consecutive
 * or stepped runs, interleaved pairs of rows, or a centre followed by a run.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SelviZa.CycloneModel.GeomFacet
{
  [Obfuscation(Exclude = true, ApplyToMembers = true)]
  public class CmTriStrip
  {
    /// <summary>
    /// Each vertex after the first two adds one triangle, so 5 vertices give 3 faces; with fewer
    /// than two vertices the value is negative and GetFaces yields nothing.
    /// </summary>
    public int FaceCount { get { return _StripVertices.Count - 2; } }
    public bool IsFan { get { return _IsFan; } }

    public int this[int index] { get { return _StripVertices[index]; } }

    public IEnumerable<CmTriFace> GetFaces()
    {
      int faceCount = FaceCount;
      for (int face = 0; face < faceCount; ++face)
      {
        if (IsFan)
          yield return new CmTriFace(0, face + 1, face + 2);
        else
        {
          // Even faces swap their first two positions so that neighbours cross their shared edge
          // in opposite directions and keep one winding: face 0 is (1,0,2) and face 1 is (1,2,3).
          if ((face & 1) != 0)
          {
            yield return new CmTriFace(face, face + 1, face + 2);
          }
          else
          {
            yield return new CmTriFace(face + 1, face, face + 2);
          }
        }
      }
    }

    public CmTriStrip(bool isFan, int capacity)
    {
      _IsFan = isFan;
      _StripVertices = new List<int>(capacity);
    }

    public CmTriStrip(bool isFan, ICollection<int> vertices)
    {
      _IsFan = isFan;
      _StripVertices = new List<int>(vertices.Count);
      foreach (int vertex in vertices)
        _StripVertices.Add(vertex);
    }

    public void AddVertex(int vertex)
    {
      _StripVertices.Add(vertex);
    }

    public static CmTriStrip CreateLineStrip(int start, int count)
    {
      CmTriStrip strip = new CmTriStrip(false, count);
      int end = start + count;
      for (int v = start; v < end; ++v)
        strip.AddVertex(v);

      return strip;
    }

    /// <summary>
    /// The sign of inc picks the loop direction: start 10, count 3, inc -2 gives end 4 and vertices
    /// 10, 8, 6; inc 0 gives an empty strip.
    /// </summary>
    public static CmTriStrip CreateLineStrip(int start, int count, int inc)
    {
      CmTriStrip strip = new CmTriStrip(false, count);
      int end = start + count * inc;
      if (inc > 0)
      {
        for (int v = start; v < end; v += inc)
          strip.AddVertex(v);
      }
      else
      {
        for (int v = start; v > end; v += inc)
          strip.AddVertex(v);
      }
      return strip;
    }

    /// <summary>
    /// Interleaves two rows that advance together, so start1 0, start2 5, count 2 gives 0, 5, 1, 6,
    /// which is two triangles across the band.
    /// </summary>
    public static CmTriStrip CreateDoubleLineStrip(int start1, int start2, int count)
    {
      CmTriStrip strip = new CmTriStrip(false, count * 2);
      int end = start1 + count;
      for (int v1 = start1, v2 = start2; v1 < end; ++v1, ++v2)
      {
        strip.AddVertex(v1);
        strip.AddVertex(v2);
      }
      return strip;
    }

    public static CmTriStrip CreateDoubleLineStrip(int start1, int start2, int count, int inc)
    {
      CmTriStrip strip = new CmTriStrip(false, count * 2);
      int end = start1 + count * inc;
      if (inc > 0)
      {
        for (int v1 = start1, v2 = start2; v1 < end; v1 += inc, v2 += inc)
        {
          strip.AddVertex(v1);
          strip.AddVertex(v2);
        }
      }
      else
      {
        for (int v1 = start1, v2 = start2; v1 > end; v1 += inc, v2 += inc)
        {
          strip.AddVertex(v1);
          strip.AddVertex(v2);
        }
      }
      return strip;
    }

    public static CmTriStrip CreateFanStrip(int center, int start, int count)
    {
      CmTriStrip strip = new CmTriStrip(true, count + 1);
      strip.AddVertex(center);
      int end = start + count;
      for (int v = start; v < end; ++v)
        strip.AddVertex(v);

      return strip;
    }

    public static CmTriStrip CreateFanStrip(int center, int start, int count, int inc)
    {
      CmTriStrip strip = new CmTriStrip(true, count + 1);
      strip.AddVertex(center);
      int end = start + count * inc;
      if (inc > 0)
      {
        for (int v = start; v < end; v += inc)
          strip.AddVertex(v);
      }
      else
      {
        for (int v = start; v > end; v += inc)
          strip.AddVertex(v);
      }
      return strip;
    }

    private readonly bool _IsFan;
    private readonly List<int> _StripVertices;
  }
}
