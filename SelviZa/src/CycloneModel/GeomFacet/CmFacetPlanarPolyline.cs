/*
 * Builds tessellations for a planar polyline, which has no fill. The surface entry is only a line
 * strip over the offset vertices, followed by a coarse rectangle over the 2D bounding box and then
 * a profile strip. Prepare must run first, because both strip tessellations share the vertex list
 * it fills.
 */
#pragma warning disable 1591
#region Using directives
using System;
using System.Collections.Generic;
using SelviZa.CycloneModel.Core;
using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;
#endregion

namespace SelviZa.CycloneModel.GeomFacet {
    // PlanarPolyline
    internal class CmFacetPlanarPolyline {

        // Variables ===============================================
        readonly CmPlanarPolyline Element;
        readonly Vector3D Offset;
        List<Point3D> _Vertexs;
        List<Vector3DFloat> _Normals;
        readonly CmTesselationSet _Tesselations;
        public CmTesselationSet Tesselations => _Tesselations;

        // Construction/copying/destruction ========================
        public CmFacetPlanarPolyline(CmPlanarPolyline entity, Vector3D offset) { 
            Element = entity;
            Offset  = offset;
            _Tesselations = new CmTesselationSet();
            
            Prepare();
            AddSurfaceLod();
            AddProfile();
        }

        void Prepare() {
            var n = Element.VertexCount;
            _Vertexs = new List<Point3D>(n);
            for (var i = 0; i < n; i++)
                _Vertexs.Add(Element.Vertex(i) + Offset);
            // The normals list stays empty; the surface entry below holds only a line strip and no
            // faces.
            _Normals = new List<Vector3DFloat>();
        }

        void AddSurfaceLod() {
            var tess = new CmTriTesselation(_Vertexs, _Normals);
            tess.EntityId           = Element.GetHashCode();
            tess.ApproximationError = 0F;
            // The surface level of detail is the polyline itself, so no convexity test or
            // triangulation is needed.
            tess.AddLineStrip(CmLineStrip.CreateLineStrip(0, Element.VertexCount));
            Tesselations.Add(tess);

            var bbox = new CmBbox2d();
            foreach (var x in Element.Point2DList)
                bbox.Add(x);
            var corners = bbox.Corners;
            // The error is the smaller bounding box extent; for example, a 3 by 8 box gives 3,
            // while the other two entries use 0.
            var error = Math.Min(bbox.MaxCorner.X - bbox.MinCorner.X,
                                 bbox.MaxCorner.Y - bbox.MinCorner.Y);

            var plane = new CmPlaneWBasis(Element.Origin, Element.ZAxis, Element.XAxis);

            var ptss = new Point3D[4];
            var nrmls = new Vector3DFloat[4];

            for (var i = 0; i < 4; i++) {
                // The box corners are in plane coordinates; the plane basis lifts them to 3D, and
                // then the shared offset is added.
                ptss[i] = plane.Point3d(corners[i]) + Offset;
                nrmls[i]= Element.ZAxis;
            }

            tess = new CmTriTesselation(ptss, nrmls);
            tess.EntityId = Element.GetHashCode();
            tess.ApproximationError = error;
            tess.AddLineStrip(CmLineStrip.CreateLineStrip(0, 4));

            Tesselations.Add(tess);
        }

        void AddProfile() {
            // The profile covers the same vertices as the surface strip, but as a line
            // tessellation with zero error.
            var tess = new CmLineTesselation(_Vertexs);
            tess.EntityId           = Element.GetHashCode();
            tess.ApproximationError = 0F;
            tess.AddLineStrip(CmLineStrip.CreateLineStrip(0, Element.VertexCount));
            Tesselations.Add(tess);
        }
    } // class CmFacetPlanarPolyline
} // namespace SelviZa.CycloneModel.GeomFacet
