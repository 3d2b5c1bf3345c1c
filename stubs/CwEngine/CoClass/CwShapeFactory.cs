// Stand-in for the point-cloud engine's shape factory and geometry objects (COM coclasses
// CwShapeFactory, CwLine3d, CwPolyline3d, CwArc3d, CwSurface, CwCylinder, CwPlanarPatch): the
// other halves of 004's CoClass files. Each object holds the values it was built from.
using System;
using SelviZa.CloudWorx.Interface;

namespace SelviZa.CloudWorx.CoClass
{
    public partial class CwShapeFactory
    {
        /// <summary>Origin = start; the pose's Z axis runs to end; Height = |end - start|.</summary>
        public ICwCylinder CreateCylinder(CwDouble3D start, CwDouble3D end, double radius)
        {
            CwDouble3D axis = end - start;
            if (axis.IsZeroLength || !(radius > 0))
                throw new ArgumentException("Degenerate cylinder.");
            return CwCylinder.Create(new CwRigidTxf(start, Frame(axis.UnitVector(), Perpendicular(axis))), axis.Length, radius);
        }

        /// <summary>Origin = centroid; pose Z = the polygon's normal (Newell), X = its first edge;
        /// the vertices are kept in the pose's XY plane.</summary>
        public ICwPlanarPatch CreatePatch(int nVertex, CwDouble3D[] boundary)
        {
            if (boundary == null || nVertex < 3 || nVertex > boundary.Length)
                throw new ArgumentException("A patch needs at least 3 vertices.");
            CwDouble3D c = CwDouble3D.Zero, n = CwDouble3D.Zero;
            for (int i = 0; i < nVertex; i++)
            {
                CwDouble3D a = boundary[i], b = boundary[(i + 1) % nVertex];
                n += new CwDouble3D((a.Y - b.Y) * (a.Z + b.Z), (a.Z - b.Z) * (a.X + b.X), (a.X - b.X) * (a.Y + b.Y));
                c += a;
            }
            c = c / nVertex;
            if (n.IsZeroLength)
                throw new ArgumentException("Degenerate patch.");
            n = n.UnitVector();
            CwDouble3D x = CwDouble3D.Zero;
            for (int i = 1; i < nVertex && x.IsZeroLength; i++)
            {
                CwDouble3D e = boundary[i] - boundary[0];
                x = (e - e.Dot(n) * n).UnitVector();
            }
            var pose = new CwRigidTxf(c, Frame(n, x));
            var vertices = new CwDouble2D[nVertex];
            CwDouble3D y = n.Cross(x);
            for (int i = 0; i < nVertex; i++)
            {
                CwDouble3D q = boundary[i] - c;
                vertices[i] = new CwDouble2D(q.Dot(x), q.Dot(y));
            }
            return CwPlanarPatch.Create(pose, vertices);
        }

        public ICwLine3d CreateLine(CwDouble3D start, CwDouble3D end)
        {
            return CwLine3d.Create(start, end);
        }

        /// <summary>The arc from start through mid to end: pose at the circumcentre, X towards
        /// start, Z the normal about which the sweep to end is positive.</summary>
        public ICwArc3d CreateArc3P(CwDouble3D start, CwDouble3D mid, CwDouble3D end)
        {
            CwRigidTxf pose = Circle(start, mid, end, out double radius);
            CwDouble3D q = pose.Inverse().Transform(end);
            double sweep = Math.Atan2(q.Y, q.X);
            if (sweep <= 0)
                sweep += 2 * Math.PI;
            return CwArc3d.Create(pose, radius, sweep);
        }

        /// <summary>The full circle through three points.</summary>
        public ICwArc3d CreateCircle3P(CwDouble3D p0, CwDouble3D p1, CwDouble3D p2)
        {
            CwRigidTxf pose = Circle(p0, p1, p2, out double radius);
            return CwArc3d.Create(pose, radius, 2 * Math.PI);
        }

        private static CwRigidTxf Circle(CwDouble3D a, CwDouble3D b, CwDouble3D c, out double radius)
        {
            CwDouble3D u = b - a, v = c - a, w = u.Cross(v);
            double w2 = w.Dot(w);
            if (w2 <= 1e-24 * u.Dot(u) * v.Dot(v) || w2 == 0)
                throw new ArgumentException("The points are collinear.");
            CwDouble3D center = a + (u.Dot(u) * v.Cross(w) + v.Dot(v) * w.Cross(u)) / (2 * w2);
            radius = (a - center).Length;
            return new CwRigidTxf(center, Frame(w.UnitVector(), (a - center).UnitVector()));
        }

        /// <summary>The rotation taking Z to z and X to x (x perpendicular to z).</summary>
        internal static CwQuat4D Frame(CwDouble3D z, CwDouble3D x)
        {
            return CwQuat4D.FromAxes(x, z.Cross(x), z);
        }

        private static CwDouble3D Perpendicular(CwDouble3D a)
        {
            CwDouble3D t = Math.Abs(a.X) < 0.9 * a.Length ? CwDouble3D.XAxis : CwDouble3D.YAxis;
            return a.Cross(t).Cross(a).UnitVector();
        }
    }

    public partial class CwLine3d
    {
        private CwDouble3D _start;
        private CwDouble3D _end;

        internal static CwLine3d Create(CwDouble3D start, CwDouble3D end)
        {
            return new CwLine3d { _start = start, _end = end };
        }

        public CwDouble3D StartPoint => _start;
        public CwDouble3D EndPoint => _end;
    }

    public partial class CwPolyline3d
    {
        private CwDouble3D[] _vertices = new CwDouble3D[0];

        internal static CwPolyline3d Create(CwDouble3D[] vertices)
        {
            return new CwPolyline3d { _vertices = (CwDouble3D[])vertices.Clone() };
        }

        public int VertexCount => _vertices.Length;
        public CwDouble3D Vertex(int i) => _vertices[i];
        public CwDouble3D StartPoint => _vertices[0];
        public CwDouble3D EndPoint => _vertices[_vertices.Length - 1];
    }

    public partial class CwArc3d
    {
        private CwRigidTxf _pose = CwRigidTxf.Identity;
        private double _radius;
        private double _endAngle;

        internal static CwArc3d Create(CwRigidTxf pose, double radius, double endAngle)
        {
            return new CwArc3d { _pose = pose, _radius = radius, _endAngle = endAngle };
        }

        public CwRigidTxf Pose => _pose;
        public double Radius => _radius;
        public double EndAngle => _endAngle;
        public CwDouble3D StartPoint => _pose.Transform(new CwDouble3D(_radius, 0, 0));
        public CwDouble3D EndPoint => _pose.Transform(new CwDouble3D(_radius * Math.Cos(_endAngle), _radius * Math.Sin(_endAngle), 0));
    }

    public partial class CwSurface
    {
        private CwRigidTxf _pose = CwRigidTxf.Identity;

        public CwRigidTxf Pose => _pose;
        public CwDouble3D Origin => _pose.Translation;
    }

    public partial class CwCylinder
    {
        private CwRigidTxf _pose = CwRigidTxf.Identity;
        private double _height;
        private double _radius;

        internal static CwCylinder Create(CwRigidTxf pose, double height, double radius)
        {
            return new CwCylinder { _pose = pose, _height = height, _radius = radius };
        }

        public CwRigidTxf Pose => _pose;
        public CwDouble3D Origin => _pose.Translation;
        public double Height => _height;
        public double Radius => _radius;
    }

    public partial class CwPlanarPatch
    {
        private CwRigidTxf _pose = CwRigidTxf.Identity;
        private CwDouble2D[] _vertices = new CwDouble2D[0];

        internal static CwPlanarPatch Create(CwRigidTxf pose, CwDouble2D[] vertices)
        {
            return new CwPlanarPatch { _pose = pose, _vertices = vertices };
        }

        public CwRigidTxf Pose => _pose;
        public CwDouble3D Origin => _pose.Translation;
        public int VertexCount => _vertices.Length;
        public CwDouble2D Vertex(int i) => _vertices[i];
    }
}
