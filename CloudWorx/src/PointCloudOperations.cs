/*
 * Four helpers for working with a point cloud in Revit. LocalSwitchSketchPlane temporarily
 * replaces the active view's sketch plane with one aligned to the view; it can re-align the plane
 * on a 100 ms timer while a pick tool runs, and it restores the saved plane on Dispose. RevitUtil
 * adds plane math and a view-versus-plane test. TransformUtils converts the rigid-body transform
 * (quaternion in mU, mV, mW, mS, translation in mDx, mDy, mDz) to and from Euler angles and Revit
 * vectors, and reads and writes it through CwApi. ValidationHelper ties a WinForms text box to a
 * parse delegate and an ErrorProvider.
 */
using System;
using System.Linq;
using SelviZa.CloudWorx;
using SelviZa.LinearAlgebra;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Transform = SelviZa.LinearAlgebra.Transform;

namespace CloudWorx
{
    /// <summary>
    /// Use it as a scope: constructing it swaps the view's sketch plane and disposing it puts the
    /// original back. If the view had no sketch plane at construction, the created plane stays.
    /// </summary>
    public class LocalSwitchSketchPlane : IDisposable
    {
#region Fields
        private const double _epsilon = 1e-7;
        /// <summary>
        /// Becomes true only when a plane-creating transaction commits, and Dispose restores the
        /// saved plane only while it is true.
        /// </summary>
        private bool _Pushed = false;
        /// <summary>
        /// Origin and axes of the work plane active at construction, captured only when the view
        /// had a sketch plane then.
        /// </summary>
        private readonly XYZ _SavePlaneOrigin;
        private readonly XYZ _SavePlaneXAxis;
        private readonly XYZ _SavePlaneYAxis;
        private readonly UIDocument _UIDoc;
        private readonly Document _document;
        private readonly View _activeView;
        private readonly bool _wasSketchPlane;
        private readonly System.Windows.Forms.Timer _viewChangedTimer;
        private readonly LocalSwitchSketchPlanEnum _mode;
        private readonly object[] _args;
        private bool _Disposed;
        private Action _pickPointAction;
#endregion
#region Properties
        /// <summary>
        /// Optional origin that AlignView mode prefers over the saved origin or the world origin.
        /// </summary>
        public XYZ SketchPlaneOrigin { get; private set; }
#endregion
        /// <summary>
        /// The current work plane must be saved before SetSketchPlane replaces it. With
        /// isPickToolRequest, a WinForms timer rechecks the plane every 100 ms while the caller's
        /// pick tool runs.
        /// </summary>
        public LocalSwitchSketchPlane(UIDocument uidoc, LocalSwitchSketchPlanEnum mode, object[] args = null, bool isPickToolRequest = false,
            XYZ sketchPlaneOrigin = null)
        {
            _UIDoc = uidoc;
            _document = uidoc.Document;
            _activeView = _document.ActiveView;
            SketchPlaneOrigin = sketchPlaneOrigin;

            _mode = mode;
            _args = args;
            if (_activeView.SketchPlane != null)
            {
                var ws = ActiveWorkPlane.GetCurrent(_document);
                _SavePlaneOrigin = ws.Origin;
                _SavePlaneXAxis = ws.XVec;
                _SavePlaneYAxis = ws.YVec;
                _wasSketchPlane = true;
            }

            SetSketchPlane();

            if (isPickToolRequest)
            {
                _viewChangedTimer = new System.Windows.Forms.Timer { Interval = 100 };
                _viewChangedTimer.Tick += ViewChangedTimerTickCallback;
                _viewChangedTimer.Start();
            }
        }
        /// <summary>
        /// Invoked after each timer-driven plane rebuild, so a pick can be restarted on the new
        /// plane.
        /// </summary>
        public void InitPickPointAction(Action pickPointAction)
        {
            _pickPointAction = pickPointAction;
        }
        private void ViewChangedTimerTickCallback(object sender, EventArgs e)
        {
            if (IsNecessaryToUpdateSketchPlane())
            {
                SetSketchPlane();
                _pickPointAction?.Invoke();
            }
        }
        /// <summary>
        /// Dispatches on the mode fixed in the constructor; any other mode leaves the sketch plane
        /// unchanged.
        /// </summary>
        private void SetSketchPlane()
        {
            if (_mode == LocalSwitchSketchPlanEnum.AlignView)
            {
                SetSketchPlaneAlignView();
                return;
            }

            if (_mode == LocalSwitchSketchPlanEnum.AlignViewAndAgainstCurrentSketchPlane)
            {
                SetSketchPlaneAlignViewAndAgainstCurrentSketchPlane(_args);
                return;
            }

        }
        private void SetSketchPlaneAlignView()
        {
            // if the viewdir is not perp to the current sketchplane do nothing
            double angle = _activeView.SketchPlane != null ? Math.Abs(_activeView.SketchPlane.GetPlane().Normal.DotProduct(_activeView.ViewDirection)) :
                    Math.Cos(MathUtilities.DegreesToRadians(90));
            // |n·v| is 1 when the plane normal is parallel to the view direction. Above cos 1°
            // (about 0.99985) the plane already faces the view within one degree, so no plane is
            // made. With no sketch plane the value is cos 90°, about 0, so a plane is always
            // created.
            if (angle > Math.Cos(MathUtilities.DegreesToRadians(1)))
            {
                return;
            }

            // Origin priority: the constructor's sketchPlaneOrigin first, then the saved plane
            // origin, then the world origin.
            var sketchPlaneOrigin = SketchPlaneOrigin ?? (_wasSketchPlane ? _SavePlaneOrigin : XYZ.Zero);

            View3D view3D = _activeView as View3D;
            if (view3D != null && view3D.IsPerspective)
            {
                // fix that plane is too small for very big PCs
                BoundingBoxXYZ bbxPointCloud = PointCloudInstanceMaintain.GetCurrentPointCloudInstance(_document)?.get_BoundingBox(_activeView);
                if (bbxPointCloud != null)
                {
                    // The origin becomes the box diagonal vector Max − Min plus half the diagonal
                    // length measured against the view direction. If no point cloud or bounding
                    // box is found, the origin chosen above is kept.
                    sketchPlaneOrigin = bbxPointCloud.Max - bbxPointCloud.Min + _activeView.ViewDirection.Negate()
                        * ((bbxPointCloud.Max - bbxPointCloud.Min).GetLength() / 2);
                }
            }

            // Uses the view direction itself as the plane normal, so the plane faces the viewer
            // head-on.
            Plane rvtPlane = RevitVerUtil.CreatePlane(_document, _activeView.ViewDirection, sketchPlaneOrigin);

            using (SafeTransaction tx = new SafeTransaction(_document, "Align SketchPlane to View"))
            {
                tx.Start();
                _activeView.SketchPlane = SketchPlane.Create(_document, rvtPlane);
                if (tx.Commit() == TransactionStatus.Committed)
                {
                    _Pushed = true;
                }
            }
        }
        /// <summary>
        /// The sine of the angle between the plane normal and the view direction reaches 1 only at
        /// 90°, that is, when the plane is seen edge-on. Within 1e-7 of that value, the timer
        /// rebuilds the plane.
        /// </summary>
        private bool IsNecessaryToUpdateSketchPlane()
        {
            double angle = Math.Sin(_activeView.SketchPlane.GetPlane().Normal.AngleTo(_activeView.ViewDirection));
            return angle > 0.9999999 && angle < 1.0000001;
        }
        private void SetSketchPlaneAlignViewAndAgainstCurrentSketchPlane(object[] args)
        {
            View3D view3D = _activeView as View3D;
            // Only 3D views are handled; other views keep their plane.
            if (view3D == null)
            {
                return;
            }    

            Vector3D n1 = ConvertPoint.XYZToVector3D(_activeView.SketchPlane.GetPlane().Normal).UnitVector();
            Vector3D n2 = ConvertPoint.XYZToVector3D(view3D.ViewDirection).UnitVector();

            //n1 x n2 is towards left or right of sketchplane
            Vector3D z = n1;
            Vector3D temp = n2;

            // These two crosses give n1 × (n2 × n1) = n2 − n1(n1·n2), the part of the view
            // direction perpendicular to the current normal, so the new plane contains the old
            // normal. Example: n1 = Z and n2 = (1,0,1)/√2 give a normal along X.
            Vector3D y = temp.Cross(z);
            temp = z.Cross(y);

            // The origin is the saved one or the world origin, replaced only when args holds
            // exactly one XYZ or Point3D; any other args are ignored.
            XYZ origin = _wasSketchPlane ? _SavePlaneOrigin : XYZ.Zero;
            if (args != null)
            {
                if (args.Length == 1)
                {
                    if (args[0] is XYZ || args[0] is Point3D)
                    {
                        origin = args[0] is Point3D ? ConvertPoint.Point3DToXYZ((Point3D)args[0]) : (XYZ)args[0];

                    }
                
                }
                
            }


            Plane rvtPlane = RevitVerUtil.CreatePlane(_document, ConvertPoint.Vector3DToXYZ(temp),
                    origin);

            using (SafeTransaction tx = new SafeTransaction(_document, "Align SketchPlane to View and against current SketchPlane"))
            {
                tx.Start();
                _activeView.SketchPlane = SketchPlane.Create(_document, rvtPlane);
                // If the commit fails, _Pushed keeps its previous value.
                if (tx.Commit() == TransactionStatus.Committed)
                {

                    _Pushed = true;
                }
            }

        }
        /// <summary>
        /// The finalizer path only marks the object disposed; the timer and the Revit transaction
        /// are handled only from Dispose().
        /// </summary>
        ~LocalSwitchSketchPlane()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected void Dispose(bool isDisposing)
        {
            // Repeated calls return here and do nothing.
            if (_Disposed)
            {
                return;
            }

            _Disposed = true;
            if (isDisposing)
            {
                // The timer stops before the restore so that no tick can rebuild the plane
                // afterwards.
                _viewChangedTimer?.Stop();
                _viewChangedTimer?.Dispose();
                if (_Pushed && _wasSketchPlane)
                {
                    Plane rvtPlane = RevitVerUtil.CreatePlane(_document, _SavePlaneXAxis, _SavePlaneYAxis, _SavePlaneOrigin);

                    using (SafeTransaction tx = new SafeTransaction(_document, "rollback sketchplane"))
                    {
                        tx.Start();
                        // The restore goes to the view active at dispose time and is built from
                        // the saved axes and origin.
                        _UIDoc.ActiveView.SketchPlane = SketchPlane.Create(_document, rvtPlane);
                        if (tx.Commit() == TransactionStatus.Committed)
                        {
                            _Pushed = false;
                        }                            
                    }
                    
                }
            }

        }

    }

    public static class RevitUtil
    {
        /// <summary>
        /// The view looks straight at the work plane when its direction is parallel to the plane
        /// normal, which is what this tests within CompareUtils tolerance. Non-3D views return
        /// false.
        /// </summary>
        public static bool IsViewDirPerpendicularToWorkingPlaneWithTolerance(Document document)
        {
            View view = document.ActiveView;
            View3D view3D = view as View3D;
            if (view3D == null)
            {
                return false;
            }

            Vector3D n1 = ConvertPoint.XYZToVector3D(view.SketchPlane.GetPlane().Normal).UnitVector();
            Vector3D n2 = ConvertPoint.XYZToVector3D(view3D.ViewDirection).UnitVector();

            return CompareUtils.AreVectorsParallelWithTolerance(n1, n2);
        }
        /// <summary>
        /// Dot product of the normal with the offset from the plane origin, which is the true
        /// distance only for a unit normal. Example: origin (0,0,0), normal (0,0,1) and p (1,2,5)
        /// give 5.
        /// </summary>
        public static double SignedDistanceTo(this Plane plane, XYZ p)
        {
            var v = p - plane.Origin;
            return plane.Normal.DotProduct(v);
        }
        /// <summary>
        /// Subtracts the signed distance along the normal, so the point (1,2,5) from the previous
        /// example lands at (1,2,0).
        /// </summary>
        public static XYZ ProjectOnto(this Plane plane, XYZ p)
        {
            var sd = plane.SignedDistanceTo(p);
            return p - sd * plane.Normal;
        }
    }
    public static class TransformUtils
    {
        internal static XYZ ApplyTo(SCyRgdBdyTxf transform, XYZ point)
        {
            return ConvertPoint.Point3DToXYZ(ToTransform(transform).ApplyTo(ConvertPoint.XYZToPoint3D(point)));
        }

        internal static XYZ ApplyInverseTo(SCyRgdBdyTxf transform, XYZ point)
        {
            return ConvertPoint.Point3DToXYZ(ToTransform(transform).ApplyInverseTo(ConvertPoint.XYZToPoint3D(point)));
        }

        /// <summary>
        /// mU, mV, mW and mS become the quaternion's x, y, z and w, and mDx, mDy and mDz become the
        /// translation; scale is fixed at 1.
        /// </summary>
        internal static Transform ToTransform(SCyRgdBdyTxf transform)
        {
            double scale = 1.0;
            double x = transform.mU;
            double y = transform.mV;
            double z = transform.mW;
            double w = transform.mS;
            double dx = transform.mDx;
            double dy = transform.mDy;
            double dz = transform.mDz;
            return new Transform(new Quaternion(x, y, z, w), new Vector3D(dx, dy, dz), scale);
        }

        internal static XYZ GetTranslationVector(XYZ startPoint, XYZ endPoint)
        {
            return endPoint - startPoint;
        }

        /// <summary>
        /// Adds the translation to the given transform's offset and returns it; the rotation part
        /// stays unchanged.
        /// </summary>
        internal static SCyRgdBdyTxf MovePosition(SCyRgdBdyTxf transform, XYZ translation)
        {
            transform.mDx += translation.X;
            transform.mDy += translation.Y;
            transform.mDz += translation.Z;
            return transform;
        }

        /// <summary>
        /// Rotation from angles about the world axes.
        /// </summary>
        public static SCyRgdBdyTxf GetRotation(XYZ angle) => GetRotation(angle, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

        /// <summary>
        /// Each axis quaternion is built about an axis already turned back by the earlier angles: Y
        /// after undoing the X angle, and Z after undoing X and then Y. The three quaternions are
        /// multiplied into q, which starts from new SCyRgdBdyTxf(0), in the order X, Y, Z.
        /// </summary>
        public static SCyRgdBdyTxf GetRotation(XYZ angle, XYZ basisX, XYZ basisY, XYZ basisZ)
        {
            // Calculate rotation quaternions in current coordinate system
            SCyRgdBdyTxf qX = QuaternionFromAxisAngle(basisX, angle.X);
            // Rotate basis Y that we can perform a rotation around this axis, without the existing rotation around X axis
            Autodesk.Revit.DB.Transform rotationX = Autodesk.Revit.DB.Transform.CreateRotation(basisX, -angle.X);
            XYZ rotatedBasisY = rotationX.OfVector(basisY);

            // Get the quaternion for rotation around the rotated Y axis
            SCyRgdBdyTxf qY = QuaternionFromAxisAngle(rotatedBasisY, angle.Y);
            // Rotate basis Z that we can perform a rotation around this axis, without the existing rotation around X and Y axis
            Autodesk.Revit.DB.Transform rotationY = Autodesk.Revit.DB.Transform.CreateRotation(rotatedBasisY, -angle.Y);
            // basisZ is turned by the X rotation first and then by the Y rotation, matching how
            // rotatedBasisY was derived.
            XYZ rotatedBasisZ = rotationX.OfVector(basisZ);
            rotatedBasisZ = rotationY.OfVector(rotatedBasisZ);

            // Get the quaternion for rotation around the after rotation around X and Y rotated Z axis
            SCyRgdBdyTxf qZ = QuaternionFromAxisAngle(rotatedBasisZ, angle.Z);

            SCyRgdBdyTxf q = new SCyRgdBdyTxf(0);
            CwTxf.Multiply(ref q, ref qX);
            CwTxf.Multiply(ref q, ref qY);
            CwTxf.Multiply(ref q, ref qZ);

            return q;
        }

        /// <summary>
        /// Converts a vector from the world coordinate system to local 
        /// Does NOT support translations - only rotations!
        /// </summary>
        /// <param name="worldVector"></param>
        /// <returns></returns>
        public static XYZ WorldToLocal(SCyRgdBdyTxf localT, XYZ worldVector)
        {
            // Convert world vector to local coordinate system (only rotation yet!) 
            var localOrientation = GetRotation(localT);
            // The Euler angles read from localT are undone in the order X, Y, Z, each about an
            // axis already turned by the previous steps; localT's translation is not used.
            var basisX = XYZ.BasisX;
            var basisY = XYZ.BasisY;
            var basisZ = XYZ.BasisZ;
            var localVector = worldVector;

            // first rotation around X rotates Y and Z axis, then turns back of X part
            Autodesk.Revit.DB.Transform rotationX = Autodesk.Revit.DB.Transform.CreateRotation(basisX, -localOrientation.X);
            basisY = rotationX.OfVector(basisY);
            basisZ = rotationX.OfVector(basisZ);
            localVector = rotationX.OfVector(localVector);

            // same as rotation around X apply to Y
            Autodesk.Revit.DB.Transform rotationY = Autodesk.Revit.DB.Transform.CreateRotation(basisY, -localOrientation.Y);
            basisZ = rotationY.OfVector(basisZ);
            localVector = rotationY.OfVector(localVector);

            // same as rotation around X apply to Z
            Autodesk.Revit.DB.Transform rotationZ = Autodesk.Revit.DB.Transform.CreateRotation(basisZ, -localOrientation.Z);
            localVector = rotationZ.OfVector(localVector);

            return localVector;
        }

        /// <summary>
        /// Unit quaternion for a rotation of angle radians about axis: the vector part is
        /// axis·sin(angle/2) and the scalar part is cos(angle/2). The result is unit length only if
        /// axis is, because axis is not normalized here. Example: axis Z and angle π give (0, 0, 1,
        /// ~0).
        /// </summary>
        public static SCyRgdBdyTxf QuaternionFromAxisAngle(XYZ axis, double angle)
        {
            double s = Math.Sin(angle / 2);
            double w = Math.Cos(angle / 2);
            SCyRgdBdyTxf q = new SCyRgdBdyTxf
            {
                mU = axis.X * s,
                mV = axis.Y * s,
                mW = axis.Z * s,
                mS = w
            };

            return q;
        }

        public static XYZ GetPosition(this SCyRgdBdyTxf transform)
        {
            return new XYZ(transform.mDx, transform.mDy, transform.mDz);
        }

        public static void SetPosition(ref SCyRgdBdyTxf transform, XYZ position)
        {
            transform.mDx = position.X;
            transform.mDy = position.Y;
            transform.mDz = position.Z;
        }

        /// <summary>
        /// The axis is the normalized cross product of the two directions and the angle is the acos
        /// of their dot product; from X to Y this gives axis Z and π/2. The result starts from the
        /// transformation currently read through CwApi.
        /// </summary>
        public static SCyRgdBdyTxf RotatePointCloud(XYZ rotateOrigin, XYZ directionFrom, XYZ directionTo)
        {
            directionFrom = directionFrom.Normalize();
            directionTo = directionTo.Normalize();
            XYZ axis = directionFrom.CrossProduct(directionTo).Normalize();
            double angle = Math.Acos(directionFrom.DotProduct(directionTo));

            return RotatePointCloud(rotateOrigin, axis, angle);
        }

        public static SCyRgdBdyTxf RotatePointCloud(SCyRgdBdyTxf transform, XYZ rotateOrigin, XYZ directionFrom, XYZ directionTo)
        {
            directionFrom = directionFrom.Normalize();
            directionTo = directionTo.Normalize();
            XYZ axis = directionFrom.CrossProduct(directionTo).Normalize();
            double angle = Math.Acos(directionFrom.DotProduct(directionTo));

            return RotatePointCloud(transform, rotateOrigin, axis, angle);
        }

        /// <summary>
        /// Finds where the cloud's own origin ends up after rotating about rotateOrigin. Example:
        /// position (0,0,0), rotateOrigin (1,0,0), axis Z, 90°: the offset (1,0,0) turns to
        /// (0,1,0), so diff = (1,−1,0) and the new origin is (1,−1,0).
        /// </summary>
        public static SCyRgdBdyTxf RotatePointCloud(SCyRgdBdyTxf transform, XYZ rotateOrigin, XYZ axis, double angle)
        {
            // rotate point cloud around axis around point which is not the origin
            XYZ position = GetPosition(transform);
            XYZ rotationOrigin = rotateOrigin - position;

            Autodesk.Revit.DB.Transform rot = Autodesk.Revit.DB.Transform.CreateRotation(axis, angle);
            XYZ rotatedPosition = rot.OfPoint(rotationOrigin);

            XYZ diff = rotationOrigin - rotatedPosition;
            XYZ newOrigin = position + diff;

            // combine rotation new origin
            SCyRgdBdyTxf result = QuaternionFromAxisAngle(axis, angle);

            // The new rotation is combined with the existing transform, and then the translation
            // is overwritten with the computed origin.
            CwTxf.Multiply(ref result, ref transform);
            SetPosition(ref result, newOrigin);

            return result;
        }
        /// <summary>
        /// The result is only returned; the caller must pass it to SetTransformation for it to take
        /// effect.
        /// </summary>
        public static SCyRgdBdyTxf RotatePointCloud(XYZ rotateOrigin, XYZ axis, double angle)
        {
            return RotatePointCloud(GetTransformation(), rotateOrigin, axis, angle);
        }

        /// <summary>
        /// Converts the quaternion into roll, pitch and yaw angles in radians about X, Y and Z.
        /// </summary>
        public static XYZ GetRotation(this SCyRgdBdyTxf t)
        {
            // roll (x-axis rotation)
            double qx = t.mU;
            double qy = t.mV;
            double qz = t.mW;
            double qw = t.mS;

            double sinr_cosp = 2 * (qw * qx + qy * qz);
            double cosr_cosp = 1 - 2 * (qx * qx + qy * qy);
            double xAngle = Math.Atan2(sinr_cosp, cosr_cosp);          

            // pitch (y - axis rotation)
            double sinp = 2 * (qw * qy - qz * qx);
            // Rounding can push sinp just past ±1, where Asin returns NaN, so the pitch is clamped
            // to ±π/2 instead.
            double yAngle = Math.Abs(sinp) >= 1
                ? CopySign(Math.PI / 2, sinp) // use 90 degrees if out of range
                : Math.Asin(sinp);

            // yaw (z-axis rotation)
            double siny_cosp = 2 * (qw * qz + qx * qy);
            double cosy_cosp = 1 - 2 * (qy * qy + qz * qz);
            double zAngle = Math.Atan2(siny_cosp, cosy_cosp);

            return new XYZ(xAngle, yAngle, zAngle);
        }

        /// <summary>
        /// Unlike Math.CopySign, a zero y yields 0; the only caller here reaches it with |y| ≥ 1.
        /// </summary>
        public static double CopySign(double x, double y)
        {
            return x * Math.Sign(y);
        }

        /// <summary>
        /// Read-modify-write of the CwApi transformation in which only the translation changes; an
        /// error from either call surfaces as an exception.
        /// </summary>
        public static void MoveInUnits(XYZ translation)
        {
            SCyRgdBdyTxf t = GetTransformation();
            t.mDx += translation.X;
            t.mDy += translation.Y;
            t.mDz += translation.Z;
            SetTransformation(t);
        }

        /// <summary>
        /// Shows error message if not RCP or UDS point cloud.
        /// </summary>
        /// <returns>False if not RCP or UDS point cloud.</returns>
        public static bool CheckTransformationsSupport()
        {
            bool supported = CloudWorxProj.IsCyRender() || CloudWorxProj.IsUds();
            if (!supported)
            {
                CrLog.ErrorBox(CloudWorx.UI.ResManager.GetString(CloudWorx.Properties.Resources.Error),
                    CloudWorx.UI.ResManager.GetString(CloudWorx.Properties.Resources.PointCloudTransformationNotSupported), null);
            }

            return supported;
        }

        /// <summary>
        /// Any non-zero CwApi code is turned into an Exception that carries the code;
        /// GetTransformation below does the same.
        /// </summary>
        public static void SetTransformation(SCyRgdBdyTxf pTxf)
        {
            int err = CwApi.SetTransformation(ref pTxf, true);
            if (err != 0)
            {
                throw new Exception($"An error occured while setting transformation. Error code = {err}");
            }
        }

        public static SCyRgdBdyTxf GetTransformation()
        {
            var txf = new SCyRgdBdyTxf();
            int err = CwApi.GetTransformation(ref txf);

            if (err != 0)
            {
                throw new Exception($"An error occured while getting transformation. Error code = {err}");
            }

            return txf;
        }
    }

    /// <summary>
    /// Every text change pushes valid values to the setter without showing anything. Leaving the
    /// box with invalid text is blocked and flagged through the ErrorProvider.
    /// </summary>
    public class ValidationHelper<T>
    {
        public delegate bool ValidationDelegateCustomError<T1>(string text, out T1 value, out string error);
        public delegate bool ValidationDelegate<T1>(string text, out T1 value);

        private readonly Action<T> _setter;
        private readonly System.Windows.Forms.TextBox _textBox;
        private readonly ValidationDelegate<T> _validator;
        private readonly System.Windows.Forms.ErrorProvider _errorProvider;
        private readonly string _errorTooltip;
        private bool _valid;

        public ValidationHelper(
            System.Windows.Forms.TextBox textBox,
            System.Windows.Forms.ErrorProvider errorProvider,
            ValidationDelegate<T> validator,
            Action<T> setter = null,
            string errorTooltip = "Invalid input")
        {
            _textBox = textBox;
            // These handlers keep the helper reachable for as long as the text box holds them.
            _textBox.Validating += OnValidating;
            _textBox.Validated += OnValidated;
            _textBox.TextChanged += TextChanged;

            _errorProvider = errorProvider;
            _errorTooltip = errorTooltip;
            _validator = validator;
            _setter = setter;
        }

        private void TextChanged(object sendrer, EventArgs eventArgs)
        {
            // Invalid text here only skips the setter; no error shows until validation.
            _valid = _validator(_textBox.Text, out T value);
            if (_valid)
            {
                _setter?.Invoke(value);
            }
        }

        private void OnValidating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _valid = _validator(_textBox.Text, out T value);

            if (_valid)
            {
                _setter?.Invoke(value);
            }
            else
            {
                // Cancelling keeps focus in the box, and the text is selected in full so it can be
                // typed over.
                e.Cancel = true;
                _textBox.Select(0, _textBox.Text.Length);
                _errorProvider.SetError(_textBox, _errorTooltip);
            }
        }

        private void OnValidated(object sender, EventArgs e)
        {
            // Validated fires only after a Validating that was not cancelled, so the error is
            // cleared once the text parses.
            _errorProvider.SetError(_textBox, "");
        }
    }
}
