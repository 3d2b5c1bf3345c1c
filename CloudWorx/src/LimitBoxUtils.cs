using System.Linq;
using Autodesk.Revit.DB;
using SelviZa.CloudWorx.Interface;

namespace CloudWorx
{
    public static class LimitBoxUtils
    {
        public static XYZ[] GetLimitBoxCorners(
            CwDouble3D center,
            CwDouble3D size,
            CwQuat4D quaternion
            )
        {
            /*
                         P7
                       /    \
                      /      \
                     e        \
                    /          P6
                  P3            |
                   |     c      |
                   |            |
                   |            P5
                   |           /
                   |          /
              b    |         a
                   |        /
                  /         |
                 /          |
                P2 -------- P4
                 /
                /
             P0-- d -------- P1
             

             with P6 = P0 + (b + c + d);
             */
            var revitX = quaternion * CwDouble3D.XAxis;
            // The rotated unit axes are scaled by the box size, and the origin is the center minus
            // half of all three edges. For example, size (2,4,6) at the center (0,0,0) with no
            // rotation gives the origin (-1,-2,-3).
            var revitY = quaternion * CwDouble3D.YAxis;
            var revitZ = quaternion * CwDouble3D.ZAxis;

            revitX = size.X * revitX;
            revitY = size.Y * revitY;
            revitZ = size.Z * revitZ;
            var orig = center - 0.5 * (revitX + revitY + revitZ);
            

            var points = new CwDouble3D[4];
            points[0] = orig;
            points[1] = points[0] + revitX;
            points[2] = points[0] + revitY;
            points[3] = points[0] + revitZ;
            return points.Select(v => Util.ToXYZ(v)).ToArray();
        }
        public static BoundingBoxXYZ GetBoundingBox(
            CwDouble3D center,
            CwDouble3D size,
            CwQuat4D quaternion
            )
        {
            // quaternion is of unit length. 
            // So we only need to use corner2 - corner0 and corner3 - corner0 to get the whole picture
            var cornerPoints = GetLimitBoxCorners(center, size, quaternion);
            // All eight corners are built from the three edges, and Min and Max are taken
            // component-wise over them, so the axis-aligned box encloses the rotated box.
            var o = cornerPoints[0];
            var a = cornerPoints[1] - o;
            var b = cornerPoints[2] - o;
            var c = cornerPoints[3] - o;
            var all = new[] { o, o + a, o + b, o + c, o + a + b, o + a + c, o + b + c, o + a + b + c };
            return new BoundingBoxXYZ()
            {
                Min = new XYZ(all.Min(p => p.X), all.Min(p => p.Y), all.Min(p => p.Z)),
                Max = new XYZ(all.Max(p => p.X), all.Max(p => p.Y), all.Max(p => p.Z))
            };
        }
    }
}
