// Stand-in for the point-cloud engine's view factory and view camera (COM coclasses CwViewFactory,
// CwViewCamera): the other halves of 004's CoClass/cwviewfactory.cs and cwviewcamera.cs.
// The camera model is the one of the native stand-in (stubs/CwEngine/native/render.c).
using System;
using SelviZa.CloudWorx.Interface;

namespace SelviZa.CloudWorx.CoClass
{
    public partial class CwViewFactory
    {
        public ICwViewCamera CreateViewCamera()
        {
            return CwViewCamera.Create();
        }
    }

    public partial class CwViewCamera
    {
        private int _width = 1000;
        private int _height = 1000;
        private bool _orthographic = true;
        private CwDouble3D _eye;
        private CwDouble3D _dir = new CwDouble3D(0, 0, -1);
        private CwDouble3D _up = new CwDouble3D(0, 1, 0);
        private double _fov = Math.PI / 4;
        private double _orthoHeight = 1.0;

        internal static CwViewCamera Create()
        {
            return new CwViewCamera();
        }

        public int Width => _width;
        public int Height => _height;
        public int ScalePolicy => 0;
        public double ImageSize => _orthoHeight;
        public bool IsOrthographic => _orthographic;
        public CwDouble3D CameraOrigin => _eye;
        public CwQuat4D CameraRotation => CwQuat4D.FromAxes(Right, _up, -_dir);
        public double FieldOfView => _fov;
        public CwDouble3D ViewDir => _dir;
        public CwDouble3D UpDir => _up;
        public bool HasNearClip => false;
        public bool HasFarClip => false;
        public double NearClip => 0.0;
        public double FarClip => 0.0;

        private CwDouble3D Right => _dir.Cross(_up).UnitVector();

        private double Focal => 0.5 * _height / Math.Tan(0.5 * (_fov > 1e-6 && _fov < 3.1 ? _fov : Math.PI / 4));

        private double PixelsPerUnit => _orthoHeight > 0 ? _height / _orthoHeight : 1.0;

        public void SetView(int width, int height, bool isOrthographic, CwDouble3D eye, CwDouble3D viewDir, CwDouble3D upDir,
            double fieldOfView, double orthoHeight)
        {
            CwDouble3D d = viewDir.UnitVector();
            CwDouble3D r = d.Cross(upDir).UnitVector();
            if (width <= 0 || height <= 0 || d.IsZeroLength || r.IsZeroLength)
                throw new ArgumentException("Invalid camera.");
            _width = width;
            _height = height;
            _orthographic = isOrthographic;
            _eye = eye;
            _dir = d;
            _up = r.Cross(d);
            _fov = fieldOfView;
            _orthoHeight = orthoHeight;
        }

        public bool ProjectPoint(CwDouble3D p, out int px, out int py)
        {
            CwDouble3D q = p - _eye;
            double z = q.Dot(_dir), x = q.Dot(Right), y = q.Dot(_up);
            double fx, fy;
            if (_orthographic)
            {
                double s = PixelsPerUnit;
                fx = 0.5 * _width + s * x;
                fy = 0.5 * _height - s * y;
            }
            else
            {
                if (z <= 1e-9)
                {
                    px = py = 0;
                    return false;
                }
                double f = Focal;
                fx = 0.5 * _width + f * x / z;
                fy = 0.5 * _height - f * y / z;
            }
            px = (int)Math.Floor(fx + 0.5);
            py = (int)Math.Floor(fy + 0.5);
            return fx >= 0 && fy >= 0 && fx < _width && fy < _height;
        }

        public void UnprojectPoint(int px, int py, ref CwDouble3D p)
        {
            double dx = px - 0.5 * _width, dy = 0.5 * _height - py;
            double depth = (p - _eye).Dot(_dir);
            if (_orthographic)
            {
                double s = PixelsPerUnit;
                p = _eye + (dx / s) * Right + (dy / s) * _up + depth * _dir;
            }
            else
            {
                // The pixel's ray meets the plane at the given depth.
                CwDouble3D ray = Focal * _dir + dx * Right + dy * _up;
                p = _eye + (depth / Focal) * ray;
            }
        }
    }
}
