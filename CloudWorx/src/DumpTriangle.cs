/*
 * Builds an indexed triangle mesh in which Points holds the vertices and Faces is a flat list
 * where each run of three entries is one triangle's vertex indices. Triangle merges repeated
 * points through a text key of their coordinates, while AddFace stores indices exactly as given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SelviZa.CloudWorx;
using SelviZa.LinearAlgebra;


namespace CloudWorx
{
    class DumpTriangle : IDisposable, IMeshDump
    {
        public IList<Point3D> Points;
        public IList<int> Faces;
        /// <summary>
        /// Maps a coordinate key such as "1;2;3" to that point's index in Points.
        /// </summary>
        Dictionary<string, int> mMapping4PointIdx;
        public DumpTriangle()
        {
            Points = new List<Point3D>();
            Faces = new List<Int32>();
            mMapping4PointIdx = new Dictionary<string, int>();
        }
        public virtual void SetPoints(IList<Point3D> Points)
        {
            this.Points = Points;
        }
        public virtual void AddFace(int v1, int v2, int v3)
        {
            Faces.Add(v1);
            Faces.Add(v2);
            Faces.Add(v3);
        }
        public virtual void Triangle(Point3D v1, Point3D v2, Point3D v3)
        {
            Faces.Add(CheckExist(v1));
            Faces.Add(CheckExist(v2));
            Faces.Add(CheckExist(v3));
        }
        /// <summary>
        /// Returns the index of p, appending p first if its key is new. For example, (1,2,3) added
        /// to an empty list yields 0, and a later (1,2,3) yields 0 again without being added. Two
        /// points match only when their default ToString texts are identical.
        /// </summary>
        public int CheckExist(Point3D p)
        {
            int idx = 0;
            string key = p.X.ToString() + ";" + p.Y.ToString() + ";" + p.Z.ToString();
            if (mMapping4PointIdx.TryGetValue(key, out idx) == false)
            {
                idx = Points.Count;
                Points.Add(p);
                mMapping4PointIdx.Add(key, idx);
                idx = Points.Count - 1;
            }

            return idx;
        }
        /// <summary>
        /// After this, Points and the key map are null and Faces is a new empty list.
        /// </summary>
        public void Dispose()
        {
            if (Points != null)
            {
                Points.Clear();
                Points = null;
            }
            if (Faces != null)
            {
                Faces.Clear();
                Faces = new List<int>();
            }
            if (mMapping4PointIdx != null)
            {
                mMapping4PointIdx.Clear();
                mMapping4PointIdx = null;
            }
        }
    }
}
