/*
 * Writes geometry models into a file through the native CoeUtils writer, one object per model, and
 * finishes the file with summary objects that list what was written. A caller constructs it with a
 * file name, calls AddEntity for each model, then calls Close or disposes it. InternalAddEntity
 * picks a builder by model type; each builder fills a named object with parameters and hands it to
 * AddCoecObject, which writes it and records its file position. Positions recorded with a
 * non-negative level feed the objectList of the final Header, or of the Layer and ModelSpace
 * objects. Points, lengths and poses pass through the static project transformation and meter
 * factor that the constructor sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviZa.Coexchange;
using SelviZa.DataInteroperability3DPoints.FileFormat;
using SelviZa.FoundationT;
using SelviZa.LinearAlgebra;
using CoeUtils = SelviZa.Coexchange.CoeUtils;
using Garrolor.Coe.Models;

namespace Garrolor.Coe.API
{
    /// <summary>
    /// Disposing through the base type ends in Dispose(bool), which calls Close. The native writer
    /// handle belongs to this instance from the constructor until Close releases it.
    /// </summary>
    public class CoeExport : CmDisposable
    {
        /// <summary>
        /// Runs once, before the first instance or static member is used, so the native library is
        /// initialized before the constructor makes its first writer call.
        /// </summary>
        static CoeExport()
        {
            // Force the CoeUtils.dll to be loaded and intialized before we use it.
            // See Coexchange.cs for more background
            // Identity code for Revit.
            uint[] pIdentity = new uint[] { 0u, 0u };
            CoeUtils.CoeInit("", "", pIdentity);
        }

        // Handle for writer to write out objects into a COE file
        IntPtr _CoeWriter;
        /// <summary>
        /// True when the target extension is .coe. Close then writes the layer, view and model
        /// space structure instead of a bare header.
        /// </summary>
        readonly bool _FullCoe;
        /// <summary>
        /// When set, WriteFullSummary always creates a model space view and attaches a global color
        /// map to it.
        /// </summary>
        bool _ColorOverride;

        // Stores the objects by Handle ID in the CoePosition map along with their nesting level.
        // 0 means they are owned by the top level and we need to add it to the write.
        readonly Dictionary<uint, int> _CoePositionToLevel = new Dictionary<uint, int>();

        // Conversion from Revit API units (feet) to meters (the units in the coe file).
        static double _ApiToM;

        // Transformation to project Revit coordinates (x east, y north, z elevation)
        // to CloudWorx coordinates (x north, y west, z elevation)
        // Applied in CoepCreateFromTRANS to the origin and rotation for each entity.
        // This insures everything is translated into CW coords when it is written out.
        // Project Angle only handled in the Point Cloud Image File export.
        static Transformation _ProjectTransformation;

        /// <summary>
        /// colorOver defaults to false, so only callers that ask for it get the color map view. The
        /// static factor and project transformation are reassigned on each construction, so the
        /// static helpers of every instance use the values from the most recent construction.
        /// </summary>
        public CoeExport(string fileName, bool colorOver = false)
        {
            // The extension test ignores case: "scan.COE" gives true, while "scan.txt" or a name
            // with no extension gives false.
            _FullCoe = string.Compare(System.IO.Path.GetExtension(fileName), ".coe", true) == 0;
            _ColorOverride = colorOver;

            // Create the file writer
            _CoeWriter = CoeUtils.CoewOpen(fileName);
            // A failed open is only reported. The handle stays zero, after which AddEntity returns
            // -1 and Close skips both the summary and the native close.
            if (_CoeWriter == IntPtr.Zero)
            {
                CoePrint.printf(Extensions.Translate("Failed to open file [{0}] for writing.\n"), fileName);
            }
            // These must be set before any builder runs, because CoepCreateFromTRANS, PointToCoe
            // and DToCoe all read them.
            _ApiToM = Extensions.DUT_METERS;
            _ProjectTransformation = new Transformation(Extensions.Transform);
        }

        /// <summary>
        /// Returns the file position of the object written for the model. It returns -1 when the
        /// file is not open or the model is null, and 0 when no branch of InternalAddEntity returns
        /// a handle.
        /// </summary>
        public int AddEntity(GeometryModel element)
        {
            if (_CoeWriter == IntPtr.Zero) return -1;
            return InternalAddEntity(element);
        }
                
        /// <summary>
        /// The summary objects are written while the writer is still open and after every entity,
        /// because they list the positions recorded by all earlier writes.
        /// </summary>
        public void Close()
        {
            if (_CoeWriter != IntPtr.Zero)
            {
                if (_FullCoe)
                {
                    WriteFullSummary();
                }
                else
                {
                    WriteSummary();
                }

                CoeUtils.CoewClose(ref _CoeWriter);
                // Zeroing the handle makes a second Close, or a later Dispose, do nothing. It also
                // makes later AddEntity calls return -1.
                _CoeWriter = IntPtr.Zero;
            }
        }

        private bool _Disposed = false;

        protected override void Dispose(bool isDisposing)
        {
            // The flag makes disposal run once. Close is reached only on the explicit disposing
            // path, so a summary is written only when the object is disposed explicitly or closed.
            if (_Disposed) return;

            _Disposed = true;

            if (isDisposing)
            {
                Close();
            }
        }

        /// <summary>
        /// This short form is used when the file name does not end in .coe. It writes a single
        /// Header object whose objectList holds every recorded position.
        /// </summary>
        void WriteSummary()
        {
            using (CoeTransaction xTransaction = new CoeTransaction())
            {
                // The Header object which we could assume to be handle 1 (though not required).
                IntPtr pHeader = xTransaction.CreateAndTrack(IntPtr.Zero, "Header");
                
                CoeUtils.CoeoAddParam(pHeader, CoeUtils.CoepCreateFromUintArray("objectList", _CoePositionToLevel.Keys));
                
                // Level -1 keeps the header's own position out of _CoePositionToLevel, so it is
                // not listed in any objectList.
                AddCoecObject(pHeader, -1);
            }
        }
        /// <summary>
        /// Objects are written bottom-up, because a handle is only known once AddCoecObject writes
        /// its object. The order is: layers, the LayerMgr that lists them, the optional view, the
        /// ModelSpace that refers to the manager and views, and last the Header pointing at the
        /// ModelSpace. Every summary object uses level -1, so none of them is recorded as an
        /// entity.
        /// </summary>
        void WriteFullSummary()
        {
            // Summarize all the objects by underlying CoeX subtype (Circles, Line3ds, etc).
            // https://docs.microsoft.com/en-us/dotnet/csharp/language-reference/keywords/using-statement
            List<uint> layers = new List<uint>();

            using (CoeTransaction xTransaction = new CoeTransaction())
            {
                // The loop runs exactly once, producing one layer named "0" that holds every
                // recorded entity position.
                for (int iLayer = 0; iLayer < 1; iLayer++)
                {
                    IntPtr pLayer = xTransaction.CreateAndTrack(IntPtr.Zero, "Layer");
                    CoeUtils.CoeoAddParam(pLayer, CoeUtils.CoepCreateFromString("name", "0"));
                    CoeUtils.CoeoAddParam(pLayer, CoeUtils.CoepCreateFromUintArray("objectList", _CoePositionToLevel.Keys));
                    // Only the handle is kept; it goes into the LayerMgr's layerList below.
                    uint layerHandle = (uint)AddCoecObject(pLayer, -1);
                    layers.Add(layerHandle);
                }

                IntPtr pLayerMgr = xTransaction.CreateAndTrack(IntPtr.Zero, "LayerMgr");
                CoeUtils.CoeoAddParam(pLayerMgr, CoeUtils.CoepCreateFromUintArray("layerList", layers));
                // Index 0 selects the single layer just written.
                CoeUtils.CoeoAddParam(pLayerMgr, CoeUtils.CoepCreateFromUint("currentLayerIdx", 0));
                uint layerMgrHandle = (uint)AddCoecObject(pLayerMgr, -1);

                // Create the List of Model Space Views
                List<uint> modelSpaceViews = new List<uint>();

                // Create a global presentation setting for model space.
                IntPtr coordSys = CoepCreateFromTRANS("currCoordSys", new Quaternion(), Point3D.Origin, 0);

                // CoepCreateFromTRANS returns IntPtr.Zero when the projected identity pose has
                // neither rotation nor translation left. The view is therefore created only when
                // the project transformation moves or rotates the origin, or when a color override
                // was requested.
                if (_ColorOverride || coordSys != IntPtr.Zero )
                {
                    IntPtr pModelSpaceView = xTransaction.CreateAndTrack(IntPtr.Zero, "ModelSpaceView");
                    CoeUtils.CoeoAddParam(pModelSpaceView, CoeUtils.CoepCreateFromString("name", "ModelSpace(Revit) View 1"));
                    // The up vector is +Z in file coordinates, the elevation axis in both
                    // coordinate systems.
                    double[] UpVec = new double[3] { 0, 0, 1.0 };
                    CoeUtils.CoeoAddParam(pModelSpaceView, CoeUtils.CoepCreateFromDoubleArray("upVec", UpVec));
                    CoeUtils.CoeoAddParam(pModelSpaceView, CoeUtils.CoepCreateFromInt("upVecUse", 1));
                    if (_ColorOverride)
                    {
                        IntPtr pRepParams = CoeUtils.CoeoCreateNamed("GraphicalRepParams");
                        CoeUtils.CoeoAddParam(pRepParams, CoeUtils.CoepCreateFromInt("viewAsState", 0));
                        CoeUtils.CoeoAddParam(pRepParams, CoeUtils.CoepCreateFromInt("viewAsMask", 0));
                        CoeUtils.CoeoAddParam(pRepParams, CoeUtils.CoepCreateFromUchar("colorMapMode", 3));
                        // The rep params object is embedded as a parameter value of the view
                        // rather than written as a separate object with its own handle.
                        CoeUtils.CoeoAddParam(pModelSpaceView, CoeUtils.CoepCreateFromCoecObject("globalColorMapParams", pRepParams));
                        CoeUtils.CoeoAddParam(pModelSpaceView, CoeUtils.CoepCreateFromInt("useGlobalColorMap", 1));
                    }
                    if (coordSys != IntPtr.Zero)
                    {
                        // The coordSys parameter was already named currCoordSys when it was
                        // created, so it is attached as is.
                        CoeUtils.CoeoAddParam(pModelSpaceView, coordSys); // add currCoordSys TRANS object
                    }
                    uint modelSpaceViewHandle = (uint)AddCoecObject(pModelSpaceView, -1);
                    modelSpaceViews.Add(modelSpaceViewHandle);
                }

                // The model space is what the view sees and includes all the things we want to see in part.
                IntPtr pModelSpace = xTransaction.CreateAndTrack(IntPtr.Zero, "ModelSpace");
                CoeUtils.CoeoAddParam(pModelSpace, CoeUtils.CoepCreateFromString("name", "ModelSpace(Revit)")); 
                CoeUtils.CoeoAddParam(pModelSpace, CoeUtils.CoepCreateFromUintArray("objectList", _CoePositionToLevel.Keys));  // Add the top level list of objects to model space.
                CoeUtils.CoeoAddParam(pModelSpace, CoeUtils.CoepCreateFromUint("layerMgr", layerMgrHandle));
                // The view list is left out entirely when no view was written, rather than written
                // empty.
                if (modelSpaceViews.Count > 0)
                {
                    CoeUtils.CoeoAddParam(pModelSpace, CoeUtils.CoepCreateFromUintArray("modelSpaceViewList", modelSpaceViews));
                }
                uint modelSpaceHandle = (uint)AddCoecObject(pModelSpace, -1);

                // The Header object, which we must assume to be handle 1.
                pModelSpace = xTransaction.CreateAndTrack(IntPtr.Zero, "Header");
                CoeUtils.CoeoAddParam(pModelSpace, CoeUtils.CoepCreateFromUint("rootLocation", modelSpaceHandle));
                CoeUtils.CoeoAddParam(pModelSpace, CoeUtils.CoepCreateFromUint("version", 1));
                CoeUtils.CoeoAddParam(pModelSpace, CoeUtils.CoepCreateFromString("application", "CloudWorx/Revit"));
                AddCoecObject(pModelSpace, -1);
            }
        }

        /// <summary>
        /// Reads the next position from the writer before writing, so the returned value is the
        /// handle that the object occupies in the file. A negative level writes the object without
        /// recording it. A non-negative level adds or overwrites the entry for that position, and
        /// every recorded key ends up in the summary objectList whatever its level value.
        /// </summary>
        private int AddCoecObject(IntPtr cfObject, int level)
        {
            UInt32 position;
            CoeUtils.CoewNextObjectPosition(_CoeWriter, out position);
            if (level >= 0)
            {
                _CoePositionToLevel[position] = level;
            }

            CoeUtils.CoewWriteObject(_CoeWriter, cfObject);

            // The uint position is returned as int, so callers can use negative values such as -1
            // to mean nothing was written.
            return (int)position;
        }

        // Create a TRANS structure using the given translation, quaternion rotation representation,
        // and scale factor (if applicable).  Only creates the coec object if means to create it is provided.
        // If the translation is 0, then not added to the transform.
        // If the rotation is 0, then not added to the transform.
        // If the scale is 0 or 1, then not added to the transform.
        // If no data is added to the transform, then a nullptr will be returned.
        //
        // The transform is projected to the "Revit" environment.  Coordinates are different between
        // the two by an "east is north" and inverted axis.  This projection transform is applied.
        //
        // The translation is returned to the API with the x and y inverted, and is also scaled
        // from feet to meters.
        private static IntPtr CoepCreateFromTRANS(string name, Quaternion aRotation, Point3D aOrigin, double scale)
        {
            // A null rotation becomes the identity quaternion, so callers such as AddSphere can
            // pass no orientation.
            Point3D xlate = aOrigin;
            Quaternion rot;
            if (aRotation != null)
                rot = aRotation;
            else
                rot = new Quaternion();
            Transformation o = new Transformation(xlate, rot);
            // The projection is applied to the combined pose, so both origin and orientation are
            // in file axes before scaling.
            o.Apply(_ProjectTransformation);
            xlate = o.Translation;
            rot = o.Quaternion;

            // Convert to meters.
            xlate = _ApiToM * xlate;

            bool hasValue = false;
            IntPtr pTRANS = CoeUtils.CoeoCreateNamed("Transformation");
            // The rotation is written as four doubles: axis x, y, z, then the angle.
            if (rot != null && !rot.IsIdentity())
            {
                Vector3D axis = rot.Axis;
                double angle = rot.Angle;
                double[] values= new double [] { axis.X, axis.Y, axis.Z, angle };
                CoeUtils.CoeoAddParam(pTRANS, CoeUtils.CoepCreateFromDoubleArray("rotation", values));
                hasValue = true;
            }
            // Comparing squared length avoids a square root. A translation shorter than the
            // tolerance counts as zero and is left out.
            if (((Vector3D)xlate).LengthSquared > Tolerances.LengthSquared)
            {
                double[] values= new double[] { xlate.X, xlate.Y, xlate.Z };
                CoeUtils.CoeoAddParam(pTRANS, CoeUtils.CoepCreateFromDoubleArray("translation", values));
                hasValue = true;
            }
            // Every call in this class passes 0, so none of them writes a scale entry.
            if (scale!= 0 && scale != 1)
            {
                double[] values = new double[] { scale, scale, scale };
                CoeUtils.CoeoAddParam(pTRANS, CoeUtils.CoepCreateFromDoubleArray("scale", values));
                hasValue = true;
            }
            // Example: an identity rotation at the origin under an identity projection adds
            // nothing. The empty object is then released and zero is returned, and CoeoParamUPDATE
            // skips the pose.
            if (hasValue)
                return CoeUtils.CoepCreateFromCoecObject(name, pTRANS);
            CoeUtils.CoeoUnRef(ref pTRANS);
            return IntPtr.Zero;

        }
        #region Provides a utility method to checks the data and avoids 
        // adding parameters that are simply the default value.
        private static IntPtr CoepCreateFromBOOL(string name, int value, int defValue)
        {
            if (defValue == value)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromBool(name, value);
        }
        private static unsafe IntPtr CoepCreateFromCHAR(string name, char value, char defValue)
        {
            if (defValue == value)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromChar(name, value);
        }
        private static unsafe IntPtr CoepCreateFromUCHAR(string name, byte value, byte defValue)
        {
            if (defValue == value)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromUchar(name, value);

        }
        /// <summary>
        /// The comparison is exact: a miter count of 0 against the default 0 yields no parameter.
        /// </summary>
        private static IntPtr CoepCreateFromSHORT(string name, short value, short defValue)
        {
            if (defValue == value)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromShort(name, value);
        }
        private static IntPtr CoepCreateFromUSHORT(string name, ushort value, ushort defValue)
        {
            if (defValue == value)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromUshort(name, value);

        }
        private static IntPtr CoepCreateFromINT(string name, int value, int defValue)
        {
            if (defValue == value)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromInt(name, value);
        }
        private static IntPtr CoepCreateFromUINT(string name, uint value, uint defValue)
        {
            if (defValue == value)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromUint(name, value);
        }
        private static IntPtr CoepCreateFromLONG(string name, int value, int defValue)
        {
            if (defValue == value)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromLong(name, value);
        }
        private static IntPtr CoepCreateFromULONG(string name, uint value, uint defValue)
        {
            if (defValue == value)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromUlong(name, value);
        }
        private static IntPtr CoepCreateFromFLOAT(string name, float value, float defValue)
        {
            if (Math.Abs(defValue - value) < Tolerances.Length)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromFloat(name, value);
        }
        /// <summary>
        /// Differences below Tolerances.Length count as equal. For example, an elbow sweep equal to
        /// PI/2 within that tolerance is dropped, because PI/2 is its default.
        /// </summary>
        private static IntPtr CoepCreateFromDBL(string name, double value, double defValue)
        {
            if (Math.Abs(defValue - value) < Tolerances.Length)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromDouble(name, value);
        }
        private static IntPtr CoepCreateFromPNT(string name, Point3D point, Point3D? defValue)
        {
            // A null default means the point is always written, which is how AddLine3d makes both
            // endpoints present.
            if (defValue != null && point.EqualsWithinAbsoluteTolerance((Point3D)defValue))
                return IntPtr.Zero;
            double[] values = new double[3] { point.X, point.Y, point.Z};
            return CoeUtils.CoepCreateFromDoubleArray(name, values);
        }
        /// <summary>
        /// Writes the vector components as given, with no unit or axis conversion. Only AddReducer
        /// uses it, where a direction equal to the Z axis within tolerance is left out.
        /// </summary>
        private static IntPtr CoepCreateFromVEC(string name, Vector3D point, Vector3D? defValue)
        {
            if (defValue != null && point.EqualsWithinAbsoluteTolerance((Vector3D)defValue))
                return IntPtr.Zero;
            double[] values = new double[3] { point.X, point.Y, point.Z };
            return CoeUtils.CoepCreateFromDoubleArray(name, values);
        }
        private static IntPtr CoepCreateFromPNTS(string name, IEnumerable<Point3D> points, int numPoints)
        {
            if (numPoints == 0)
                return IntPtr.Zero;
            int nLength = numPoints * 3;

            double[] vals = new double[nLength];
            int i = 0;
            foreach (Point3D p in points)
            {
                vals[i++] = p.X;
                vals[i++] = p.Y;
                vals[i++] = p.Z;
                if (i == nLength)
                    break;
            }
            return CoeUtils.CoepCreateFromDoubleArray(name, vals);
        }
        /// <summary>
        /// Flattens the points into x,y pairs. numPoints decides the array size, not the sequence
        /// does: with numPoints 2 and three points the array holds four values and the third point
        /// is ignored. With more slots than points, the remaining values stay 0.
        /// </summary>
        private static IntPtr CoepCreateFromPNTS2(string name, System.Collections.Generic.IEnumerable<Point2D> points, int numPoints)
        {
            // A zero count returns IntPtr.Zero, so an empty vertex or hole list adds no parameter
            // at all.
            if (numPoints == 0)
                return IntPtr.Zero;
            int nLength = numPoints * 2;

            double[] vals = new double[nLength];
            int i = 0;
            foreach (Point2D p in points)
            {
                vals[i++] = p.X;
                vals[i++] = p.Y;
                // The loop stops once the array is full, so a longer sequence cannot index past
                // its end.
                if (i == nLength)
                    break;
            }
            return CoeUtils.CoepCreateFromDoubleArray(name, vals);
        }

        #endregion
        /// <summary>
        /// Each builder follows one pattern: create the named object inside a transaction, add
        /// parameters through CoeoParamUPDATE so zero handles are skipped, then write it at the
        /// model's level. Here the arc always starts at angle 0, and its extent comes only from
        /// CoeEndAngle.
        /// </summary>
        private int AddArc(IntPtr cfObject, Arc3dModel element)
        {
            using (CoeTransaction xTransaction = new CoeTransaction())
            {
                // The cfObject passed in is replaced by the object returned here, and all
                // following parameters go into that object.
                cfObject = xTransaction.CreateAndTrack(cfObject, "CircularArc3d");
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.CoePose, element.CoeOrigin, 0));
                // Lengths go through DToCoe to become meters, while angles such as endAngle are
                // passed through unchanged.
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius", DToCoe(element.CoeRadius)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("startAngle", 0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("endAngle", element.CoeEndAngle));

                return AddCoecObject(cfObject, element.Level);
            }
        }

        /// <summary>
        /// Unlike the arc, both start and end angles come from the model, and the two radii are
        /// converted separately.
        /// </summary>
        private int AddEllipse(IntPtr cfObject, EllipseModel element)
        {
            using (CoeTransaction xTransaction = new CoeTransaction())
            {
                cfObject = xTransaction.CreateAndTrack(cfObject, "EllipticArc3d");
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.CoePose, element.CoeOrigin, 0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radiusX", DToCoe(element.CoeRadiusX)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radiusY", DToCoe(element.CoeRadiusY)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("startAngle", element.CoeStartAngle));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("endAngle", element.CoeEndAngle));

                return AddCoecObject(cfObject, element.Level);
            }
        }

        /// <summary>
        /// No pose is written. Both endpoints are projected and scaled individually by PointToCoe.
        /// </summary>
        private int AddLine3d(IntPtr cfObject, Line3dModel element)
        {
            using (CoeTransaction xTransaction = new CoeTransaction())
            {
                cfObject = xTransaction.CreateAndTrack(cfObject, "Line3d");
                CoeoParamUPDATE(cfObject, null, CoepCreateFromPNT("startPoint", PointToCoe(element.CoeStartPoint), null));
                CoeoParamUPDATE(cfObject, null, CoepCreateFromPNT("endPoint", PointToCoe(element.CoeEndPoint), null));

                return AddCoecObject(cfObject, element.Level);
            }
        }

        /// <summary>
        /// The pose is anchored at the start point. The height is the distance between the start
        /// and end points in API units, converted once afterwards; for example, points 10 units
        /// apart give DToCoe(10).
        /// </summary>
        private int AddCone(IntPtr cfObject, ConeModel element)
        {
            using (CoeTransaction xTransaction = new CoeTransaction())
            {
                cfObject = xTransaction.CreateAndTrack(cfObject, "Cone");

                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.CoePose, element.CoeStartPoint, 0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius0", DToCoe(element.CoeRadiusStart)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius1", DToCoe(element.CoeRadiusEnd)));

                double height = (element.CoeStartPoint - element.CoeEndPoint).Length;
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", DToCoe(height)));

                return AddCoecObject(cfObject, element.Level);
            }
        }

        /// <summary>
        /// Uses the same pose and height derivation as AddCone, with a single radius taken from the
        /// start radius.
        /// </summary>
        private int AddCylinder(IntPtr cfObject, CylinderModel element)
        {
            using (CoeTransaction xTransaction = new CoeTransaction())
            {
                cfObject = xTransaction.CreateAndTrack(cfObject, "Cylinder");
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.CoePose, element.CoeStartPoint, 0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius", DToCoe(element.CoeRadiusStart)));

                double height = (element.CoeStartPoint - element.CoeEndPoint).Length;
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", DToCoe(height)));

                return AddCoecObject(cfObject, element.Level);
            }
        }

        /// <summary>
        /// The pose comes from GetPose instead of a stored property. Height and insulation
        /// thickness are taken directly from the model rather than derived from the endpoints.
        /// </summary>
        private int AddCylinder(IntPtr cfObject, PipeModel element)
        {
            // We rely on pipe element to compute direction vector, and start point is the offset from where
            // element.GetLocation() would take it.
            using (CoeTransaction xTransaction = new CoeTransaction())
            {
                cfObject = xTransaction.CreateAndTrack(cfObject, "Cylinder");
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.GetPose(), element.CoeStartPoint, 0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius", DToCoe(element.CoeRadius)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", DToCoe(element.CoeHeight)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("thickness", DToCoe(element.InsulationThickness)));

                return AddCoecObject(cfObject, element.Level);
            }
        }

        /// <summary>
        /// startAngle 0 against a default of 0 is never written. endAngle is dropped when the sweep
        /// equals PI/2 within tolerance, and miterCount when it is 0, so a plain quarter elbow
        /// carries only its pose and radii.
        /// </summary>
        private int AddElbow(IntPtr cfObject, ElbowModel element)
        {
            using (CoeTransaction xTransaction = new CoeTransaction())
            {
                cfObject = xTransaction.CreateAndTrack(cfObject, "Elbow");
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.CoePose, element.CoeOrigin, 0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("majorRadius", DToCoe(element.CoeRadiusMajor)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("minorRadius", DToCoe(element.CoeRadiusMinor)));
                CoeoParamUPDATE(cfObject, "startAngle", CoepCreateFromDBL("startAngle", 0, 0));
                CoeoParamUPDATE(cfObject, "endAngle", CoepCreateFromDBL("endAngle", element.CoeSweepAngle, ((Math.PI) / 2.0)));
                CoeoParamUPDATE(cfObject, "miterCount", CoepCreateFromSHORT("miterCount", (short)element.CoeMiterCount, 0));

                return AddCoecObject(cfObject, element.Level);
            }
        }

        /// <summary>
        /// Besides the elbow fields, minorRadius1 is added only when it differs from minorRadius,
        /// with both compared after meter conversion.
        /// </summary>
        private int AddReducingElbow(IntPtr cfObject, ReducingElbowModel element)
        {
            using (CoeTransaction xTransaction = new CoeTransaction())
            {
                // fcStdReducingElbow -> fccReducingElbow
                cfObject = xTransaction.CreateAndTrack(cfObject, "ReducingElbow");
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.CoePose, element.CoeOrigin, 0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("majorRadius", DToCoe(element.CoeRadiusMajor)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("minorRadius", DToCoe(element.CoeRadiusMinor)));
                CoeoParamUPDATE(cfObject, "minorRadius1", CoepCreateFromDBL("minorRadius1", DToCoe(element.CoeRadiusMinor1), DToCoe(element.CoeRadiusMinor)));
                CoeoParamUPDATE(cfObject, "startAngle", CoepCreateFromDBL("startAngle", 0, 0));
                CoeoParamUPDATE(cfObject, "endAngle", CoepCreateFromDBL("endAngle", element.CoeSweepAngle, ((Math.PI) / 2.0)));
                CoeoParamUPDATE(cfObject, "miterCount", CoepCreateFromSHORT("miterCount", (short)element.CoeMiterCount, 0));

                return AddCoecObject(cfObject, element.Level);

            }
        }

        /// <summary>
        /// All dimensions are written without default skipping, and the flange type integer is
        /// passed on as is.
        /// </summary>
        private int AddFlange(IntPtr cfObject, FlangeModel element)
        {
            using (CoeTransaction xTransaction = new CoeTransaction())
            {
                cfObject = xTransaction.CreateAndTrack(cfObject, "Flange");
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.CoePose, element.CoeOrigin, 0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius", DToCoe(element.CoeRadius)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", DToCoe(element.CoeFlangeThickness)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("flangeradius", DToCoe(element.CoeFlangeRadius)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("flangeheight", DToCoe(element.CoeFlangeThickness)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromInt("type", element.CoeFlangeType));

                return AddCoecObject(cfObject, element.Level);
            }
        }

        // Generic reducer
        // Diameter of the largest and smallest end, length (always along the Z axis), and an orientation transform.
        private int AddReducer(IntPtr cfObject, ReducerModel element)
        {
            // The direction goes through CoepCreateFromVEC. It is omitted when it matches the Z
            // axis within tolerance, and otherwise written as stored on the model.
            using (CoeTransaction xTransaction = new CoeTransaction())
            {
                cfObject = xTransaction.CreateAndTrack(cfObject, "Reducer");
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.CoePose, element.CoeOrigin, 0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius0", DToCoe(element.CoeRadius0)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius1", DToCoe(element.CoeRadius1)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", DToCoe(element.CoeHeight)));
                CoeoParamUPDATE(cfObject, null, CoepCreateFromVEC("direction", element.CoeDirection, Vector3D.ZAxis));

                return AddCoecObject(cfObject, element.Level);
            }
        }

        // Particularly nasty.  Revit supports tee elbows in odd ways, which we don't try to capture here.
        private int AddTee(IntPtr cfObject, TeeModel element)
        {
            // The main run and the branch each get a radius and a height, all converted to meters,
            // with no default skipping.
            using (CoeTransaction xTransaction = new CoeTransaction())
            {
                // fcStdTee -> fccTee
                cfObject = xTransaction.CreateAndTrack(cfObject, "Tee");

                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.CoePose, element.CoeOrigin, 0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius", DToCoe(element.CoeRadius)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", DToCoe(element.CoeHeight)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("branchradius", DToCoe(element.CoeBranchRadius)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("branchheight", DToCoe(element.CoeBranchHeight)));

                return AddCoecObject(cfObject, element.Level);
            }
        }
        /// <summary>
        /// The model's height maps to valveLength and its hand radius to handwheelRadius. All four
        /// sizes are converted to meters.
        /// </summary>
        private int AddValve(IntPtr cfObject, ValveModel element)
        {
            using (CoeTransaction xTransaction = new CoeTransaction())
            {
                cfObject = xTransaction.CreateAndTrack(cfObject, "Valve");

                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.CoePose, element.CoeOrigin, 0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("coneRadius", DToCoe(element.CoeConeRadius)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("valveLength", DToCoe(element.CoeHeight)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("stemLength", DToCoe(element.CoeStemLength)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("handwheelRadius", DToCoe(element.CoeHandRadius)));

                return AddCoecObject(cfObject, element.Level);
            }
        }
        /// <summary>
        /// Outline and hole points are 2D and are only scaled into meters by _ApiToM. The project
        /// transformation reaches them only through the pose. VertexCount and HoleVertexCount, not
        /// the array lengths, decide how many points are written.
        /// </summary>
        private int AddPlanarPolylineExtrusion(IntPtr cfObject, PlanarPolylineExtrusionModel element)
        {
            using (CoeTransaction xTransaction = new CoeTransaction())
            {
                cfObject = xTransaction.CreateAndTrack(cfObject, "PlanarPolylineExtrusion");
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.CoePose, element.CoeOrigin, 0));
               
                // The arrays are sized from the full point collections, even though only
                // VertexCount points are passed on.
                Point2D[] pConvPoints = new Point2D[element.CoePoints.Length];
                for (int i = 0; i < pConvPoints.Length; i++)
                {
                    pConvPoints[i] = _ApiToM * element.CoePoints[i];
                }
                CoeoParamUPDATE(cfObject, null, CoepCreateFromPNTS2("vertices", pConvPoints, element.VertexCount));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", DToCoe(element.CoeHeight)));

                Point2D[] convHolePoints = new Point2D[element.CoeHolePoints.Count];
                for (int i = 0; i < convHolePoints.Length; i++)
                {
                    convHolePoints[i] = _ApiToM * element.CoeHolePoints[i];
                }
                CoeoParamUPDATE(cfObject, null, CoepCreateFromPNTS2("holeVertices", convHolePoints, element.HoleVertexCount));

                // Hole end indices are written unchanged, with no unit conversion.
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromIntArray("holeVertexEndIndices", element.CoeHolePointEndIndices));

                return AddCoecObject(cfObject, element.Level);
            }
        }

        /// <summary>
        /// Writes a group whose objectList holds the handles already returned for its members, so
        /// the members must be written before the group. The level passed in is the owning model's
        /// level, not the members' levels.
        /// </summary>
        private int AddGeometricGroup(IntPtr cfObject, List<int> handles, int level)
        {
            using (CoeTransaction xTransaction = new CoeTransaction())
            {
                cfObject = xTransaction.CreateAndTrack(cfObject, "GeometricGroup");
                // From consumer
                // objectList - should only contain one object of types ctSurface, ctPlanarPatch, or ctStdShapeExtrusion.

                List<uint> objectsInGroup = handles.Select<int, uint>(i => i.ToUint()).ToList();
                CoeoParamUPDATE(cfObject, "objectList", CoeUtils.CoepCreateFromUintArray("objectList", objectsInGroup));

                return AddCoecObject(cfObject, level);
            }
        }

        /// <summary>
        /// Handles vertices and holes the same way as AddPlanarPolylineExtrusion, but has no
        /// height. Its returned handle is what the group builders collect.
        /// </summary>
        private int AddPlanarPatch(IntPtr cfObject, PlanarPatchModel element)
        {
            using (CoeTransaction xTransaction = new CoeTransaction())
            {
                cfObject = xTransaction.CreateAndTrack(cfObject, "PlanarPatch");

                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.CoePose, element.CoeOrigin, 0));

                Point2D[] pConvPoints = new Point2D[element.CoePoints.Length];
                for (int i = 0; i < pConvPoints.Length; i++)
                {
                    pConvPoints[i] = _ApiToM * element.CoePoints[i];
                }
                CoeoParamUPDATE(cfObject, null, CoepCreateFromPNTS2("vertices", pConvPoints, element.VertexCount));
                Point2D[] convHolePoints = new Point2D[element.CoeHolePoints.Count];
                for (int i = 0; i < convHolePoints.Length; i++)
                {
                    convHolePoints[i] = _ApiToM * element.CoeHolePoints[i];
                }
                CoeoParamUPDATE(cfObject, null, CoepCreateFromPNTS2("holeVertices", convHolePoints, element.HoleVertexCount));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromIntArray("holeVertexEndIndices", element.CoeHolePointEndIndices));

                return AddCoecObject(cfObject, element.Level);
            }
        }

        /// <summary>
        /// sectionType is written as the model's string. The four section dimensions are converted
        /// to meters and written even when zero.
        /// </summary>
        private int AddStdShapeExtrusion(IntPtr cfObject, StdShapeExtrusionModel element)
        {
            string sectionType = element.CoeSectionShape;
            
            using (CoeTransaction xTransaction = new CoeTransaction())
            {
                cfObject = xTransaction.CreateAndTrack(cfObject, "StdShapeExtrusion");

                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.CoePose, element.CoeStartPoint, 0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("length", DToCoe(element.CoeHeight)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromString("sectionType", sectionType));

                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("depth", DToCoe(element.CoeD)));   // ul_ur
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("width", DToCoe(element.CoeBf)));         // width
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("flangeThickness", DToCoe(element.CoeTf)));     // flange thickness
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("webThickness", DToCoe(element.CoeTw)));

                return AddCoecObject(cfObject, element.Level);
            }
        }

        private int AddRectangularBox(IntPtr cfObject, RectangularBoxModel element)
        {
            using (CoeTransaction xTransaction = new CoeTransaction())
            {
                cfObject = xTransaction.CreateAndTrack(cfObject, "RectangularBox");

                Point3D c = element.CoeCenter;

                // The pose is anchored at the box center, and the model's length is written as
                // depth.
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.CoePose, c, 0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("depth", DToCoe(element.CoeLength)));  // length => depth
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("width", DToCoe(element.CoeWidth)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", DToCoe(element.CoeHeight)));

                return AddCoecObject(cfObject, element.Level);
            }
        }

        private int AddSphere(IntPtr cfObject, SphereModel element)
        {
            using (CoeTransaction xTransaction = new CoeTransaction())
            {
                cfObject = xTransaction.CreateAndTrack(cfObject, "Sphere");

                // The rotation argument is null, so only the projected center goes into the pose.
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", null, element.CoeOrigin, 0));
                // Eliminate 0 size elements before adding to the file.
                double radius = DToCoe(element.CoeRadius);
                // The check is done in meters: a computed radius of 0.0004 is replaced by 0.1,
                // while 0.001 itself is kept.
                if (radius < 0.001)
                {
                    radius = 0.1;
                }
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius", radius));

                return AddCoecObject(cfObject, element.Level);
            }
        }

        /// <summary>
        /// Writes a pose plus major and minor radii, both converted; no angles are written.
        /// </summary>
        private int AddTorus(IntPtr cfObject, TorusModel element)
        {
            using (CoeTransaction xTransaction = new CoeTransaction())
            {
                cfObject = xTransaction.CreateAndTrack(cfObject, "Torus");

                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.CoePose, element.CoeOrigin, 0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("majorRadius", DToCoe(element.CoeRadiusMajor)));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("minorRadius", DToCoe(element.CoeRadiusMinor)));

                return AddCoecObject(cfObject, element.Level);
            }
        }
        /// <summary>
        /// Dispatches on the runtime type in a fixed order. Where a model matches more than one
        /// test, the earlier branch decides. Branches that return end the search; the others fall
        /// through to later checks. pGeometricGroup stays zero throughout, so each builder starts a
        /// new object.
        /// </summary>
        private int InternalAddEntity(GeometryModel element)
        {
            IntPtr pGeometricGroup = IntPtr.Zero;

            if (element == null)
                return -1;

            if (element is Line3dModel line3d)
                return AddLine3d(pGeometricGroup, line3d);

            if (element is Arc3dModel arc3d)
                return AddArc(pGeometricGroup, arc3d);

            if (element is PipeModel pipe)
                return AddCylinder(pGeometricGroup, pipe);

            // Extrusions are written at their own levels and are not grouped. Only the patch
            // handles are collected and wrapped in one GeometricGroup at the floor's level, and
            // that group's handle is returned.
            if (element is FloorModel)
            {
                List<int> patches = new List<int>();

                FloorModel floorModel = element as FloorModel;
                foreach (PlanarPolylineExtrusionModel extrusion in floorModel.Extrusions)
                {
                    AddPlanarPolylineExtrusion(pGeometricGroup, extrusion);
                }

                foreach (PlanarPatchModel planarPatch in floorModel.Patches)
                {
                    patches.Add(AddPlanarPatch(pGeometricGroup, planarPatch));
                }
                
                // With no patches, no group is written and the checks continue below.
                if (patches.Count > 0)
                    return AddGeometricGroup(pGeometricGroup, patches, floorModel.Level);
            }
            if (element is WallModel)
            {
                List<int> patches = new List<int>();

                WallModel wallModel = element as WallModel;
                foreach (PlanarPolylineExtrusionModel extrusion in wallModel.Extrusions)
                {
                    AddPlanarPolylineExtrusion(pGeometricGroup, extrusion);
                }

                foreach (PlanarPatchModel planarPatch in wallModel.Patches)
                {
                    patches.Add(AddPlanarPatch(pGeometricGroup, planarPatch));
                }

                if (patches.Count > 0)
                    return AddGeometricGroup(pGeometricGroup, patches, wallModel.Level);
            }
            // Stairs carry only patches, which are grouped the same way as for floors and walls.
            if (element is StairsModel)
            {
                List<int> patches = new List<int>();

                StairsModel stairsModel = element as StairsModel;

                foreach (PlanarPatchModel planarPatch in stairsModel.Patches)
                {
                    patches.Add(AddPlanarPatch(pGeometricGroup, planarPatch));
                }

                if (patches.Count > 0)
                    return AddGeometricGroup(pGeometricGroup, patches, stairsModel.Level);
            }
            if (element is PlanarPatchModel)
            {
                AddPlanarPatch(pGeometricGroup, (PlanarPatchModel)element);
            }
            // Non-native shapes are written as a group of their patches. Native ones are written
            // as a single StdShapeExtrusion whose handle is returned.
            if (element is StdShapeExtrusionModel)
            {
                StdShapeExtrusionModel shapeExtrusion = element as StdShapeExtrusionModel;
                // Generically represented shapes are handled via their patches.
                if (!shapeExtrusion.IsNative)
                {
                    List<int> patches = new List<int>();
                    {
                        foreach (PlanarPatchModel planarPatch in shapeExtrusion.Patches)
                        {
                            patches.Add(AddPlanarPatch(pGeometricGroup, planarPatch));
                        }
                    }
                    if (patches.Count > 0)
                        return AddGeometricGroup(pGeometricGroup, patches, shapeExtrusion.Level);
                }
                else
                {
                    return AddStdShapeExtrusion(pGeometricGroup, element as StdShapeExtrusionModel);
                }

            }
            // Translate to the language of the file format where really we're talks about patches.
            if (element is ElbowModel ||
                element is FlangeModel ||
                element is TeeModel ||
                element is ReducerModel ||
                element is ReducingElbowModel ||
                element is ConeModel and not CylinderModel)
            {
                // The test ConeModel and not CylinderModel lets cylinders skip this block and
                // reach the AddCylinder branch below. Non-native fittings are written as a group
                // built from their patches.
                List<int> patches = new List<int>();

                // Each fitting model has a corresponding patch that we parse individually and arrive at the same surface geometry.
                if (!element.IsNative)
                {
                    foreach (var patch in element.Patches)
                    {
                        patches.Add(AddPlanarPatch(pGeometricGroup, patch));
                    }

                    if (patches.Count > 0)
                        return AddGeometricGroup(pGeometricGroup, patches, element.Level);
                }
                else
                {
                    // Here's where the COE will include the them as natively supported FittingModel.
                    if (element is FlangeModel fitting)
                    {
                        // For native fittings each type test is checked in turn, so a model
                        // matching several of these types has one object written for each match.
                        AddFlange(pGeometricGroup, fitting);
                    }
                    if (element is ElbowModel e)
                    {
                        AddElbow(pGeometricGroup, e);
                    }
                    if (element is TeeModel tee)
                    {
                        AddTee(pGeometricGroup, tee);
                    }
                    if (element is ReducerModel reducer)
                    {
                        AddReducer(pGeometricGroup, reducer);
                    }
                    if (element is ReducingElbowModel rElbow)
                    {
                        AddReducingElbow(pGeometricGroup, rElbow);
                    }
                    if (element is ConeModel cone)
                    {
                        AddCone(pGeometricGroup, cone);
                    }
                }
                
            }
            // Ellipses, cylinders and valves are single objects whose handle is returned directly.
            if (element is EllipseModel) {
                return AddEllipse(pGeometricGroup, element as EllipseModel);
            }
            if (element is CylinderModel)
            {
                return AddCylinder(pGeometricGroup, element as CylinderModel);
            }
            if (element is ValveModel) {
                return AddValve(pGeometricGroup, element as ValveModel);
            }


            // From here it is 3D space geometry, generically supported by all consumers.
            if (element is PlanarPolylineExtrusionModel)
            {
                // Reached only by models that no earlier branch returned for.
                return AddPlanarPolylineExtrusion(pGeometricGroup, element as PlanarPolylineExtrusionModel);
            }
            if (element is RectangularBoxModel)
            {
                return AddRectangularBox(pGeometricGroup, element as RectangularBoxModel);
            }
            if (element is SphereModel)
            {
                return AddSphere(pGeometricGroup, element as SphereModel);
            }
            if (element is TorusModel)
            {
                return AddTorus(pGeometricGroup, element as TorusModel);
            }

            // 0 means no builder returned a handle for this model.
            return 0;
        }
        /// <summary>
        /// Skips the add whenever the parameter handle is zero, whatever the name. This lets the
        /// default-skipping CoepCreateFrom helpers drop a value just by returning IntPtr.Zero.
        /// </summary>
        private static void CoeoParamUPDATE(IntPtr pObj, string param, IntPtr pParam)
        {
            if (pParam == IntPtr.Zero)
                return;
            CoeUtils.CoeoAddParam(pObj, pParam);
        }
        /// <summary>
        /// Applies the full projection, rotation and translation, before meter scaling. The
        /// projection's own translation is therefore scaled as well.
        /// </summary>
        private static Point3D PointToCoe(Point3D p)
        {
            Point3D newp = _ProjectTransformation.ApplyTo(p);
            newp = _ApiToM * newp;
            return newp;
        }
        private static Vector3D VectorToCoe(Vector3D v)
        {
            return _ProjectTransformation.Quaternion * v;
        }
        /// <summary>
        /// Converts a length only. Radii, heights and thicknesses use it, while angles are passed
        /// on without it.
        /// </summary>
        private static double DToCoe(double d)
        {
            return _ApiToM * d;
        }
    }
}
