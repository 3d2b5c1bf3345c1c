/*
 * Copies the X, Y and Z components between Revit XYZ values and the linear-algebra Point3D,
 * Vector3D and CwDouble3D types, with no change of basis or units; the point and vector variants
 * differ only in the target type. The list helpers map each element through the single-value
 * converters and return a new list in the same order.
 */
using System.Collections.Generic;
using System.Linq;
using SelviZa.CloudWorx.Interface;
using SelviZa.LinearAlgebra;

using Autodesk.Revit.DB;

namespace CloudWorx
{
    /// <summary>
    /// Conversion contex object
    /// </summary>
    public static class ConvertPoint
    {
        public static Point3D XYZToPoint3D(XYZ Revpoint)
        {
            return new Point3D(Revpoint.X, Revpoint.Y, Revpoint.Z);
        }

        public static Vector3D XYZToVector3D(XYZ Revpoint)
        {
            return new Vector3D(Revpoint.X, Revpoint.Y, Revpoint.Z); //return Vector
        }

        public static XYZ Vector3DToXYZ(Vector3D Vector3Dpoint)
        {
            return new XYZ(Vector3Dpoint.X, Vector3Dpoint.Y, Vector3Dpoint.Z); //return Vector
        }

        public static XYZ Point3DToXYZ(Point3D Point3Dpoint)
        {
            return new XYZ(Point3Dpoint.X, Point3Dpoint.Y, Point3Dpoint.Z); //return Vector
        }

        public static XYZ CwDouble3DToXYZ(CwDouble3D Cwpoint)
        {
            return new XYZ(Cwpoint.X, Cwpoint.Y, Cwpoint.Z); //return Vector
        }

        public static CwDouble3D XYZToCwDouble3D(XYZ Revpoint)
        {
            return new CwDouble3D(Revpoint.X, Revpoint.Y, Revpoint.Z);
        }

        /// <summary>
        /// A null list throws from Select, and an empty list gives an empty list.
        /// </summary>
        public static IList<XYZ> Point3DListToXYZList(IList<Point3D> points)
        {
            return points.Select(Point3DToXYZ).ToList();
        }

        public static IList<Point3D> XYZListToPoint3DList(IList<XYZ> points)
        {
            return points.Select(XYZToPoint3D).ToList();
        }
    }
}
