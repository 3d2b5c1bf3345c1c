/*
 * Builds level-of-detail tessellations of a capped cone frustum, placed in Offset-shifted
 * coordinates. Prepare samples one 64-step ring at each end, with a tilted normal per step.
 * AddSurfaceLod resamples those shared arrays into a closed side strip and a wire profile at 64,
 * 16 and 4 steps. AddCenterlineLod adds the two-point axis as the coarsest level, and CmFacetCap
 * supplies the optional end caps. Prepare must run before either LOD method because both read
 * _Vertexs, _Normals and _Centers.
 */
using System;
using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.GeomFacet {
  internal class CmFacetCone {
    private readonly CmCone Element = null;
    private readonly Vector3D Offset;
    private readonly int StepCount = 0;
    private Point3D[] _Vertexs = null;
    private Vector3DFloat[] _Normals = null;
    private Point3D[] _Centers = null;
    private readonly CmTesselationSet _Tesselations = null;
    public CmTesselationSet Tesselations { get { return _Tesselations; } }

    /// <summary>
    /// Constructor of CmFacetCone.
    /// </summary>
    public CmFacetCone( CmCone entity, Vector3D offset ) {
      Element = entity;
      Offset = offset;

      // Prepare sizes its ring arrays from StepCount, so this must be set before Prepare runs.
      StepCount = 64;

      Prepare();

      // make LODs from fine to coarse
      _Tesselations = new CmTesselationSet();
      // real_step is halved twice per pass: 64, then 16, then 4. The next value, 2, ends the loop,
      // so there are three surface levels.
      for ( int real_step = StepCount; real_step >= 4; ) {
        AddSurfaceLod( real_step );
        real_step /= 2;
        if ( real_step > 4 )
          real_step /= 2;
      }
      AddCenterlineLod();

      // Offset is already subtracted here, so each CmFacetCap gets a zero offset and the shift is
      // not applied twice.
      Point3D origin = Element.Origin - Offset;
      if ( Element.Cap0 != CmProjectionType.None ) {
        // The bottom cap faces −ZAxis with Radius1; the top cap sits Height along ZAxis, faces
        // +ZAxis and uses Radius2.
        CmCap cap0 = new CmCap( Element.Cap0, origin, -Element.ZAxis,
                                Element.XAxis, Element.Radius1 );
        CmFacetCap facet0 = new CmFacetCap( cap0, Vector3D.ZeroVector );
        Tesselations.Add( facet0.Tesselations );
      }

      if ( Element.Cap1 != CmProjectionType.None ) {
        CmCap cap1 = new CmCap( Element.Cap1,
                                origin + Element.Height * Element.ZAxis, Element.ZAxis,
                                Element.XAxis, Element.Radius2 );
        CmFacetCap facet1 = new CmFacetCap( cap1, Vector3D.ZeroVector );
        Tesselations.Add( facet1.Tesselations );
      }
    }

    #region Facetting

    private void Prepare() {
      // local coords
      Point3D origin = Element.Origin;
      double height = Element.Height;
      double r1 = Element.Radius1;
      double r2 = Element.Radius2;

      // need to tilt the normals because it's not a cylinder
      double diff = r1 - r2;
      // The slant side runs from r1 to r2 over height, so the normal is the outward direction
      // tilted toward ZAxis. For example, r1 = 2, r2 = 1 and height = 1 give cosTilt = sinTilt ≈
      // 0.707, a 45° normal; equal radii give cosTilt 0, a plain radial normal.
      double len = Math.Sqrt( diff * diff + height * height );
      double cosTilt = diff / len;
      double sinTilt = height / len;

      int fullStepCount = 64;
      // step_mult is 1 while StepCount is 64, so map walks every index 0..63 passed to
      // CmConicFacetUtils.Cos/Sin.
      int step_mult = fullStepCount / StepCount;

      // Layout: the bottom ring is at 0..StepCount−1 and the top ring at StepCount..2·StepCount−1.
      // One normal per step serves both rings, and _Centers holds the bottom center, then the top.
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

        _Vertexs[i] = bottomCenter + outward * r1;
        _Vertexs[i + StepCount] = topCenter + outward * r2;
        _Normals[i] = (Vector3DFloat)(sinTilt * outward + cosTilt * zAxis);
      }

      _Centers[0] = bottomCenter;
      _Centers[1] = topCenter;
    }

    private void AddSurfaceLod( int real_step ) {
      // This is the sagitta of a chord spanning 2π / real_step on the larger radius; real_step 4
      // with radius 1 gives 1 − cos 45° ≈ 0.29.
      double lod_error = Math.Max( Element.Radius1, Element.Radius2 ) *
                         (1.0 - Math.Cos( Math.PI / real_step ));
      // Source stride is 1, 4 and 16 for the 64, 16 and 4 step levels.
      int step_mult = StepCount / real_step;
      step_mult = Math.Max( 1, step_mult );

      // There are real_step + 1 top/bottom pairs, the last repeating the first, plus the two
      // centers; real_step 16 gives 36 vertices.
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
        // On the final pair this wraps map back to 0, so the strip closes on the first pair.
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
      // The strip covers only the ring pairs; the two trailing centers form the axis segment and
      // get no normal written.
      facetList.AddTriStrip( CmTriStrip.CreateLineStrip( 0, verticeCount - 2 ) );
      facetList.AddSegment( verticeCount - 2, verticeCount - 1 );
      Tesselations.Add( facetList );

      // add profile
      CmLineTesselation lineList = new CmLineTesselation( vertexs );
      lineList.EntityId = Element.GetHashCode();
      lineList.ApproximationError = lod_error;
      // Stride 2 from index 0 walks the top ring and from index 1 the bottom ring, giving two
      // closed circles.
      lineList.AddLineStrip( CmLineStrip.CreateLineStrip( 0, real_step + 1, 2 ) );
      lineList.AddLineStrip( CmLineStrip.CreateLineStrip( 1, real_step + 1, 2 ) );

      // Because real_step ≥ 4, line_step ≥ 1, and exactly four generator lines are drawn at
      // quarter turns; for real_step 16, i takes 0, 8, 16 and 24.
      int line_step = real_step / 4;
      for ( int i = 0; i < 2 * real_step; i += 2 * line_step )
        lineList.AddSegment( i, i + 1 );
      lineList.AddSegment( verticeCount - 2, verticeCount - 1 );
      Tesselations.Add( lineList );
    }

    private void AddCenterlineLod() {
      Point3D[] vertexs = new Point3D[] { _Centers[0], _Centers[1] };
      // Both normals reuse the first ring normal; the error is the larger radius because the cone
      // collapses to its axis.
      Vector3DFloat[] normals = new Vector3DFloat[] { _Normals[0], _Normals[0] };

      CmTriTesselation facetList = new CmTriTesselation( vertexs, normals );
      facetList.EntityId = Element.GetHashCode();
      facetList.ApproximationError = Math.Max( Element.Radius1, Element.Radius2 );
      facetList.AddSegment( 0, 1 );
      Tesselations.Add( facetList );
    }

    #endregion
  }

}
