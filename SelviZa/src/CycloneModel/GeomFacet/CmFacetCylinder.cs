/*
 * Builds level-of-detail tessellations of a capped circular cylinder, placed in Offset-shifted
 * coordinates. Prepare computes one 64-step ring at each end with radial normals. AddSurfaceLod
 * resamples those arrays into a closed side strip and a wire profile at 64, 16 and 4 steps.
 * AddCenterlineLod adds the two-point axis as the coarsest level, and CmFacetCap supplies optional
 * end caps. Prepare must run first because the LOD methods read the arrays it fills.
 */
using System;
using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.GeomFacet {
  internal class CmFacetCylinder {
    private readonly CmCylinder Element = null;
    private readonly Vector3D Offset;
    private readonly int StepCount = 0;
    private Point3D[] _Vertexs = null;
    private Vector3DFloat[] _Normals = null;
    private Point3D[] _Centers = null;
    private readonly CmTesselationSet _Tesselations = null;
    public CmTesselationSet Tesselations { get { return _Tesselations; } }

    /// <summary>
    /// Constructor of CmFacetCylinder.
    /// </summary>
    public CmFacetCylinder( CmCylinder entity, Vector3D offset ) {
      Element = entity;
      Offset = offset;

      StepCount = 64;

      Prepare();

      // make LODs from fine to coarse
      _Tesselations = new CmTesselationSet();
      // Halving twice per pass yields 64, 16, then 4; the next value, 2, ends the loop.
      for ( int real_step = StepCount; real_step >= 4; ) {
        AddSurfaceLod( real_step );
        real_step /= 2;
        if ( real_step > 4 )
          real_step /= 2;
      }
      AddCenterlineLod();

      // Offset is already subtracted here, so each CmFacetCap is built with a zero offset. Cap 0
      // faces −ZAxis at the base, and cap 1 faces +ZAxis at Height.
      Point3D origin = Element.Origin - Offset;
      if ( Element.Cap0 != CmProjectionType.None ) {
        CmCap cap0 = new CmCap( Element.Cap0, origin, -Element.ZAxis,
                                Element.XAxis, Element.Radius );
        CmFacetCap facet0 = new CmFacetCap( cap0, Vector3D.ZeroVector );
        Tesselations.Add( facet0.Tesselations );
      }

      if ( Element.Cap1 != CmProjectionType.None ) {
        CmCap cap1 = new CmCap( Element.Cap1,
                                origin + Element.Height * Element.ZAxis, Element.ZAxis,
                                Element.XAxis, Element.Radius );
        CmFacetCap facet1 = new CmFacetCap( cap1, Vector3D.ZeroVector );
        Tesselations.Add( facet1.Tesselations );
      }
    }

    #region Facetting

    private void Prepare() {
      // local coords
      Point3D origin = Element.Origin;
      double height = Element.Height;
      double radius = Element.Radius;
      // This is the stride through the CmConicFacetUtils.Cos/Sin indices; it is 1 while StepCount
      // is 64.
      int step_mult = 64 / StepCount;

      // The bottom ring occupies 0..StepCount−1 and the top ring StepCount..2·StepCount−1; both
      // rings share one normal per step.
      _Vertexs = new Point3D[2 * StepCount];
      _Normals = new Vector3DFloat[StepCount];
      _Centers = new Point3D[2];

      Vector3D xAxis = Element.XAxis;
      Vector3D yAxis = Element.YAxis;
      Vector3D zAxis = Element.ZAxis;

      Point3D bottomCenter = origin - Offset;
      Point3D topCenter = bottomCenter + height * zAxis;

      for ( int i = 0, map = 0; i < StepCount; i ++, map += step_mult ) {
        Vector3D outward = CmConicFacetUtils.Cos( map ) * xAxis +
                           CmConicFacetUtils.Sin( map ) * yAxis;

        // The direction is stored as the normal before it is scaled by radius, so the normal is
        // not scaled.
        _Normals[i] = (Vector3DFloat)outward;
        outward *= radius;
        _Vertexs[i] = bottomCenter + outward;
        _Vertexs[i + StepCount] = topCenter + outward;
      }

      _Centers[0] = bottomCenter;
      _Centers[1] = topCenter;
    }

    private void AddSurfaceLod( int real_step ) {
      // This is the sagitta of one facet chord; radius 2 at real_step 16 gives 2·(1 − cos(π/16)) ≈
      // 0.038.
      double lod_error = Element.Radius * (1.0 - Math.Cos( Math.PI / real_step ));

      int step_mult = StepCount / real_step;
      step_mult = Math.Max( 1, step_mult );

      // Top-then-bottom pairs are taken for i = 0..real_step, with the last pair repeating the
      // first, plus two centers; real_step 4 gives 12 vertices.
      int verticeCount = 2 * (real_step + 1) + 2;
      Point3D[] vertexs = new Point3D[verticeCount];
      Vector3DFloat[] normals = new Vector3DFloat[verticeCount];

      // bottom down, top side
      for ( int i = 0, ii = 0, map = 0; i <= real_step; i++ ) {
        vertexs[ii] = _Vertexs[map + StepCount];
        vertexs[ii + 1] = _Vertexs[map];
        normals[ii] = _Normals[map];
        normals[ii + 1] = _Normals[map];
        ii += 2;
        map += step_mult;
        // On the final pair this wraps back to index 0, closing the side strip.
        if ( map >= StepCount )
          map = 0;
      }

      // add bottom/top circle center
      vertexs[verticeCount - 2] = _Centers[0];
      vertexs[verticeCount - 1] = _Centers[1];

      // add area
      CmTriTesselation facetList = new CmTriTesselation( vertexs, normals );
      facetList.EntityId = Element.GetHashCode();
      facetList.ApproximationError = lod_error;
      // Only the first verticeCount − 2 entries form the strip; the two centers make the axis
      // segment.
      facetList.AddTriStrip( CmTriStrip.CreateLineStrip( 0, verticeCount - 2 ) );
      facetList.AddSegment( verticeCount - 2, verticeCount - 1 );
      Tesselations.Add( facetList );

      // add profile
      CmLineTesselation lineList = new CmLineTesselation( vertexs );
      lineList.EntityId = Element.GetHashCode();
      lineList.ApproximationError = lod_error;
      // Stride 2 from index 0 walks the top ring, and from index 1 the bottom ring.
      lineList.AddLineStrip( CmLineStrip.CreateLineStrip( 0, real_step + 1, 2 ) );
      lineList.AddLineStrip( CmLineStrip.CreateLineStrip( 1, real_step + 1, 2 ) );

      // real_step ≥ 4 keeps line_step ≥ 1, so segments at i = 0, 2·line_step, … draw four vertical
      // lines at quarter turns.
      int line_step = real_step / 4;
      for ( int i = 0; i < 2 * real_step; i += 2 * line_step )
        lineList.AddSegment( i, i + 1 );
      lineList.AddSegment( verticeCount - 2, verticeCount - 1 );
      Tesselations.Add( lineList );
    }

    private void AddCenterlineLod() {
      Point3D[] vertexs = new Point3D[] { _Centers[0], _Centers[1] };
      Vector3DFloat[] normals = new Vector3DFloat[] { _Normals[0], _Normals[0] };

      CmTriTesselation facetList = new CmTriTesselation( vertexs, normals );
      facetList.EntityId = Element.GetHashCode();
      // The coarsest level is just the axis, so its error is the full radius; both normals reuse
      // the first ring normal.
      facetList.ApproximationError = Element.Radius;
      facetList.AddSegment( 0, 1 );
      Tesselations.Add( facetList );
    }

    #endregion
  }

}
