/*
 * Writes geometric elements into a coe file through a native writer handle that the constructor
 * opens. AddEntity can apply the inverse of the export scale, rotation and translation to a clone
 * of the element. It then picks a per-shape writer by runtime type. Each writer builds a named
 * object inside a CoeTransaction, attaches its parameters, appearance and annotations, and writes
 * it, recording the returned file position with the element's level. Close, which Dispose also
 * calls, writes a summary that lists those positions and then releases the handle. For a .coe name
 * the summary is a Layer, LayerMgr, optional CoordSysMgr and ModelSpaceView, ModelSpace and Header
 * chain; for any other name it is one Header.
 */
using SelviZa.CycloneModel.Core;
using SelviZa.Coexchange;
using SelviZa.LinearAlgebra;
using System;
using System.IO;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Reflection;

namespace SelviZa.CycloneModel.Geometry.Exchange
{
    /// <summary>
    /// Class used to export triangular meshes and simple elements to a coe file.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class CmExportCoe : CoeDisposable, ICmExportCoe
    {
        /// <summary>
        /// Runs once, before the first instance is created or any static member is used, so the
        /// library initialization call comes before the CoewOpen in the constructor and before any
        /// write.
        /// </summary>
        static CmExportCoe()
        {
            uint[] priVerInfo = { 0u, 0u }; // product key placeholder
            CoeUtils.CoeInit("", "", priVerInfo);
        }
        /// <summary>
        /// A class that holds a rigid transformation.
        /// </summary>
        private class RigidTransformation
        {
            public Vector3D Translation;
            public Quaternion Rotation;

            public RigidTransformation(Vector3D offset, Quaternion rotation)
            {
                Translation = offset;
                Rotation = (Quaternion)rotation.Clone();
            }

            public bool IsIdent()
            {
                if (!Translation.IsZeroLength)
                    return false;

                if (!Rotation.IsIdentity)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// The Constructor.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="colorOver">if true, the scene will over ride the color from the entity</param>
		public CmExportCoe(string fileName, bool colorOver = false)
        {
            // Chooses which summary Close writes, using a case-insensitive comparison of the
            // extension. For example, "plant.COE" gives true, while "plant.txt" or a name with no
            // extension gives false and leads to the single-Header summary.
            _FullCoe = (string.Compare(Path.GetExtension(fileName), ".coe", true) == 0);
            _ColorOverride = colorOver;
            // UCS entries are keyed by name, so a later AddUcs call with the same name replaces
            // the earlier transformation.
            _UcsList = new Dictionary<string, RigidTransformation>();
            _CoeWriter = CoeUtils.CoewOpen(fileName);
            // A failed open only prints a message and the object is still built. AddEntity then
            // returns -1 and Close does nothing, because both test the handle for zero.
            if (_CoeWriter == IntPtr.Zero)
            {
                CoePrint.printf("Failed to open file [{0}] for writing.\n", fileName);
            }
        }

        /// <summary>
        /// Filled only by AddUcs and read only by WriteFullSummary, so coordinate systems reach the
        /// file only when the file name ends in .coe.
        /// </summary>
        private Dictionary<string, RigidTransformation> _UcsList;

        /// <summary>
        /// Maps the file position of each object written with a non-negative level to that level.
        /// Its keys become every objectList in the summaries; summary objects pass -1 and so never
        /// appear here.
        /// </summary>
        private readonly Dictionary<uint, int> _CoePositionToLevel = new Dictionary<uint, int>();
        /// <summary>
        /// Zero means the writer either failed to open or has already been closed; AddEntity and
        /// Close both test for this.
        /// </summary>
        private IntPtr _CoeWriter = IntPtr.Zero;

        private bool _FullCoe = false;
        private bool _ColorOverride = false;
        /// <summary>
        /// Set after the first rejected write. From then on, every call to AddCoecObject throws
        /// before it touches the writer.
        /// </summary>
        private bool _failedWrite = false;

        /// <summary>
        /// Gets and set the export Scale
        /// </summary>
        public double Scale
        {
            get => _Scale;
            set
            {
                _Scale = value;
                // Each of the three setters recomputes _NeedTransform from all three values and
                // clears _InitTransform, so the cached inverse is rebuilt on the next AddEntity.
                // For example, Scale = 2 with zero translation and identity rotation makes
                // _NeedTransform true, and setting Scale back to 1 makes it false again.
                _NeedTransform = (_Scale != 1) || !_Translation.IsZeroLength || !_Rotation.IsIdentity;
                _InitTransform = false;
            }
        }

        private double _Scale = 1.0;

        /// <summary>
        /// Gets and set the export Translation
        /// </summary>
        public Vector3D Translation
        {
            get => _Translation;
            set
            {
                _Translation = value;
                // Same recomputation as the Scale setter, so changing only the translation still
                // takes the current scale and rotation into account.
                _NeedTransform = (_Scale != 1) || !_Translation.IsZeroLength || !_Rotation.IsIdentity;
                _InitTransform = false;
            }
        }

        private Vector3D _Translation = Vector3D.ZeroVector;

        /// <summary>
        /// Gets and set the export Rotation
        /// </summary>
        public Quaternion Rotation
        {
            get => _Rotation;
            set
            {
                // Stores a new Quaternion built from value, so the stored reference is not the
                // caller's instance.
                _Rotation = new Quaternion(value);
                // Same recomputation as the Scale setter; a non-identity rotation alone is enough
                // to switch the transform on.
                _NeedTransform = (_Scale != 1) || !_Translation.IsZeroLength || !_Rotation.IsIdentity;
                _InitTransform = false;
            }
        }

        private Quaternion _Rotation = new Quaternion();

        /// <summary>
        /// Starts false, so if none of the setters is used, AddEntity passes elements through
        /// unchanged and no ModelSpaceView entry is written for a transform.
        /// </summary>
        private bool _NeedTransform = false;
        /// <summary>
        /// True means _InvTrans matches the current Scale, Translation and Rotation. Each setter
        /// clears it, and ComputeInvTransform sets it again after rebuilding.
        /// </summary>
        private bool _InitTransform = true;
        private CmTransform _InvTrans = new CmTransform();

        /// <summary>
        /// Rebuilds the inverse only when a setter has run since the last build. The forward
        /// transform is the product of translation, rotation and scale in that order, inverted once
        /// and then cached. For example, with identity rotation, scale 1 and translation (10,0,0),
        /// the inverse moves a point at (10,0,0) to the origin.
        /// </summary>
        private void ComputeInvTransform()
        {
            if (!_InitTransform)
            {
                CmTransform t = new CmTransform(_Translation) * new CmTransform(_Rotation) * new CmTransform(_Scale);
                _InvTrans = t.Inverse();
                _InitTransform = true;
            }
        }

        /// <summary>
        /// Adds a geometric element to the output file.
        /// </summary>
        public int AddEntity(CmGeometricObj element)
        {
            // Returns -1 without writing when the writer never opened or has been closed.
            if (_CoeWriter == IntPtr.Zero)
                return -1;

            if (_NeedTransform)
            {
                // The inverse is computed lazily here rather than in the setters, so several
                // setter calls in a row cost only one inversion.
                ComputeInvTransform();
                // Transforms a clone rather than the caller's element, and the clone is what gets
                // written.
                CmGeometricObj e = element.Clone();
                e.TransformBy(_InvTrans);
                return InternalAddEntity(e);
            }
            else
            {
                return InternalAddEntity(element);
            }
        }

        /// <summary>
        /// Adds a user coordinate system to the output file.
        /// </summary>
        public int AddUcs(string name, Vector3D offset, Quaternion rotation)
        {
            // Nothing is written here. The entry is only stored until Close builds the
            // CoordSysMgr, and the return value is fixed at 0.
            _UcsList[name] = new RigidTransformation(offset, rotation);
            return 0;
        }

        /// <summary>
        /// Close and clean-up the resources.
        /// </summary>
        public void Close()
        {
            // Guarded by the handle, so a second Close, or a Close after a failed open, writes no
            // summary.
            if (_CoeWriter != IntPtr.Zero)
            {
                // The summary has to be written before CoewClose, while the handle is still valid.
                // It lists the positions recorded by the entity writes made so far, so entities
                // added later cannot appear in it.
                if (_FullCoe)
                    WriteFullSummary();
                else
                    WriteSummary();
                CoeUtils.CoewClose(ref _CoeWriter);
                // Cleared again after CoewClose, so later AddEntity calls return -1 and a repeated
                // Close is a no-op.
                _CoeWriter = IntPtr.Zero;
            }
        }

        protected override void Dispose(bool isDisposing)
        {
            // _Disposed is set before Close runs, so a repeated Dispose returns at once. When
            // isDisposing is false, only the flag is set and Close is not called here.
            if (_Disposed)
                return;
            _Disposed = true;

            if (isDisposing)
            {
                Close();
            }
        }

        /// <summary>
        /// Minimal summary for file names without the .coe extension: one Header whose objectList
        /// holds every recorded entity position. The header is written with level -1, so it is not
        /// added to the map.
        /// </summary>
        private void WriteSummary()
        {
            using (CoeTransaction txn = new CoeTransaction())
            {
                IntPtr cfObj = txn.CreateAndTrack(IntPtr.Zero, "Header");
                CoeUtils.CoeoAddParam(cfObj, CoeUtils.CoepCreateFromUintArray("objectList", _CoePositionToLevel.Keys));
                AddCoecObject(cfObj, null, -1);
            }
        }

        /// <summary>
        /// Builds the scene graph bottom-up, because each object refers to earlier ones by the
        /// position that AddCoecObject returns. The layer positions feed LayerMgr, the LayerMgr and
        /// optional CoordSysMgr positions feed ModelSpace and ModelSpaceView, and the ModelSpace
        /// position becomes rootLocation in the final Header. Every one of these objects is written
        /// with level -1, so none of them enters _CoePositionToLevel.
        /// </summary>
        private void WriteFullSummary()
        {
            List<uint> layerList = new List<uint>();

            // Disposed in the finally block, which matches the using statement the other writers
            // rely on.
            CoeTransaction txn = new CoeTransaction();
            try
            {
                IntPtr cfObj;
                // One layer, named "0", is written, and its objectList holds every recorded entity
                // position.
                const int layer_count = 1;
                for (var layerIdx = 0; layerIdx < layer_count; layerIdx++)
                {
                    cfObj = txn.CreateAndTrack(IntPtr.Zero, "Layer");
                    CoeUtils.CoeoAddParam(cfObj, CoeUtils.CoepCreateFromString("name", "0"));
                    CoeUtils.CoeoAddParam(cfObj, CoeUtils.CoepCreateFromUintArray("objectList", _CoePositionToLevel.Keys));
                    // AddCoecObject returns the position as an int, and it is cast back to uint
                    // for the layerList array.
                    uint layerPosition = (uint)AddCoecObject(cfObj, null, -1);
                    layerList.Add(layerPosition);
                }

                cfObj = txn.CreateAndTrack(IntPtr.Zero, "LayerMgr");
                CoeUtils.CoeoAddParam(cfObj, CoeUtils.CoepCreateFromUintArray("layerList", layerList));
                // Index 0 selects the only entry in layerList.
                CoeUtils.CoeoAddParam(cfObj, CoeUtils.CoepCreateFromUint("currentLayerIdx", 0));
                uint layerMgrLocation = (uint)AddCoecObject(cfObj, null, -1);

                // Stays 0 when no UCS was added. It is referenced only under the same
                // _UcsList.Count test, so the 0 is never written.
                uint coordSysMgrLocation = 0;
                if (_UcsList.Count > 0)
                {
                    cfObj = txn.CreateAndTrack(IntPtr.Zero, "CoordSysMgr");
                    // The list object is created directly rather than through the transaction, and
                    // is then attached to the CoordSysMgr as a nested object parameter.
                    IntPtr pCoordSysList = CoeUtils.CoeoCreateNamed("CoordSysList");

                    foreach (KeyValuePair<string, RigidTransformation> kvp in _UcsList)
                    {
                        string name = kvp.Key;
                        RigidTransformation rigTrans = kvp.Value;
                        // Passing a scale of 0 makes CoepCreateFromTRANS skip the scale entry, so
                        // each UCS carries only rotation and translation.
                        IntPtr pParam = CoepCreateFromTRANS(name, rigTrans.Rotation, (Point3D)rigTrans.Translation, 0);
                        CoeUtils.CoeoAddParam(pCoordSysList, pParam);
                    }
                    CoeUtils.CoeoAddParam(cfObj, CoeUtils.CoepCreateFromCoecObject("coordSysList", pCoordSysList));
                    coordSysMgrLocation = (uint)AddCoecObject(cfObj, null, -1);
                }

                List<uint> modelSpaceViewList = new List<uint>();

                // A ModelSpaceView is written only when it has something to carry: a color
                // override from the constructor, an export transform, or at least one UCS.
                if (_ColorOverride || _NeedTransform || _UcsList.Count > 0 )
                {
                    cfObj = txn.CreateAndTrack(IntPtr.Zero, "ModelSpaceView");
                    CoeUtils.CoeoAddParam(cfObj, CoeUtils.CoepCreateFromString("name", "ModelSpace(CoeSDK) View 1"));

                    if (_UcsList.Count > 0)
                    {
                        CoeUtils.CoeoAddParam(cfObj, CoeUtils.CoepCreateFromUint("coordSysMgr", coordSysMgrLocation));
                    }
                    // The view's up vector is fixed to +Z, and upVecUse is written alongside it.
                    double[] upVec = { 0.0, 0.0, 1.0 };
                    CoeUtils.CoeoAddParam(cfObj, CoeUtils.CoepCreateFromDoubleArray("upVec", upVec, 3));
                    CoeUtils.CoeoAddParam(cfObj, CoeUtils.CoepCreateFromInt("upVecUse", 1));

                    if (_ColorOverride)
                    {
                        // Default color map
                        IntPtr cfColorMap = CoeUtils.CoeoCreateNamed("GraphicalRepParams");
                        // These global color map settings are attached only when colorOver was
                        // passed to the constructor, and the constants are written as given.
                        CoeUtils.CoeoAddParam(cfColorMap, CoeUtils.CoepCreateFromInt("viewAsState", 0));
                        CoeUtils.CoeoAddParam(cfColorMap, CoeUtils.CoepCreateFromInt("viewAsMask", 0));
                        CoeUtils.CoeoAddParam(cfColorMap, CoeUtils.CoepCreateFromUchar("colorMapMode", 3));
                        CoeUtils.CoeoAddParam(cfObj, CoeUtils.CoepCreateFromCoecObject("globalColorMapParams", cfColorMap));
                        CoeUtils.CoeoAddParam(cfObj, CoeUtils.CoepCreateFromInt("useGlobalColorMap", 1));
                    }

                    if (_NeedTransform)
                    {
                        // This records the forward transform, which undoes the inverse applied to
                        // each entity in AddEntity. The export scale is passed, so a scale
                        // entry is written when it differs from 1. A zero result (identity
                        // rotation, near-zero translation and unit scale) adds nothing.
                        var cfTempl = CoepCreateFromTRANS("currCoordSys", Rotation, (Point3D)Translation, Scale);
                        if (cfTempl != IntPtr.Zero)
                        {
                            CoeUtils.CoeoAddParam(cfObj, cfTempl);
                        }
                    }

                    // The view's position goes into modelSpaceViewList for ModelSpace to
                    // reference. The list stays empty when the condition above was false.
                    uint position = (uint)AddCoecObject(cfObj, null, -1);
                    modelSpaceViewList.Add(position);
                }

                cfObj = txn.CreateAndTrack(IntPtr.Zero, "ModelSpace");
                CoeUtils.CoeoAddParam(cfObj, CoeUtils.CoepCreateFromString("name", "ModelSpace(CoeSDK)"));
                // Lists the same entity positions as the layer's objectList.
                CoeUtils.CoeoAddParam(cfObj, CoeUtils.CoepCreateFromUintArray("objectList", _CoePositionToLevel.Keys));
                CoeUtils.CoeoAddParam(cfObj, CoeUtils.CoepCreateFromUint("layerMgr", layerMgrLocation));
                if (modelSpaceViewList.Count > 0)
                {
                    // Added only when a view was written, so an empty modelSpaceViewList parameter
                    // is never created.
                    CoeUtils.CoeoAddParam(cfObj, CoeUtils.CoepCreateFromUintArray("modelSpaceViewList", modelSpaceViewList.ToArray(), (uint)modelSpaceViewList.Count));
                }
                uint rootLocation = (uint)AddCoecObject(cfObj, null, -1);

                // The Header is written last, after every object it points to, and carries the
                // ModelSpace position as rootLocation.
                cfObj = txn.CreateAndTrack(IntPtr.Zero, "Header");
                CoeUtils.CoeoAddParam(cfObj, CoeUtils.CoepCreateFromUint("rootLocation", rootLocation));
                CoeUtils.CoeoAddParam(cfObj, CoeUtils.CoepCreateFromUint("version", 1u));
                CoeUtils.CoeoAddParam(cfObj, CoeUtils.CoepCreateFromString("application", "CoeSDK"));
                AddCoecObject(cfObj, null, -1);
            }
            finally
            {
                if (txn != null)
                    ((IDisposable)txn).Dispose();
            }
        }

        /// <summary>
        /// This is the single write path for every object. Appearance and annotations are attached
        /// only to entity objects, where element is non-null. The position is queried before the
        /// write, so it is the position this object will take. It is recorded with the level only
        /// when level is zero or more: entities pass element.Level and summaries pass -1. A zero
        /// result from CoewWriteObject marks the exporter as failed, prints a diagnostic and
        /// throws; the position recorded just before stays in the map.
        /// </summary>
        private int AddCoecObject(IntPtr cfObject, CmGeometricObj element, int level)
        {
            if (_failedWrite)
            {
                throw new Exception("Already failed to write to COE file.");
            }
            if (element != null)
            {
                AddAppearance(cfObject, element);
                AddAnnotations(cfObject, element);
            }

            uint position;
            CoeUtils.CoewNextObjectPosition(_CoeWriter, out position);
            if (level >= 0)
                _CoePositionToLevel[position] = level;
            int res = CoeUtils.CoewWriteObject(_CoeWriter, cfObject);
            if (res == 0)
            {
                _failedWrite = true;
                CoePrint.printf("Failed to read from COE file.\n");
                CoePrint.printf("Have you called CoeUtils.CoeInit with proper key?\n");
                CoePrint.printf("Otherwise the COE file may be corrupt.\n");
                throw new Exception("Failed to write to COE file.");
            }
            return (int)position;
        }

        private void AddAppearance(IntPtr cfObject, CmGeometricObj element)
        {
            // Only the r, g and b bytes of the diffusion color go into the three-byte diffuseColor
            // array.
            byte[] color = { element.Appearance.DiffusionColor.r, element.Appearance.DiffusionColor.g, element.Appearance.DiffusionColor.b };
            var colln = CoeUtils.CoeoCreateNamed("Appearance");
            CoeUtils.CoeoAddParam(colln, CoeUtils.CoepCreateFromUcharArray("diffuseColor", color, (uint)color.Length));
            CoeUtils.CoeoAddParam(cfObject, CoeUtils.CoepCreateFromCoecObject("appearance", colln));
        }

        /// <summary>
        /// Collects the annotations into one Annotations object. Each becomes a nested object named
        /// by the annotation's name and typed by its AnnotationType. Null entries and types the
        /// switch does not match are skipped. The count is read again on each loop pass, and the
        /// collection is attached with add-or-replace, so any annotations parameter already on the
        /// object is replaced.
        /// </summary>
        private void AddAnnotations(IntPtr cfObject, CmGeometricObj element)
        {
            IntPtr cfAnnotations = IntPtr.Zero;
            IntPtr cfAnnotation;

            if (element.AnnotGetCount() > 0)
            {
                if (cfAnnotations == IntPtr.Zero)
                    cfAnnotations = CoeUtils.CoeoCreateNamed("Annotations");
                for (int i = 0; i < element.AnnotGetCount(); i++)
                {
                    CmAnnotation annot = element.AnnotGetAt(i);
                    if (annot != null)
                    {
                        switch (annot._Type)
                        {
                            case AnnotationType.Int32:
                                cfAnnotation = CoeUtils.CoeoCreateNamed("IntAnnotation");
                                CoeUtils.CoeoAddParam(cfAnnotation, CoeUtils.CoepCreateFromInt("value", annot._iValue));
                                CoeUtils.CoeoAddParam(cfAnnotations, CoeUtils.CoepCreateFromCoecObject(annot._Name, cfAnnotation));
                                break;
                            case AnnotationType.Single:
                                // Single annotations are read from the double field and narrowed
                                // to float, so precision beyond float is lost in the file.
                                cfAnnotation = CoeUtils.CoeoCreateNamed("FltAnnotation");
                                CoeUtils.CoeoAddParam(cfAnnotation, CoeUtils.CoepCreateFromFloat("value", (float)annot._dValue));
                                CoeUtils.CoeoAddParam(cfAnnotations, CoeUtils.CoepCreateFromCoecObject(annot._Name, cfAnnotation));
                                break;
                            case AnnotationType.Double:
                                cfAnnotation = CoeUtils.CoeoCreateNamed("DblAnnotation");
                                CoeUtils.CoeoAddParam(cfAnnotation, CoeUtils.CoepCreateFromDouble("value", annot._dValue));
                                CoeUtils.CoeoAddParam(cfAnnotations, CoeUtils.CoepCreateFromCoecObject(annot._Name, cfAnnotation));
                                break;
                            case AnnotationType.Text:
                                cfAnnotation = CoeUtils.CoeoCreateNamed("StrAnnotation");
                                CoeUtils.CoeoAddParam(cfAnnotation, CoeUtils.CoepCreateFromString("value", annot._sValue));
                                CoeUtils.CoeoAddParam(cfAnnotations, CoeUtils.CoepCreateFromCoecObject(annot._Name, cfAnnotation));
                                break;
                        }
                    }
                }
            }
            if (cfAnnotations != IntPtr.Zero)
                CoeUtils.CoeoAddOrReplaceParam(cfObject, CoeUtils.CoepCreateFromCoecObject("annotations", cfAnnotations));
        }

        /// <summary>
        /// Picks a writer by runtime type, and the first matching test wins, so the order of the
        /// tests matters when one tested type derives from another. Reducing elbows pass the
        /// CmElbow test and are told apart inside AddElbow. A null element returns -1. Any type not
        /// listed falls through to AddUnknownElement, which writes its range box.
        /// </summary>
        private int InternalAddEntity(CmGeometricObj element)
        {
            if (element == null)
                return -1;

            if (element is CmArc3d arc)
                return AddArc(IntPtr.Zero, arc);
            if (element is CmEllipticArc3d ellipse)
                return AddEllipse(IntPtr.Zero, ellipse);
            if (element is CmLine3d line)
                return AddLine3d(IntPtr.Zero, line);
            if (element is CmPlanarPolyline planarPolyline)
                return AddPlanarPolyline(IntPtr.Zero, planarPolyline);
            if (element is CmPolyline3d polyline)
                return AddPolyline3d(IntPtr.Zero, polyline);
            if (element is CmVertex vertex)
                return AddVertex3d(IntPtr.Zero, vertex);

            if (element is CmCone cone)
                return AddCone(IntPtr.Zero, cone);
            if (element is CmCylinder cylinder)
                return AddCylinder(IntPtr.Zero, cylinder);
            if (element is CmElbow elbow)
                return AddElbow(IntPtr.Zero, elbow);
            if (element is CmFlange flange)
                return AddFlange(IntPtr.Zero, flange);
            if (element is CmReducer reducer)
                return AddReducer(IntPtr.Zero, reducer);
            if (element is CmTee tee)
                return AddTee(IntPtr.Zero, tee);
            if (element is CmValve valve)
                return AddValve(IntPtr.Zero, valve);

            if (element is CmPlanarPolylineExtrusion extrusion)
                return AddPlanarPolylineExtrusion(IntPtr.Zero, extrusion);

            if (element is CmPlanarPatch patch)
                return AddPlanarPatch(IntPtr.Zero, patch);
            if (element is CmRectangularBox box)
                return AddRectangularBox(IntPtr.Zero, box);
            if (element is CmSphere sphere)
                return AddSphere(IntPtr.Zero, sphere);
            if (element is CmStdShapeExtrusion stdShape)
                return AddStdShapeExtrusion(IntPtr.Zero, stdShape);
            if (element is CmTorus torus)
                return AddTorus(IntPtr.Zero, torus);
            if (element is CmTriangularMesh mesh)
                return AddTriMesh(IntPtr.Zero, mesh);

            return AddUnknownElement(IntPtr.Zero, element);
        }

        /// <summary>
        /// Adds the parameter unless the pointer is zero. A zero parameter, such as a
        /// default-valued value, is dropped silently whether or not a name is given.
        /// </summary>
        static void CoeoParamUPDATE(IntPtr pObj, string param, IntPtr pParam)
        {
            if (pParam == IntPtr.Zero)
            {
                return;
            }
            else
            {
                CoeUtils.CoeoAddParam(pObj, pParam);
            }
        }

        /// <summary>
        /// Like the other writers, the object is created in a CoeTransaction scoped to this call,
        /// its parameters are attached, and AddCoecObject writes it before the transaction is
        /// disposed; the result is the file position. The pose parameter is omitted when
        /// CoepCreateFromTRANS returns zero, which happens for identity rotation with a center near
        /// the origin.
        /// </summary>
        private int AddArc(IntPtr cfObject, CmArc3d element)
        {
            using (CoeTransaction txn = new CoeTransaction())
            {
                cfObject = txn.CreateAndTrack(cfObject, "CircularArc3d");
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Center));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius", element.Radius));
                // startAngle is fixed at 0 and endAngle takes the sweep, so a sweep of pi/2 writes
                // 0 and pi/2.
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("startAngle", 0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("endAngle", element.SweepAngle));
                return AddCoecObject(cfObject, element, element.Level);
            }
        }
        private int AddEllipse(IntPtr cfObject, CmEllipticArc3d element)
        {
            using (CoeTransaction txn = new CoeTransaction())
            {
                cfObject = txn.CreateAndTrack(cfObject, "EllipticArc3d");
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Center));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radiusX", element.RadiusX));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radiusY", element.RadiusY));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("startAngle", element.StartAngle));
                // Unlike the arc, the start angle is kept and endAngle is start plus sweep. For
                // example, start 0.5 with sweep 1.0 writes 0.5 and 1.5.
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("endAngle", element.StartAngle + element.SweepAngle));
                return AddCoecObject(cfObject, element, element.Level);
            }
        }
        private int AddLine3d(IntPtr cfObject, CmLine3d element)
        {
            using (CoeTransaction txn = new CoeTransaction())
            {
                cfObject = txn.CreateAndTrack(cfObject, "Line3d");
                // No default is passed, so both end points are written even when one lies at the
                // origin.
                CoeoParamUPDATE(cfObject, null, CoepCreateFromPNT("startPoint", element.StartPoint, null));
                CoeoParamUPDATE(cfObject, null, CoepCreateFromPNT("endPoint", element.EndPoint, null));
                return AddCoecObject(cfObject, element, element.Level);
            }
        }
        private int AddPlanarPolyline(IntPtr cfObject, CmPlanarPolyline element)
        {
            using (CoeTransaction txn = new CoeTransaction())
            {
                // Written as a Polyline3d from its 3D point list, the same object type that
                // CmPolyline3d produces.
                cfObject = txn.CreateAndTrack(cfObject, "Polyline3d");
                // A VertexCount of 0 makes CoepCreateFromPNTS return zero, so no vertices
                // parameter is added.
                CoeoParamUPDATE(cfObject, null, CoepCreateFromPNTS("vertices", element.Point3DList, element.VertexCount));
                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddPolyline3d(IntPtr cfObject, CmPolyline3d element)
        {
            using (CoeTransaction txn = new CoeTransaction())
            {
                cfObject = txn.CreateAndTrack(cfObject, "Polyline3d");
                CoeoParamUPDATE(cfObject, null, CoepCreateFromPNTS("vertices", element.VertexList, element.VertexCount));
                return AddCoecObject(cfObject, element, element.Level);
            }
        }
        private int AddVertex3d(IntPtr cfObject, CmVertex element)
        {
            using (CoeTransaction txn = new CoeTransaction())
            {
                cfObject = txn.CreateAndTrack(cfObject, "Vertex3d");
                // No default is passed, so the position is written even at the origin.
                CoeoParamUPDATE(cfObject, null, CoepCreateFromPNT("position", element.Vertex, null));
                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddCone(IntPtr cfObject, CmCone element)
        {
            using (CoeTransaction txn = new CoeTransaction())
            {
                cfObject = txn.CreateAndTrack(cfObject, "Cone");
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin));
                // radius0 and radius1 take Radius1 and Radius2, so the file's indices are one
                // lower than the property names.
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius0", element.Radius1));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius1", element.Radius2));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", element.Height));
                // Caps are attached to the object before AddCoecObject writes it; adding them
                // after the write would leave them out of the file.
                AppendCaps(cfObject, element);
                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddCylinder(IntPtr cfObject, CmCylinder element)
        {
            using (CoeTransaction txn = new CoeTransaction())
            {
                cfObject = txn.CreateAndTrack(cfObject, "Cylinder");
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius", element.Radius));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", element.Height));
                // Attaches the cylinder's two end caps, as for the cone.
                AppendCaps(cfObject, element);
                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddElbow(IntPtr cfObject, CmElbow element)
        {
            using (CoeTransaction txn = new CoeTransaction())
            {
                // The object type follows the runtime type, and the same pose and radii are
                // written for both kinds.
                if (element is CmReducingElbow)
                    cfObject = txn.CreateAndTrack(cfObject, "ReducingElbow");
                else
                    cfObject = txn.CreateAndTrack(cfObject, "Elbow");
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("majorRadius", element.MajorRadius));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("minorRadius", element.MinorRadius));
                if (element is CmReducingElbow)
                    CoeoParamUPDATE(cfObject, "minorRadius1", CoepCreateFromDBL("minorRadius1", ((CmReducingElbow)element).MinorRadius2, element.MinorRadius));
                // The value and the default are both 0, so this call passes a zero value against a
                // zero default.
                CoeoParamUPDATE(cfObject, "startAngle", CoepCreateFromDBL("startAngle", 0, 0));
                // Dropped for a quarter turn. For example, SweepAngle pi/2 writes nothing, while
                // pi/4 writes endAngle pi/4.
                CoeoParamUPDATE(cfObject, "endAngle", CoepCreateFromDBL("endAngle", element.SweepAngle, (Math.PI * 0.5)));
                // Dropped when MiterCount is 0; the count is narrowed to short first.
                CoeoParamUPDATE(cfObject, "miterCount", CoepCreateFromSHORT("miterCount", (short)element.MiterCount, 0));
                AppendCaps(cfObject, element);
                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddFlange(IntPtr cfObject, CmFlange element)
        {
            using (CoeTransaction txn = new CoeTransaction())
            {
                cfObject = txn.CreateAndTrack(cfObject, "Flange");
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius", element.Radius));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", element.Height));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("flangeradius", element.FlangeRadius));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("flangeheight", element.FlangeHeight));
                // The flange type is written as the integer value of its enum. No caps are
                // appended for flanges.
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromInt("type", (int)element.Type));
                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddReducer(IntPtr cfObject, CmReducer element)
        {
            using (CoeTransaction txn = new CoeTransaction())
            {
                cfObject = txn.CreateAndTrack(cfObject, "Reducer");
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius0", element.Radius1));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius1", element.Radius2));
                // height is the distance from Origin to Top, so a Top at (0,0,4) with Origin at
                // (0,0,1) writes 3.
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", (element.Top - element.Origin).Length));
                Transform trans = new Transform(element.Rotation, (Vector3D)element.Origin, 1.0);
                // The Origin-to-Top offset is mapped through the inverse of the element's own
                // pose, built from its rotation and Origin at unit scale, and then normalized. The
                // direction ends up in the pose's local frame, and it is dropped when it matches
                // +Z within tolerance.
                Vector3D dir = trans.Inverse.ApplyTo(element.Top - element.Origin).UnitVector();
                // use the transformed direction instead the original direction (element. YAxis)
                CoeoParamUPDATE(cfObject, "direction", CoepCreateFromVEC("direction", dir, Vector3D.ZAxis));
                AppendCaps(cfObject, element);
                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddTee(IntPtr cfObject, CmTee element)
        {
            using (CoeTransaction txn = new CoeTransaction())
            {
                cfObject = txn.CreateAndTrack(cfObject, "Tee");
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin));
                // Run and branch dimensions are written without a default check, so zero values
                // are stored as well.
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius", element.Radius));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", element.Height));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("branchradius", element.BranchRadius));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("branchheight", element.BranchHeight));
                AppendCaps(cfObject, element);
                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddValve(IntPtr cfObject, CmValve element)
        {
            using (CoeTransaction txn = new CoeTransaction())
            {
                cfObject = txn.CreateAndTrack(cfObject, "Valve");
                // The five valve dimensions that follow are written without a default check.
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("coneRadius", element.ConeRadius));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("valveLength", element.ValveLength));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("stemLength", element.StemLength));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("handwheelRadius", element.HandWheelRadius));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("handwheelOffset", element.HandWheelOffset));
                AppendCaps(cfObject, element);
                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddPlanarPolylineExtrusion(IntPtr cfObject, CmPlanarPolylineExtrusion element)
        {
            using (CoeTransaction txn = new CoeTransaction())
            {
                cfObject = txn.CreateAndTrack(cfObject, "PlanarPolylineExtrusion");
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin));
                // The profile is stored as 2D points in the pose's plane, two doubles per point.
                CoeoParamUPDATE(cfObject, null, CoepCreateFromPNTS2("vertices", element.Point2DList, element.VertexCount));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", element.Height));
                // direction is omitted when it equals +Z within tolerance.
                CoeoParamUPDATE(cfObject, null, CoepCreateFromVEC("direction", element.Direction, Vector3D.ZAxis));
                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddPlanarPatch(IntPtr cfObject, CmPlanarPatch element)
        {
            using (CoeTransaction txn = new CoeTransaction())
            {
                cfObject = txn.CreateAndTrack(cfObject, "PlanarPatch");
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin));
                // Written as 2D points in the pose's plane; a VertexCount of 0 leaves out the
                // vertices parameter.
                CoeoParamUPDATE(cfObject, null, CoepCreateFromPNTS2("vertices", element.Point2DList, element.VertexCount));
                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddStdShapeExtrusion(IntPtr cfObject, CmStdShapeExtrusion element)
        {
            string shapeType;
            // Maps SectionType to the file's section name. Bar and any value without its own case
            // fall to SteelBar.
            switch (element.SectionType)
            {
                case CmStdShapeExtrusion.SteelShape.WideFlange:
                    shapeType = "SteelWideFlange";
                    break;
                case CmStdShapeExtrusion.SteelShape.Tee:
                    shapeType = "SteelTee";
                    break;
                case CmStdShapeExtrusion.SteelShape.Channel:
                    shapeType = "SteelChannel";
                    break;
                case CmStdShapeExtrusion.SteelShape.RectangularTube:
                    shapeType = "SteelRectangularTube";
                    break;
                case CmStdShapeExtrusion.SteelShape.Angle:
                    shapeType = "SteelAngle";
                    break;
                case CmStdShapeExtrusion.SteelShape.Bar:
                default:
                    shapeType = "SteelBar";
                    break;
            }

            using (CoeTransaction txn = new CoeTransaction())
            {
                cfObject = txn.CreateAndTrack(cfObject, "StdShapeExtrusion");
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin));
                // The extrusion length comes from the element's Height.
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("length", element.Height));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromString("sectionType", shapeType));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("depth", element.Depth));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("width", element.Width));
                // Flange and web thickness are written for every section type other than Bar.
                if (element.SectionType != CmStdShapeExtrusion.SteelShape.Bar)
                {
                    CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("flangeThickness", element.FlangeThickness));
                    CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("webThickness", element.WebThickness));
                }
                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddRectangularBox(IntPtr cfObject, CmRectangularBox element)
        {
            using (CoeTransaction txn = new CoeTransaction())
            {
                cfObject = txn.CreateAndTrack(cfObject, "RectangularBox");
                // The pose origin is moved back by half the height along the box's ZAxis. For
                // example, Origin (0,0,5), Height 10 and ZAxis (0,0,1) give a pose origin of
                // (0,0,0).
                Point3D pt = element.Origin - 0.5 * element.Height * element.ZAxis;
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, pt));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("depth", element.Depth));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("width", element.Width));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", element.Height));
                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddSphere(IntPtr cfObject, CmSphere element)
        {
            using (CoeTransaction txn = new CoeTransaction())
            {
                cfObject = txn.CreateAndTrack(cfObject, "Sphere");
                // A null rotation is passed, so the sphere's pose holds at most a translation.
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", null, element.Origin));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius", element.Radius));
                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddTorus(IntPtr cfObject, CmTorus element)
        {
            using (CoeTransaction txn = new CoeTransaction())
            {
                cfObject = txn.CreateAndTrack(cfObject, "Torus");
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("majorRadius", element.MajorRadius));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("minorRadius", element.MinorRadius));
                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddTriMesh(IntPtr cfObject, CmTriangularMesh element)
        {
            using (CoeTransaction txn = new CoeTransaction())
            {
                cfObject = txn.CreateAndTrack(cfObject, "TriMesh");
                // The pose is written as for the other solids; the flattened arrays below are
                // passed without any coordinate change.
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin));
                // vertexCount and faceCount come from the element's properties, not from the array
                // lengths below.
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromInt("vertexCount", element.VertexCount));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromInt("faceCount", element.FaceCount));

                // Vertices are flattened to three floats per point, so two vertices (1,2,3) and
                // (4,5,6) become [1,2,3,4,5,6].
                float[] vertices = new float[element.Vertices.Length * 3];
                for (int i = 0, j = 0; i < element.Vertices.Length; i++)
                {
                    Point3DFloat pt = element.Vertices[i];
                    vertices[j++] = pt.X;
                    vertices[j++] = pt.Y;
                    vertices[j++] = pt.Z;
                }
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromFloatArray("vertices", vertices));

                // Colors are optional and take three bytes per entry, r, g and b, in the same
                // interleaved layout as the vertices.
                if (element.Colors != null)
                {
                    byte[] colors = new byte[element.Colors.Length * 3];
                    for (int i = 0, j = 0; i < element.Colors.Length; i++)
                    {
                        RGBA cr = element.Colors[i];
                        colors[j++] = cr.r;
                        colors[j++] = cr.g;
                        colors[j++] = cr.b;
                    }
                    CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromUcharArray("colors", colors, (uint)colors.Length));
                }
                // Normals are optional and are flattened to three floats each.
                if (element.Normals != null)
                {
                    float[] normals = new float[element.Normals.Length * 3];
                    for (int i = 0, j = 0; i < element.Normals.Length; i++)
                    {
                        Vector3DFloat vec = element.Normals[i];
                        normals[j++] = vec.X;
                        normals[j++] = vec.Y;
                        normals[j++] = vec.Z;
                    }
                    CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromFloatArray("normals", normals, (uint)normals.Length));
                }

                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromIntArray("triStripIndices", element.TriStripIndexes));
                // Strip lengths are optional, while the strip indices are always passed.
                if (element.TriStripLens != null)
                    CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromIntArray("triStripLens", element.TriStripLens));

                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        /// <summary>
        /// Fallback for types without a dedicated writer: the element's range box is written as a
        /// RectangularBox. The Size components X, Y and Z become depth, width and height. If no
        /// range box is available, it returns -1 and nothing is written.
        /// </summary>
        private int AddUnknownElement(IntPtr cfObject, CmGeometricObj element)
        {
            CmRectangularBox box;
            if (!element.GetRangeBox(out box))
                return -1;

            Point3D pt = box.Origin;
            Vector3D sz = box.Size;
            Quaternion q = box.Rotation;

            using (CoeTransaction txn = new CoeTransaction())
            {
                cfObject = txn.CreateAndTrack(cfObject, "RectangularBox");
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", q, pt));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("depth", sz.X));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("width", sz.Y));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", sz.Z));
                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private bool _Disposed;

        /// <summary>
        /// Index 0 handles Cap0 and index 1 handles Cap1, each stored under CoeNames.gnamCap[i].
        /// The cap objects carry no parameters of their own, and cap types other than the three
        /// listed add nothing.
        /// </summary>
        private static void AppendCaps(IntPtr cfObject, CmCappableSurface element)
        {
            for (int i = 0; i < 2; ++i)
            {
                CmCappableSurface.CapType cap = (i == 0 ? element.Cap0 : element.Cap1);
                IntPtr cfCap;
                switch (cap)
                {
                    case CmCappableSurface.CapType.Disc:
                        cfCap = CoeUtils.CoeoCreateNamed("FlatCap");
                        CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromCoecObject(CoeNames.gnamCap[i], cfCap));
                        break;
                    case CmCappableSurface.CapType.Hemispheric:
                        cfCap = CoeUtils.CoeoCreateNamed("HemiSphericCap");
                        CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromCoecObject(CoeNames.gnamCap[i], cfCap));
                        break;
                    case CmCappableSurface.CapType.SemiElliptic:
                        cfCap = CoeUtils.CoeoCreateNamed("SemiEllipticCap");
                        CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromCoecObject(CoeNames.gnamCap[i], cfCap));
                        break;
                }

            }
        }

        /// <summary>
        /// Builds a Transformation object with up to three entries and returns it wrapped as a
        /// named parameter. When no entry applies, it releases the object and returns zero. The
        /// rotation is written as axis X, Y, Z followed by the angle. The translation is written
        /// only when its squared length exceeds Tolerances.LengthSquared. The scale is written as
        /// three equal factors unless it is 0 or 1, so scale 2 writes [2,2,2]. Identity rotation,
        /// origin (0,0,0) and scale 1 return zero, and CoeoParamUPDATE then drops it.
        /// </summary>
        private static unsafe IntPtr CoepCreateFromTRANS(string name, Quaternion rotation, Point3D origin, double scale = 1.0)
        {
            bool hasTransformation = false;
            IntPtr cfTemp = CoeUtils.CoeoCreateNamed("Transformation");
            // A null rotation, as passed for spheres, is handled like an identity rotation and
            // adds no rotation entry.
            if (rotation != null && !rotation.IsIdentity)
            {
                Vector3D vec = rotation.Axis;
                double angle = rotation.Angle;
                double[] data = { vec.X, vec.Y, vec.Z, angle };
                CoeUtils.CoeoAddParam(cfTemp, CoeUtils.CoepCreateFromDoubleArray("rotation", data));
                hasTransformation = true;
            }

            Vector3D vec1 = (Vector3D)origin;
            if (vec1.LengthSquared > Tolerances.LengthSquared)
            {
                double[] data = { origin.X, origin.Y, origin.Z };
                CoeUtils.CoeoAddParam(cfTemp, CoeUtils.CoepCreateFromDoubleArray("translation", data));
                hasTransformation = true;
            }

            if (scale != 0 && scale != 1.0)
            {
                double[] data = { scale, scale, scale };
                CoeUtils.CoeoAddParam(cfTemp, CoeUtils.CoepCreateFromDoubleArray("scale", data));
                hasTransformation = true;
            }

            if (hasTransformation)
                return CoeUtils.CoepCreateFromCoecObject(name, cfTemp);
            else
            {
                // The Transformation object is released here because no parameter wraps it; only
                // then is zero returned.
                CoeUtils.CoeoUnRef(ref cfTemp);
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Creates an IntPtr from a Boolean (since .NET Bool isn't blittable).
        /// </summary>
        /// <param name="value">The value to coerce to an IntPtr</param>
        private static IntPtr CoepCreateFromBOOL(string name, int value, int defValue)
        {
            // Returns zero when the value equals the default, so that CoeoParamUPDATE leaves the
            // parameter out of the object. The integer helpers below follow the same rule.
            if (defValue == value)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromBool(name, value);
        }

        /// <summary>
        /// Creates an IntPtr from a char (since .NET char isn't blittable).
        /// </summary>
        /// <param name="value">The value to coerce to an IntPtr</param>
        private static IntPtr CoepCreateFromCHAR(string name, char value, char defValue)
        {
            if (defValue == value)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromChar(name, value);
        }

        /// <summary>
        /// Creates an IntPtr from a byte.
        /// </summary>
        /// <param name="value">The value to coerce to an IntPtr</param>
        private static IntPtr CoepCreateFromUCHAR(string name, byte value, byte defValue)
        {
            if (defValue == value)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromUchar(name, value);
        }

        /// <summary>
        /// Creates an IntPtr from a short.
        /// </summary>
        /// <param name="value">The value to coerce to an IntPtr</param>
        private static IntPtr CoepCreateFromSHORT(string name, short value, short defValue)
        {
            if (defValue == value)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromShort(name, value);
        }

        /// <summary>
        /// Creates an IntPtr from an unsigned short.
        /// </summary>
        /// <param name="value">The value to coerce to an IntPtr</param>
        private static IntPtr CoepCreateFromUSHORT(string name, ushort value, ushort defValue)
        {
            if (defValue == value)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromUshort(name, value);
        }

        /// <summary>
        /// Creates an IntPtr from an int.
        /// </summary>
        /// <param name="value">The value to coerce to an IntPtr</param>
        private static IntPtr CoepCreateFromINT(string name, int value, int defValue)
        {
            if (defValue == value)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromInt(name, value);
        }

        /// <summary>
        /// Creates an IntPtr from an unsigned integer.
        /// </summary>
        /// <param name="value">The value to coerce to an IntPtr</param>
        private static IntPtr CoepCreateFromUINT(string name, uint value, uint defValue)
        {
            if (defValue == value)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromUint(name, value);
        }

        /// <summary>
        /// Creates an IntPtr from a long.
        /// </summary>
        /// <param name="value">The value to coerce to an IntPtr</param>
        private static IntPtr CoepCreateFromLONG(string name, int value, int defValue)
        {
            if (defValue == value)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromLong(name, value);
        }

        /// <summary>
        /// Creates an IntPtr from a ulong.
        /// </summary>
        /// <param name="value">The value to coerce to an IntPtr</param>
        private static IntPtr CoepCreateFromULONG(string name, uint value, uint defValue)
        {
            if (defValue == value)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromUlong(name, value);
        }

        /// <summary>
        /// Creates an IntPtr from a float.
        /// </summary>
        /// <param name="value">The value to coerce to an IntPtr</param>
        private static IntPtr CoepCreateFromFLOAT(string name, float value, float defValue)
        {
            // Compared within Tolerances.Length rather than exactly, so any value within that
            // distance of the default is dropped.
            if (Math.Abs(defValue - value) < Tolerances.Length)
                return IntPtr.Zero;

            return CoeUtils.CoepCreateFromFloat(name, value);
        }

        /// <summary>
        /// Creates an IntPtr from a double.
        /// </summary>
        /// <param name="value">The value to coerce to an IntPtr</param>
        private static IntPtr CoepCreateFromDBL(string name, double value, double defValue)
        {
            // Same tolerance test as for float. AddElbow uses it so that a quarter-turn endAngle
            // and an equal second radius are omitted.
            if (Math.Abs(defValue - value) < Tolerances.Length)
                return IntPtr.Zero;

            return CoeUtils.CoepCreateFromDouble(name, value);
        }

        /// <summary>
        /// Creates an IntPtr from a Point3D.
        /// </summary>
        /// <param name="point">The Point3D  to coerce</param>
        private static IntPtr CoepCreateFromPNT(string name, Point3D point, Point3D? defValue)
        {
            // A null default turns the comparison off, so the point is written whatever its value.
            if (defValue != null && point.EqualsWithinAbsoluteTolerance((Point3D)defValue))
                return IntPtr.Zero;

            double[] data = new double[3] { point.X, point.Y, point.Z };
            return CoeUtils.CoepCreateFromDoubleArray(name, data);
        }

        /// <summary>
        /// Creates an IntPtr from a Vector3D.
        /// </summary>
        /// <param name="point">The Vector3D to coerce</param>
        private static IntPtr CoepCreateFromVEC(string name, Vector3D point, Vector3D? defValue)
        {
            // With a non-null default, a vector equal to it within absolute tolerance is dropped.
            // The reducer and extrusion calls use this to omit a +Z direction.
            if (defValue != null && point.EqualsWithinAbsoluteTolerance((Vector3D)defValue))
                return IntPtr.Zero;

            double[] data = new double[3] { point.X, point.Y, point.Z };
            return CoeUtils.CoepCreateFromDoubleArray(name, data);
        }

        /// <summary>
        /// Creates an IntPtr from a Point3D array.
        /// </summary>
        /// <param name="points">The Point3D  to coerce.</param>
        /// <param name="numPoints">The Array's length to coerce.</param>
        private static IntPtr CoepCreateFromPNTS(string name, IEnumerable<Point3D> points, int numPoints)
        {
            // numPoints sets the array size at three doubles per point, and enumeration stops once
            // numPoints points are copied. For example, numPoints 2 gives 6 doubles. If points
            // yields fewer items, the trailing entries stay 0.
            if (numPoints == 0)
                return IntPtr.Zero;

            int countPoints = numPoints * 3;
            double[] data = new double[countPoints];
            int j = 0;
            foreach (Point3D p in points)
            {
                data[j++] = p.X;
                data[j++] = p.Y;
                data[j++] = p.Z;
                if (j == countPoints)
                {
                    break;
                }
            }
            return CoeUtils.CoepCreateFromDoubleArray(name, data);
        }

        /// <summary>
        /// Creates an IntPtr from a Point2D array.
        /// </summary>
        /// <param name="points">The Point2D  to coerce</param>
        /// <param name="numPoints">The Array's length to coerce</param>
        private static IntPtr CoepCreateFromPNTS2(string name, IEnumerable<Point2D> points, int numPoints)
        {
            // Same rule as for 3D points, with two doubles per point, so numPoints 3 gives an
            // array of 6.
            if (numPoints == 0)
                return IntPtr.Zero;

            int countPoints = numPoints * 2;
            double[] data = new double[countPoints];
            int j = 0;
            foreach (Point2D p in points)
            {
                data[j++] = p.X;
                data[j++] = p.Y;
                if (j == countPoints)
                {
                    break;
                }
            }
            return CoeUtils.CoepCreateFromDoubleArray(name, data);
        }

	}
}
