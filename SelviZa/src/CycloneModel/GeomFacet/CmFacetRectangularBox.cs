/*
 * Builds tessellations for an oriented box from its eight corners: a solid surface of six quads, a
 * coarse segment between two opposite corners, and a wireframe profile. Prepare offsets the
 * corners once. AddSurfaceLod copies four corners per face, so each face carries its own flat
 * normal, and it also appends the coarse entry. As a result the set ends up ordered surface,
 * coarse, profile.
 */
#pragma warning disable 1591
#region Using directives
using System.Collections.Generic;
using SelviZa.CycloneModel.Core;
using SelviZa.CycloneModel.Geometry;
using SelviZa.LinearAlgebra;
#endregion

namespace SelviZa.CycloneModel.GeomFacet {
    // RectangularBox
    internal class CmFacetRectangularBox {

        // Variables ===============================================
        readonly CmRectangularBox Element;
        readonly Vector3D Offset;
        List<Point3D> _Vertexs;
        readonly CmTesselationSet _Tesselations;
        public CmTesselationSet Tesselations => _Tesselations;

        // Construction/copying/destruction ========================
        public CmFacetRectangularBox(CmRectangularBox entity, Vector3D offset) { 
            Element = entity;
            Offset  = offset;
            _Tesselations = new CmTesselationSet();
            
            Prepare();
            AddSurfaceLod();
            AddProfile();
        }

        void Prepare() {
            var corners = Element.Corners;
            _Vertexs = new List<Point3D>(8);
            for (var i = 0; i < 8; i++)
                _Vertexs.Add(corners[i] + Offset);
        }

        void AddQuadFace(ICollection<Point3D> points, ICollection<Vector3DFloat> normals,Vector3DFloat normal,int a,int b,int c,int d) {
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
            // Six faces with four copied corners each give 24 entries; face f occupies indices 4f
            // to 4f + 3.
            var points  = new List<Point3D>(24);
            var normals = new List<Vector3DFloat>(24);

            //corners[i], i = 0..7
            //  3----2
            // /|   /|
            //7----6 |
            //| 0--|-1  6-5
            //|/   |/   |/ \
            //4----5    7   4
            AddQuadFace(points, normals,-Element.ZAxis,0,3,2,1);
            AddQuadFace(points, normals, Element.ZAxis,4,5,6,7);
            // Each face lists corners in the diagram's numbering and takes the box axis, or its
            // negation, as the shared normal for all four copies.
            AddQuadFace(points, normals,-Element.XAxis,0,4,7,3);
            AddQuadFace(points, normals, Element.XAxis,1,2,6,5);
            AddQuadFace(points, normals,-Element.YAxis,0,1,5,4);
            AddQuadFace(points, normals, Element.YAxis,2,3,7,6);

            var tess = new CmTriTesselation(points, normals);
            tess.EntityId           = Element.GetHashCode();
            tess.ApproximationError = 0F;
            // One fan strip per face, starting at that face's first copied corner, 4f.
            for (var i = 0; i < 6; i++) 
                tess.AddTriStrip(CmTriStrip.CreateFanStrip(i*4, i*4+1, 3));
            Tesselations.Add(tess);
            AddMiniSurfaceLod();
        }

        void AddMiniSurfaceLod() {
            var size = Element.Size;

            var error = size.X;
            if (size.Y > error) error = size.Y;
            if (size.Z > error) error = size.Z;
            // The error is the sum of the two smaller box dimensions. For example, a 5 by 3 by 1
            // box gives 9 - 5 = 4.
            error = size.X + size.Y + size.Z - error;

            var ptss  = new Point3D[2];
            var nrmls = new Vector3DFloat[2];

            // In the diagram corners 0 and 6 are opposite, so this segment is a main diagonal of
            // the box.
            ptss[0] = _Vertexs[0];
            ptss[1] = _Vertexs[6];
            // Both endpoints get the world Z axis as their normal; this entry holds no faces.
            nrmls[0]= nrmls[1] = Vector3D.ZAxis;

            var tess = new CmTriTesselation(ptss,nrmls);
            tess.EntityId           = Element.GetHashCode();
            tess.ApproximationError = error;
            tess.AddSegment(0,1);

            Tesselations.Add(tess);
        }

        void AddProfile() {
            var tess = new CmLineTesselation(_Vertexs);
            tess.EntityId           = Element.GetHashCode();
            tess.ApproximationError = 0F;
            // Each ring repeats its first index to close itself: 0..3 circles the face drawn with
            // the -Z normal, and 4..7 circles the +Z face.
            tess.AddLineStrip(new CmLineStrip(new[] { 0,1,2,3,0 })); 
            tess.AddLineStrip(new CmLineStrip(new[] { 4,5,6,7,4 }));
            // These four segments join each corner of the first ring to its partner in the second
            // ring.
            tess.AddSegment(0,4);
            tess.AddSegment(1,5);
            tess.AddSegment(2,6);
            tess.AddSegment(3,7);

            Tesselations.Add(tess);
        }
    } // class CmFacetRectangularBox
} // namespace SelviZa.CycloneModel.GeomFacet
