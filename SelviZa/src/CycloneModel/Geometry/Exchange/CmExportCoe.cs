/*
 * Exports CycloneModel geometry objects into a COE file through the native CoeUtils writer. The
 * constructor opens the writer, and each AddEntity call turns one object into a named COE object
 * and writes it at once. The writer records the file position and level of every written entity.
 * If a scale, translation or rotation has been set, each entity is written as a clone moved by the
 * inverse of that transform. Close then writes summary objects that refer back to the earlier
 * positions: a single Header, or for a .coe path a full layer/view/model-space tree with any UCS
 * entries. Close then releases the writer.
 */
using SelviZa.Coexchange;
using SelviZa.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.IO;
using SelviZa.CycloneModel.Core;

namespace SelviZa.CycloneModel.Geometry.Exchange
{
    /// <summary>
    /// This utility class write CycloneModel geometries out to a .coe file.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class CmExportCoe : CoeDisposable, ICmExportCoe, System.IDisposable
    {
        /// <summary>
        /// Maps each entity's file position to its level. Only calls with a level of 0 or more add
        /// an entry, so summary objects are never listed. The keys become the objectList arrays in
        /// the summary, and a repeated position replaces its earlier level.
        /// </summary>
        private readonly Dictionary<uint, int> _CoePositionToLevel = new Dictionary<uint, int>();
        /// <summary>
        /// Named coordinate systems collected by AddUcs. They reach the file only through
        /// WriteFullSummary, so a non-.coe export drops them.
        /// </summary>
        private Dictionary<string, RigidTransformation> _UcsList;
        /// <summary>
        /// Native writer handle. It is zero when opening failed or after Close, and every write
        /// path checks it first.
        /// </summary>
        private IntPtr _CoeWriter = IntPtr.Zero;

        /// <summary>
        /// Runs once before the first instance is built or static member is used, so CoeInit has
        /// been called before any CoewOpen in the instance constructor.
        /// </summary>
        static CmExportCoe()
        {
            uint[] vkey = { 0x00000000, 0x00000000 };
            CoeUtils.CoeInit("", "", vkey);
        }
        public CmExportCoe(string fileName, bool colorOver = false)
        {
            // The extension test ignores case. "plant.COE" selects the full layer/model-space
            // summary, while "plant.dat" or a name with no extension gets only the Header summary.
            _FullCoe = string.Compare(Path.GetExtension(fileName), ".coe", true) == 0;
            _ColorOverride = colorOver;
            _UcsList = new Dictionary<string, RigidTransformation>();

            // An open failure only prints a message. The handle stays zero, so AddEntity then
            // returns -1 and Close does nothing.
            _CoeWriter = CoeUtils.CoewOpen(fileName);
            if (_CoeWriter == IntPtr.Zero)
                CoePrint.printf("Failed to open file [{0}] for writing.\n", fileName);
        }

        /// <summary>
        /// Field initializers run before the constructor body whatever their place in the class, so
        /// _FullCoe and _ColorOverride start as false and are then overwritten by the constructor.
        /// </summary>
        double _Scale = 1.0;
        Quaternion _Rotation = new Quaternion();
        Vector3D _Translation = Vector3D.ZeroVector;
        /// <summary>
        /// True when any of scale, translation or rotation differs from identity. It decides
        /// whether AddEntity transforms a clone and whether the full summary writes a
        /// ModelSpaceView.
        /// </summary>
        bool _NeedTransform = false;
        /// <summary>
        /// True while _InvTrans matches the current scale, translation and rotation. Each setter
        /// clears it so the inverse is rebuilt lazily on the next transformed AddEntity.
        /// </summary>
        bool _InitTransform = true;
        /// <summary>
        /// Cached inverse of translation × rotation × scale. It starts as a default CmTransform and
        /// is only used once a setter has made _NeedTransform true.
        /// </summary>
        CmTransform _InvTrans = new CmTransform();
        bool _FullCoe = false;
        bool _ColorOverride = false;
        /// <summary>
        /// Set after the first failed native write. From then on every AddCoecObject call throws
        /// before touching the writer.
        /// </summary>
        bool _failedWrite = false;

        /// <summary>
        /// Per-axis uniform scaling that is applied to all exported geometry.
        /// </summary>
        public double Scale
        {
            get { return _Scale; }
            set
            {
                _Scale = value;
                // All three components are checked again, so undoing a change turns transforming
                // off. For example, Scale = 2 sets the flag, and setting Scale = 1 again with zero
                // translation and identity rotation clears it, so entities are written unchanged.
                _NeedTransform = ((_Scale != 1.0) || (!_Translation.IsZeroLength) || (!_Rotation.IsIdentity));
                _InitTransform = false;
            }
        }
        /// <summary>
        /// Translation that is applied to all exported geometry.
        /// </summary>
        public Vector3D Translation
        {
            get { return _Translation; }
            set
            {
                _Translation = value;
                _NeedTransform = ((_Scale != 1.0) || (!_Translation.IsZeroLength) || (!_Rotation.IsIdentity));
                _InitTransform = false;
            }
        }
        /// <summary>
        /// Rotation that is applied to all exported geometry.
        /// </summary>
        public Quaternion Rotation
        {
            get { return _Rotation; }
            set
            {
                // The setter keeps a new Quaternion built from value rather than the caller's
                // instance.
                _Rotation = new Quaternion(value);
                _NeedTransform = ((_Scale != 1.0) || (!_Translation.IsZeroLength) || (!_Rotation.IsIdentity));
                _InitTransform = false;
            }
        }

        /// <summary>
        /// Rebuilds the inverse only when a setter has marked it stale. Many AddEntity calls after
        /// one setting share a single inversion.
        /// </summary>
        private void ComputeInvTransform()
        {
            if (!_InitTransform)
            {
                // The product is translation × rotation × scale. The inverse of that combined
                // transform is what each exported entity gets, while WriteFullSummary puts the
                // forward components on the view.
                CmTransform transform = new CmTransform(_Translation) * new CmTransform(_Rotation) * new CmTransform(_Scale);
                _InvTrans = transform.Inverse();
                _InitTransform = true;
            }
        }

        /// <summary>
        /// Adds a geometry object to the export file.
        /// </summary>
        /// <param name="element">geometry object</param>
        /// <returns>position of the element, -1 if failed</returns>
        public int AddEntity(CmGeometricObj element)
        {
            // With no open writer, every element gets -1 without being looked at.
            if (_CoeWriter != IntPtr.Zero)
            {
                if (_NeedTransform)
                {
                    ComputeInvTransform();
                    // The element is cloned before TransformBy, so the caller's object keeps its
                    // own coordinates and only the written copy is moved.
                    CmGeometricObj transObj = element.Clone();
                    transObj.TransformBy(_InvTrans);
                    return InternalAddEntity(transObj);
                }
                else
                    return InternalAddEntity(element);
            }
            return -1;
        }
        /// <summary>
        /// Add a named coordinate system.
        /// </summary>
        /// <param name="name">The name for the coordinate system</param>
        /// <param name="offset">Translation, or offset</param>
        /// <param name="rotation">Rotation.</param>
        /// <returns>0 for OK</returns>
        public int AddUcs(string name, Vector3D offset, Quaternion rotation)
        {
            // Indexer assignment, so adding a name twice keeps only the latest offset and
            // rotation. The method has no failure path and returns 0 in every case.
            _UcsList[name] = new RigidTransformation(offset, rotation);
            return 0;
        }
        /// <summary>
        /// Writes the summary and closes the file.
        /// </summary>
        public void Close()
        {
            // Close does nothing once the handle is zero, so calling it twice, or calling it after
            // Dispose, writes no second summary.
            if (_CoeWriter != IntPtr.Zero)
            {
                if (_FullCoe)
                    WriteFullSummary();
                else
                    WriteSummary();
                // The summary must be written before CoewClose, because its objects list the
                // positions recorded while entities were added.
                CoeUtils.CoewClose(ref this._CoeWriter);
                // Set to zero explicitly after the close call, so later AddEntity and Close calls
                // see a closed writer whatever CoewClose does with the ref.
                _CoeWriter = IntPtr.Zero;
            }
        }

        private bool _Disposed;
        /// <summary>
        /// The _Disposed guard makes repeat calls return early. Close runs only on the isDisposing
        /// path, so a call with isDisposing false neither writes the summary nor closes the writer.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            if (_Disposed) return;
            _Disposed = true;
            if (isDisposing)
            {
                // Release managed-code resources.
                this.Close();
            }
        }

        /// <summary>
        /// Short summary for non-.coe paths: one Header object whose objectList holds the position
        /// of every written entity. It is written with level -1, so it is not listed itself.
        /// </summary>
        private void WriteSummary()
        {
            using (CoeTransaction erasure = new CoeTransaction())
            {
                IntPtr cfObject = erasure.CreateAndTrack(IntPtr.Zero, "Header");

                CoeUtils.CoeoAddParam(cfObject, CoeUtils.CoepCreateFromUintArray("objectList", this._CoePositionToLevel.Keys));

                AddCoecObject(cfObject, null, -1);
            }
        }

        /// <summary>
        /// Writes the summary tree bottom-up, because each object refers to earlier ones by the
        /// position AddCoecObject returns. The order is Layer, LayerMgr, an optional CoordSysMgr,
        /// an optional ModelSpaceView, ModelSpace and finally the Header whose rootLocation points
        /// at ModelSpace.
        /// </summary>
        private void WriteFullSummary()
        {
            // Collects layer positions for LayerMgr's layerList. Each Layer's position is added as
            // it is written.
            List<uint> modelSpaceView = new List<uint>();

            using (CoeTransaction erasure = new CoeTransaction())
            {
                IntPtr cfObject;
                // Layers
                for (int i = 0; i < 1; ++i)
                {
                    cfObject = erasure.CreateAndTrack(IntPtr.Zero, "Layer");

                    CoeUtils.CoeoAddParam(cfObject, CoeUtils.CoepCreateFromString("name", "0"));
                    CoeUtils.CoeoAddParam(cfObject, CoeUtils.CoepCreateFromUintArray("objectList", this._CoePositionToLevel.Keys));

                    uint uLocation = (uint)AddCoecObject(cfObject, null, -1);
                    modelSpaceView.Add(uLocation);
                }

                // LayerMgr
                cfObject = erasure.CreateAndTrack(IntPtr.Zero, "LayerMgr");
                CoeUtils.CoeoAddParam(cfObject, CoeUtils.CoepCreateFromUintArray("layerList", modelSpaceView));
                CoeUtils.CoeoAddParam(cfObject, CoeUtils.CoepCreateFromUint("currentLayerIdx", (uint)0));

                uint uLayerMgr = (uint)AddCoecObject(cfObject, null, -1);

                // Stays 0 when no UCS was added. In that case it is never written, because
                // coordSysMgr is only set on the view under the same count test.
                uint uCoordMgr = 0;
                if (_UcsList.Count > 0)
                {
                    // CoordMgr
                    cfObject = erasure.CreateAndTrack(IntPtr.Zero, "CoordSysMgr");
                    IntPtr cList = CoeUtils.CoeoCreateNamed("CoordSysList");

                    // Each UCS becomes a named Transformation parameter inside CoordSysList. A UCS
                    // with identity rotation and near-zero offset yields no parameter from
                    // CoepCreateFromTRANS, and adding that zero result is left to CoeoAddParam.
                    foreach (var kvp in _UcsList)
                    {
                        string name = kvp.Key;
                        RigidTransformation tform = kvp.Value;
                        IntPtr plist = CoepCreateFromTRANS(name, tform.Rotation, (Point3D)tform.Translation, 0.0);
                        CoeUtils.CoeoAddParam(cList, plist);
                    }
                    CoeUtils.CoeoAddParam(cfObject, CoeUtils.CoepCreateFromCoecObject("coordSysList", cList));
                    uCoordMgr = (uint)AddCoecObject(cfObject, null, -1);
                }

                // ModelSpace
                List<uint> objectList = new List<uint>();
                // A view is written only when it has something to carry: a coordinate-system
                // manager, a global colour override, or the export transform. Otherwise ModelSpace
                // gets no modelSpaceViewList.
                if (_UcsList.Count > 0 || _ColorOverride || _NeedTransform)
                {
                    cfObject = erasure.CreateAndTrack(IntPtr.Zero, "ModelSpaceView");

                    CoeUtils.CoeoAddParam(cfObject, CoeUtils.CoepCreateFromString("name", "ModelSpace(CoeSDK) View 1"));
                    if (_UcsList.Count > 0)
                        CoeUtils.CoeoAddParam(cfObject, CoeUtils.CoepCreateFromUint("coordSysMgr", uCoordMgr));

                    // The up vector is fixed to +Z, and upVecUse 1 goes with it.
                    double[] upVec = { 0.0, 0.0, 1.0 };
                    CoeUtils.CoeoAddParam(cfObject, CoeUtils.CoepCreateFromDoubleArray("upVec", upVec, 3u));
                    CoeUtils.CoeoAddParam(cfObject, CoeUtils.CoepCreateFromInt("upVecUse", 1));

                    // Colour override builds a GraphicalRepParams child with colorMapMode 3 and
                    // turns on useGlobalColorMap. Those values are written as given, with no other
                    // branch choosing them.
                    if (_ColorOverride)
                    {
                        IntPtr colorParams = CoeUtils.CoeoCreateNamed("GraphicalRepParams");
                        CoeUtils.CoeoAddParam(colorParams, CoeUtils.CoepCreateFromInt("viewAsState", 0));
                        CoeUtils.CoeoAddParam(colorParams, CoeUtils.CoepCreateFromInt("viewAsMask", 0));
                        CoeUtils.CoeoAddParam(colorParams, CoeUtils.CoepCreateFromUchar("colorMapMode", 3));
                        CoeUtils.CoeoAddParam(cfObject, CoeUtils.CoepCreateFromCoecObject("globalColorMapParams", colorParams));

                        CoeUtils.CoeoAddParam(cfObject, CoeUtils.CoepCreateFromInt("useGlobalColorMap", 1));
                    }

                    if (_NeedTransform)
                    {
                        // The view's transform carries the rotation, translation and Scale.
                        IntPtr pTransform = CoepCreateFromTRANS("currCoordSys", Rotation, (Point3D)Translation, Scale);
                        // CoepCreateFromTRANS returns zero when rotation is identity, translation
                        // is below tolerance and scale is 1.
                        if (pTransform != IntPtr.Zero)
                        {
                            CoeUtils.CoeoAddParam(cfObject, pTransform);
                        }
                    }

                    // The view's own position goes into objectList, which becomes ModelSpace's
                    // modelSpaceViewList below. That is why the view is written before ModelSpace.
                    uint uLocation = (uint)AddCoecObject(cfObject, null, -1);
                    objectList.Add(uLocation);
                }

                // Model
                cfObject = erasure.CreateAndTrack(IntPtr.Zero, "ModelSpace");

                CoeUtils.CoeoAddParam(cfObject, CoeUtils.CoepCreateFromString("name", "ModelSpace(CoeSDK)"));
                // The same entity positions as the layer. Both come from _CoePositionToLevel, so
                // every entity sits in layer "0" and in the model space.
                CoeUtils.CoeoAddParam(cfObject, CoeUtils.CoepCreateFromUintArray("objectList", this._CoePositionToLevel.Keys));
                CoeUtils.CoeoAddParam(cfObject, CoeUtils.CoepCreateFromUint("layerMgr", uLayerMgr));
                if (objectList.Count > 0)
                {
                    CoeUtils.CoeoAddParam(cfObject, CoeUtils.CoepCreateFromUintArray("modelSpaceViewList", objectList.ToArray(), (uint)objectList.Count));
                }

                // Header's rootLocation needs this position, so ModelSpace must be written before
                // the Header.
                uint uModelSpace = (uint)AddCoecObject(cfObject, null, -1);

                // HEAD
                cfObject = erasure.CreateAndTrack(IntPtr.Zero, "Header");

                CoeUtils.CoeoAddParam(cfObject, CoeUtils.CoepCreateFromUint("rootLocation", uModelSpace));

                CoeUtils.CoeoAddParam(cfObject, CoeUtils.CoepCreateFromUint("version", 1));
                CoeUtils.CoeoAddParam(cfObject, CoeUtils.CoepCreateFromString("application", "CoeSDK"));

                AddCoecObject(cfObject, null, -1);
            }
        }

        /// <summary>
        /// Writes one prepared object and returns the position it was written at. The position is
        /// fetched with CoewNextObjectPosition before the write, so the returned value and the
        /// _CoePositionToLevel key both name the slot this object takes. Geometry callers pass
        /// their element and level, so appearance and annotations are attached first. Summary
        /// callers pass null and -1, so nothing is attached or listed.
        /// </summary>
        private int AddCoecObject(IntPtr cfObject, CmGeometricObj element, int level)
        {
            if (_failedWrite)
            {
                // The sticky flag makes every call after a failure throw straight away, including
                // the ones Close makes while writing the summary.
                throw new Exception("Already failed to write to COE file.");
            }

            if(element != null)
            {
                AddAppearance(cfObject, element);
                AddAnnotations(cfObject, element);
            }

            uint uPosition;
            CoeUtils.CoewNextObjectPosition(_CoeWriter, out uPosition);
            // Only levels of 0 or more are recorded. A negative level keeps the object out of
            // every objectList.
            if (!(level < 0))
                _CoePositionToLevel[uPosition] = level;
            // A zero return is treated as failure. The flag is set before throwing, so later
            // writes stop early.
            int success = CoeUtils.CoewWriteObject(_CoeWriter, cfObject);
            if (success == 0)
            {
                _failedWrite = true;
                CoePrint.printf("Failed to read from COE file.\n");
                CoePrint.printf("Have you called CoeUtils.CoeInit with proper key?\n");
                CoePrint.printf("Otherwise the COE file may be corrupt.\n");
                throw new Exception("Failed to write to COE file.");
            }
            return (int)uPosition;
        }

        /// <summary>
        /// Writes only the red, green and blue bytes of the diffuse colour as a three-byte
        /// "diffuseColor" array. The alpha part of the appearance is not exported.
        /// </summary>
        private void AddAppearance(IntPtr cfObject, CmGeometricObj element)
        {
            byte[] ucBuffer = { element.Appearance.DiffusionColor.r, element.Appearance.DiffusionColor.g, element.Appearance.DiffusionColor.b };

            IntPtr appearance = CoeUtils.CoeoCreateNamed("Appearance");
            CoeUtils.CoeoAddParam(appearance, CoeUtils.CoepCreateFromUcharArray("diffuseColor", ucBuffer, 3u));
            CoeUtils.CoeoAddParam(cfObject, CoeUtils.CoepCreateFromCoecObject("appearance", appearance));
        }

        /// <summary>
        /// Builds one Annotations object holding a typed child per annotation, keyed by the
        /// annotation's name. Null annotations and types outside Int32, Single, Double and Text are
        /// skipped. If the count is above zero but every entry is skipped, an empty Annotations
        /// object is still attached.
        /// </summary>
        private void AddAnnotations(IntPtr cfObject, CmGeometricObj element)
        {
            IntPtr pAnnotation = IntPtr.Zero;
            if (element.AnnotGetCount() > 0)
            {
                if (pAnnotation == IntPtr.Zero)
                {
                    pAnnotation = CoeUtils.CoeoCreateNamed("Annotations");
                }

                for (int i = 0; i < element.AnnotGetCount(); ++i)
                {
                    CmAnnotation annot = element.AnnotGetAt(i);
                    if(annot != null)
                    {
                        IntPtr eleAnnotations;
                        switch (annot._Type)
                        {
                            case AnnotationType.Int32:
                                eleAnnotations = CoeUtils.CoeoCreateNamed("IntAnnotation");
                                CoeUtils.CoeoAddParam(eleAnnotations, CoeUtils.CoepCreateFromInt("value", annot._iValue));
                                CoeUtils.CoeoAddParam(pAnnotation, CoeUtils.CoepCreateFromCoecObject(annot._Name, eleAnnotations));
                                break;
                            case AnnotationType.Single:
                                eleAnnotations = CoeUtils.CoeoCreateNamed("FltAnnotation");
                                // Single annotations are read from the double field and narrowed
                                // to float, so precision beyond float is lost in the file.
                                CoeUtils.CoeoAddParam(eleAnnotations, CoeUtils.CoepCreateFromFloat("value", (float)annot._dValue));
                                CoeUtils.CoeoAddParam(pAnnotation, CoeUtils.CoepCreateFromCoecObject(annot._Name, eleAnnotations));
                                break;
                            case AnnotationType.Double:
                                eleAnnotations = CoeUtils.CoeoCreateNamed("DblAnnotation");
                                CoeUtils.CoeoAddParam(eleAnnotations, CoeUtils.CoepCreateFromDouble("value", annot._dValue));
                                CoeUtils.CoeoAddParam(pAnnotation, CoeUtils.CoepCreateFromCoecObject(annot._Name, eleAnnotations));
                                break;
                            case AnnotationType.Text:
                                eleAnnotations = CoeUtils.CoeoCreateNamed("StrAnnotation");
                                CoeUtils.CoeoAddParam(eleAnnotations, CoeUtils.CoepCreateFromString("value", annot._sValue));
                                CoeUtils.CoeoAddParam(pAnnotation, CoeUtils.CoepCreateFromCoecObject(annot._Name, eleAnnotations));
                                break;
                        }
                    }
                }
            }
            if (pAnnotation != IntPtr.Zero)
            {
                // Add-or-replace means an object that already has an "annotations" parameter ends
                // up with only this one.
                CoeUtils.CoeoAddOrReplaceParam(cfObject, CoeUtils.CoepCreateFromCoecObject("annotations", pAnnotation));
            }
        }

        /// <summary>
        /// Picks the writer for an element by testing types in this order, and the first match
        /// wins. A class that derives from more than one listed type gets the handler of the
        /// earliest test, so reordering the tests changes which COE object name is written. A null
        /// element gives -1, and anything unmatched goes to the bounding-box fallback.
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
            else
                return AddUnknownElement(IntPtr.Zero, element);
        }

        /// <summary>
        /// The arc is written relative to its pose: startAngle is always 0 and endAngle is the
        /// sweep. For example, a sweep of π gives angles 0 to π about the pose's axes. Radius and
        /// the angles go through the plain double creator, so they are written even when zero.
        /// </summary>
        private int AddArc(IntPtr cfObject, CmArc3d element)
        {
            using (CoeTransaction tr = new CoeTransaction())
            {
                // CreateAndTrack is given IntPtr.Zero from InternalAddEntity, and the object it
                // returns replaces the parameter for the rest of the method.
                cfObject = tr.CreateAndTrack(cfObject, "CircularArc3d");

                // The scale argument is 0.0, which CoepCreateFromTRANS treats like 1.0, so entity
                // poses never carry a scale parameter.
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Center, 0.0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius", element.Radius));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("startAngle", 0.0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("endAngle", element.SweepAngle));

                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddEllipse(IntPtr cfObject, CmEllipticArc3d element)
        {
            using (CoeTransaction tr = new CoeTransaction())
            {
                cfObject = tr.CreateAndTrack(cfObject, "EllipticArc3d");

                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Center, 0.0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radiusX", element.RadiusX));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radiusY", element.RadiusY));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("startAngle", element.StartAngle));
                // The file stores an end angle rather than a sweep. With StartAngle 0.5 and
                // SweepAngle 1.0, endAngle is 1.5.
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("endAngle", element.StartAngle + element.SweepAngle));

                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddLine3d(IntPtr cfObject, CmLine3d element)
        {
            using (CoeTransaction tr = new CoeTransaction())
            {
                cfObject = tr.CreateAndTrack(cfObject, "Line3d");

                // A null default means CoepCreateFromPNT never skips, so both end points are
                // always written, including a point at the origin.
                CoeoParamUPDATE(cfObject, null, CoepCreateFromPNT("startPoint", element.StartPoint, null));
                CoeoParamUPDATE(cfObject, null, CoepCreateFromPNT("endPoint", element.EndPoint, null));

                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddPlanarPolyline(IntPtr cfObject, CmPlanarPolyline element)
        {
            using (CoeTransaction tr = new CoeTransaction())
            {
                cfObject = tr.CreateAndTrack(cfObject, "Polyline3d");

                // Planar and general polylines both become "Polyline3d". Only the first
                // VertexCount points are copied, and a count of zero writes no vertices parameter
                // at all.
                CoeoParamUPDATE(cfObject, null, CoepCreateFromPNTS("vertices", element.Point3DList, element.VertexCount));

                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddPolyline3d(IntPtr cfObject, CmPolyline3d element)
        {
            using (CoeTransaction tr = new CoeTransaction())
            {
                cfObject = tr.CreateAndTrack(cfObject, "Polyline3d");

                CoeoParamUPDATE(cfObject, null, CoepCreateFromPNTS("vertices", element.VertexList, element.VertexCount));

                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddVertex3d(IntPtr cfObject, CmVertex element)
        {
            using (CoeTransaction tr = new CoeTransaction())
            {
                cfObject = tr.CreateAndTrack(cfObject, "Vertex3d");

                CoeoParamUPDATE(cfObject, null, CoepCreateFromPNT("position", element.Vertex, null));

                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddCone(IntPtr cfObject, CmCone element)
        {
            using (CoeTransaction tr = new CoeTransaction())
            {
                cfObject = tr.CreateAndTrack(cfObject, "Cone");

                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin, 0.0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius0", element.Radius1));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius1", element.Radius2));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", element.Height));
                AppendCaps(cfObject, element);

                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddCylinder(IntPtr cfObject, CmCylinder element)
        {
            using (CoeTransaction tr = new CoeTransaction())
            {
                cfObject = tr.CreateAndTrack(cfObject, "Cylinder");

                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin, 0.0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius", element.Radius));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", element.Height));
                AppendCaps(cfObject, element);

                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddElbow(IntPtr cfObject, CmElbow element)
        {
            using (CoeTransaction tr = new CoeTransaction())
            {
                // A CmReducingElbow is written as "ReducingElbow" with an extra minorRadius1.
                // Every other elbow is written as "Elbow".
                cfObject = element is CmReducingElbow ? tr.CreateAndTrack(cfObject, "ReducingElbow") : tr.CreateAndTrack(cfObject, "Elbow");

                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin, 0.0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("majorRadius", element.MajorRadius));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("minorRadius", element.MinorRadius));
                if (element is CmReducingElbow)
                    CoeoParamUPDATE(cfObject, "minorRadius1", CoepCreateFromDBL("minorRadius1", ((CmReducingElbow)element).MinorRadius2, element.MinorRadius));
                // Value and default are both 0, so CoepCreateFromDBL always returns zero here and
                // startAngle is never written for elbows.
                CoeoParamUPDATE(cfObject, "startAngle", CoepCreateFromDBL("startAngle", 0, 0));
                // The end angle is left out when the sweep is within tolerance of π/2. For
                // example, a 90° elbow writes no endAngle and a 45° elbow writes about 0.785.
                CoeoParamUPDATE(cfObject, "endAngle", CoepCreateFromDBL("endAngle", element.SweepAngle, Math.PI / 2.0));
                // MiterCount is cast to short, and a count of 0 matches the default and is
                // omitted.
                CoeoParamUPDATE(cfObject, "miterCount", CoepCreateFromSHORT("miterCount", (short)element.MiterCount, 0));
                AppendCaps(cfObject, element);

                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddFlange(IntPtr cfObject, CmFlange element)
        {
            using (CoeTransaction tr = new CoeTransaction())
            {
                cfObject = tr.CreateAndTrack(cfObject, "Flange");

                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin, 0.0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius", element.Radius));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", element.Height));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("flangeradius", element.FlangeRadius));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("flangeheight", element.FlangeHeight));
                // The flange type enum is written as its integer value.
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromInt("type", (int)element.Type));

                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddReducer(IntPtr cfObject, CmReducer element)
        {
            using (CoeTransaction tr = new CoeTransaction())
            {
                cfObject = tr.CreateAndTrack(cfObject, "Reducer");

                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin, 0.0));
                // The model's Radius1 and Radius2 become the file's radius0 and radius1. The same
                // mapping is used for cones.
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius0", element.Radius1));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius1", element.Radius2));
                // Height is the distance from Origin to Top. For Origin (0,0,0) and Top (0,0,5) it
                // is 5.
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", (element.Top - element.Origin).Length));

                Transform lComp = new Transform(element.Rotation, (Vector3D)element.Origin, 1.0);
                // Maps the Origin-to-Top offset through the inverse of the pose built from
                // Rotation and Origin, then normalises it. The direction is therefore expressed
                // against the reducer's own pose.
                Vector3D direction = lComp.Inverse.ApplyTo(element.Top - element.Origin).UnitVector();
                // The direction is left out when it is within tolerance of +Z, which is the case
                // when Top lies straight along the pose's Z axis.
                CoeoParamUPDATE(cfObject, "direction", CoepCreateFromVEC("direction", direction, Vector3D.ZAxis));
                AppendCaps(cfObject, element);

                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddTee(IntPtr cfObject, CmTee element)
        {
            using (CoeTransaction tr = new CoeTransaction())
            {
                cfObject = tr.CreateAndTrack(cfObject, "Tee");

                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin, 0.0));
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
            using (CoeTransaction tr = new CoeTransaction())
            {
                cfObject = tr.CreateAndTrack(cfObject, "Valve");

                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin, 0.0));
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
            using (CoeTransaction erasure = new CoeTransaction())
            {
                cfObject = erasure.CreateAndTrack(cfObject, "PlanarPolylineExtrusion");

                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin, 0.0));
                // Profile points are written as flat x,y pairs limited to VertexCount points. A
                // zero count writes no vertices parameter.
                CoeoParamUPDATE(cfObject, null, CoepCreateFromPNTS2("vertices", element.Point2DList, element.VertexCount));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", element.Height));
                // The extrusion direction is omitted when it is within tolerance of +Z.
                CoeoParamUPDATE(cfObject, null, CoepCreateFromVEC("direction", element.Direction, Vector3D.ZAxis));

                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddPlanarPatch(IntPtr cfObject, CmPlanarPatch element)
        {
            using (CoeTransaction erasure = new CoeTransaction())
            {
                cfObject = erasure.CreateAndTrack(cfObject, "PlanarPatch");

                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin, 0.0));
                CoeoParamUPDATE(cfObject, null, CoepCreateFromPNTS2("vertices", element.Point2DList, element.VertexCount));

                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddStdShapeExtrusion(IntPtr cfObject, CmStdShapeExtrusion element)
        {
            string type;
            // Maps the section type to the string written as sectionType. Bar, and any value not
            // listed, becomes "SteelBar".
            switch (element.SectionType)
            {
                case CmStdShapeExtrusion.SteelShape.WideFlange: type = "SteelWideFlange"; break;
                case CmStdShapeExtrusion.SteelShape.Tee: type = "SteelTee"; break;
                case CmStdShapeExtrusion.SteelShape.Channel: type = "SteelChannel"; break;
                case CmStdShapeExtrusion.SteelShape.RectangularTube: type = "SteelRectangularTube"; break;
                case CmStdShapeExtrusion.SteelShape.Angle: type = "SteelAngle"; break;
                default: type = "SteelBar"; break;
            }

            using (CoeTransaction erasure = new CoeTransaction())
            {
                cfObject = erasure.CreateAndTrack(cfObject, "StdShapeExtrusion");

                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin, 0.0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("length", element.Height));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromString("sectionType", type));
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
            using (CoeTransaction tr = new CoeTransaction())
            {
                cfObject = tr.CreateAndTrack(cfObject, "RectangularBox");

                // The written pose point is Origin moved back half the height along the box's Z
                // axis. For Origin (0,0,10), Height 4 and ZAxis (0,0,1), the pose uses (0,0,8).
                Point3D center = element.Origin - 0.5 * element.Height * element.ZAxis;
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, center, 0.0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("depth", element.Depth));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("width", element.Width));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", element.Height));

                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddSphere(IntPtr cfObject, CmSphere element)
        {
            using (CoeTransaction tr = new CoeTransaction())
            {
                cfObject = tr.CreateAndTrack(cfObject, "Sphere");

                // A sphere has no rotation, so null is passed and CoepCreateFromTRANS writes
                // translation only. A sphere at the origin gets no pose parameter.
                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", null, element.Origin, 0.0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("radius", element.Radius));

                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddTorus(IntPtr cfObject, CmTorus element)
        {
            using (CoeTransaction tr = new CoeTransaction())
            {
                cfObject = tr.CreateAndTrack(cfObject, "Torus");

                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin, 0.0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("majorRadius", element.MajorRadius));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("minorRadius", element.MinorRadius));

                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        private int AddTriMesh(IntPtr cfObject, CmTriangularMesh element)
        {
            using (CoeTransaction tr = new CoeTransaction())
            {
                cfObject = tr.CreateAndTrack(cfObject, "TriMesh");

                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", element.Rotation, element.Origin, 0.0));

                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromInt("vertexCount", element.VertexCount));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromInt("faceCount", element.FaceCount));

                // Vertices are flattened to x,y,z float triples. n vertices give 3n floats, in the
                // same order as the Vertices array.
                float[] pBuffer = new float[element.Vertices.Length * 3];
                for (int i = 0, ix = 0; i < element.Vertices.Length; i++)
                {
                    Point3DFloat vVertex = element.Vertices[i];
                    pBuffer[ix++] = vVertex.X;
                    pBuffer[ix++] = vVertex.Y;
                    pBuffer[ix++] = vVertex.Z;
                }
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromFloatArray("vertices", pBuffer));

                if (element.Colors != null)
                {
                    // Colours are packed as r,g,b bytes per entry with alpha dropped. They are
                    // written only when Colors is not null.
                    byte[] pColors = new byte[element.Colors.Length * 3];
                    for (int i = 0, ix = 0; i < element.Colors.Length; i++)
                    {
                        RGBA vColor = element.Colors[i];
                        pColors[ix++] = vColor.r;
                        pColors[ix++] = vColor.g;
                        pColors[ix++] = vColor.b;
                    }
                    CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromUcharArray("colors", pColors, (uint)pColors.Length));
                }

                // Normals are optional and flattened the same way as the vertices.
                if (element.Normals != null)
                {
                    float[] pNormals = new float[element.Normals.Length * 3];
                    for (int i = 0, ix = 0; i < element.Normals.Length; i++)
                    {
                        Vector3DFloat vNormal = element.Normals[i];
                        pNormals[ix++] = vNormal.X;
                        pNormals[ix++] = vNormal.Y;
                        pNormals[ix++] = vNormal.Z;
                    }
                    CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromFloatArray("normals", pNormals, (uint)pNormals.Length));
                }

                // Strip indices are always written, while the strip lengths are written only when
                // TriStripLens is present.
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromIntArray("triStripIndices", element.TriStripIndexes));
                if (element.TriStripLens != null)
                    CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromIntArray("triStripLens", element.TriStripLens));

                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        /// <summary>
        /// Fallback for geometry with no dedicated writer: the element's range box is written as a
        /// "RectangularBox" with depth, width and height taken from Size X, Y and Z. If GetRangeBox
        /// fails, the method returns -1 and nothing is written.
        /// </summary>
        private int AddUnknownElement(IntPtr cfObject, CmGeometricObj element)
        {
            CmRectangularBox refBox;
            if (!element.GetRangeBox(out refBox))
                return -1;

            Point3D refOrigin = refBox.Origin;
            Vector3D boxDim = refBox.Size;
            Quaternion refRotation = refBox.Rotation;

            using (CoeTransaction erasure = new CoeTransaction())
            {
                cfObject = erasure.CreateAndTrack(cfObject, "RectangularBox");

                CoeoParamUPDATE(cfObject, "pose", CoepCreateFromTRANS("pose", refRotation, refOrigin, 0.0));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("depth", boxDim.X));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("width", boxDim.Y));
                CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromDouble("height", boxDim.Z));

                return AddCoecObject(cfObject, element, element.Level);
            }
        }

        /// <summary>
        /// Writes the two end caps, index 0 from Cap0 and index 1 from Cap1, under the parameter
        /// names in CoeNames.gnamCap. Disc, Hemispheric and SemiElliptic map to FlatCap,
        /// HemiSphericCap and SemiEllipticCap. Any other cap type adds nothing.
        /// </summary>
        private static void AppendCaps(IntPtr cfObject, CmCappableSurface element)
        {
            for (int i = 0; i < 2; ++i)
            {
                CmCappableSurface.CapType cap = i == 0 ? element.Cap0 : element.Cap1;

                IntPtr pCap = IntPtr.Zero;
                switch (cap)
                {
                    case CmCappableSurface.CapType.Disc:
                        pCap = CoeUtils.CoeoCreateNamed("FlatCap");
                        CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromCoecObject(CoeNames.gnamCap[i], pCap));
                        break;
                    case CmCappableSurface.CapType.Hemispheric:
                        pCap = pCap = CoeUtils.CoeoCreateNamed("HemiSphericCap");
                        CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromCoecObject(CoeNames.gnamCap[i], pCap));
                        break;
                    case CmCappableSurface.CapType.SemiElliptic:
                        pCap = CoeUtils.CoeoCreateNamed("SemiEllipticCap");
                        CoeoParamUPDATE(cfObject, null, CoeUtils.CoepCreateFromCoecObject(CoeNames.gnamCap[i], pCap));
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// A zero parameter, meaning "same as default" or "nothing to write", is skipped whether or
        /// not a parameter name is given.
        /// </summary>
        private static void CoeoParamUPDATE(IntPtr pObj, string param, IntPtr pParam)
        {
            // The default-skipping helpers return zero for values equal to their default, so this
            // check is where those values get dropped from the object.
            if (pParam == IntPtr.Zero)
                return;

            CoeUtils.CoeoAddParam(pObj, pParam);
        }

        /// <summary>
        /// Builds a "Transformation" child holding only the parts that differ from identity.
        /// Rotation is written as axis x, y, z plus angle, translation when its squared length
        /// exceeds Tolerances.LengthSquared, and a uniform three-value scale when scale is neither
        /// 1 nor 0. If nothing was added, the child is released and zero is returned, so callers
        /// write no parameter.
        /// </summary>
        private static IntPtr CoepCreateFromTRANS(string name, Quaternion rotation, Point3D origin, double scale)
        {
            bool pend = false;
            IntPtr pTransform = CoeUtils.CoeoCreateNamed("Transformation");
            // A null rotation is accepted and treated as identity. The sphere writer relies on
            // this.
            if ((rotation != null) && !rotation.IsIdentity)
            {
                Vector3D v = rotation.Axis;
                double f = rotation.Angle;
                double[] afR = { v.X, v.Y, v.Z, f };
                CoeUtils.CoeoAddParam(pTransform, CoeUtils.CoepCreateFromDoubleArray("rotation", afR));
                pend = true;
            }

            Vector3D origin0 = (Vector3D)origin;
            if (origin0.LengthSquared > Tolerances.LengthSquared)
            {
                double[] afR = { origin.X, origin.Y, origin.Z };
                CoeUtils.CoeoAddParam(pTransform, CoeUtils.CoepCreateFromDoubleArray("translation", afR));
                pend = true;
            }

            // 0.0 is treated like 1.0, which lets entity poses pass 0.0 to mean "no scale". For
            // example, a scale of 2 writes [2, 2, 2].
            if ((scale != 1.0) && scale != 0.0)
            {
                double[] afR = { scale, scale, scale };
                CoeUtils.CoeoAddParam(pTransform, CoeUtils.CoepCreateFromDoubleArray("scale", afR));
                pend = true;
            }

            if (pend)
            {
                return CoeUtils.CoepCreateFromCoecObject(name, pTransform);
            }
            else
            {
                CoeUtils.CoeoUnRef(ref pTransform);
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// These typed helpers return zero when the value equals its default, so CoeoParamUPDATE
        /// leaves that parameter out of the file. The integer and character kinds compare exactly.
        /// </summary>
        private static IntPtr CoepCreateFromBOOL(string name, int value, int defValue)
        {
            if (defValue == value)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromBool(name, value);
        }

        private static IntPtr CoepCreateFromCHAR(string name, char value, char defValue)
        {
            if (defValue == value)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromChar(name, value);
        }

        private static IntPtr CoepCreateFromUCHAR(string name, byte value, byte defValue)
        {
            if (defValue == value)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromUchar(name, value);
        }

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

        /// <summary>
        /// Float and double helpers skip values within Tolerances.Length of the default. With a
        /// default of π/2, a value of 1.5708 is treated as the default and omitted.
        /// </summary>
        private static IntPtr CoepCreateFromFLOAT(string name, float value, float defValue)
        {
            if (Math.Abs(defValue - value) < Tolerances.Length)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromFloat(name, value);
        }

        private static IntPtr CoepCreateFromDBL(string name, double value, double defValue)
        {
            if (Math.Abs(defValue - value) < Tolerances.Length)
                return IntPtr.Zero;
            return CoeUtils.CoepCreateFromDouble(name, value);
        }

        /// <summary>
        /// The point is skipped only when a default is given and the point lies within absolute
        /// tolerance of it. With a null default it is always written as three doubles.
        /// </summary>
        private static IntPtr CoepCreateFromPNT(string name, Point3D point, Point3D? defValue)
        {
            if (defValue.HasValue && point.EqualsWithinAbsoluteTolerance(defValue.Value))
                return IntPtr.Zero;

            double[] array = { point.X, point.Y, point.Z };
            return CoeUtils.CoepCreateFromDoubleArray(name, array);
        }

        private static IntPtr CoepCreateFromVEC(string name, Vector3D point, Vector3D? defValue)
        {
            if (defValue.HasValue && point.EqualsWithinAbsoluteTolerance(defValue.Value))
                return IntPtr.Zero;

            double[] array = { point.X, point.Y, point.Z };
            return CoeUtils.CoepCreateFromDoubleArray(name, array);
        }

        /// <summary>
        /// Copies at most numPoints points into an x,y,z buffer of numPoints × 3 doubles and stops
        /// once it is full. With numPoints 2, the loop ends after the second point and ignores any
        /// later ones.
        /// </summary>
        private static IntPtr CoepCreateFromPNTS(string name, IEnumerable<Point3D> points, int numPoints)
        {
            if (numPoints == 0)
                return IntPtr.Zero;

            int endPoint = numPoints * 3;

            double[] pBuffer = new double[endPoint];
            int ix = 0;
            foreach (Point3D v in points)
            {
                pBuffer[ix++] = v.X;
                pBuffer[ix++] = v.Y;
                pBuffer[ix++] = v.Z;
                if (ix == endPoint)
                    break;
            }

            return CoeUtils.CoepCreateFromDoubleArray(name, pBuffer);
        }

        /// <summary>
        /// Same scheme as CoepCreateFromPNTS but with x,y pairs. With numPoints 3, the buffer holds
        /// 6 values, and a count of zero writes nothing.
        /// </summary>
        private static IntPtr CoepCreateFromPNTS2(string name, IEnumerable<Point2D> points, int numPoints)
        {
            if (numPoints == 0)
                return IntPtr.Zero;

            int endPoints = numPoints * 2;

            double[] pBuffer = new double[endPoints];
            int ix = 0;
            foreach (Point2D v in points)
            {
                pBuffer[ix++] = v.X;
                pBuffer[ix++] = v.Y;
                if (ix == endPoints)
                    break;
            }
            return CoeUtils.CoepCreateFromDoubleArray(name, pBuffer);
        }

        /// <summary>
        /// Offset and rotation for one named coordinate system, kept until the full summary turns
        /// it into a Transformation parameter.
        /// </summary>
        private class RigidTransformation
        {
            public Vector3D Translation;
            public Quaternion Rotation;

            public RigidTransformation(Vector3D offset, Quaternion rotation)
            {
                Translation = offset;
                // The rotation is cloned, so later changes to the caller's quaternion do not alter
                // the stored UCS.
                Rotation = (Quaternion)rotation.Clone();
            }

            /// <summary>
            /// Returns true only when the translation has zero length and the rotation is the
            /// identity.
            /// </summary>
            public bool IsIdent()
            {
                if (!this.Translation.IsZeroLength)
                    return false;

                if (!this.Rotation.IsIdentity)
                    return false;

                return true;
            }
        }
    }
}
