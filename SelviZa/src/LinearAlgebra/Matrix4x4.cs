using System;

namespace SelviZa.LinearAlgebra
{
    /// <summary>
    /// A 4x4 transform stored column by column in _Comp, where element (row i, column j) is _Comp[i
    /// + j * 4]. The translation is at 12, 13 and 14, and the bottom row is at 3, 7, 11 and 15.
    /// _Perspective decides whether Transform divides by w.
    /// </summary>
    public class Matrix4x4 : ICloneable, IEquatable<Matrix4x4>
    {
        /// <summary>
        /// identity matrix
        /// </summary>
        static public Matrix4x4 Ident { get { return new Matrix4x4(); } }

        /// <summary>
        /// elements
        /// </summary>
        public readonly double[] _Comp = new double[16];
        /// <summary>
        /// This flag is not recomputed when _Comp or the indexers are written directly. Callers
        /// that edit the bottom row must keep it in step themselves.
        /// </summary>
        public bool _Perspective;

        /// <summary>
        /// does this matrix has perspective components
        /// </summary>
        public bool Perspective
        {
            get { return _Perspective; }
        }

        /// <summary>
        /// component access
        /// </summary>
        public double this[int i, int j]
        {
            // i is the row and j is the column. For example, [0, 3] is _Comp[12], the X of the
            // translation.
            get { return _Comp[i + j * 4]; }
            set { _Comp[i + j * 4] = value; }
        }

        /// <summary>
        /// component access
        /// </summary>
        public double this[int i]
        {
            get { return _Comp[i]; }
            set { _Comp[i] = value; }
        }


        /// <summary>
        /// Get the Rotation and Scale from matrix.
        /// </summary>
        public Matrix3x3 RotationMatrix
        {
            get
            {
                Matrix3x3 res = new Matrix3x3();
                // Flat index k of the 3x3 takes element (row k / 3, column k % 3) of this matrix.
                // For example, res[1] is row 0, column 1, which is _Comp[4].
                res[0] = _Comp[0];
                res[1] = _Comp[4];
                res[2] = _Comp[8];
                res[3] = _Comp[1];
                res[4] = _Comp[5];
                res[5] = _Comp[9];
                res[6] = _Comp[2];
                res[7] = _Comp[6];
                res[8] = _Comp[10];
                return res;
            }
        }

        /// <summary>
        /// Get the translation from the matrix.
        /// </summary>
        public Vector3D Translation
        {
            get
            {
                // The translation is the fourth column.
                return new Vector3D(_Comp[12], _Comp[13], _Comp[14]);
            }
        }

        /// <summary>
        /// Identity matrix.
        /// </summary>
        public Matrix4x4()
        {
            SetIdent();
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="other">the other matrix.</param>
        public Matrix4x4(Matrix4x4 other)
        {
            CopyFrom(other);
        }

        /// <summary>
        /// Construct from rotation matrix.
        /// </summary>
        /// <param name="matrix">the rotation matrix.</param>
        public Matrix4x4(Matrix3x3 matrix)
        {
            SetIdent();
            // The same flat index mapping as RotationMatrix is used. Only the upper-left 3x3 is
            // set, so there is no translation and no perspective.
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
        /// Construct from quaternion.
        /// </summary>
        /// <param name="rotation">the quaternion.</param>
        public Matrix4x4(Quaternion rotation)
        {
            SetIdent();
            CopyFrom(new Matrix4x4(rotation.RotationMatrix));
        }

        /// <summary>
        /// Construct from a transform.
        /// </summary>
        /// <param name="transform">the transform.</param>
        public Matrix4x4(ITransform transform)
        {
            SetIdent();
            Matrix3x3 rotation = transform.Rotation;
            _Comp[0] = rotation[0];
            _Comp[4] = rotation[1];
            _Comp[8] = rotation[2];
            _Comp[1] = rotation[3];
            _Comp[5] = rotation[4];
            _Comp[9] = rotation[5];
            _Comp[2] = rotation[6];
            _Comp[6] = rotation[7];
            _Comp[10] = rotation[8];
            Vector3D translation = transform.Translation;
            _Comp[12] = translation.X;
            _Comp[13] = translation.Y;
            _Comp[14] = translation.Z;
        }

        /// <summary>
        /// construct from a translation.
        /// </summary>
        /// <param name="translation">the translation.</param>
        public Matrix4x4(Vector3D translation)
        {
            SetIdent();
            _Comp[12] = translation.X;
            _Comp[13] = translation.Y;
            _Comp[14] = translation.Z;
        }

        /// <summary>
        /// Construct from a scale.
        /// </summary>
        /// <param name="scale">the scale.</param>
        public Matrix4x4(double scale)
        {
            SetIdent();
            // This is a uniform scale on the diagonal. The translation stays zero.
            _Comp[0] = _Comp[5] = _Comp[10] = scale;
        }

        /// <summary>
        /// Construct from a scale.
        /// </summary>
        /// <param name="scale">the scale.</param>
        public Matrix4x4(double[] scale)
        {
            SetIdent();
            // The array must hold at least three entries, giving the scale along x, y and z.
            // Entries past index 2 are ignored.
            _Comp[0] = scale[0];
            _Comp[5] = scale[1];
            _Comp[10] = scale[2];
        }

        /// <summary>
        /// Constructs a rotation matrix of a given angle around an axis.
        /// </summary>
        /// <param name="axis">the axis of the rotation.</param>
        /// <param name="angle">the angle of the rotation.</param>
        public Matrix4x4(char axis, double angle)
        {
            // The angle is in radians, as Math.Sin and Math.Cos take it.
            double sine = Math.Sin(angle);
            double cosine = Math.Cos(angle);

            SetIdent();

            switch (axis)
            {
                case 'x':
                case 'X':
                // The characters with codes 1, 2 and 3 pick the same axes as 'x', 'y' and 'z'. Any
                // other character throws.
                case '\u0001':
                    _Comp[10] = _Comp[5] = cosine;
                    _Comp[9] = -sine;
                    _Comp[6] = sine;
                    break;

                case 'y':
                case 'Y':
                case '\u0002':
                    _Comp[10] = _Comp[0] = cosine;
                    _Comp[2] = -sine;
                    _Comp[8] = sine;
                    break;

                case 'z':
                case 'Z':
                case '\u0003':
                    _Comp[5] = _Comp[0] = cosine;
                    _Comp[4] = -sine;
                    _Comp[1] = sine;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Construct a normal gl projection transformation from the give camera
        /// position, target and up vectors.
        /// </summary>
        /// <param name="position">the camera position.</param>
        /// <param name="target">the target.</param>
        /// <param name="up">the up vector.</param>
        public Matrix4x4(Point3D position, Point3D target, Vector3D up)
        {
            // This direction points from the target back to the camera, and it becomes the third
            // basis vector.
            Vector3D direction = position - target;
            Vector3D normalizedDirection = direction.UnitVector();
            Vector3D normalizedUp = up.UnitVector();
            // An up vector along the viewing direction leaves no side axis to build, so it is
            // rejected.
            if (normalizedUp.IsParallel(normalizedDirection))
                throw new ArgumentOutOfRangeException();

            // Side is taken from up × direction, and up is then rebuilt from direction × side.
            // This leaves three mutually orthogonal unit vectors even when the given up was not
            // perpendicular to the direction.
            Vector3D side = normalizedUp.Cross(normalizedDirection).UnitVector();
            normalizedUp = normalizedDirection.Cross(side).UnitVector();
            Matrix4x4 matrix1 = new Matrix4x4(new Matrix3x3(side, normalizedUp, normalizedDirection));
            Matrix4x4 matrix2 = new Matrix4x4(-((Vector3D)position));

            // matrix1 * matrix2 applies the translation by -position first and then the rotation.
            // Reversing them would rotate about the world origin instead of the camera.
            CopyFrom(matrix1 * matrix2);
        }

        /// <summary>
        /// Construct a glPerspective projection transformation to project from a given 
        /// camera origin with a given camera rotation.
        /// </summary>
        /// <param name="cameraOrigin">the camera position.</param>
        /// <param name="cameraRotation">the camera rotation.</param>
        public Matrix4x4(Point3D cameraOrigin, Quaternion cameraRotation)
        {
            Matrix4x4 rotationMatrix = new Matrix4x4(-cameraRotation);
            Matrix4x4 translationMatrix = new Matrix4x4(-((Vector3D)cameraOrigin));

            // The order is the same as in the look-at constructor: move the camera origin to zero
            // first, then rotate.
            CopyFrom(rotationMatrix * translationMatrix);               
        }

        /// <summary>
        /// Constructs an orthogonal projection transform to project to the
        /// rectangle with the given corners of the screen.(like gluOrtho2D)
        /// </summary>
        /// <param name="x0">x coodinate of corner 0.</param>
        /// <param name="y0">y coodinate of corner 0.</param>
        /// <param name="x1">x coodinate of corner 1.</param>
        /// <param name="y1">y coodinate of corner 1.</param>
        public Matrix4x4(double x0, double y0, double x1, double y1)
        {
            SetIdent();
            // This maps the range -1..1 onto x0..x1. For example, with x0 = 0 and x1 = 800 the
            // scale and offset are both 400, so -1 gives 0 and 1 gives 800.
            _Comp[0] = (x1 - x0) / 2.0;
            // The y scale is negated, so +1 goes to y0 and -1 goes to y1. For example, with y0 = 0
            // and y1 = 600, y = 1 gives 0 and y = -1 gives 600.
            _Comp[5] = (y0 - y1) / 2.0;
            _Comp[10] = 1.0;
            _Comp[12] = (x1 + x0) / 2.0;
            _Comp[13] = (y1 + y0) / 2.0;
            _Comp[14] = 0.0;
        }

        /// <summary>
        /// Perspective projection matrix.
        /// </summary>
        /// <param name="yFov">vertical filed of view.</param>
        /// <param name="aspect">aspect of the viewport 'x/y'.</param>
        /// <param name="zNear">'+' distance from the eye to the near plane.</param>
        /// <param name="zFar">'+' distance from the eye to the far plane.</param>
        static public Matrix4x4 glPerspective(
            double yFov,
            double aspect,
            double zNear,
            double zFar)
        {
            // When both planes are near zero, fallback planes of 0.001 and 1e10 are used.
            if (Math.Abs(zNear) < 1e-06 && Math.Abs(zFar) < 1e-06)
            {
                zNear = 0.001;
                zFar = 1e+10;
            }

            // The near plane is kept at 0.001 or more and the far plane beyond it, so deltaZ is
            // never zero.
            if (zNear < 0.001)
            {
                zNear = 0.001;
            }
            if (zFar <= zNear)
            {
                zFar = zNear + 1e+10;
            }
            double sine;
            double cotangent;
            double deltaZ;
            // yFov is in radians, and despite its name this variable holds the tangent. For
            // example, yFov = π/2 gives tan(π/4) = 1, so the cotangent is 1.
            sine = Math.Tan(yFov/2.0);
            cotangent = 1/sine;

            deltaZ = zNear-zFar;

            Matrix4x4 result = new Matrix4x4();
            result._Comp[0] = cotangent / aspect;
            result._Comp[5] = cotangent;
            // deltaZ is negative, so eye-space z = -zNear maps to -1 and z = -zFar maps to 1. For
            // example, with zNear = 1 and zFar = 3, _Comp[10] = -2 and _Comp[14] = -3. Then z = -3
            // gives (6 - 3) / 3 = 1.
            result._Comp[10] = (zFar + zNear)/ deltaZ;
            result._Comp[14] = (2.0f * zNear * zFar) / deltaZ;
            // Element (row 3, column 2) makes w = -z, which is why Transform must divide by w when
            // _Perspective is set.
            result._Comp[11] = -1.0;
            result._Comp[15] = 0.0;
            result._Perspective = true;
            return result;
        }

        /// <summary>
        /// Parallel projection matrix. (like glOrtho)
        /// </summary>
        /// <param name="left">leftmost coordinate of the clipping region.</param>
        /// <param name="right">rightmost coordinate of the clipping region.</param>
        /// <param name="bottom">bottommost coordinate of the clipping region.</param>
        /// <param name="top">topmost coordinate of the clipping region.</param>
        /// <param name="zNear">'+' distance from the eye to the near clipping plane.</param>
        /// <param name="zFar">'+' distance from the eye to the far clipping plane.</param>
        static public Matrix4x4 glOrtho(
            double left,
            double right,
            double bottom,
            double top,
            double zNear,
            double zFar)
        {
            // An empty or inverted range would divide by zero or flip the axes, so it is rejected.
            if (right <= left || top <= bottom || zFar <= zNear)
            {
                throw new ArgumentOutOfRangeException();
            }

            Matrix4x4 result = new Matrix4x4();
            // For example, left = 0 and right = 4 give a scale of 0.5 and an offset of -1, so x =
            // 0 maps to -1 and x = 4 maps to 1.
            result._Comp[0] = 2.0 / (right - left);
            result._Comp[5] = 2.0 / (top - bottom);
            result._Comp[10] = 2.0 / (zNear - zFar);
            result._Comp[12] = (left + right) / (left - right);
            result._Comp[13] = (bottom + top) / (bottom - top);
            result._Comp[14] = (zNear + zFar) / (zNear - zFar);
            result._Perspective = false;
            return result;
        }


        /// <summary>
        /// Setup the projection transformation to project the 3D world
        /// out to the 2D image plane without any scaling or distortion.
        /// Add perspective factor to make the object smaller when it's
        /// deeper in z direction.
        /// </summary>
        /// <param name="imageWid">Image width.</param>
        /// <param name="imageHei">Image height.</param>
        /// <param name="nc">Distance to the near clipping plane.</param>
        /// <param name="fc">Distance to the far clipping plane.</param>
        /// <returns>the transformation matrix.</returns>
        static public Matrix4x4 SetOrtho(double imageWid, double imageHei, double nc, double fc)
        {
            // Equal near and far planes would divide by zero below, so both are pushed 100000
            // apart.
            if (Math.Abs(fc - nc) < 1e-06)
            {
                nc -= 100000.0;
                fc += 100000.0;
            }
            Matrix4x4 xfrom = new Matrix4x4();
            // There is no x or y offset, so the image is centered on the origin. For example, with
            // imageWid = 800, x = 400 maps to 1.
            xfrom._Comp[0] = 2.0 / imageWid;
            xfrom._Comp[5] = 2.0 / imageHei;
            xfrom._Comp[10] = 2.0 / (nc - fc);
            xfrom._Comp[14] = (nc + fc) / (nc - fc);

            xfrom._Perspective = false;
            return xfrom;
        }


        /// <summary>
        /// The parallel transformation matrix that outputs the image projected to a screen
        /// region specified by the xmax,xmin,ymax,ymin,zmax and zmin.
        /// </summary>
        /// <param name="xmin">The left corner of the screen.</param>
        /// <param name="xmax">The right corner of the screen.</param>
        /// <param name="ymin">The top corner of the screen.</param>
        /// <param name="ymax">The bottom corner of the screen.</param>
        /// <param name="zmin">The near clipping plane.</param>
        /// <param name="zmax">The far clipping plane.</param>
        /// <returns>the transformation matrix.</returns>
        static public Matrix4x4 SetOrtho(
            double xmin,
            double xmax,
            double ymin,
            double ymax,
            double zmin,
            double zmax)
        {
            if (                
                xmax <= xmin ||
                ymax <= ymin ||
                zmax <= zmin)
            {
                throw new ArgumentOutOfRangeException();
            }

            Matrix4x4 xfrom = new Matrix4x4();
            xfrom._Comp[0] = 2.0 / (xmax - xmin);
            xfrom._Comp[5] = 2.0 / (ymax - ymin);
            xfrom._Comp[10] = 2.0 / (zmin - zmax);
            xfrom._Comp[12] = (xmin + xmax) / (xmin - xmax);
            xfrom._Comp[13] = (ymin + ymax) / (ymin - ymax);
            xfrom._Comp[14] = (zmin + zmax) / (zmin - zmax);

            xfrom._Perspective = false;
            return xfrom;
        }

        /// <summary>
        /// Setup the projection transformation to project the 3D world
        /// out to the 2D image plane as perspective as the real image.
        /// </summary>
        /// <param name="aspect">The aspect.</param>
        /// <param name="angle">The look-up angle.</param>
        /// <param name="nc">Distance to the near clipping plane.</param>
        /// <param name="fc">Distance to the far clipping plane.</param>
        /// <returns>The projection transformation matrix.</returns>
        static public Matrix4x4 SetPerspective(double aspect, double angle, double nc, double fc)
        {
            double range;
            // Equal planes select the far-at-infinity form below by setting fc to 0.
            if (Math.Abs(fc - nc) < 1e-06)
            {
                nc = 0.001;
                fc = 0;
            }
            else
            {
                // On this path fc always ends above nc, which is at least 0.001. So the fc <= 0
                // branch below is reached only from the equal-planes case.
                if (nc <= 0)
                {
                    nc = 0.001;
                }
                if (fc <= nc)
                {
                    fc = 1e+10;
                }
            }
            // angle is the vertical view angle in radians. For example, angle = π/2 and aspect = 2
            // give _Comp[0] = 0.5 and _Comp[5] = 1.
            range = 1.0/Math.Tan(angle/2.0)/aspect;

            Matrix4x4 xfrom = new Matrix4x4();
            xfrom._Comp[0] = range;
            xfrom._Comp[5] = range*aspect;
            // These are the limits of the finite terms as fc grows without bound: (nc + fc) / (nc
            // - fc) tends to -1 and 2·nc·fc / (nc - fc) tends to -2·nc.
            if (fc <= 0)
            {
                xfrom._Comp[10] = -1.0;
                xfrom._Comp[14] = -2.0*nc;
            }
            else
            {
                xfrom._Comp[10] = (nc + fc)/(nc - fc);
                xfrom._Comp[14] = (2.0*nc*fc)/(nc - fc);
            }
            xfrom._Comp[11] = -1.0;
            xfrom._Comp[15] = 0.0;

            xfrom._Perspective = true;
            return xfrom;
        }

        /// <summary>
        /// From an array
        /// </summary>
        /// <param name="matrix">the array.</param>
        /// <param name="rowMajor">true if the array is stored row by row.</param>
        public Matrix4x4(double[] matrix, bool rowMajor)
        {
            if (rowMajor)
            {
                // Row-major input holds element (row R, column C) at R * 4 + C, so each entry is
                // moved to its column-major slot C * 4 + R.
                for (int r = 0; 4 > r; ++r)
                {
                    for (int c = 0; 4 > c; ++c)
                        _Comp[r * 4 + c] = matrix[c * 4 + r];
                }
            }
            else
            {
                for (int i = 0; 16 > i; ++i)
                    _Comp[i] = matrix[i];
            }

            // The flag is derived from the bottom row of the loaded values rather than trusted
            // from the caller.
            VerifyPerspective();
        }

        /* ---------------------------------------------------------------------
         * Setters methods
         * -------------------------------------------------------------------*/
        public void SetIdent()
        {
            // Index 0 is skipped here because the next line sets it together with the rest of the
            // diagonal.
            for (int i = 1; i < 15; i++) _Comp[i] = 0.0;
            _Comp[15] = _Comp[10] = _Comp[5] = _Comp[0] = 1.0;
            _Perspective = false;
        }

        /// <summary>
        /// Function verifies whether _Perspective should be enabled or disabled.
        /// Bottom row of 4x4 matrix is checked.  If a value is above Tolerances.Epsilon
        /// then _Perspective stays on.  If not, then _Perspective is turned off.
        /// </summary>
        private void VerifyPerspective()
        {
            // The bottom row is _Comp 3, 7, 11 and 15. Anything other than 0, 0, 0, 1 within
            // Tolerances.Epsilon counts as perspective.
            if (Math.Abs(_Comp[3]) > Tolerances.Epsilon ||
                Math.Abs(_Comp[7]) > Tolerances.Epsilon ||
                Math.Abs(_Comp[11]) > Tolerances.Epsilon ||
                Math.Abs(_Comp[15] - 1.0) > Tolerances.Epsilon)
                _Perspective = true;
            else
                _Perspective = false;
        }

        /// <summary>
        /// calculate the inverse matrix. It's from the book
        /// "Computer Graphics Principles and Practice"
        /// </summary>
        /// <param name="a">the matrix components, inverted in place.</param>
        /// <returns>1 if the matrix was inverted; 0 if it is singular.</returns>
        private static int inverse_matrix(double[] a)
        {
            // This is Gauss-Jordan elimination in place with partial pivoting. swappedIndices
            // records the row chosen as the pivot at each step, so that the swap can be undone on
            // the columns at the end.
            int[] swappedIndices = new int[4];
            for (int i = 0; i < 4; i++)
                swappedIndices[i] = i;

            for (int k = 0; k < 4; ++k)
            {
                int swapInd = 0;
                double curVal = 0.0;

                // The pivot search looks only at column k, rows k to 3, and picks the largest
                // magnitude to limit rounding error.
                for (int n = k; n < 4; ++n)
                    if (Math.Abs(curVal) < Math.Abs(a[n + k * 4]))
                    {
                        curVal = a[n + k * 4];
                        swapInd = n;
                    }

                // Only an exactly zero pivot is treated as singular. The array is left partly
                // eliminated, which is why Invert works on a copy.
                if (curVal == 0.0)
                    return 0;

                // The recorded index is always k or higher, since a pivot is only recorded when a
                // nonzero entry was found.
                swappedIndices[k] = swapInd;

                // Swap rows k and swap_col_idx
                if (swapInd != k)
                {
                    for (int n = 0; 4 > n; ++n)
                    {
                        double temp = a[k + n * 4];
                        a[k + n * 4] = a[swapInd + n * 4];
                        a[swapInd + n * 4] = temp;
                    }
                }

                // The pivot row is now in place. The following steps turn column k into the
                // matching column of the inverse without a separate identity matrix.
                double vInv = 1.0 / curVal;
                a[k + k * 4] = vInv;

                for (int i = 0; 4 > i; ++i)
                    if (i != k) a[i + k * 4] = -a[i + k * 4] * vInv;

                // This update must run after the column k entries are replaced, because it reads
                // them as the multipliers.
                for (int i = 0; 4 > i; ++i)
                    if (i != k)
                        for (int j = 0; 4 > j; ++j)
                            if (j != k)
                                a[i + j * 4] = a[i + j * 4] + a[i + k * 4] * a[k + j * 4];

                // The pivot row is scaled last, because the update above still needs its unscaled
                // values.
                for (int j = 0; 4 > j; ++j)
                    if (j != k)
                        a[k + j * 4] = a[k + j * 4] * vInv;
            }

            // Row swaps are undone as column swaps in reverse order. Step 3 is skipped because its
            // pivot search can only pick row 3.
            for (int n = 2; n >= 0; --n)
            {
                int swapedBackInd = swappedIndices[n];
                if (swapedBackInd != n)
                {
                    // swap back col n and swapped_col_idx
                    for (int row = 0; 4 > row; ++row)
                    {
                        double temp = a[row + n * 4];
                        a[row + n * 4] = a[row + swapedBackInd * 4];
                        a[row + swapedBackInd * 4] = temp;
                    }
                }
            }

            return 1;
        }

        /// <summary>
        /// Invert in place.
        /// </summary>
        public Matrix4x4 Invert()
        {
            double[] temp = new double[16];
            // The elimination runs on a copy, so a singular matrix leaves this matrix unchanged.
            // The return value is this either way, so it does not signal whether inversion took
            // place.
            Array.Copy(_Comp, temp, 16);
            int ok = inverse_matrix(temp);
            if (ok == 1)
                Array.Copy(temp, _Comp, 16);
            return this;
        }

        /// <summary>
        /// This matrix's inverse.
        /// </summary>
        public Matrix4x4 Inverse()
        {
            // The copy keeps this matrix untouched. The _Perspective flag carries over from the
            // copy.
            Matrix4x4 mat = new Matrix4x4(this);
            return mat.Invert();
        }

        /// <summary>
        /// Transform a point.
        /// </summary>
        /// <param name="p">the point.</param>
        /// <returns>transformed point.</returns>
        public Point3D Transform(Point3D p)
        {
            Point3D result = new Point3D();
            result.X = _Comp[0] * p.X + _Comp[4] * p.Y + _Comp[8] * p.Z + _Comp[12];
            result.Y = _Comp[1] * p.X + _Comp[5] * p.Y + _Comp[9] * p.Z + _Comp[13];
            result.Z = _Comp[2] * p.X + _Comp[6] * p.Y + _Comp[10] * p.Z + _Comp[14];
            // Without the flag, w is assumed to be 1. For example, with the zNear = 1, zFar = 3
            // glPerspective matrix, the point (0,0,-3) gives z = 3 and w = 3, so the result is z =
            // 1.
            if (_Perspective)
            {
                double w = _Comp[3] * p.X + _Comp[7] * p.Y + _Comp[11] * p.Z + _Comp[15];
                // A w of exactly 0 leaves the result undivided instead of dividing by zero, and w
                // = 1 skips a division that would have no effect.
                if (w != 0 && w != 1.0)
                {
                    double invw = 1.0 / w;
                    result.X *= invw;
                    result.Y *= invw;
                    result.Z *= invw;
                }
            }

            return result;
        }

        /// <summary>
        /// Transform a vector.
        /// </summary>
        /// <param name="p">the vector.</param>
        /// <returns>transformed vector.</returns>
        public Vector3D Transform(Vector3D p)
        {
            Vector3D result = new Vector3D();
            // The translation column is not added, so only the 3x3 part and the perspective divide
            // act on a vector.
            result.X = _Comp[0] * p.X + _Comp[4] * p.Y + _Comp[8] * p.Z;
            result.Y = _Comp[1] * p.X + _Comp[5] * p.Y + _Comp[9] * p.Z;
            result.Z = _Comp[2] * p.X + _Comp[6] * p.Y + _Comp[10] * p.Z;
            if (_Perspective)
            {
                double w = _Comp[3] * p.X + _Comp[7] * p.Y + _Comp[11] * p.Z + _Comp[15];
                if (w != 0 && w != 1.0)
                {
                    double invw = 1.0 / w;
                    result.X *= invw;
                    result.Y *= invw;
                    result.Z *= invw;
                }
            }

            return result;
        }

        public Matrix4x4 Multiply(Matrix4x4 another)
        {
            Matrix4x4 res = new Matrix4x4();

            // The result is this × another, so another is applied to a point first. The loops
            // follow the column-major indexing of _Comp.
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    double v = 0.0;
                    for (int k = 0; k < 4; k++)
                        v += _Comp[i + k * 4] * another._Comp[k + j * 4];
                    res._Comp[i + j * 4] = v;
                }
            }

            // The flag is the OR of both flags rather than being rechecked against the product's
            // bottom row.
            res._Perspective = _Perspective || another._Perspective;
            return res;
        }

        /// <summary>
        /// Equality operator.
        /// </summary>
        /// <param name="a">first matrix</param>
        /// <param name="b">second matrix</param>
        /// <returns>true if matrix1 equals matrix2; false if matrix1 doesn't equal matrix2;</returns>
        public static bool operator ==(Matrix4x4 a, Matrix4x4 b)
        {
            if ((object)a == (object)b)
            {
                return true;
            }

            if ((object)a == null)
            {
                return false;
            }

            if ((object)b == null)
            {
                return false;
            }

            // Matrices that differ only in the flag are unequal even when all components match.
            if (a._Perspective != b._Perspective)
            {
                return false;
            }

            for (int i = 0; i < 16; i++)
            {
                // Each component may differ by up to Tolerances.Epsilon and the matrices still
                // count as equal.
                if (Math.Abs(a._Comp[i] - b._Comp[i]) > Tolerances.Epsilon)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Inequality operator.
        /// </summary>
        /// <param name="a">first matrix</param>
        /// <param name="b">second matrix</param>
        /// <returns>true if matrix1 doesn't equals matrix1; false if matrix1 equals matrix2;</returns>
        public static bool operator !=(Matrix4x4 a, Matrix4x4 b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Translates a point by the transformation defined by this matrix.
        /// </summary>
        /// <param name="trans">the transformation</param>
        /// <param name="pnt">the point</param>
        /// <returns>the translated point</returns>
        public static Point3D operator *(Matrix4x4 trans, Point3D pnt)
        {
            return trans.Transform(pnt);
        }

        /// <summary>
        /// Translates a vector by the transformation defined by this matrix.
        /// </summary>
        /// <param name="trans">the transformation</param>
        /// <param name="pnt">the vector</param>
        /// <returns>the translated vector</returns>
        public static Vector3D operator *(Matrix4x4 trans, Vector3D pnt)
        {
            return trans.Transform(pnt);
        }

        /// <summary>
        /// Multiply two transforms
        /// Composition t1 * t2 = ts, such that the transform
        /// ts*c is equivalent to (t1*(t2*c))
        /// (applying t2 and then t1 to the vector c)
        /// </summary>
        /// <param name="t1">first transform.</param>
        /// <param name="t2">second transform.</param>
        public static Matrix4x4 operator *(Matrix4x4 t1, Matrix4x4 t2)
        {
            return t1.Multiply(t2);
        }

        public object Clone()
        {
            return new Matrix4x4(this);
        }
        public void CopyFrom(Matrix4x4 other)
        {
            // The flag is copied along with the components, so the copy transforms points the same
            // way.
            _Perspective = other._Perspective;
            Array.Copy(other._Comp, _Comp, 16);
        }

        /// <summary>
        /// Tests this matrix against another one
        /// </summary>
        /// <param name="other">other matrix</param>
        /// <returns>the result</returns>
        public bool Equals(Matrix4x4 other)
        {
            return this == other;
        }

        public override string ToString()
        {
            return string.Format("Matrix4x4");
        }

        public override bool Equals(Object obj)
        {
            // Anything that is not a Matrix4x4, including null, is unequal.
            if (obj is Matrix4x4) return Equals((Matrix4x4)obj);
            return false;
        }

        public override int GetHashCode()
        {
            // Every component's hash is XORed together with the flag's hash.
            int hash = _Perspective.GetHashCode();
            for (int i = 0; i < 16; i++)
                hash ^= _Comp[i].GetHashCode();
            return hash;
        }
    }
}
