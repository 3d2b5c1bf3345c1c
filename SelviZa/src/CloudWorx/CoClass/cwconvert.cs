/*
 * Converts values between the CloudWorx interop structs and the library's LinearAlgebra and RGBA
 * types. The To* methods go from interop structs to library types, and the TOCW overloads go the
 * other way. Composite conversions such as transforms, boxes and arrays call the single-value
 * overloads, so each type's component order is written in one place. The methods keep no state and
 * can be called in any order.
 */
using System.Reflection;
using SelviZa.LinearAlgebra;
using SelviZa.CycloneModel.Geometry;

namespace SelviZa.CloudWorx.CoClass
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public static class CwConvert
    {
        /// <summary>
        /// Copies X and Y unchanged; ToPoint2D below does the same and differs only in the type it
        /// returns.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public static LinearAlgebra.Vector2D ToVector2D(Interface.CwDouble2D value)
        {
            return new LinearAlgebra.Vector2D(value.X, value.Y);
        }
        [Obfuscation(Exclude = true)]
        public static LinearAlgebra.Point2D ToPoint2D(Interface.CwDouble2D value)
        {
            return new LinearAlgebra.Point2D(value.X, value.Y);
        }
        /// <summary>
        /// Component-for-component copy; ToPoint3D below is identical apart from the type it
        /// returns.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public static LinearAlgebra.Vector3D ToVector3D(Interface.CwDouble3D value)
        {
            return new LinearAlgebra.Vector3D(value.X, value.Y, value.Z);
        }
        [Obfuscation(Exclude = true)]
        public static LinearAlgebra.Point3D ToPoint3D(Interface.CwDouble3D value)
        {
            return new LinearAlgebra.Point3D(value.X, value.Y, value.Z);
        }
        /// <summary>
        /// Passes U, V, W, S in that order to the Quaternion constructor; TOCW(Quaternion) writes
        /// Uvw.X, Uvw.Y, Uvw.Z and Scalar back into the same U, V, W, S slots.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public static LinearAlgebra.Quaternion ToQuaternion(Interface.CwQuat4D value)
        {
            return new LinearAlgebra.Quaternion(value.U, value.V, value.W, value.S);
        }

        [Obfuscation(Exclude = true)]
        public static RGBA ToRGBA(Interface.CwRGBA value)
        {
            return new RGBA(value.R, value.G, value.B, value.A);
        }
        /// <summary>
        /// A rigid transform carries only rotation and translation, so the scale argument is fixed
        /// at 1; the parts are converted by ToQuaternion and ToVector3D.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public static LinearAlgebra.Transform ToTransform(Interface.CwRigidTxf txf)
        {
            return new LinearAlgebra.Transform(ToQuaternion(txf.Rotation), ToVector3D(txf.Translation), 1d);
        }

        [Obfuscation(Exclude = true)]
        public static Interface.CwDouble2D TOCW(Point2D point)
        {
            return new Interface.CwDouble2D(point.X, point.Y);
        }
        [Obfuscation(Exclude = true)]
        public static Interface.CwDouble2D TOCW(Vector2D point)
        {
            return new Interface.CwDouble2D(point.X, point.Y);
        }

        [Obfuscation(Exclude = true)]
        public static Interface.CwDouble3D TOCW(Point3D point)
        {
            return new Interface.CwDouble3D(point.X, point.Y, point.Z);
        }
        [Obfuscation(Exclude = true)]
        public static Interface.CwDouble3D TOCW(LinearAlgebra.Vector3D point)
        {
            return new Interface.CwDouble3D(point.X, point.Y, point.Z);
        }
        [Obfuscation(Exclude = true)]
        public static Interface.CwQuat4D TOCW(LinearAlgebra.Quaternion q)
        {
            return new Interface.CwQuat4D(q.Uvw.X, q.Uvw.Y, q.Uvw.Z, q.Scalar);
        }
        [Obfuscation(Exclude = true)]
        public static Interface.CwRGBA TOCW(RGBA v)
        {
            return new Interface.CwRGBA(v.r, v.g, v.b, v.a);
        }
        /// <summary>
        /// Only Translation and Quaternion are copied, so a transform whose Scale is 2 comes back
        /// as a rigid transform with no scale.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public static Interface.CwRigidTxf TOCW(LinearAlgebra.ITransform transform)
        {
            return new Interface.CwRigidTxf(TOCW(transform.Translation), TOCW(transform.Quaternion));
        }
        [Obfuscation(Exclude = true)]
        public static Interface.CwRigidTxf TOCW(LinearAlgebra.Point3D origin, LinearAlgebra.Quaternion rotation)
        {
            return new Interface.CwRigidTxf(TOCW(origin), TOCW(rotation));
        }
        /// <summary>
        /// The corners go through in the order given and are not sorted, so swapping the arguments
        /// swaps the box's two corners.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public static Interface.CwBox3D TOCW(Point3D min, Point3D max)
        {
            return new Interface.CwBox3D(TOCW(min), TOCW(max));
        }
        /// <summary>
        /// Builds a new array of the same length by converting each element in turn; an empty array
        /// gives an empty array, and a null array throws NullReferenceException at points.Length.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public static Interface.CwDouble3D[] TOCW(Point3D[] points)
        {
            var size = points.Length;
            var ret = new Interface.CwDouble3D[size];
            for (var i = 0; i < size; i++)
            {
                ret[i] = TOCW(points[i]);
            }
            return ret;
        }
        /// <summary>
        /// Same element-by-element copy for 2D points, with the same empty and null behaviour.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public static Interface.CwDouble2D[] TOCW(Point2D[] points)
        {
            var size = points.Length;
            var ret = new SelviZa.CloudWorx.Interface.CwDouble2D[size];
            for (var i = 0; i < size; i++)
            {
                ret[i] = TOCW(points[i]);
            }
            return ret;
        }
    }
}
