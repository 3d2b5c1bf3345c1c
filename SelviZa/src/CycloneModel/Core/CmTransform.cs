/*
 * Represents a 4x4 homogeneous transform stored column-major in a 16-element array. Element (row
 * i, column j) sits at index i + j*4, and the translation occupies indices 12 to 14. Constructors
 * and the SetPerspective/SetOrtho factories fill that array for rotations, scales, translations,
 * look-at and camera views, viewport mappings and projections. The _Perspective flag records
 * whether the bottom row should be treated as projective. Transform divides by w only when that
 * flag is set, and Multiply composes so that the right-hand operand acts on points first.
 */
using System;
using System.Collections.Generic;
using SelviZa.LinearAlgebra;

namespace SelviZa.CycloneModel.Core
{
    public class CmTransform : ICloneable, IEquatable<CmTransform>
    {
        /// <summary>
        /// Column-major storage. Readonly fixes the array reference, so CopyFrom and Invert
        /// overwrite its contents rather than replacing it.
        /// </summary>
        public readonly double[] _Comp = new double[16];

        /// <summary>
        /// Tells Transform whether to divide by the homogeneous w. The projection factories and
        /// VerifyPerspective set it, SetIdent clears it, and Multiply ORs the flags of both
        /// factors.
        /// </summary>
        public bool _Perspective;

        /// <summary>
        /// Returns a new identity instance on each read, so callers can mutate the result without
        /// affecting anyone else.
        /// </summary>
        public static CmTransform Ident
        {
            get { return new CmTransform(); }
        }

        public bool Perspective
        {
            get { return _Perspective; }
        }

        /// <summary>
        /// i is the row and j the column; for example this[0, 3] reads index 12, the x translation.
        /// </summary>
        public double this[int i, int j]
        {
            get { return _Comp[i + j * 4]; }
            set { _Comp[i + j * 4] = value; }
        }

        /// <summary>
        /// Raw access into the column-major array, bypassing the row/column mapping.
        /// </summary>
        public double this[int i]
        {
            get { return _Comp[i]; }
            set { _Comp[i] = value; }
        }

        /// <summary>
        /// Returns the first three entries of row i (indices i, i+4, i+8), omitting the fourth
        /// column.
        /// </summary>
        public Vector3D Row(int i)
        {
            return new Vector3D(_Comp[i], _Comp[i + 4], _Comp[i + 8]);
        }

        /// <summary>
        /// Returns the first three entries of column i; Column(3) gives the translation.
        /// </summary>
        public Vector3D Column(int i)
        {
            return new Vector3D(_Comp[i*4], _Comp[i*4 + 1], _Comp[i*4 + 2]);
        }

        /// <summary>
        /// Cube root of the absolute determinant of the upper-left 3x3 block, computed as
        /// exp(log|det|/3). A block with determinant 8 or -8 gives 2, so the sign of a reflection
        /// is not removed here.
        /// </summary>
        public double Scale
        {
            get
            {
                double det = _Comp[0]*_Comp[5]*_Comp[10] + _Comp[1]*_Comp[6]*_Comp[8] + _Comp[2]*_Comp[4]*_Comp[9]
                             - _Comp[2]*_Comp[5]*_Comp[8] - _Comp[0]*_Comp[6]*_Comp[9] - _Comp[1]*_Comp[4]*_Comp[10];

                // Try to get a scale, but be care of scale inversions
                return Math.Exp(Math.Log(Math.Abs(det))/3.0);
            }
        }

        /// <summary>
        /// Divides the upper-left block by Scale, so a uniform scale of 2 combined with a rotation
        /// yields the unscaled rotation. Index 1 receives row 0, column 1, the mapping the
        /// Matrix3x3 constructor reads back.
        /// </summary>
        public Matrix3x3 RotationMatrix
        {
            get
            {
                double scale = Scale;
                var m = new Matrix3x3();
                m[0] = _Comp[0]/scale;
                m[1] = _Comp[4]/scale;
                m[2] = _Comp[8]/scale;
                m[3] = _Comp[1]/scale;
                m[4] = _Comp[5]/scale;
                m[5] = _Comp[9]/scale;
                m[6] = _Comp[2]/scale;
                m[7] = _Comp[6]/scale;
                m[8] = _Comp[10]/scale;
                return m;
            }
        }

        public Quaternion Rotation
        {
            get { return new Quaternion(RotationMatrix); }
        }

        public Vector3D Translation
        {
            get { return new Vector3D(_Comp[12], _Comp[13], _Comp[14]); }
        }

        /// <summary>
        /// With rowMajor, output index i*4 + j holds row i, column j, transposing the storage.
        /// Otherwise the column-major order is copied as is. The result is always a fresh array.
        /// </summary>
        public double[] GetMatrix(bool rowMajor)
        {
            var matrix = new double[16];
            if (rowMajor)
            {
                for (int i = 0; i < 4; ++i)
                    for (int j = 0; j < 4; ++j)
                        matrix[i*4 + j] = _Comp[j*4 + i];
            }
            else
            {
                for (int i = 0; i < 16; ++i)
                    matrix[i] = _Comp[i];
            }
            return matrix;
        }

        public CmTransform()
        {
            SetIdent();
        }

        public CmTransform(CmTransform other)
        {
            CopyFrom(other);
        }

        /// <summary>
        /// Places the 3x3 matrix in the upper-left block using the reverse of RotationMatrix's
        /// index mapping. The translation stays zero and the flag false.
        /// </summary>
        public CmTransform(Matrix3x3 matrix)
        {
            SetIdent();
            _Comp[0] = matrix[0];
            _Comp[4] = matrix[1];
            _Comp[8] = matrix[2];
            _Comp[1] = matrix[3];
            _Comp[5] = matrix[4];
            _Comp[9] = matrix[5];
            _Comp[2] = matrix[6];
            _Comp[6] = matrix[7];
            _Comp[10] = matrix[8];
        }

        /// <summary>
        /// Goes through the Matrix3x3 constructor, so the result has zero translation and no
        /// perspective.
        /// </summary>
        public CmTransform(Quaternion rotation)
        {
            SetIdent();
            CopyFrom(new CmTransform(rotation.RotationMatrix));
        }

        /// <summary>
        /// Combines the rotation block and the translation of an ITransform; the bottom row stays
        /// (0, 0, 0, 1).
        /// </summary>
        public CmTransform(ITransform transform)
        {
            SetIdent();

            Matrix3x3 matrix = transform.Rotation;

            _Comp[0] = matrix[0];
            _Comp[4] = matrix[1];
            _Comp[8] = matrix[2];
            _Comp[1] = matrix[3];
            _Comp[5] = matrix[4];
            _Comp[9] = matrix[5];
            _Comp[2] = matrix[6];
            _Comp[6] = matrix[7];
            _Comp[10] = matrix[8];

            Vector3D vector = transform.Translation;

            _Comp[12] = vector.X;
            _Comp[13] = vector.Y;
            _Comp[14] = vector.Z;
        }

        public CmTransform(Vector3D translation)
        {
            SetIdent();
            _Comp[12] = translation.X;
            _Comp[13] = translation.Y;
            _Comp[14] = translation.Z;
        }

        public CmTransform(double scale)
        {
            SetIdent();
            _Comp[10] = _Comp[5] = _Comp[0] = scale;
        }

        /// <summary>
        /// Reads only the first three array elements, as the x, y and z scales.
        /// </summary>
        public CmTransform(double[] scale)
        {
            SetIdent();
            _Comp[0] = scale[0];
            _Comp[5] = scale[1];
            _Comp[10] = scale[2];
        }

        /// <summary>
        /// Elementary right-handed rotation by angle in radians; for 'z', row 0 becomes (cos, -sin)
        /// and row 1 (sin, cos) in the first two columns. Lower-case letters, upper-case letters or
        /// control characters 1 to 3 select the axis, and any other character throws.
        /// </summary>
        public CmTransform(char axis, double angle)
        {
            double sa = Math.Sin(angle);
            double ca = Math.Cos(angle);
            SetIdent();
            switch (axis)
            {
                case 'x':
                case 'X':
                case '\x1':
                    // R(x)
                    _Comp[10] = _Comp[5] = ca;
                    _Comp[9] = -sa;
                    _Comp[6] = sa;
                    break;
                case 'y':
                case 'Y':
                case '\x2':
                    // R(y)
                    _Comp[10] = _Comp[0] = ca;
                    _Comp[2] = -sa;
                    _Comp[8] = sa;
                    break;
                case 'z':
                case 'Z':
                case '\x3':
                    // R(z)
                    _Comp[5] = _Comp[0] = ca;
                    _Comp[4] = -sa;
                    _Comp[1] = sa;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Look-at view: z points from target back to position, and x = up × z and y = z × x
        /// complete an orthonormal basis. An up vector parallel to the viewing direction throws.
        /// </summary>
        public CmTransform(Point3D position, Point3D target, Vector3D up)
        {
            Vector3D vector = position - target;
            var zVec = vector.UnitVector();
            var yVec = up.UnitVector();
            if (yVec.IsParallel(zVec))
                throw new ArgumentOutOfRangeException();

            var xVec = yVec.Cross(zVec).UnitVector();
            // Recomputing y makes it perpendicular to z even when up was not.
            yVec = zVec.Cross(xVec).UnitVector();

            var matrix = new CmTransform(new Matrix3x3(xVec, yVec, zVec));
            var translate = new CmTransform(-(Vector3D) position);
            // Because Multiply applies its right operand first, points are moved so the eye is at
            // the origin and then rotated.
            CopyFrom(matrix*translate);
        }

        /// <summary>
        /// Camera view from an origin and orientation: points are translated by -origin, then
        /// rotated by the negated quaternion.
        /// </summary>
        public CmTransform(Point3D cameraOrigin, Quaternion cameraRotation)
        {
            var
                    rotate =
                            new CmTransform(-cameraRotation); // This inverts the rotation as required by OpenGL camera model
            var translate = new CmTransform(-(Vector3D) cameraOrigin);
            CopyFrom(rotate*translate);
        }

        /// <summary>
        /// Viewport mapping from normalised coordinates in [-1, 1] to the rectangle, with z passing
        /// through. With x0 = 0, x1 = 800, y0 = 0, y1 = 600, x = -1 maps to 0 and 1 maps to 800. y
        /// = 1 maps to 0 and -1 maps to 600, which flips the vertical axis.
        /// </summary>
        public CmTransform(double x0, double y0, double x1, double y1)
        {
            SetIdent();
            _Comp[0] = (x1 - x0)/2.0;
            _Comp[5] = (y0 - y1)/2.0;
            _Comp[10] = 1.0;
            _Comp[12] = (x1 + x0)/2.0;
            _Comp[13] = (y1 + y0)/2.0;
            _Comp[14] = 0.0;
        }

        /// <summary>
        /// Perspective projection: angle is the vertical field of view in radians and aspect is
        /// width over height. Near and far are clamped first. If both are near zero they become
        /// 0.001 and 1e10; a near value below 0.001 is raised to it; a far value not beyond near is
        /// pushed 1e10 past it.
        /// </summary>
        public static CmTransform SetPerspective(double aspect, double angle, double nc, double fc)
        {
            if (Math.Abs(nc) < 1e-6 && Math.Abs(fc) < 1e-6)
            {
                nc = 0.001;
                fc = 1e10;
            }

            if (nc < 0.001)
            {
                nc = 0.001;
            }

            if (fc <= nc)
            {
                fc = nc + 1e10;
            }

            var proj = new CmTransform();

            // Dividing by aspect makes [0] equal to [5]/aspect, so [5] is 1/tan(angle/2).
            double f = 1.0/Math.Tan(angle/2.0)/aspect;
            proj._Comp[0] = f;
            proj._Comp[5] = f*aspect;
            // Together with w = -z from [11] and [15], these map z = -nc to depth 0 and z = -fc to
            // 1 after division. At z = -fc the numerator is fc(nc - fc)/(nc - fc) = fc and w = fc.
            proj._Comp[10] = fc/(nc - fc);
            proj._Comp[14] = nc*fc/(nc - fc);
            proj._Comp[11] = -1.0;
            proj._Comp[15] = 0.0;

            proj._Perspective = true;
            return proj;
        }

        /// <summary>
        /// Orthographic projection centred on the origin: x in [-imageWid/2, imageWid/2] maps to
        /// [-1, 1], and z = -nc and z = -fc map to 0 and 1. An empty or inverted depth range is
        /// widened by 100000 on each side.
        /// </summary>
        public static CmTransform SetOrtho(double imageWid, double imageHei, double nc, double fc)
        {
            var proj = new CmTransform();

            if (fc <= nc)
            {
                nc -= 100000.0;
                fc += 100000.0;
            }

            proj._Comp[0] = 2.0/imageWid;
            proj._Comp[5] = 2.0/imageHei;
            proj._Comp[10] = 1.0/(nc - fc);
            proj._Comp[14] = nc/(nc - fc);

            proj._Perspective = false;
            return proj;
        }

        /// <summary>
        /// Loads 16 values, transposing when rowMajor is true, then derives the perspective flag
        /// from the bottom row.
        /// </summary>
        public CmTransform(double[] matrix, bool rowMajor)
        {
            if (rowMajor)
            {
                for (int i = 0; i < 4; i++)
                    for (int j = 0; j < 4; j++)
                        _Comp[i*4 + j] = matrix[j*4 + i];
            }
            else
            {
                for (int i = 0; i < 16; i++)
                    _Comp[i] = matrix[i];
            }
            VerifyPerspective();
        }

        /// <summary>
        /// Indices 0 and 15 fall outside the loop but are set to 1 by the next line.
        /// </summary>
        public void SetIdent()
        {
            for (int i = 1; i < 15; i++)
                _Comp[i] = 0.0;
            _Comp[0] = _Comp[5] = _Comp[10] = _Comp[15] = 1.0;
            _Perspective = false;
        }

        /// <summary>
        /// The flag stays false only when the bottom row is within Tolerances.Epsilon of (0, 0, 0,
        /// 1).
        /// </summary>
        private void VerifyPerspective()
        {
            if (Math.Abs(_Comp[3]) <= Tolerances.Epsilon && Math.Abs(_Comp[7]) <= Tolerances.Epsilon &&
                Math.Abs(_Comp[11]) <= Tolerances.Epsilon &&
                Math.Abs(_Comp[15] - 1.0) <= Tolerances.Epsilon)
                _Perspective = false;
            else
                _Perspective = true;
        }

        /// <summary>
        /// In-place Gauss-Jordan inversion of a column-major 4x4 array. Returns 0 as soon as a
        /// column has only exact zeros at or below the diagonal, leaving the array partly modified;
        /// returns 1 on success.
        /// </summary>
        private static int inverse_matrix(double[] a)
        {
            var indx = new int[4];
            for (int i = 0; i < 4; i++)
                indx[i] = i;

            // full pivoting
            for (int k = 0; k < 4; k++)
            {
                // The pivot is the largest-magnitude entry of column k among rows k to 3; its row
                // is swapped into row k and recorded in indx.
                int l = 0;
                double am = 0.0;
                for (int i = k; i < 4; i++)
                {
                    if (Math.Abs(am) < Math.Abs(a[i + k*4]))
                    {
                        am = a[i + k*4];
                        l = i;
                    }
                }

                if (am == 0.0) return 0;

                indx[k] = l;
                if (l != k)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        var dtemp = a[k + j*4];
                        a[k + j*4] = a[l + j*4];
                        a[l + j*4] = dtemp;
                    }
                }
                // Replaces the pivot with its reciprocal, scales the pivot column, eliminates the
                // other entries and scales the pivot row, so the inverse builds up in the same
                // storage.
                var r = 1.0/am;
                a[k + k*4] = r;
                for (int i = 0; i < 4; i++)
                {
                    if (i != k) a[i + k*4] = -a[i + k*4]*r;
                }
                for (int i = 0; i < 4; i++)
                {
                    if (i != k)
                    {
                        for (int j = 0; j < 4; j++)
                            if (j != k)
                                a[i + j*4] = a[i + j*4] + a[i + k*4]*a[k + j*4];
                    }
                }
                for (int j = 0; j < 4; j++)
                {
                    if (j != k) a[k + j*4] = a[k + j*4]*r;
                }
            }
            // Undoes the row swaps by swapping columns in reverse order. indx[3] always ends as 3,
            // so the loop starts at 2.
            for (int l = 2; l >= 0; l--)
            {
                int k = indx[l];
                if (k != l)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        double temp = a[i + l*4];
                        a[i + l*4] = a[i + k*4];
                        a[i + k*4] = temp;
                    }
                }
            }
            return (1);
        }

        /// <summary>
        /// Inverts in place and returns this for chaining. The work is done on a copy, so a
        /// singular matrix is left unchanged with no error reported. The perspective flag is kept
        /// as is.
        /// </summary>
        public CmTransform Invert()
        {
            var ni = new double[16];
            Array.Copy(_Comp, ni, 16);
            int result = inverse_matrix(ni);
            if (result == 1)
                Array.Copy(ni, _Comp, 16);
            return this;
        }

        /// <summary>
        /// Non-mutating variant that inverts a copy.
        /// </summary>
        public CmTransform Inverse()
        {
            var neu = new CmTransform(this);
            return neu.Invert();
        }

        /// <summary>
        /// Applies the full matrix, including translation. With the perspective flag set, x, y and
        /// z are divided by w unless w is exactly 0 or 1; a point with w = 0 is returned undivided.
        /// </summary>
        public Point3D Transform(Point3D p)
        {
            Point3D r = new Point3D();
            r.X = _Comp[0]*p.X + _Comp[4]*p.Y + _Comp[8]*p.Z + _Comp[12];
            r.Y = _Comp[1]*p.X + _Comp[5]*p.Y + _Comp[9]*p.Z + _Comp[13];
            r.Z = _Comp[2]*p.X + _Comp[6]*p.Y + _Comp[10]*p.Z + _Comp[14];

            if (_Perspective)
            {
                double r4 = _Comp[3]*p.X + _Comp[7]*p.Y + _Comp[11]*p.Z + _Comp[15];
                if (r4 != 0.0 && r4 != 1.0)
                {
                    // Need to normalize
                    double sw = 1.0/r4;
                    r.X *= sw;
                    r.Y *= sw;
                    r.Z *= sw;
                }
            }

            return r;
        }

        /// <summary>
        /// Like the point version but ignores the translation column. The w used for division still
        /// includes [15].
        /// </summary>
        public Vector3D Transform(Vector3D p)
        {
            Vector3D r = new Vector3D();
            r.X = _Comp[0]*p.X + _Comp[4]*p.Y + _Comp[8]*p.Z;
            r.Y = _Comp[1]*p.X + _Comp[5]*p.Y + _Comp[9]*p.Z;
            r.Z = _Comp[2]*p.X + _Comp[6]*p.Y + _Comp[10]*p.Z;

            if (_Perspective)
            {
                double r4 = _Comp[3]*p.X + _Comp[7]*p.Y + _Comp[11]*p.Z + _Comp[15];
                if (r4 != 0.0 && r4 != 1.0)
                {
                    // Need to normalize
                    double sw = 1.0/r4;
                    r.X *= sw;
                    r.Y *= sw;
                    r.Z *= sw;
                }
            }

            return r;
        }

        /// <summary>
        /// Computes this × another: result(i, j) sums this(i, k) × another(k, j). So (A * B)
        /// applied to a point equals A applied to the result of B.
        /// </summary>
        public CmTransform Multiply(CmTransform another)
        {
            var result = new CmTransform();
            for (int i = 0; i < 4; ++i)
            {
                for (int j = 0; j < 4; ++j)
                {
                    double sum = 0.0;
                    for (int k = 0; k < 4; ++k)
                        sum += _Comp[i + k*4]*another._Comp[k + j*4];
                    result._Comp[i + j*4] = sum;
                }
            }
            result._Perspective = _Perspective || another._Perspective;
            return result;
        }

        /// <summary>
        /// Compares each component within Tolerances.Epsilon and requires identical perspective
        /// flags. Two nulls compare equal; one null does not.
        /// </summary>
        public static bool operator ==(CmTransform a, CmTransform b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null))
                return false;
            if (ReferenceEquals(b, null))
                return false;
            if (a._Perspective != b._Perspective)
                return false;
            for (int i = 0; i < 16; ++i)
            {
                if (Math.Abs(a._Comp[i] - b._Comp[i]) > Tolerances.Epsilon)
                    return false;
            }
            return true;
        }

        public static bool operator !=(CmTransform a, CmTransform b)
        {
            return !(a == b);
        }

        public static Point3D operator *(CmTransform trans, Point3D pnt)
        {
            return trans.Transform(pnt);
        }

        /// <summary>
        /// Operand order does not matter for points or vectors; both forms transform the value as a
        /// column vector.
        /// </summary>
        public static Point3D operator *(Point3D pnt, CmTransform trans)
        {
            return trans.Transform(pnt);
        }

        public static Vector3D operator *(CmTransform trans, Vector3D pnt)
        {
            return trans.Transform(pnt);
        }

        public static Vector3D operator *(Vector3D pnt, CmTransform trans)
        {
            return trans.Transform(pnt);
        }

        public static CmTransform operator *(CmTransform t1, CmTransform t2)
        {
            return t1.Multiply(t2);
        }

        /// <summary>
        /// Returns a new list of transformed points and leaves the input list unchanged.
        /// </summary>
        public static IList<Point3D> operator *(CmTransform transform, IList<Point3D> points)
        {
            var result = new List<Point3D>(points.Count);
            foreach (var point in points)
                result.Add(transform*point);
            return result;
        }

        public static IList<Vector3D> operator *(CmTransform transform, IList<Vector3D> vectors)
        {
            var result = new List<Vector3D>(vectors.Count);
            foreach (var vec in vectors)
                result.Add(transform*vec);
            return result;
        }

        public object Clone()
        {
            return new CmTransform(this);
        }

        /// <summary>
        /// Copies the flag and writes the values into the existing array, so every reference to
        /// this instance sees the change.
        /// </summary>
        public void CopyFrom(CmTransform other)
        {
            _Perspective = other._Perspective;
            Array.Copy(other._Comp, _Comp, 16);
        }

        public bool Equals(CmTransform other)
        {
            return this == other;
        }

        public override string ToString()
        {
            return string.Format("CmTransform[]");
        }

        public override bool Equals(object obj)
        {
            if (obj is CmTransform)
                return Equals((CmTransform) obj);
            else
                return false;
        }

        /// <summary>
        /// Combines the flag and the exact hash of every component with XOR.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = _Perspective.GetHashCode();
            for (int i = 0; i < 16; ++i)
                hash = hash ^ _Comp[i].GetHashCode();
            return hash;
        }
    }
}
