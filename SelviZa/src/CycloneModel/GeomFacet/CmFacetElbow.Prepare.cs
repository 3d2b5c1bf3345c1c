using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.GeomFacet {
  internal partial class CmFacetElbow {

    /// <summary>
    /// Fills the rings of stepCount points and the centres along the sweep, which starts on local
    /// X and turns toward Y about Z. Smooth: sweepStepCount + 1 rings, ring k at angle
    /// sweep * k / sweepStepCount, normal to the bend circle. Mitered: each of the straight
    /// segments (2 for a miter count of -1) gets its own start and end ring, the cut of its
    /// cylinder with the miter plane through the Z axis at either end.
    /// </summary>
    private void Prepare() {
      Point3D center = Element.Origin - Offset;
      Vector3D xAxis = Element.XAxis;
      Vector3D yAxis = Element.YAxis;
      Vector3D zAxis = Element.ZAxis;
      double majorRadius = Element.MajorRadius;
      double sweep = Element.SweepAngle;
      int segments = mitered && sweepStepCount < 0 ? 2 : sweepStepCount;

      _Centers = new Point3D[segments + 1];
      for ( int k = 0; k <= segments; k++ ) {
        double angle = sweep * k / segments;
        _Centers[k] = center + majorRadius * (System.Math.Cos( angle ) * xAxis + System.Math.Sin( angle ) * yAxis);
      }

      if ( !mitered ) {
        _Vertexs = new Point3D[(segments + 1) * stepCount];
        _Normals = new Vector3DFloat[(segments + 1) * stepCount];
        for ( int k = 0; k <= segments; k++ ) {
          double angle = sweep * k / segments;
          Vector3D radial = System.Math.Cos( angle ) * xAxis + System.Math.Sin( angle ) * yAxis;
          double radius = RadiusAtAngle( angle );
          for ( int j = 0; j < stepCount; j++ ) {
            Vector3D normal = CmConicFacetUtils.Cos( j ) * radial + CmConicFacetUtils.Sin( j ) * zAxis;
            _Vertexs[k * stepCount + j] = _Centers[k] + radius * normal;
            _Normals[k * stepCount + j] = normal;
          }
        }
        return;
      }

      _Vertexs = new Point3D[2 * segments * stepCount];
      _Normals = new Vector3DFloat[2 * segments * stepCount];
      for ( int i = 0; i < segments; i++ ) {
        Vector3D axis = (_Centers[i + 1] - _Centers[i]).UnitVector();
        double middle = sweep * (i + 0.5) / segments;
        Vector3D radial = System.Math.Cos( middle ) * xAxis + System.Math.Sin( middle ) * yAxis;
        for ( int end = 0; end < 2; end++ ) {
          double angle = sweep * (i + end) / segments;
          // The miter plane holds Z and the radial direction; its normal is the bend tangent.
          Vector3D tangent = System.Math.Cos( angle ) * yAxis - System.Math.Sin( angle ) * xAxis;
          double radius = RadiusAtAngle( angle );
          for ( int j = 0; j < stepCount; j++ ) {
            Vector3D normal = CmConicFacetUtils.Cos( j ) * radial + CmConicFacetUtils.Sin( j ) * zAxis;
            Point3D point = _Centers[i + end] + radius * normal;
            point = point - ((point - _Centers[i + end]).Dot( tangent ) / axis.Dot( tangent )) * axis;
            int index = (2 * i + end) * stepCount + j;
            _Vertexs[index] = point;
            _Normals[index] = normal;
          }
        }
      }
    }
  }
}
