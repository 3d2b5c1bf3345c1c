/*
 * Hit object kinds and a read-only hit result that carries two points, an optional direction and
 * flags for whether there is a hit and a direction.
 */
using System.Reflection;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.GeomFacet {
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum CmHitObjectType {
        NONE = 0,
        POINT = 1,
        VERTEX = 2,
        EDGE = 3,
        /// <summary>
        /// INTERSECT has the same value, 3, as EDGE, so the two cannot be told apart once stored.
        /// </summary>
        INTERSECT = EDGE,
        CIRCLE = 4,
        PLANE = 5,
        CYLINDER = 6,
        SPHERE = 7,
        SURFACE = 8,
        /// <summary>
        /// MAX is an alias for the highest kind, SURFACE, value 8.
        /// </summary>
        MAX = SURFACE
    }

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public interface ICmHitInfo {
        CmHitObjectType ObjectType { get; }
        Point3D PointOn { get; }
        Point3D PointRef { get; }
        Vector3D Direction { get; }
        bool HasHit { get; }
        bool HasDirection { get; }
    }
}
