/*
 * Represents a 3D line as its two endpoints, shifted by +Offset, and emits them twice: once in a
 * triangle tesselation holding only segment 0–1, and once in a line tesselation with the same
 * segment. Both have zero approximation error. Prepare must run first because both methods pass
 * its _Vertexs and _Normals lists.
 */
using System.Collections.Generic;
using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.GeomFacet {

  internal class CmFacetLine3d {

    private readonly CmLine3d Element = null;
    private readonly Vector3D Offset;
    private List<Point3D> _Vertexs = null;
    private List<Vector3DFloat> _Normals = null;

    private readonly CmTesselationSet _Tesselations = null;
    public CmTesselationSet Tesselations { get { return _Tesselations; } }

    /// <summary>
    /// Constructor of CmFacetLine3d.
    /// </summary>
    public CmFacetLine3d( CmLine3d entity, Vector3D offset ) {
      Element = entity;
      Offset = offset;

      _Tesselations = new CmTesselationSet();

      Prepare();
      AddSurfaceLod();
      AddProfile();
    }

    private void Prepare() {
      _Vertexs = new List<Point3D>( 2 );
      _Vertexs.Add( Element.StartPoint + Offset );
      _Vertexs.Add( Element.EndPoint + Offset );

      // No normals are computed, so this list stays empty.
      _Normals = new List<Vector3DFloat>();
    }

    private void AddSurfaceLod() {
      CmTriTesselation triangles = new CmTriTesselation( _Vertexs, _Normals );
      triangles.EntityId = Element.GetHashCode();
      triangles.ApproximationError = 0d;
      // The index pair 0–1 joins start to end; both tesselations get the same _Vertexs list
      // object.
      triangles.AddSegment( new CmLineSegment( 0, 1 ) );
      Tesselations.Add( triangles );
    }

    private void AddProfile() {
      CmLineTesselation lines = new CmLineTesselation( _Vertexs );
      lines.EntityId = Element.GetHashCode();
      lines.ApproximationError = 0d;
      lines.AddSegment( new CmLineSegment( 0, 1 ) );
      Tesselations.Add( lines );
    }
  }

}
