/*
 * Turns a planar patch into three tessellations, added in a fixed order: a filled surface, a
 * coarse rectangle over the patch's 2D bounding box, and an outline of the boundary. The
 * constructor runs Prepare first because the other two steps read the vertex, normal and triangle
 * lists it fills. Every vertex is shifted by the same offset, and every normal is the patch's Z
 * axis. A boundary that fails the convexity test is ear-clipped by CmFacetPolygonTool; a convex
 * one is drawn as a single fan strip.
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
    // PlanarPatch
    internal class CmFacetPlanarPatch {

        // Variables ===============================================
        readonly CmPlanarPatch Element;
        readonly Vector3D Offset;
        List<Point3D>    _Vertexs;
        List<Vector3DFloat> _Normals;
        /// <summary>
        /// Flat list of index triples from ear clipping. It is null when the boundary passed the
        /// convexity test, which tells AddSurfaceLod to emit a fan strip instead.
        /// </summary>
        IList<int> _Triangles;
        readonly CmTesselationSet _Tesselations;
        public CmTesselationSet Tesselations => _Tesselations;

        // Construction/copying/destruction ========================
        public CmFacetPlanarPatch(CmPlanarPatch entity, Vector3D offset) { 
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
            _Normals = new List<Vector3DFloat>(n);

            for (var i = 0; i < n; i++) {
                _Vertexs.Add(Element.Vertex(i) + Offset);
                _Normals.Add(Element.ZAxis);
            }
            // Convexity is judged against the patch normal, so only boundaries that fail the test
            // go through the triangulation pass.
            if (!CmFacetPolygonTool.IsConvex(_Vertexs,n,Element.ZAxis)) {
                var tool = new CmFacetPolygonTool();
                tool.Triangulate(_Vertexs, Element.ZAxis, _Vertexs.Count);
                _Triangles = tool.Triangles;
            }
            else
                _Triangles = null;
        }

        void AddSurfaceLod() {
            var tess = new CmTriTesselation(_Vertexs, _Normals);

            tess.OneSided           = true;
            // Every tessellation built for one element gets this same id, which ties all of its
            // entries back to that element.
            tess.EntityId           = Element.GetHashCode();
            tess.ApproximationError = 0F;
            
            if (_Triangles != null) {
                for (var i = 0; i < _Triangles.Count; i += 3)
                    tess.AddFace(_Triangles[i],_Triangles[i+1], _Triangles[i+2]);
            }
            else {
                tess.AddTriStrip(CmTriStrip.CreateFanStrip(0, 1, Element.VertexCount - 1));
            }
            Tesselations.Add(tess);

            var bbox = new CmBbox2d();
            foreach(var x in Element.Point2DList)
                bbox.Add(x);
            var corners = bbox.Corners;
            // The coarse rectangle's error is the bounding box's shorter side; for example, a 10
            // by 4 box gives 4, while the full-detail entries use 0.
            var error   = Math.Min(bbox.MaxCorner.X-bbox.MinCorner.X,
                                   bbox.MaxCorner.Y-bbox.MinCorner.Y);

            // This basis, built from the patch origin and its axes, lifts the 2D box corners back
            // into 3D before the shared offset is added.
            var plane = new CmPlaneWBasis(Element.Origin, Element.ZAxis, Element.XAxis);

            var ptss  = new Point3D[4];
            var nrmls = new Vector3DFloat[4];
            for (var i = 0; i < 4; i++) {
                ptss[i] = plane.Point3d(corners[i]) + Offset;
                nrmls[i]= Element.ZAxis;
            }

            tess                    = new CmTriTesselation(ptss,nrmls);
            tess.OneSided           = true;
            tess.EntityId           = Element.GetHashCode();
            tess.ApproximationError = error;
            // This entry gets only a line strip over the four corners and no faces.
            tess.AddLineStrip(CmLineStrip.CreateLineStrip(0,4));

            Tesselations.Add(tess);
        }

        void AddProfile() {
            var tess = new CmLineTesselation(_Vertexs);
            tess.EntityId           = Element.GetHashCode();
            tess.ApproximationError = 0F;
            // The profile reuses the offset vertices from Prepare, so it lines up exactly with the
            // surface tessellation.
            tess.AddLineStrip(CmLineStrip.CreateLineStrip(0, Element.VertexCount));
            
            Tesselations.Add(tess);
        }
    } // class CmFacetPlanarPatch
} // namespace SelviZa.CycloneModel.GeomFacet
