/*
 * Transform contract that applies to points, vectors and scalars, and also applies its inverse to
 * points. It exposes the same transform as a scale, a quaternion, a 3x3 rotation, a 4x4 matrix and
 * a translation.
 */
namespace SelviZa.LinearAlgebra {
    public interface ITransform {
        Point3D ApplyTo(Point3D point);
        Point3D ApplyInverseTo(Point3D point);
        Vector3D ApplyTo(Vector3D vector);
        double ApplyTo(double scalar);
        Vector3D Rotate(Vector3D vector);
        Vector3DFloat Rotate(Vector3DFloat vector);
        double Scale { get; }
        Quaternion Quaternion { get; }
        Matrix4x4 Matrix { get; }
        Matrix3x3 Rotation { get; }
        Vector3D Translation { get; }
        bool IsIdentity { get; }
    }
}
