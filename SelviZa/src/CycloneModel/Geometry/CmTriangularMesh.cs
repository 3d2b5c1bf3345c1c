/*
 * Stores a mesh whose vertex positions are float offsets from Origin. TransformBy bakes the
 * transform's rotation and scale into those offsets and moves only Origin, so the rotation set at
 * construction is never changed. TriFaces decodes the index array lazily, either as strips or as
 * plain triples, and FaceCount walks that same sequence. Vertex adds Origin to an offset, and
 * GetBoundingBox builds the box from those world positions.
 */
using System.Collections.Generic;
using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Core;

namespace SelviZa.CycloneModel.Geometry
{
    /// <summary>
    /// Triangle mesh: vertices relative to Origin in world orientation, optional per-vertex
    /// colours and normals, and faces either as triangle strips (TriStripIndexes split into runs
    /// of TriStripLens) or, without strip lengths, as index triples.
    /// </summary>
    public class CmTriangularMesh : CmSurface
    {
        /// <summary>
        /// One triangle by vertex indices.
        /// </summary>
        public struct TriFace
        {
            public int v1;
            public int v2;
            public int v3;

            public TriFace(int a, int b, int c)
            {
                v1 = a;
                v2 = b;
                v3 = c;
            }
        }

        private readonly Point3DFloat[] _Vertices;
        private readonly RGBA[] _Colors;
        private readonly Vector3DFloat[] _Normals;
        private readonly int[] _TriStripIndexes;
        private readonly int[] _TriStripLens;

        public Point3DFloat[] Vertices { get { return _Vertices; } }
        public RGBA[] Colors { get { return _Colors; } }
        public Vector3DFloat[] Normals { get { return _Normals; } }
        public int[] TriStripIndexes { get { return _TriStripIndexes; } }
        public int[] TriStripLens { get { return _TriStripLens; } }

        public int VertexCount { get { return _Vertices.Length; } }

        public int FaceCount
        {
            get
            {
                // Counts by enumerating every face, so each call costs a full pass over the
                // indices.
                int count = 0;
                foreach (TriFace face in TriFaces)
                    count++;
                return count;
            }
        }

        /// <summary>
        /// World position of vertex index.
        /// </summary>
        public Point3D Vertex(int index)
        {
            // Only Origin is added, with no rotation, because TransformBy has already turned the
            // offsets themselves.
            return Origin + (Vector3D)(Point3D)_Vertices[index];
        }

        /// <summary>
        /// The triangles: strips alternate their winding so every face keeps the strip's
        /// orientation; strips shorter than 3 give none.
        /// </summary>
        public IEnumerable<TriFace> TriFaces
        {
            get
            {
                // A null length array selects triple mode, while an empty length array walks no
                // strips and gives no faces.
                if (_TriStripLens == null)
                {
                    // One or two leftover indices are dropped; seven indices give faces starting
                    // at 0 and 3.
                    for (int i = 0; i + 2 < _TriStripIndexes.Length; i += 3)
                        yield return new TriFace(_TriStripIndexes[i], _TriStripIndexes[i + 1], _TriStripIndexes[i + 2]);
                    yield break;
                }

                int start = 0;
                foreach (int length in _TriStripLens)
                {
                    // A strip of n indices gives n - 2 faces. For the strip 0,1,2,3, k = 0 gives
                    // (0,1,2) and k = 1 swaps the first two to give (2,1,3).
                    for (int k = 0; k + 2 < length; k++)
                    {
                        int a = _TriStripIndexes[start + k], b = _TriStripIndexes[start + k + 1], c = _TriStripIndexes[start + k + 2];
                        yield return (k % 2 == 0) ? new TriFace(a, b, c) : new TriFace(b, a, c);
                    }
                    // Start moves by the full length even for strips shorter than 3, so their
                    // indices are still consumed. The lengths must not sum past the index array,
                    // or indexing throws.
                    start += length;
                }
            }
        }

        public CmTriangularMesh(CmTriangularMesh other)
            : base(other)
        {
            // New arrays are made here, so in-place element writes by TransformBy on one mesh do
            // not reach the other mesh's arrays.
            _Vertices = (Point3DFloat[])other._Vertices.Clone();
            _Colors = other._Colors == null ? null : (RGBA[])other._Colors.Clone();
            _Normals = other._Normals == null ? null : (Vector3DFloat[])other._Normals.Clone();
            _TriStripIndexes = (int[])other._TriStripIndexes.Clone();
            _TriStripLens = other._TriStripLens == null ? null : (int[])other._TriStripLens.Clone();
        }

        public CmTriangularMesh(Point3D origin, Point3DFloat[] vertices, RGBA[] colors, Vector3DFloat[] normals,
                                int[] triStripIndexes, int[] triStripLens)
            : base(origin, new Quaternion())
        {
            // The arrays are kept by reference, so a later TransformBy rewrites the caller's
            // vertex and normal arrays in place.
            _Vertices = vertices;
            _Colors = colors;
            _Normals = normals;
            // Null indices become an empty array, which yields no faces in either mode.
            _TriStripIndexes = triStripIndexes ?? new int[0];
            _TriStripLens = triStripLens;
        }

        /// <summary>
        /// A null strip-length list is passed on as null, which puts TriFaces in triple mode.
        /// </summary>
        public CmTriangularMesh(Point3D origin, List<Point3DFloat> vertices, List<int> triStripIndexes, List<int> triStripLens)
            : this(origin, vertices.ToArray(), null, null, triStripIndexes.ToArray(), triStripLens == null ? null : triStripLens.ToArray())
        {
        }

        /// <summary>
        /// Moves Origin and turns and scales the vertices (normals only turn), so the mesh keeps
        /// an identity rotation.
        /// </summary>
        public override void TransformBy(CmTransform transform)
        {
            // Translation is applied once, to Origin; the offsets below are only scaled and
            // turned.
            Origin = transform * Origin;
            Quaternion rotation = transform.Rotation;
            double scale = transform.Scale;
            for (int i = 0; i < _Vertices.Length; i++)
                _Vertices[i] = (Point3DFloat)(rotation * ((Point3D)_Vertices[i] * scale));
            if (_Normals != null)
                for (int i = 0; i < _Normals.Length; i++)
                    _Normals[i] = rotation * (Vector3D)_Normals[i];
            // base.TransformBy is not called, because it would also turn Rotation, so the cached
            // box is cleared here instead.
            _BoundingBox = null;
        }

        public override bool GetBoundingBox(out CmBbox3d pBox)
        {
            pBox = new CmBbox3d();
            // With no vertices the method still returns true, with a box that has had nothing
            // added.
            for (int i = 0; i < _Vertices.Length; i++)
                pBox.Add(Vertex(i));
            return true;
        }
    }
}
