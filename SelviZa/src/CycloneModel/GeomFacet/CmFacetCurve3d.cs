/*
 * Turns a 3D curve into a fixed polyline by sampling Element.PointAt at 33 evenly spaced
 * parameters, shifted by +Offset. The same point list is wrapped both as a line strip inside a
 * triangle tesselation and as a line tesselation, each with zero approximation error.
 */
using System.Collections.Generic;
using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.GeomFacet {

  internal class CmFacetCurve3d {

    private readonly CmCurve3d Element = null;
    private readonly Vector3D Offset;
    private List<Point3D> _Vertexs = null;
    private List<Vector3DFloat> _Normals = null;

    private readonly CmTesselationSet _Tesselations = null;
    public CmTesselationSet Tesselations { get { return _Tesselations; } }

    /// <summary>
    /// Constructor of CmFacetCurve3d.
    /// </summary>
    public CmFacetCurve3d( CmCurve3d entity, Vector3D offset ) {
      Element = entity;
      Offset = offset;

      _Tesselations = new CmTesselationSet();

      Prepare();
      AddLod();
    }

    private void Prepare() {
      _Vertexs = new List<Point3D>( 33 );
      _Normals = new List<Vector3DFloat>();

      // Parameters run 0, 1/32, …, 1 inclusive, giving 33 points; no normals are computed, so
      // _Normals stays empty.
      for ( int i = 0; i <= 32; i++ ) {
        _Vertexs.Add( Element.PointAt( i / 32.0 ) + Offset );
      }
    }

    private void AddLod() {
      CmTriTesselation triangles = new CmTriTesselation( _Vertexs, _Normals );
      triangles.EntityId = Element.GetHashCode();
      triangles.ApproximationError = 0d;
      // Both tesselations receive the same _Vertexs list object and one strip through every
      // sampled point.
      triangles.AddLineStrip( CmLineStrip.CreateLineStrip( 0, _Vertexs.Count ) );
      Tesselations.Add( triangles );

      CmLineTesselation lines = new CmLineTesselation( _Vertexs );
      lines.EntityId = Element.GetHashCode();
      lines.ApproximationError = 0d;
      lines.AddLineStrip( CmLineStrip.CreateLineStrip( 0, _Vertexs.Count ) );
      Tesselations.Add( lines );
    }
  }

}
