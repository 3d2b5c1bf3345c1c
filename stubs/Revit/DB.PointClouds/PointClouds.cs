// Stand-in of the host's API (Autodesk.Revit.DB.PointClouds): point-cloud engines and their
// points. The host keeps the engines add-ins register; a point-cloud type names an engine and an
// identifier, and its points are read through that engine's IPointCloudAccess and
// IPointSetIterator (PointCloudEngineRegistry.ReadPoints, which PointCloudInstance.GetPoints calls).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Autodesk.Revit.DB.PointClouds
{
    /// <summary>One point as engines write it into the host's buffers: 3 floats and an ARGB colour (16 bytes).</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CloudPoint
    {
        public float X;
        public float Y;
        public float Z;
        public int Color;

        public CloudPoint(float x, float y, float z, int color)
        {
            X = x;
            Y = y;
            Z = z;
            Color = color;
        }

        public static implicit operator XYZ(CloudPoint p) => new XYZ(p.X, p.Y, p.Z);
    }

    public enum PointCloudColorEncoding
    {
        ARGB = 0
    }

    public enum SelectionFilterAction
    {
        Ignore = 0,
        Isolate = 2
    }

    public interface IPointSetIterator
    {
        int ReadPoints(IntPtr buffer, int bufferSize);

        void Free();
    }

    public interface IPointCloudAccess
    {
        string GetName();

        PointCloudColorEncoding GetColorEncoding();

        Outline GetExtent();

        XYZ GetOffset();

        double GetUnitsToFeetConversionFactor();

        IPointSetIterator CreatePointSetIterator(PointCloudFilter rFilter, ElementId viewId);

        IPointSetIterator CreatePointSetIterator(PointCloudFilter rFilter, double density, ElementId viewId);

        int ReadPoints(PointCloudFilter rFilter, ElementId viewId, IntPtr buffer, int nBufferSize);

        void Free();
    }

    public interface IPointCloudEngine
    {
        IPointCloudAccess CreatePointCloudAccess(string identifier);

        void Free();
    }

    /// <summary>Keeps the half-spaces of a set of planes: a point passes when it is on the positive (normal) side of every plane.</summary>
    public class PointCloudFilter : IDisposable
    {
        private readonly List<Plane> m_planes;

        internal PointCloudFilter(IEnumerable<Plane> planes)
        {
            m_planes = new List<Plane>(planes);
        }

        public bool TestPoint(XYZ point)
        {
            foreach (Plane plane in m_planes)
            {
                if (plane.Normal.DotProduct(point - plane.Origin) < 0.0)
                    return false;
            }
            return true;
        }

        /// <summary>The same half-spaces in the coordinates the transform maps to.</summary>
        internal PointCloudFilter TransformedBy(Transform transform)
        {
            var planes = new List<Plane>();
            foreach (Plane plane in m_planes)
                planes.Add(plane.TransformedBy(transform));
            return new PointCloudFilter(planes);
        }

        public void Dispose()
        {
        }
    }

    public static class PointCloudFilterFactory
    {
        public static PointCloudFilter CreateMultiPlaneFilter(IList<Plane> planes)
        {
            if (planes == null)
                throw new ArgumentNullException(nameof(planes));
            return new PointCloudFilter(planes);
        }
    }

    /// <summary>The points read from a point cloud, in the cloud's own coordinates.</summary>
    public class PointCollection : IEnumerable<CloudPoint>, IDisposable
    {
        private readonly CloudPoint[] m_points;

        internal PointCollection(CloudPoint[] points)
        {
            m_points = points;
        }

        public int Count => m_points.Length;

        public PointIterator GetPointIterator() => new PointIterator(m_points);

        public IEnumerator<CloudPoint> GetEnumerator() => GetPointIterator();

        IEnumerator IEnumerable.GetEnumerator() => GetPointIterator();

        public void Dispose()
        {
        }
    }

    public class PointIterator : IEnumerator<CloudPoint>
    {
        private readonly CloudPoint[] m_points;
        private int m_index = -1;

        internal PointIterator(CloudPoint[] points)
        {
            m_points = points;
        }

        public CloudPoint Current
        {
            get
            {
                if (m_index < 0 || m_index >= m_points.Length)
                    throw new InvalidOperationException("The iterator is not on a point.");
                return m_points[m_index];
            }
        }

        object IEnumerator.Current => Current;

        public bool MoveNext()
        {
            if (m_index < m_points.Length)
                m_index++;
            return m_index < m_points.Length;
        }

        public void Reset()
        {
            m_index = -1;
        }

        public void Dispose()
        {
        }
    }

    public class PointCloudEngineRegistry
    {
        private const int ChunkSize = 4096;

        private static readonly Dictionary<string, IPointCloudEngine> s_engines = new Dictionary<string, IPointCloudEngine>();
        // The host asks an engine once for each point-cloud identifier and keeps the access.
        private static readonly Dictionary<string, IPointCloudAccess> s_accesses = new Dictionary<string, IPointCloudAccess>();

        private PointCloudEngineRegistry()
        {
        }

        public static void RegisterPointCloudEngine(string identifier, IPointCloudEngine engine, bool isFileBased)
        {
            if (string.IsNullOrEmpty(identifier))
                throw new ArgumentException("The engine identifier is empty.", nameof(identifier));
            if (engine == null)
                throw new ArgumentNullException(nameof(engine));
            lock (s_engines)
            {
                if (s_engines.ContainsKey(identifier))
                    throw new ArgumentException("Engine " + identifier + " is already registered.", nameof(identifier));
                s_engines.Add(identifier, engine);
            }
        }

        /// <summary>Frees the accesses the engine gave and then the engine itself; an unknown identifier does nothing.</summary>
        public static void UnregisterPointCloudEngine(string identifier)
        {
            IPointCloudEngine engine;
            var accesses = new List<IPointCloudAccess>();
            lock (s_engines)
            {
                if (identifier == null || !s_engines.TryGetValue(identifier, out engine))
                    return;
                s_engines.Remove(identifier);
                foreach (string key in new List<string>(s_accesses.Keys))
                {
                    if (key.StartsWith(identifier + "\n", StringComparison.Ordinal))
                    {
                        accesses.Add(s_accesses[key]);
                        s_accesses.Remove(key);
                    }
                }
            }
            foreach (IPointCloudAccess access in accesses)
                access?.Free();
            engine.Free();
        }

        internal static bool IsRegistered(string engineIdentifier)
        {
            lock (s_engines)
                return engineIdentifier != null && s_engines.ContainsKey(engineIdentifier);
        }

        /// <summary>
        /// The points of a point-cloud type, read through its engine: the access for the type's
        /// identifier makes a point-set iterator for the filter and view, and the host reads it in
        /// chunks into a native buffer of CloudPoint until it returns fewer than asked, or until
        /// numPoints points are kept. Points the filter refuses are dropped. Empty when the engine
        /// gives no access or no iterator.
        /// </summary>
        internal static PointCollection ReadPoints(string engineIdentifier, string typeIdentifier,
            PointCloudFilter filter, double averageDistance, int numPoints, ElementId viewId)
        {
            var points = new List<CloudPoint>();
            IPointCloudAccess access = GetAccess(engineIdentifier, typeIdentifier);
            IPointSetIterator iterator = access?.CreatePointSetIterator(filter, averageDistance, viewId);
            if (iterator == null)
                return new PointCollection(points.ToArray());

            int size = Marshal.SizeOf(typeof(CloudPoint));
            IntPtr buffer = Marshal.AllocHGlobal(size * ChunkSize);
            try
            {
                while (points.Count < numPoints)
                {
                    int read = iterator.ReadPoints(buffer, ChunkSize);
                    for (int i = 0; i < read && points.Count < numPoints; i++)
                    {
                        var p = (CloudPoint)Marshal.PtrToStructure(buffer + i * size, typeof(CloudPoint));
                        if (filter == null || filter.TestPoint(p))
                            points.Add(p);
                    }
                    if (read < ChunkSize)
                        break;
                }
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
                iterator.Free();
            }
            return new PointCollection(points.ToArray());
        }

        private static IPointCloudAccess GetAccess(string engineIdentifier, string typeIdentifier)
        {
            IPointCloudEngine engine;
            lock (s_engines)
            {
                if (engineIdentifier == null || !s_engines.TryGetValue(engineIdentifier, out engine))
                    throw new InvalidOperationException("No point-cloud engine " + engineIdentifier + " is registered.");
                string key = engineIdentifier + "\n" + typeIdentifier;
                if (s_accesses.TryGetValue(key, out IPointCloudAccess known))
                    return known;
            }
            IPointCloudAccess access = engine.CreatePointCloudAccess(typeIdentifier);
            lock (s_engines)
                s_accesses[engineIdentifier + "\n" + typeIdentifier] = access;
            return access;
        }
    }
}
