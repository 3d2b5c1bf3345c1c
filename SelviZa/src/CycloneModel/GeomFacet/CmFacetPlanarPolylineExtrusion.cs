/*
 * Extrudes a planar polyline along its Z axis by its height, then builds a closed solid surface
 * and a wireframe profile. Prepare stores the bottom ring at indices 0..n-1 and the top ring at
 * n..2n-1. When the bottom ring is not convex, Prepare ear-clips it, and the top cap reuses those
 * triangles shifted by n. AddSurfaceLod appends four fresh vertices per side quad, so each side
 * carries its own flat normal. Prepare must run before the other two steps.
 */
#pragma warning disable 1591
#region Using directives
using System.Collections.Generic;
using SelviZa.CycloneModel.Core;
using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;
#endregion

namespace SelviZa.CycloneModel.GeomFacet {
    // PlanarPolylineExtrusion
    internal class CmFacetPlanarPolylineExtrusion {

        // Variables ===============================================
        readonly CmPlanarPolylineExtrusion   Element;
        readonly Vector3D Offset;
        List<Point3D> _Vertexs;
        List<Vector3DFloat> _Normals;
        /// <summary>
        /// Index triples into the bottom ring only; null when the bottom ring passed the convexity
        /// test.
        /// </summary>
        IList<int> _Triangles;
        readonly CmTesselationSet _Tesselations;
        public CmTesselationSet Tesselations => _Tesselations;

        // Construction/copying/destruction ========================
        public CmFacetPlanarPolylineExtrusion(CmPlanarPolylineExtrusion entity, Vector3D offset) { 
            Element = entity;
            Offset  = offset;
            _Tesselations = new CmTesselationSet();
            
            Prepare();
            AddSurfaceLod();
            AddProfile();
        }

        void Prepare() {
            var n = Element.VertexCount;

            _Vertexs = new List<Point3D>(n * 2);
            _Normals = new List<Vector3DFloat>(n * 2);

            var dir = Element.Height * Element.ZAxis;
            // The bottom cap's normal points against the extrusion direction, hence the negated
            // axis.
            var nrm = (Vector3DFloat)(-Element.ZAxis);
            for (var i = 0; i < n; i++) {
                var a  = Element.Vertex(i) + Offset;
                _Vertexs.Add(a);
                _Normals.Add(nrm); 
            }
            
            nrm    = Element.ZAxis;
            for (var i = 0; i < n; i++) { 
                // Top vertex i sits directly above bottom vertex i; every side quad and every
                // vertical profile edge relies on this pairing.
                _Vertexs.Add(_Vertexs[i] + dir);
                _Normals.Add(nrm); 
            }
            
            if (!CmFacetPolygonTool.IsConvex(_Vertexs,n,Element.ZAxis)) {
                var tool = new CmFacetPolygonTool();
                tool.Triangulate(_Vertexs, Element.ZAxis, n);
                _Triangles = tool.Triangles;
            }
            else
                _Triangles = null;
        }

        void AddQuadFace(ICollection<Point3D> points, ICollection<Vector3DFloat> normals, Vector3DFloat normal, int a, int b, int c, int d) {
            points.Add(_Vertexs[a]);
            points.Add(_Vertexs[b]);
            points.Add(_Vertexs[c]);
            points.Add(_Vertexs[d]);

            normals.Add(normal);
            normals.Add(normal);
            normals.Add(normal);
            normals.Add(normal);
        }

        void AddSurfaceLod() {
            // The capacity is 6n: 2n cap vertices plus four per side quad. For example, n = 4
            // gives 8 + 16 = 24.
            var nCount = Element.VertexCount*6;

            var pts   = new List<Point3D>(nCount);
            var nrmls = new List<Vector3DFloat>(nCount);

            var nCount2 = Element.VertexCount;

            pts.AddRange(_Vertexs);
            nrmls.AddRange(_Normals);

            for (var i = 0; i < nCount2; i++) { 
                var i0 = i;
                var i1 = i0 + nCount2;
                // The last side wraps back to vertex 0, which closes the ring.
                var i2 = (i == (nCount2-1)) ? 0 : i0 + 1;
                var i3 = i2 + nCount2;

                var v1 = _Vertexs[i2] - _Vertexs[i0];
                var v2 = _Vertexs[i1] - _Vertexs[i0];
                // The side normal is the bottom edge crossed with the upward edge, so whether it
                // points outward depends on the ring's winding relative to the Z axis.
                var v3 = v1.Cross(v2);
                var unitVector = v3.UnitVector();

                // Corners go in the order bottom i, bottom next, top next, top i; their copies
                // land at index 2n + 4i in pts.
                AddQuadFace(pts, nrmls, unitVector, i0, i2, i3, i1);
            }
            
            // Add Triangles
            var tess = new CmTriTesselation(pts, nrmls);
            tess.EntityId           = Element.GetHashCode();
            tess.ApproximationError = 0F;
            
            if (_Triangles != null) {
                for (var i = 0; i < _Triangles.Count; i += 3)
                    tess.AddFace(_Triangles[i+2], _Triangles[i+1], _Triangles[i  ]);
                // The top cap reuses the same triangles, shifted by n onto the top ring.
                for (var i = 0; i < _Triangles.Count; i += 3)
                    tess.AddFace(_Triangles[i  ]+nCount2, 
                                 _Triangles[i+1]+nCount2, 
                                 _Triangles[i+2]+nCount2);
            } else {
                // In the convex case each cap becomes a single fan strip: the first is given
                // bottom-ring indices, and the second starts at the top ring's first index n.
                tess.AddTriStrip(CmTriStrip.CreateFanStrip(nCount2-1, nCount2-2, nCount2-1, -1));
                tess.AddTriStrip(CmTriStrip.CreateFanStrip(nCount2, nCount2+1, nCount2-1));
            }

            var nQuad     = 2*nCount2;
            var nQuadStop = nCount-4;
            // Side quads start after the 2n cap vertices and step by 4. For n = 3 the starts are
            // 6, 10 and 14, the last one equal to 6n - 4.
            for (var i = nQuad; i <= nQuadStop; i+=4)
                tess.AddTriStrip(CmTriStrip.CreateFanStrip(i, i+1, 3));
            
            Tesselations.Add(tess);
        }

        void AddProfile() {
            var nCount = Element.VertexCount;
            var tess = new CmLineTesselation(_Vertexs);
            tess.EntityId           = Element.GetHashCode();
            tess.ApproximationError = 0F;
            tess.AddLineStrip(CmLineStrip.CreateLineStrip(0, nCount));
            // The top ring's strip starts at index n.
            tess.AddLineStrip(CmLineStrip.CreateLineStrip(nCount, nCount));
            for (var i = 0; i < nCount; i++)
                tess.AddSegment(new CmLineSegment(i,i+nCount));
            
            Tesselations.Add(tess);
        }
    } // class CmFacetPlanarPolylineExtrusion
} // namespace SelviZa.CycloneModel.GeomFacet
