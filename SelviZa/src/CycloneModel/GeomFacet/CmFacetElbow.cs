/*
 * Builds level-of-detail tessellations of a pipe elbow swept about Element.Origin through
 * SweepAngle. The constructor picks the sweep resolution: a power of two from stGetSweepSteps, or
 * the element's miter count. It then runs Prepare, after which AddSurfaceLod resamples _Vertexs,
 * _Normals and _Centers at 64, 16 and 4 ring steps into side strips and wire profiles.
 * AddCenterlineLod turns _Centers into a polyline. Mitered elbows use straight segments with two
 * rings each, while smooth ones share one ring per sweep station. Caps are added only when the
 * sweep falls short of a full turn.
 */
using System;
using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.GeomFacet {
  internal partial class CmFacetElbow {

    /// <summary>
    /// This is set when Element is a CmReducingElbow, whose MinorRadius2 applies at the sweep end.
    /// </summary>
    private readonly bool IsReducingElbow;
    private readonly CmElbow Element = null;
    private readonly Vector3D Offset;
    /// <summary>
    /// stepCount is the ring resolution (64). sweepStepCount is the finest number of sweep
    /// stations, or the miter count, which may be −1, when mitered.
    /// </summary>
    private readonly int stepCount = 0, sweepStepCount = 0;
    private readonly bool mitered;
    private Point3D[] _Vertexs = null;
    private Vector3DFloat[] _Normals = null;
    private Point3D[] _Centers = null;
    private readonly CmTesselationSet _Tesselations = null;
    public CmTesselationSet Tesselations { get { return _Tesselations; } }

    /// <summary>
    /// Helper function to return the radius to use at a particular angle.
    /// </summary>
    private double RadiusAtAngle( double curr_angle ) {

      // Plain elbows keep a constant section; reducing ones blend from MinorRadius to MinorRadius2
      // across the sweep.
      if ( !IsReducingElbow ) return Element.MinorRadius;

      CmReducingElbow elem = (CmReducingElbow)Element;
      // compute in 0 .. 2*PI range
      double sweep = elem.SweepAngle;
      while ( sweep <= 0 ) sweep += 2.0 * Math.PI;
      double curr = curr_angle;
      while ( curr < -1.0E-5 ) curr += 2.0 * Math.PI;
      // pos is the fraction of the sweep reached; the 1e-5 tolerances snap both ends to the exact
      // radii.
      double pos = curr / sweep;
      if ( pos <= 1.0E-5 )
        return elem.MinorRadius;
      if ( pos >= 0.99999 )
        return elem.MinorRadius2;

      // pos is mapped to a quarter-turn angle t, and the result is sqrt((r1·cos t)² + (r2·sin
      // t)²). For example, r1 = 2 and r2 = 1 at pos 0.5 give sqrt(2 + 0.5) ≈ 1.58.
      pos *= 0.5 * Math.PI;
      double sinPos = elem.MinorRadius * Math.Cos( pos );
      double cosPos = elem.MinorRadius2 * Math.Sin( pos );

      return Math.Sqrt( sinPos * sinPos + cosPos * cosPos );
    }

    /// <summary>
    /// Dynamic computation of tesselation steps based on a little error danger.
    /// This code is used to compute step count.
    /// </summary>
    static int stGetSweepSteps( double absDev, double radius, double sweep_angle ) {

      // acos(1 − absDev / radius) is the half-angle of a chord whose sagitta is absDev, so alpha
      // is the step count for a full circle. A deviation at or above the radius falls back to 2.
      double alpha = absDev >= radius
                   ? 2.0
                   : Math.PI / Math.Acos( 1.0 - absDev / radius );
      double sweepSteps = sweep_angle / (2.0 * Math.PI) * alpha;
      // The result is a power of two, starting at 1 for sweeps under π/4 or else 2, and doubled up
      // to 64 while 1.25 times it is still below sweepSteps. For example, error ≈ 0.0012 at radius
      // 5.5 gives alpha ≈ 150; a 90° sweep gives sweepSteps ≈ 37.5 and a result of 32.
      int wanted = sweep_angle < Math.PI / 4.0 ? 1 : 2;
      while ( (wanted < 64) && (wanted * 1.25 < sweepSteps) )
        wanted *= 2;
      return wanted;
    }

    /// <summary>
    /// Constructor of CmFacetElbow.
    /// </summary>
    public CmFacetElbow( CmElbow entity, Vector3D offset ) {
      Element = entity;
      Offset = offset;
      IsReducingElbow = entity is CmReducingElbow;

      this.stepCount = 64;

      // This is the error of the finest 64-step ring, used only to pick the finest sweep
      // resolution.
      double lod_error = Element.MinorRadius * (1.0 - Math.Cos( Math.PI / stepCount ));
      double sweep_angle = Element.SweepAngle;
      // Sweep chords are measured on a circle half a minor radius beyond MajorRadius.
      double circle_radius = Element.MajorRadius + Element.MinorRadius / 2.0;
      this.sweepStepCount = stGetSweepSteps( lod_error, circle_radius, sweep_angle );

      this.mitered = false;

      // Counts above 2 always override the computed resolution. Counts 2, 1 and −1 apply only for
      // sweeps under 7π/4, 4π/5 and 3π/4; otherwise the elbow stays smooth.
      if ( Element.MiterCount > 2 ) {
        this.sweepStepCount = Element.MiterCount;
        this.mitered = true;
      } else if ( Element.MiterCount == 2 && sweep_angle < 7.0 * Math.PI / 4.0 ) {
        this.sweepStepCount = Element.MiterCount;
        this.mitered = true;
      } else if ( Element.MiterCount == 1 && sweep_angle < 4.0 * Math.PI / 5.0 ) {
        this.sweepStepCount = Element.MiterCount;
        this.mitered = true;
      } else if ( Element.MiterCount == -1 && sweep_angle < 3.0 * Math.PI / 4.0 ) {
        this.sweepStepCount = Element.MiterCount;
        this.mitered = true;
      }

      Prepare();

      // Make LODS from fine to coarse.
      _Tesselations = new CmTesselationSet();
      // There are three surface levels, at 64, 16 and 4 ring steps.
      for ( int real_step = stepCount; real_step >= 4; ) {
        AddSurfaceLod( real_step );
        real_step /= 2;
        if ( real_step > 4 )
          real_step /= 2;
      }
      AddCenterlineLod();

      // A sweep of nearly 2π closes on itself, so no caps are made.
      if ( Element.SweepAngle < 1.9999 * Math.PI ) {
        if ( Element.Cap0 != CmProjectionType.None ) {
          Vector3D normal = Element.XAxis;
          // Cap 0 sits at angle 0 on the bend circle. normal × ZAxis is the reversed sweep tangent
          // there (−YAxis for right-handed axes). Offset is already applied, so the cap uses a
          // zero offset.
          Vector3D xAxis = normal.Cross( Element.ZAxis );
          Point3D point = Element.Origin - Offset + Element.MajorRadius * normal;
          double radius = Element.MinorRadius;
          CmCap c = new CmCap( Element.Cap0, point, xAxis, normal, radius );
          CmFacetCap facet = new CmFacetCap( c, Vector3D.ZeroVector );
          Tesselations.Add( facet.Tesselations );
        }

        if ( Element.Cap1 != CmProjectionType.None ) {
          // determine the end point
          double angle = Element.SweepAngle;
          // Cap 1 sits at SweepAngle, where ZAxis × normal points along the sweep; reducing elbows
          // use MinorRadius2 for this end.
          Vector3D normal = Math.Cos( angle ) * Element.XAxis
                          + Math.Sin( angle ) * Element.YAxis;
          Vector3D xAxis = Element.ZAxis.Cross( normal );
          Point3D point = Element.Origin - Offset + Element.MajorRadius * normal;
          double radius = IsReducingElbow ? ((CmReducingElbow)Element).MinorRadius2
                           : Element.MinorRadius;
          CmCap c = new CmCap( Element.Cap1, point, xAxis, normal, radius );
          CmFacetCap facet = new CmFacetCap( c, Vector3D.ZeroVector );
          Tesselations.Add( facet.Tesselations );
        }
      }
    }

    #region Facetting

    private void AddSurfaceLod( int real_step ) {
      // This is the ring chord error at this level; the smooth branch may raise it to the sweep
      // chord error.
      double lod_error = Element.MinorRadius * (1.0 - Math.Cos( Math.PI / real_step ));
      int fullStepCount = stepCount;
      int verticeCount = real_step + 1;

      if ( mitered ) {
        // Get full sweep step count
        int fullSweepSteps = sweepStepCount < 0 ? 2 : sweepStepCount;
        int step_mult = fullStepCount / real_step;
        // Each segment carries its own start and end ring of real_step + 1 vertices. For example,
        // 3 segments at real_step 16 give 2·3·17 = 102 ring vertices plus 4 centers. The normals
        // array covers only the ring vertices.
        int sweepVtxCount = 2 * fullSweepSteps * verticeCount;

        Point3D[] vertexs = new Point3D[sweepVtxCount + (fullSweepSteps + 1)];
        Vector3DFloat[] normals = new Vector3DFloat[sweepVtxCount];

        for ( int i = 0, mapSweepIn = 0; i < fullSweepSteps; i++, mapSweepIn++ ) {
          // Segment i's start ring is read from i·2·stepCount in _Vertexs, and its end ring from
          // stepCount after that.
          int mapOut = mapSweepIn * 2 * fullStepCount;
          int ii = i * 2 * verticeCount;
          for ( int j = 0, m = 0; j <= real_step; j++ ) {
            vertexs[ii + j] = _Vertexs[mapOut + m];
            normals[ii + j] = _Normals[mapOut + m];
            vertexs[ii + verticeCount + j] = _Vertexs[mapOut + fullStepCount + m];
            normals[ii + verticeCount + j] = _Normals[mapOut + fullStepCount + m];
            m += step_mult;
            // This wraps to index 0 on the last vertex of each ring, closing it.
            if ( m >= fullStepCount )
              m = 0;
          }
        }

        // The fullSweepSteps + 1 centers follow the rings and back the centerline strip.
        Array.Copy( _Centers, 0, vertexs, sweepVtxCount, fullSweepSteps + 1 );

        CmTriTesselation facetList = new CmTriTesselation( vertexs, normals );
        facetList.EntityId = Element.GetHashCode();
        facetList.ApproximationError = lod_error;

        for ( int i = 0; i < fullSweepSteps; i++ ) {
          int start = i * 2 * verticeCount;
          // Each strip alternates end-ring and start-ring vertices of one segment, so adjacent
          // segments share no vertices or normals.
          CmTriStrip strip = new CmTriStrip( false, 2 * verticeCount );
          for ( int j = 0; j <= real_step; j++ ) {
            strip.AddVertex( start + verticeCount + j );
            strip.AddVertex( start + j );
          }
          facetList.AddTriStrip( strip );
        }
        facetList.AddLineStrip( CmLineStrip.CreateLineStrip( sweepVtxCount, fullSweepSteps + 1 ) );
        Tesselations.Add( facetList );

        CmLineTesselation line_triangles = new CmLineTesselation( vertexs );
        line_triangles.EntityId = Element.GetHashCode();
        line_triangles.ApproximationError = lod_error;

        // Segments going around the pipe
        for ( int i = 0; i <= fullSweepSteps; i++ ) {
          // The extra final pass draws the last segment's end ring at (2i − 1)·verticeCount. Every
          // other pass draws the segment's start ring plus four lengthwise lines.
          if ( i == fullSweepSteps ) {
            int start = (i * 2 - 1) * verticeCount;
            line_triangles.AddLineStrip( CmLineStrip.CreateLineStrip( start,
                                                                      verticeCount ) );
          } else {
            int start = i * 2 * verticeCount;
            line_triangles.AddLineStrip( CmLineStrip.CreateLineStrip( start,
                                                                      verticeCount ) );

            int line_step = real_step / 4;
            for ( int j = 0; j < real_step; j += line_step )
              line_triangles.AddSegment( start + j, start + j + verticeCount );
          }
        }
        line_triangles.AddLineStrip( CmLineStrip.CreateLineStrip( sweepVtxCount,
                                                                  fullSweepSteps + 1 ) );

        Tesselations.Add( line_triangles );
      } else {
        double sweep_angle = Element.SweepAngle;
        double circle_radius = Element.MajorRadius + Element.MinorRadius / 2.0;
        // Get full sweep step count
        int fullSweepSteps = sweepStepCount;
        // This is the number of sweep stations for this level, capped at the finest count. Both
        // are powers of two, so sweep_mult divides exactly.
        int wanted = stGetSweepSteps( lod_error, circle_radius, sweep_angle );
        wanted = wanted > sweepStepCount ? sweepStepCount : wanted;

        // The error also counts the sweep chord. For example, minor 1, major 5 and a 90° sweep at
        // real_step 16 give ring error ≈ 0.019 and wanted 8. arc_adjust is then 5.5·(1 −
        // cos(π/32)) ≈ 0.026, which is used.
        double arc_adjust = circle_radius * (1.0 - Math.Cos( sweep_angle /
                                           wanted / 2.0 ));
        lod_error = lod_error > arc_adjust ? lod_error : arc_adjust;

        int step_mult = fullStepCount / real_step;
        int sweep_mult = fullSweepSteps / wanted;
        step_mult = Math.Max( 1, step_mult );
        sweep_mult = Math.Max( 1, sweep_mult );

        // There are wanted + 1 stations of one ring each, followed by wanted + 1 centers;
        // neighbouring strips share the ring between them.
        int sweepVtxCount = (wanted + 1) * verticeCount;

        Point3D[] vertexs = new Point3D[sweepVtxCount + (wanted + 1)];
        Vector3DFloat[] normals = new Vector3DFloat[sweepVtxCount];

        for ( int i = 0, mapIn = 0; i <= wanted; i++, mapIn += sweep_mult ) {
          // Station mapIn's ring starts at mapIn·stepCount in _Vertexs; the last station lands
          // exactly on fullSweepSteps.
          int mapOut = mapIn * fullStepCount;
          int ii = i * verticeCount;
          for ( int j = 0, m = 0; j <= real_step; j++ ) {
            vertexs[ii + j] = _Vertexs[mapOut + m];
            normals[ii + j] = _Normals[mapOut + m];
            m += step_mult;
            if ( m >= fullStepCount )
              m = 0;
          }
        }

        for ( int i = 0; i < wanted; i++ )
          vertexs[sweepVtxCount + i] = _Centers[i * sweep_mult];
        // The last center comes from the final station, so the centerline reaches the sweep end.
        vertexs[sweepVtxCount + wanted] = _Centers[fullSweepSteps];

        CmTriTesselation facetList = new CmTriTesselation( vertexs, normals );
        facetList.EntityId = Element.GetHashCode();
        facetList.ApproximationError = lod_error;

        for ( int i = 0; i < wanted; i++ ) {
          int start = i * verticeCount;
          CmTriStrip strip = new CmTriStrip( false, 2 * verticeCount );
          for ( int j = 0; j <= real_step; j++ ) {
            strip.AddVertex( start + verticeCount + j );
            strip.AddVertex( start + j );
          }
          facetList.AddTriStrip( strip );
        }
        facetList.AddLineStrip( CmLineStrip.CreateLineStrip( sweepVtxCount, wanted + 1 ) );

        Tesselations.Add( facetList );

        CmLineTesselation line_triangles = new CmLineTesselation( vertexs );
        line_triangles.EntityId = Element.GetHashCode();
        line_triangles.ApproximationError = lod_error;

        // Segments going around the pipe
        for ( int i = 0; i <= wanted; i++ ) {
          int start = i * verticeCount;
          // Only the two end rings are drawn as circles; intermediate stations add only the four
          // lengthwise segments.
          if ( i == 0 || i == wanted )
            line_triangles.AddLineStrip( CmLineStrip.CreateLineStrip( start, verticeCount ) );

          if ( i < wanted ) {
            int line_step = real_step / 4;
            for ( int j = 0; j < real_step; j += line_step )
              line_triangles.AddSegment( start + j, start + j + verticeCount );
          }
        }
        line_triangles.AddLineStrip( CmLineStrip.CreateLineStrip( sweepVtxCount, wanted + 1 ) );

        Tesselations.Add( line_triangles );
      }
    }

    private void AddCenterlineLod() {
      // The polyline uses every center at a fixed ZAxis normal. Its error is MinorRadius because
      // the pipe collapses to its axis.
      int count = _Centers.Length;
      Point3D[] vertexs = new Point3D[count];
      Vector3DFloat[] normals = new Vector3DFloat[count];

      for ( int i = 0; i < count; i++ ) {
        vertexs[i] = _Centers[i];
        normals[i] = Vector3DFloat.ZAxis;
      }

      CmTriTesselation facetList = new CmTriTesselation( vertexs, normals );
      facetList.EntityId = Element.GetHashCode();
      facetList.ApproximationError = Element.MinorRadius;
      facetList.AddLineStrip( CmLineStrip.CreateLineStrip( 0, count ) );
      Tesselations.Add( facetList );
    }

    #endregion
  }

}
