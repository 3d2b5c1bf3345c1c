/*
 * Builds tessellations for a 3D polyline with no fill: a line strip as the surface entry, then a
 * single segment between two corners of its 3D bounding box as a coarse entry, then a profile
 * strip. Prepare runs first to fill the offset vertex list that both strips share. The normals
 * list stays empty, since no faces are built.
 */
#pragma warning disable 1591
#region Using directives
using System.Collections.Generic;
using SelviZa.CycloneModel.Core;
using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;
#endregion

namespace SelviZa.CycloneModel.GeomFacet {
    // Polyline3d
    internal class CmFacetPolyline3d {

        // Variables ===============================================
        readonly CmPolyline3d Element;
        readonly Vector3D Offset;
        List<Point3D>       _Vertexs;
        List<Vector3DFloat> _Normals;
        readonly CmTesselationSet _Tesselations;
        public CmTesselationSet Tesselations => _Tesselations;

        // Construction/copying/destruction ========================
        public CmFacetPolyline3d(CmPolyline3d entity, Vector3D offset) { 
            Element = entity;
            Offset  = offset;
            _Tesselations = new CmTesselationSet();
            
            Prepare();
            AddSurfaceLod();
            AddProfile();
        }

        void Prepare() {
            _Vertexs = new List<Point3D>(Element.VertexCount);
            foreach(var x in Element.VertexList)
                _Vertexs.Add(x + Offset);
            _Normals = new List<Vector3DFloat>();
        }

        void AddSurfaceLod() {
            var tess = new CmTriTesselation(_Vertexs, _Normals);
            tess.EntityId           = Element.GetHashCode();
            tess.ApproximationError = 0F;
            tess.AddLineStrip(CmLineStrip.CreateLineStrip(0, Element.VertexCount));
            Tesselations.Add(tess);

		    var bbox = new CmBbox3d();
            foreach (var x in Element.VertexList)
                bbox.Add(x);
            var corners = bbox.Corners;
            var size = bbox.Size;
       
            var error = size.X;
            if (size.Y > error) error = size.Y;
            if (size.Z > error) error = size.Z;
            // The error is the sum of the two smaller extents: the largest is found and subtracted
            // from the total. For example, size (10, 4, 2) gives 16 - 10 = 6.
            error = size.X + size.Y + size.Z - error;

            var ptss  = new Point3D[2];
            var nrmls = new Vector3DFloat[2];

            // The bounding box is built from the vertices before the offset, so the offset is
            // added here to match the other entries.
            ptss[0] = corners[0] + Offset;
            ptss[1] = corners[6] + Offset;
            // Both endpoints carry the world Z axis as their normal, since this entry holds only a
            // segment.
            nrmls[0]= nrmls[1] = Vector3D.ZAxis;

            tess = new CmTriTesselation(ptss,nrmls);
            tess.EntityId           = Element.GetHashCode();
            tess.ApproximationError = error;
            tess.AddSegment(0,1);

            Tesselations.Add(tess);
        }

        void AddProfile() {
            // The profile uses the same offset vertices, with zero error.
            var tess = new CmLineTesselation(_Vertexs);
            tess.EntityId           = Element.GetHashCode();
            tess.ApproximationError = 0F;
            tess.AddLineStrip(CmLineStrip.CreateLineStrip(0, Element.VertexCount));
            Tesselations.Add(tess);
        }
    } // class CmFacetPolyline3d
} // namespace SelviZa.CycloneModel.GeomFacet
