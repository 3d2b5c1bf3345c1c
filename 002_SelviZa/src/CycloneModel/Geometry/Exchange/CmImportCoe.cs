/*
 * Reads geometry from a COE file through the native CoeUtils calls and turns each supported COE
 * object into a CmGeometricObj. The constructor opens the file and fills a map from COE object
 * names to reader methods. ReadEntities finds the top-level object list, either in the header or
 * in the root group the header points to, and ProcessEntityList walks that list lazily. Each
 * object goes through ProcessEntity, which picks a reader by the object's name, attaches
 * appearance and annotations, and applies the transform built from Scale, Translation and
 * Rotation. GeometricGroup objects recurse through ReadGeometricGroup and come back as lists that
 * are flattened, and static helpers read typed parameters with defaults and status codes or map
 * mesh intensities to colours. The native reader handle is shared by every read, so it must stay
 * open until enumeration ends; Close or Dispose releases it.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace SelviZa.CycloneModel.Geometry.Exchange
{
    using SelviZa.Coexchange;
    using SelviZa.LinearAlgebra;
    using SelviZa.CycloneModel.Core;

    /// <summary>
    ///   <para>The CmImportCoe class imports COE into CloudWorx.Geometry.</para>
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public partial class CmImportCoe : CoeDisposable, ICmImportCoe
    {
        /// <summary>
        /// Runs once, before the first instance is created or any static member is used, so CoeInit
        /// has been called before any file is opened or read.
        /// </summary>
        static CmImportCoe()
        {
            // licence key placeholder
            uint[] key = new uint[] { 0x00000000u, 0x00000000u };
            CoeUtils.CoeInit("", "", key);
        }

        /// <summary>Construct a list of entities from the given file.</summary>
        /// <param name="fileName">The file from which data are to be imported.</param>
        public CmImportCoe(string fileName)
        {
            // The map must be filled before any object is read, because ProcessEntity finds every
            // reader through it. It is filled per instance because the GeometricGroup reader is an
            // instance method that uses this object's reader handle.
            InitializeReaderMap();

            // A failed open is only printed and does not throw. The handle stays zero, so
            // ReadEntities later returns an empty list.
            _CoeReader = CoeUtils.CoerOpen(fileName);
            if (_CoeReader == IntPtr.Zero)
                CoePrint.printf("Failed to open file [{0}]\n", fileName);
        }

        //----------------------------------------------------------

        private bool _Disposed = false;
        /// <summary>
        /// The flag makes repeated Dispose calls harmless. The native reader is closed only on the
        /// isDisposing path, not when isDisposing is false.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            if (_Disposed) return;  // Don't dispose more than once.
            _Disposed = true;
            if (isDisposing)
            {
                Close();
            }
        }

        /// <summary>
        /// Handle to the open native reader. Zero means the open failed or Close has run, and every
        /// read path checks it before reading or passes it on to the transaction reads.
        /// </summary>
        private IntPtr _CoeReader = IntPtr.Zero;
        /// <summary>
        /// Scale, translation and rotation are kept separately and recombined into _Transform
        /// whenever any of them changes, so _Transform always matches the three fields.
        /// </summary>
        private double _Scale = 1.0;
        private Quaternion _Rotation = new Quaternion();
        private Vector3D _Translation = Vector3D.ZeroVector;
        private CmTransform _Transform = new CmTransform();

        /// <summary>
        ///  <para>Get the transform, which will be applied to incoming objects in CloudWorx.</para>
        /// </summary>
        public double Scale
        {
            // Every setter rebuilds _Transform. Entities that were already yielded keep the
            // transform that was in force when they were processed.
            get => _Scale; set
            {
                _Scale = value;
                UpdateTransform();
            }
        }
        public Vector3D Translation
        {
            get => _Translation; set
            {
                _Translation = value;
                UpdateTransform();
            }
        }
        public Quaternion Rotation
        {
            get => (_Rotation); set
            {
                // The incoming quaternion is passed through the Quaternion constructor before it
                // is stored, rather than assigned directly.
                _Rotation = new Quaternion(value);
                UpdateTransform();
            }
        }

        /// <summary>
        /// Built from all three fields each time, so the order in which the setters are called does
        /// not matter, only their final values. Because entities are read lazily, the transform in
        /// force while the caller enumerates is the one applied.
        /// </summary>
        private void UpdateTransform()
        {
            _Transform = new CmTransform(_Scale) * new CmTransform(_Translation) * new CmTransform(_Rotation);
        }

        /// <summary>
        ///  <para>The entities read from the file.</para>
        /// </summary>
        public IEnumerable<CmGeometricObj> Entities { get => ReadEntities(); }

        public IEnumerable<CoeNamedUcs> CoordinateSystems { get => ReadCoordinateSystems(); }

        /// <summary>
        ///  <para>Close the file.</para>
        /// </summary>
        public void Close()
        {
            // Closing twice is harmless: after the first call the handle is zero and this branch
            // is skipped.
            if (_CoeReader != IntPtr.Zero)
            {
                // The handle is passed by ref to CoerClose and then set to zero here as well, so
                // later reads see a closed reader.
                CoeUtils.CoerClose(ref _CoeReader);
                _CoeReader = IntPtr.Zero;
            }
        }

        /// <summary>
        /// The header is read as soon as Entities is accessed, but the objects themselves are read
        /// only as the caller enumerates the returned sequence. Every access to Entities reads the
        /// file again from the header.
        /// </summary>
        private IEnumerable<CmGeometricObj> ReadEntities()
        {
            List<CmGeometricObj> entities = new List<CmGeometricObj>();

            // A file that failed to open yields an empty list instead of throwing.
            if (_CoeReader == IntPtr.Zero) { return entities; }

            uint[] objectList;

            // The header is the entry point: it holds either a rootLocation pointing to a root
            // group or the objectList directly.
            IntPtr pHeader = CoeUtils.CoerReadNamedObject(_CoeReader, "Header", 0);
            if (pHeader == IntPtr.Zero)
            {
                CoePrint.printf("Error reading header object.\n");
                return entities;
            }

            // When rootLocation is present, the object IDs come from the root group's objectList
            // and the header's own list is not used.
            IntPtr pParam = CoeUtils.CoeoGetNamedParam(pHeader, "rootLocation", 0);
            if (pParam != IntPtr.Zero)
            {
                CoeUtils.CoepGetUint(pParam, out uint rootId);

                // The root group is read by the uint ID stored in rootLocation and unreferenced
                // once its objectList has been copied out.
                IntPtr pRootGrp = CoeUtils.CoerReadObject(_CoeReader, rootId);

                // load the list of uint from the given param.
                // pGroup must be an instance of GeometricGroup.
                CoeUtils.CoepGetUintArray(CoeUtils.CoeoGetNamedParam(pRootGrp, "objectList", 0), out objectList);

                CoeUtils.CoeoUnRef(ref pRootGrp);
            }
            else
            {
                // Without rootLocation, the header's own objectList is the list of top-level
                // object IDs.
                CoeUtils.CoepGetUintArray(CoeUtils.CoeoGetNamedParam(pHeader, "objectList", 0), out objectList);
            }

            // The header reference is released on both paths once the ID list has been copied out.
            CoeUtils.CoeoUnRef(ref pHeader);

            // If no objectList could be read, the caller gets the empty list. Otherwise it gets a
            // lazy sequence that reads each object only when it is reached.
            return objectList != null ? ProcessEntityList(objectList) : entities;
        }
        /// <summary>
        /// Iterator: each object ID is read, converted and yielded on demand. Because the using
        /// block spans the yield, each native object stays tracked until the consumer asks for the
        /// next item or stops enumerating.
        /// </summary>
        private IEnumerable<CmGeometricObj> ProcessEntityList(IEnumerable<uint> objectList)
        {
            foreach (uint objectID in objectList)
            {
                // The transaction tracks the object read through it and releases it when the using
                // block ends, so each object is freed before the next ID is read.
                using (CoeTransaction transaction = new CoeTransaction())
                {
                    // pObj will be deref-ed by the destrcutor.
                    IntPtr pObj = transaction.ReadAndTrack(_CoeReader, objectID);
                    // A read that returns zero is treated as fatal for the whole enumeration: the
                    // message is printed and an exception ends the sequence. Objects yielded
                    // earlier stay valid.
                    if (pObj == IntPtr.Zero)
                    {
                        CoePrint.printf("Failed to read from COE file.\n");
                        CoePrint.printf("Have you called CoeUtils.CoeInit with proper key?\n");
                        CoePrint.printf("Otherwise the COE file may be corrupt.\n");
                        throw new Exception("Failed to read from COE file.");
                    }

                    // Returns null for unsupported, skipped or failed objects, a single
                    // CmGeometricObj, or a list from a GeometricGroup. Any other result type is
                    // neither of the two cases below and is dropped.
                    object cmObj = ProcessEntity(pObj, objectID);

                    if (cmObj == null)
                    {
                        continue;   // getting invalid element
                    }

                    // COE is tricky with GeometricGroup object.
                    // When inserted, it generates a GeometricGroup object,
                    // which contains an ObjectRef object that references to 
                    // an object in the file.
                    // It goes on if that object is also a GeometricGroup,
                    // which contains an ObjectRef object that references to
                    // another object...
                    if (cmObj is CmGeometricObj)
                    {
                        CmGeometricObj entity = (CmGeometricObj)cmObj;
                        // Single entities are passed straight to the caller, already transformed
                        // by ProcessEntity.
                        yield return entity;
                    }
                    else if (cmObj is IEnumerable<CmGeometricObj>)
                    {
                        // A GeometricGroup yields its flattened members one by one. Each member
                        // was transformed when it was processed, so the group is not transformed
                        // again here.
                        foreach (var entity in ((IEnumerable<CmGeometricObj>)cmObj))
                            yield return entity;
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches on the COE object's type name. Every reader exception is caught and turned
        /// into null, so one bad object never stops the list being read.
        /// </summary>
        private object ProcessEntity(IntPtr pObj, uint objectID)
        {
            string objectName = CoeUtils.CoeoGetName(pObj);
            // Names missing from the map, for example an unlisted type, are printed and return
            // null, which the callers skip.
            if (!ReaderEntries.TryGetValue(objectName, out CoeObjectReader reader))
            {
                CoePrint.printf("COE object [{0}] at position {1} not supported.", objectName, objectID);
                return null;
            }

            object cmObj;
            try
            {
                // Readers return a CmGeometricObj, a list of them for groups, a string for skipped
                // types, or null when the data are rejected.
                cmObj = reader(pObj);
                // Cap types are read from the COE object into the surface before appearance,
                // annotations and the transform are applied.
                if (cmObj is CmCappableSurface)
                    HandleCaps(pObj, cmObj as CmCappableSurface);
            }
            catch (Exception ex)
            {
                // The exception is printed and the object is dropped.
                CoePrint.printf("Exception in CoeImport.ProcessEntity.\n{0}", ex);
                cmObj = null;
            }

            // A null result is printed as a processing failure. Skip readers return a name string
            // instead, so they are not reported here but are still dropped just below.
            if (cmObj == null)
                CoePrint.printf("COE object [{0}] at position {1} failed in processing.", objectName, objectID);

            if (cmObj is string)
                return null;

            // Only single entities get appearance, annotations and the transform here. Group lists
            // get them through the recursive calls for their members.
            if (cmObj is CmGeometricObj)
            {
                CmGeometricObj element = (CmGeometricObj)cmObj;
                ProcessAppearance(element, pObj);
                ProcessAnnotations(element, pObj);
                // Applied last, after appearance and annotations, so every imported entity is
                // moved by the current scale, translation and rotation.
                element.TransformBy(_Transform);
            }
            return cmObj;
        }

        // delegate converting an object
        private delegate object CoeObjectReader(IntPtr pObj);

        // Dict: COE-name -> reader
        private readonly SortedDictionary<string, CoeObjectReader> ReaderEntries = new SortedDictionary<string, CoeObjectReader>();

        // Initialize
        private void InitializeReaderMap()
        {
            // Clearing first makes the map the same whatever its earlier contents. Keys must match
            // the COE type name exactly, and lookup is case-sensitive.
            ReaderEntries.Clear();
            // Types mapped to ProcessSkipObject are recognised but deliberately not imported. They
            // print a message and return their name, which ProcessEntity drops without reporting a
            // failure.
            ReaderEntries["BSplineCurve3d"] = ProcessSkipObject;
            ReaderEntries["CircularArc3d"] = ProcessArc3d;
            ReaderEntries["Cone"] = ProcessCone;
            ReaderEntries["Contour"] = ProcessSkipObject;
            ReaderEntries["ContourObj"] = ProcessSkipObject;
            ReaderEntries["CubicFitSplineCurve3d"] = ProcessSkipObject;
            ReaderEntries["Cylinder"] = ProcessCylinder;
            ReaderEntries["Elbow"] = ProcessElbow;
            ReaderEntries["EllipticArc3d"] = ProcessEllipticArc3d;
            ReaderEntries["ExclusionVolume"] = ProcessExclusionVolume;
            ReaderEntries["Flange"] = ProcessPipeFlange;
            // The only instance reader in the map. It needs _CoeReader to read the group's member
            // objects.
            ReaderEntries["GeometricGroup"] = (ProcessGeometricGroup);
            ReaderEntries["Line3d"] = ProcessLine3d;
            // Several COE names share a reader: Line3d and LineCurve3d, PointSet and Pointset,
            // Polyline3d and PolylineCurve3d.
            ReaderEntries["LineCurve3d"] = ProcessLine3d;
            ReaderEntries["PipeBranch"] = ProcessSkipObject;
            ReaderEntries["PlanarPatch"] = ProcessPlanarPatch;
            ReaderEntries["PlanarPolyline3d"] = ProcessPlanarPolyline3d;
            ReaderEntries["PlanarPolylineExtrusion"] = ProcessPlanarPolylineExtrusion;
            ReaderEntries["PointSet"] = ProcessPointSet;
            ReaderEntries["Pointset"] = ProcessPointSet;
            ReaderEntries["Polyline3d"] = ProcessPolyline3d;
            ReaderEntries["PolylineCurve3d"] = ProcessPolyline3d;
            ReaderEntries["RectangularBox"] = ProcessRectangularBox;
            ReaderEntries["Reducer"] = ProcessReducer;
            ReaderEntries["ReducingElbow"] = ProcessReducingElbow;
            ReaderEntries["Sphere"] = ProcessSphere;
            // StdShape produces a planar profile through ProcessSteelShape. StdShapeExtrusion
            // produces an extruded section whose type comes from the object's own sectionType
            // parameter.
            ReaderEntries["StdShape"] = ProcessSteelShape;
            ReaderEntries["StdShapeExtrusion"] = ProcessSteelSection;
            ReaderEntries["SteelAngle"] = ProcessSteelAngle;
            ReaderEntries["SteelBar"] = ProcessSteelBar;
            ReaderEntries["SteelChannel"] = ProcessSteelChannel;
            ReaderEntries["SteelRectangularTube"] = ProcessSteelRectangularTube;
            ReaderEntries["SteelTee"] = ProcessSteelTee;
            ReaderEntries["SteelWideFlange"] = ProcessSteelWideFlange;
            ReaderEntries["Tee"] = ProcessPipeTee;
            ReaderEntries["Torus"] = ProcessTorus;
            ReaderEntries["TriMesh"] = ProcessTriMesh;
            ReaderEntries["Valve"] = ProcessValve;
            ReaderEntries["Vertex3d"] = ProcessVertex3d;
        }

        /// <summary>
        /// Returns the object's name string rather than null, so ProcessEntity drops the object
        /// without printing a processing failure.
        /// </summary>
        private static object ProcessNotSupported(IntPtr pObj)
        {
            string objectName = CoeUtils.CoeoGetName(pObj);
            CoePrint.printf("COE object [{0}] is not supported.\n", objectName);
            return objectName;
        }

        /// <summary>
        /// Like ProcessNotSupported, it returns a string so that the object is silently dropped
        /// after this message.
        /// </summary>
        private static object ProcessSkipObject(IntPtr pObj)
        {
            string objectName = CoeUtils.CoeoGetName(pObj);
            CoePrint.printf("COE object [{0}] skipped.\n", objectName);
            return objectName;
        }

        /// <summary>
        /// The colour is set only when the appearance object is read with status 1 and its
        /// diffuseColor is exactly three bytes. Anything else leaves the element's appearance
        /// unchanged.
        /// </summary>
        private static void ProcessAppearance(CmGeometricObj element, IntPtr pObj)
        {
            IntPtr pAppearance;
            int rstat = CoeUtils.CoepGetCoecObject(CoeUtils.CoeoGetNamedParam(pObj, "appearance", 0), out pAppearance);
            if (rstat == 1)
            {
                if ((rstat = CoeUtils.CoepGetUcharArray(CoeUtils.CoeoGetNamedParam(pAppearance, "diffuseColor", 0), out byte[] color)) == 1 &&
                    color.Length == 3)
                {
                    element.Appearance.DiffusionColor = new RGBA(color, 0);
                }
            }
        }

        /// <summary>
        /// Comma- or space-separated list of annotation names that are never copied onto entities.
        /// </summary>
        private static string KEYSUPPRESS = "SKEY,CatalogItem";
        private static Dictionary<string, int> suppressedKeys = null;
        /// <summary>
        /// The set is built on first use by splitting KEYSUPPRESS. Lookup scans every key with a
        /// case-insensitive compare, so "skey" and "SKEY" are both suppressed.
        /// </summary>
        private static bool IsAnnotationKeySuppressed(string key)
        {
            if (suppressedKeys == null)
            {
                suppressedKeys = new Dictionary<string, int>();
                // Splitting on both comma and space means a space after a comma would add an empty
                // entry rather than a key with a leading space.
                foreach (var x in KEYSUPPRESS.Split(new char[] { ',', ' ' }))
                {
                    suppressedKeys[x] = 1;
                }
            }
            foreach (var x in suppressedKeys)
            {
                if (string.Compare(x.Key, key, true) == 0)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Copies each annotation in the object's annotation group onto the element under its
        /// parameter name, typed as int, double or string. Other value types are ignored.
        /// </summary>
        private static void ProcessAnnotations(CmGeometricObj element, IntPtr pObj)
        {
            IntPtr pAnnot = CoeUtils.CoeoGetNamedParam(pObj, "annotations", 0);
            // An object without annotations leaves the element unchanged.
            if (pAnnot == IntPtr.Zero)
            {
                return;
            }

            int rstat = CoeUtils.CoepGetCoecObject(pAnnot, out IntPtr pGrpAnn);

            CoeUtils.CoeoGetParamCount(pGrpAnn, out uint count);
            // Annotations are addressed by index from zero to the group's parameter count. Each
            // one is itself a COE object whose "value" parameter holds the data.
            for (uint i = 0; i < count; ++i)
            {
                pAnnot = CoeUtils.CoeoGetParam(pGrpAnn, i);
                string pname = CoeUtils.CoepGetName(pAnnot);
                rstat = CoeUtils.CoepGetCoecObject(pAnnot, out IntPtr pVal);
                // Suppressed names are checked after the value object has been fetched, but before
                // its value is read, so they never reach the element.
                if (IsAnnotationKeySuppressed(pname))
                {
                    continue;
                }

                // Annotation objects without a "value" parameter are skipped.
                pAnnot = CoeUtils.CoeoGetNamedParam(pVal, "value", 0);
                if (pAnnot == IntPtr.Zero)
                    continue;

                // The value's COE type picks the AnnotSetValue overload. A type not listed below,
                // such as an array, adds nothing.
                CoeUtils.CoepGetType(pAnnot, out int type);
                switch (type)
                {
                    case CoeUtils.COE_BOOL:    // bool
                    case CoeUtils.COE_CHAR:    // char
                    case CoeUtils.COE_UCHAR:    // uchar
                    case CoeUtils.COE_SHORT:    // short
                    case CoeUtils.COE_USHORT:    // ushort
                    case CoeUtils.COE_INT:    // int
                    case CoeUtils.COE_UINT:    // uint
                    case CoeUtils.COE_LONG:    // long
                    case CoeUtils.COE_ULONG:    // ulong
                        // Every integer-like COE type, including bool, is stored as an int read
                        // through CoepGetINT with default 0.
                        CoepGetINT(pAnnot, out int ival, 0);
                        element.AnnotSetValue(pname, ival);
                        break;

                    case CoeUtils.COE_FLOAT:   // float
                    case CoeUtils.COE_DOUBLE:   // double
                        // Float values widen to double, so the element sees one numeric type for
                        // both.
                        CoepGetDBL(pAnnot, out double dval, 0);
                        element.AnnotSetValue(pname, dval);
                        break;

                    case CoeUtils.COE_STRING:   // string
                        // A missing string parameter cannot reach this point, because value was
                        // checked just above. The empty default only matters inside CoepGetSTR.
                        CoepGetSTR(pAnnot, out string sval, "");
                        element.AnnotSetValue(pname, sval);
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the two optional cap parameters named in CoeNames.gnamCap, index 0 for Cap0 and 1
        /// for Cap1, and sets each cap from the cap object's COE type name.
        /// </summary>
        private static void HandleCaps(IntPtr pObj, CmCappableSurface entity)
        {
            if (entity == null)
            {
                return;
            }

            // cap0 and cap1
            for (int i = 0; i < 2; ++i)
            {
                // A missing cap parameter or cap object leaves that end's cap setting unchanged.
                IntPtr pCap = CoeUtils.CoeoGetNamedParam(pObj, CoeNames.gnamCap[i], 0);
                if (pCap == IntPtr.Zero)
                {
                    continue;
                }

                CoeUtils.CoepGetCoecObject(pCap, out IntPtr pCapObj);
                if (pCapObj == IntPtr.Zero)
                {
                    continue;
                }

                string name = CoeUtils.CoeoGetName(pCapObj);
                // Names are compared exactly. Only SemiEllipticCap, FlatCap (stored as Disc) and
                // HemiSphericCap are recognised, and any other cap type leaves the cap unchanged.
                if (string.Compare(name, "SemiEllipticCap") == 0)
                {
                    if (i == 0)
                        entity.Cap0 = CmCappableSurface.CapType.SemiElliptic;
                    else
                        entity.Cap1 = CmCappableSurface.CapType.SemiElliptic;
                }
                else if (string.Compare(name, "FlatCap") == 0)
                {
                    if (i == 0)
                        entity.Cap0 = CmCappableSurface.CapType.Disc;
                    else
                        entity.Cap1 = CmCappableSurface.CapType.Disc;
                }
                else if (string.Compare(name, "HemiSphericCap") == 0)
                {
                    if (i == 0)
                        entity.Cap0 = CmCappableSurface.CapType.Hemispheric;
                    else
                        entity.Cap1 = CmCappableSurface.CapType.Hemispheric;
                }
            }  // end of for (int i = 0; i < 2; ++i)
        }

        /// <summary>
        /// Vertex3d objects that carry a single Text or Note annotation are treated as text labels
        /// and dropped.
        /// </summary>
        private static object ProcessVertex3d(IntPtr pObj)
        {
            // Dropped text vertices return null, so ProcessEntity also prints them as failed in
            // processing.
            if (IsTextObject(pObj, out string _))
            {
                CoePrint.printf("Text nodes will not be imported.");
                return null;
            }

            // With no default given, a missing or malformed position leaves the vertex at
            // Point3D.Origin.
            CoepGetPNT3(CoeUtils.CoeoGetNamedParam(pObj, "position", 0), out Point3D position, null);
            return new CmVertex(position);
        }

        /// <summary>
        /// Missing or malformed endpoints fall back to Point3D.Origin, because CoepGetPNT3 is given
        /// no default. The status codes are not checked.
        /// </summary>
        private static object ProcessLine3d(IntPtr pObj)
        {
            int rstat = CoepGetPNT3(CoeUtils.CoeoGetNamedParam(pObj, "startPoint", 0), out Point3D start, null);
            rstat = CoepGetPNT3(CoeUtils.CoeoGetNamedParam(pObj, "endPoint", 0), out Point3D end, null);

            return new CmLine3d(start, end);
        }

        /// <summary>
        /// The arc lies in the pose's frame: centre at the pose origin, oriented by the pose
        /// rotation, sweeping from zero to endAngle.
        /// </summary>
        private static object ProcessArc3d(IntPtr pObj)
        {
            CoepGetTRANS(pObj, out Point3D origin, out Quaternion rotation);

            double radius = 0;
            int rstat = CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius", 0), out radius);

            double endAngle;
            // With no endAngle the sweep is 2π, a full circle.
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "endAngle", 0), out endAngle, 2.0 * Math.PI);

            return new CmArc3d(origin, rotation, radius, endAngle);
        }

        /// <summary>
        /// Unlike the circular arc, this one has a start angle and passes the sweep (end minus
        /// start) rather than the end angle.
        /// </summary>
        private static object ProcessEllipticArc3d(IntPtr pObj)
        {
            CoepGetTRANS(pObj, out Point3D origin, out Quaternion rotation);

            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radiusX", 0), out double radiusX);
            // A missing radiusY defaults to radiusX, which gives a circular arc.
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "radiusY", 0), out double radiusY, radiusX);
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "startAngle", 0), out double startAngle, 0.0);
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "endAngle", 0), out double endAngle, 2.0 * Math.PI);
            // A negative sweep is brought into range by adding full turns. For example start 5 and
            // end 1 give -4, and adding 2π gives about 2.283.
            double deltaAngle = endAngle - startAngle;
            while (deltaAngle < 0.0) deltaAngle += 2.0 * Math.PI;

            return new CmEllipticArc3d(origin, rotation, radiusX, radiusY, startAngle, deltaAngle);
        }

        /// <summary>
        /// Turns a vertex list into the simplest matching entity: no entity, a line, or a polyline.
        /// </summary>
        private static object ProcessPolyline3d(IntPtr pObj)
        {
            // load the list of Point3D from the given param.
            // pGroup must be an instance of Polyline3d.
            CoepGetPNTS3(CoeUtils.CoeoGetNamedParam(pObj, "vertices", 0), out Point3D[] pnts);

            // Exactly two vertices become a CmLine3d rather than a two-point polyline. Fewer than
            // two return null and are reported as a failure.
            int npnts = pnts.Length;
            if (npnts < 2)
                return null;
            else if (npnts == 2)
                return new CmLine3d(pnts[0], pnts[1]);
            else
                return new CmPolyline3d(pnts);
        }

        /// <summary>
        /// The 2D vertices are kept in the pose's plane. Origin and rotation are passed along
        /// rather than applied to the points here.
        /// </summary>
        private static object ProcessPlanarPolyline3d(IntPtr pObj)
        {
            CoepGetTRANS(pObj, out Point3D origin, out Quaternion rotation);

            CoepGetPNTS2(CoeUtils.CoeoGetNamedParam(pObj, "vertices", 0), out Point2D[] pnts);

            return new CmPlanarPolyline(pnts, origin, rotation);
        }

        /// <summary>
        /// Reads the same pose and 2D vertex layout as ProcessPlanarPolyline3d but builds a patch.
        /// ProcessPlanarPolylineExtrusion reuses it for its base profile.
        /// </summary>
        private static object ProcessPlanarPatch(IntPtr pObj)
        {
            CoepGetTRANS(pObj, out Point3D origin, out Quaternion rotation);

            CoepGetPNTS2(CoeUtils.CoeoGetNamedParam(pObj, "vertices", 0), out Point2D[] pnts);

            return new CmPlanarPatch(pnts, origin, rotation);
        }

        /// <summary>
        /// The COE box is placed by its pose origin on the bottom face. CmRectangularBox is given a
        /// point raised by half the height along the rotated Z axis.
        /// </summary>
        private static object ProcessRectangularBox(IntPtr pObj)
        {
            CoepGetTRANS(pObj, out Point3D origin, out Quaternion rotation);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "width", 0), out double width);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height", 0), out double height);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "depth", 0), out double depth);

            // For example, with height 2 and a rotation that leaves Z unchanged, the point handed
            // on is the origin moved by (0, 0, 1).
            Point3D org = origin + (0.5 * height) * (rotation * Vector3D.ZAxis);
            // The size vector is ordered (depth, width, height), not width first.
            return new CmRectangularBox(org, rotation, new Vector3D(depth, width, height));
        }

        /// <summary>
        /// A missing direction defaults to the Z axis. The base profile is read from the same
        /// object through ProcessPlanarPatch.
        /// </summary>
        private static object ProcessPlanarPolylineExtrusion(IntPtr pObj)
        {
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height", 0), out double height);
            CoepGetVEC3(CoeUtils.CoeoGetNamedParam(pObj, "direction", 0), out Vector3D direction, Vector3D.ZAxis);

            // the polyline need to be read as a CmPlanarPatch.

            CmPlanarPatch pPatch = (CmPlanarPatch)ProcessPlanarPatch(pObj);
            if (pPatch == null)
            {
                return null;
            }

            // The extrusion keeps the patch, the height and the direction read from the file
            // unchanged.
            return new CmPlanarPolylineExtrusion(pPatch, height, direction);
        }
        /// <summary>
        /// Each legacy steel type passes its own type name as the section type.
        /// </summary>
        private static object ProcessSteelAngle(IntPtr pObj) { return ProcessSteelSection(pObj, "SteelAngle"); }
        private static object ProcessSteelBar(IntPtr pObj) { return ProcessSteelSection(pObj, "SteelBar"); }
        private static object ProcessSteelChannel(IntPtr pObj) { return ProcessSteelSection(pObj, "SteelChannel"); }
        private static object ProcessSteelRectangularTube(IntPtr pObj) { return ProcessSteelSection(pObj, "SteelRectangularTube"); }
        private static object ProcessSteelTee(IntPtr pObj) { return ProcessSteelSection(pObj, "SteelTee"); }
        private static object ProcessSteelWideFlange(IntPtr pObj) { return ProcessSteelSection(pObj, "SteelWideFlange"); }
        /// <summary>
        /// Used for StdShapeExtrusion: the section type is read from the object's sectionType
        /// string instead of being fixed by the COE type.
        /// </summary>
        private static object ProcessSteelSection(IntPtr pObj)
        {
            CoeUtils.CoepGetString(CoeUtils.CoeoGetNamedParam(pObj, "sectionType", 0), out string name);
            return ProcessSteelSection(pObj, name);
        }

        // For legacy section type specified.
        private static object ProcessSteelSection(IntPtr pObj, string sectionType)
        {
            // Reads depth, width and length for every section type, but flange and web thickness
            // only for shape names SteelShapeFromName recognises. Unknown shapes keep 0 for both.
            CoepGetTRANS(pObj, out Point3D origin, out Quaternion rotation);

            double width, depth;
            double flange = 0.0, web = 0.0;

            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "depth", 0), out depth);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "width", 0), out width);

            var ss = CmStdShapeExtrusion.SteelShapeFromName(sectionType);
            if (ss != CmStdShapeExtrusion.SteelShape.Unknown)
            {
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "flangeThickness", 0), out flange);
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "webThickness", 0), out web);
            }
            // Length is read last and passed with the rest. A missing length is whatever
            // CoepGetDouble leaves in its out value.
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "length", 0), out double length);
            return new CmStdShapeExtrusion(origin, rotation, sectionType, length, depth, width, flange, web);
        }

        // For new steel shape specified
        private static object ProcessSteelShape(IntPtr pObj)
        {
            // Same parameters as ProcessSteelSection, except there is no length and the result is
            // a CmPlanarPolyline profile placed by the pose.
            CoeUtils.CoepGetString(CoeUtils.CoeoGetNamedParam(pObj, "sectionType", 0), out string name);
            CoepGetTRANS(pObj, out Point3D origin, out Quaternion rotation);

            double width, depth;
            double flange = 0.0, web = 0.0;

            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "depth", 0), out depth);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "width", 0), out width);

            // Flange and web thickness are read only for recognised shape names. Otherwise both
            // stay 0.0.
            var ss = CmStdShapeExtrusion.SteelShapeFromName(name);
            if (ss != CmStdShapeExtrusion.SteelShape.Unknown)
            {
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "flangeThickness", 0), out flange);
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "webThickness", 0), out web);
            }

            return new CmPlanarPolyline(origin, rotation, name, depth, width, flange, web);
        }

        /// <summary>
        /// The cylinder axis starts at the pose origin and runs along the rotated Z axis for the
        /// given height.
        /// </summary>
        private static object ProcessCylinder(IntPtr pObj)
        {
            CoepGetTRANS(pObj, out Point3D origin, out Quaternion rotation);

            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius", 0), out double radius);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height", 0), out double height);

            // For example, height 5 with a rotation that leaves Z unchanged gives end = origin +
            // (0, 0, 5).
            Point3D end = origin + height * (rotation * Vector3D.ZAxis);
            return new CmCylinder(origin, end, radius);
        }

        /// <summary>
        /// Same axis construction as the cylinder, with radius0 at the origin end and radius1 at
        /// the far end.
        /// </summary>
        private static object ProcessCone(IntPtr pObj)
        {
            CoepGetTRANS(pObj, out Point3D origin, out Quaternion rotation);

            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius0", 0), out double radius0);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius1", 0), out double radius1);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height", 0), out double height);

            Point3D end = origin + height * (rotation * Vector3D.ZAxis);
            return new CmCone(origin, end, radius0, radius1);
        }

        /// <summary>
        /// Unlike the cone, the axis follows the rotated "direction" vector, which defaults to Z.
        /// The rotated Z axis is passed separately as the normal.
        /// </summary>
        private static object ProcessReducer(IntPtr pObj)
        {
            CoepGetTRANS(pObj, out Point3D origin, out Quaternion rotation);

            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius0", 0), out double radius0);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius1", 0), out double radius1);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height", 0), out double height);
            CoepGetVEC3(CoeUtils.CoeoGetNamedParam(pObj, "direction", 0), out Vector3D dir, Vector3D.ZAxis);
            // A direction with zero Z component is rejected and the reducer is not imported.
            if (dir.Z == 0)
            {
                return null;
            }

            // The end point is the origin plus height times the rotated direction. The direction
            // is not normalised, so its length scales the distance.
            Point3D end = origin + height * (rotation * dir);
            Vector3D normal = rotation * Vector3D.ZAxis;

            return new CmReducer(origin, end, normal, radius0, radius1);
        }

        /// <summary>
        /// Only the centre and radius are used. The pose rotation is read but has no effect on a
        /// sphere.
        /// </summary>
        private static object ProcessSphere(IntPtr pObj)
        {
            CoepGetTRANS(pObj, out Point3D origin, out Quaternion rotation);

            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius", 0), out double radius);

            return new CmSphere(origin, radius);
        }

        private static object ProcessTorus(IntPtr pObj)
        {
            CoepGetTRANS(pObj, out Point3D origin, out Quaternion rotation);

            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "majorRadius", 0), out double majorRadius);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "minorRadius", 0), out double minorRadius);
            // The tube radius is kept below the ring radius: with majorRadius 2 and minorRadius 3,
            // minorRadius becomes 1.98.
            if (minorRadius >= majorRadius)
                minorRadius = 0.99 * majorRadius;

            // A missing miterCount gives 0.
            CoepGetINT(CoeUtils.CoeoGetNamedParam(pObj, "miterCount", 0), out int count, 0);
            return new CmTorus(origin, rotation, minorRadius, majorRadius, count);
        }

        /// <summary>
        /// An elbow is a torus segment from angle 0 to endAngle in the pose frame, with the same
        /// minor-radius limit as the torus.
        /// </summary>
        private static object ProcessElbow(IntPtr pObj)
        {
            CoepGetTRANS(pObj, out Point3D origin, out Quaternion rotation);

            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "majorRadius", 0), out double majorRadius);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "minorRadius", 0), out double minorRadius);
            if (minorRadius >= majorRadius)
                minorRadius = 0.99 * majorRadius;

            // A missing endAngle gives a quarter turn (π/2). Negative angles are raised by full
            // turns until they are at least zero.
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "endAngle", 0), out double endAngle, Math.PI / 2.0);
            while (endAngle < 0.0)
                endAngle += 2.0 * Math.PI;

            CoepGetINT(CoeUtils.CoeoGetNamedParam(pObj, "miterCount", 0), out int count, 0);
            // Counts below -1 are made positive (-5 becomes 5), -1 is kept as it is, and counts
            // above 63 are reset to 0.
            if (count < -1) count = -count;
            if (count > 63) count = 0;

            return new CmElbow(origin, rotation, minorRadius, majorRadius, endAngle, count);
        }

        /// <summary>
        /// Like ProcessElbow, but the tube radius may change from minorRadius at the start to
        /// minorRadius1 at the end.
        /// </summary>
        private static object ProcessReducingElbow(IntPtr pObj)
        {
            CoepGetTRANS(pObj, out Point3D origin, out Quaternion rotation);

            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "majorRadius", 0), out double majorRadius);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "minorRadius", 0), out double minorRadius);
            // The default for minorRadius1 is taken before clamping. With majorRadius 2 and
            // minorRadius 3 and no minorRadius1, both become 1.98.
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "minorRadius1", 0), out double minorRadius1, minorRadius);

            if (minorRadius >= majorRadius)
                minorRadius = 0.99 * majorRadius;
            if (minorRadius1 >= majorRadius)
                minorRadius1 = 0.99 * majorRadius;

            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "endAngle", 0), out double endAngle, Math.PI / 2.0);
            while (endAngle < 0.0)
                endAngle += 2.0 * Math.PI;

            CoepGetINT(CoeUtils.CoeoGetNamedParam(pObj, "miterCount", 0), out int count, 0);
            if (count < -1) count = -count;
            if (count > 63) count = 0;

            return new CmReducingElbow(origin, rotation, minorRadius, minorRadius1, majorRadius, endAngle, count);
        }

        /// <summary>
        /// Builds the valve body along the rotated Z axis, centred on the pose origin, with the
        /// stem along the rotated Y axis.
        /// </summary>
        private static object ProcessValve(IntPtr pObj)
        {
            CoepGetTRANS(pObj, out Point3D origin, out Quaternion rotation);

            // radius
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "coneRadius", 0), out double radius);
            // valveLength
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "valveLength", 0), out double valveLength);
            // stemLength
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "stemLength", 0), out double stemLength);
            // handlewheelRadius
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "handwheelRadius", 0), out double handwheelRadius);
            // handlewheelOffset
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "handwheelOffset", 0), out double handwheelOffset);
            // stem and handwheel thickness
            double stemThickness, stemThickness1;
            {
                // Stem and handwheel thickness come from an attached cycloneParam object when one
                // exists. Otherwise both default to a tenth of the cone radius, so radius 0.5
                // gives 0.05.
                IntPtr p = CoeUtils.CoeoGetNamedParam(pObj, "cycloneParam", 0);
                if (p != IntPtr.Zero)
                {
                    // get the thickness from the attached catalog
                    CoeUtils.CoepGetCoecObject(p, out IntPtr cparam);
                    CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(cparam, "stemThickness", 0), out stemThickness);
                    CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(cparam, "handwheelThickness", 0), out stemThickness1);
                }
                else
                    stemThickness = stemThickness1 = radius / 10.0;  // use the default value
            }

            // The body runs half the valve length each way from the origin. With valveLength 4 the
            // ends are 2 units either side along the rotated Z axis.
            Point3D org = origin - (0.5 * valveLength) * (rotation * Vector3D.ZAxis);
            Point3D end = origin + (0.5 * valveLength) * (rotation * Vector3D.ZAxis);
            // The stem end is stemLength along the rotated Y axis from the valve's centre, not
            // from either end.
            Point3D stemend = origin + stemLength * (rotation * Vector3D.YAxis);

            return new CmValve(org, end, stemend, radius, stemLength, handwheelRadius, handwheelOffset, stemThickness, stemThickness1);
        }

        /// <summary>
        /// The "type" parameter chooses the flange form: 0 is a solid pipe flange, 1 a collar, and
        /// anything above 1 a flat-bottom solid. A negative type is rejected.
        /// </summary>
        private static object ProcessPipeFlange(IntPtr pObj)
        {
            CoepGetTRANS(pObj, out Point3D origin, out Quaternion rotation);
            CoepGetINT(CoeUtils.CoeoGetNamedParam(pObj, "type", 0), out int fType, 0);
            if (fType < 0)
                return null;

            // radius and height
            double radius, height;
            double flangeRadius, flangeHeight;

            // For type 0 the flange's radius and height equal the body's, so the result is a plain
            // cylinder.
            if (fType == 0)
            {
                // pipe flange (solid)
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius", 0), out radius);
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height", 0), out height);

                // radius is the same
                flangeRadius = radius;
                flangeHeight = height;
            }
            else if (fType == 1)
            {
                // collar
                CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "radius", 0), out radius, 0.0);
                // For the collar, both radii are set to the larger of the two and both heights to
                // the larger of the two. For example, radius 1 and flangeradius 1.5 both become
                // 1.5.
                CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "height", 0), out height, 0.0);
                CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "flangeradius", 0), out flangeRadius, 0.0);
                CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "flangeheight", 0), out flangeHeight, 0.0);

                // radius is the same
                radius = flangeRadius = Math.Max(radius, flangeRadius);
                // Height must be the same, because CmConic does not support making a cone/cylinder 
                // looks like the combination of two cylinders.
                height = flangeHeight = Math.Max(height, flangeHeight);
            }
            else
            {
                // flat bottom solid
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius", 0), out radius);
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height", 0), out height);
                CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "flangeradius", 0), out flangeRadius, radius);
                CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "flangeheight", 0), out flangeHeight, height);

                // A zero radius becomes three quarters of the flange radius, so flangeradius 4
                // gives 3. A zero height, or one equal to flangeHeight, becomes 1.001 times
                // flangeHeight, so flangeheight 1 gives 1.001.
                if (radius == 0.0) radius = 0.75 * flangeRadius;
                if (height == 0.0 || height == flangeHeight) height = 1.001 * flangeHeight;
                // After those adjustments, a flange taller than the body or narrower than it is
                // rejected.
                if (flangeHeight > height) return null;     // invalid value
                if (flangeRadius < radius) return null;     // invalid value
            }

            // The body runs from the pose origin along the rotated Z axis for the final height.
            Point3D end = origin + height * (rotation * Vector3D.ZAxis);
            return new CmFlange(origin, end, radius, flangeRadius, flangeHeight);

        }

        /// <summary>
        /// The branch radius defaults to the run radius, and the branch height defaults to radius +
        /// branchRadius.
        /// </summary>
        private static object ProcessPipeTee(IntPtr pObj)
        {
            CoepGetTRANS(pObj, out Point3D origin, out Quaternion rotation);

            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius", 0), out double radius);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height", 0), out double height);

            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "branchradius", 0), out double branchRadius, radius);
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "branchheight", 0), out double branchHeight, radius + branchRadius);

            // Rejects a branch wider than the run, a branch diameter longer than the run height,
            // or a branch shorter than the run radius, each with a 0.1% allowance. Radius 1,
            // height 3, branch radius 1 and branch height 2 pass all three checks.
            if (branchRadius > radius * 1.001) return null;
            else if (branchRadius > height * 1.001 / 2f) return null;
            else if (branchHeight < radius / 1.001) return null;
            else return new CmTee(origin, rotation, radius, branchRadius, height, branchHeight);
        }

        /// <summary>
        /// Collects the group's members eagerly into a list, which ProcessEntity returns and the
        /// callers flatten.
        /// </summary>
        private IEnumerable<CmGeometricObj> ProcessGeometricGroup(IntPtr pObj)
        {
            List<CmGeometricObj> entities = new List<CmGeometricObj>(capacity: 32);
            ReadGeometricGroup(pObj, entities);
            return entities;
        }
        /// <summary>
        /// Recursion runs through ProcessEntity, so nested GeometricGroups are expanded at any
        /// depth into one flat collection.
        /// </summary>
        private void ReadGeometricGroup(IntPtr pGroup, ICollection<CmGeometricObj> entities)
        {
            // load the list of uint from the given param.
            // pGroup must be an instance of GeometricGroup.
            CoeUtils.CoepGetUintArray(CoeUtils.CoeoGetNamedParam(pGroup, "objectList", 0), out uint[] objectList);
            // An empty or unreadable object list adds nothing, so the group comes back as an empty
            // list.
            if (objectList == null || objectList.Length == 0) return;

            foreach (uint objectID in objectList)
            {
                // Each member is read in its own transaction and released before the next member
                // is read.
                using (CoeTransaction transaction = new CoeTransaction())
                {
                    // pObj will be deref-ed by the destrcutor.
                    IntPtr pObj = transaction.ReadAndTrack(_CoeReader, objectID);
                    // Each member gets its appearance, annotations and transform inside
                    // ProcessEntity, so the outer group needs no further processing.
                    object cmObj = ProcessEntity(pObj, objectID);
                    if (cmObj == null)
                    {
                        continue;   // getting invalid element
                    }

                    // A single entity is added directly, and a nested group's list is copied in
                    // member by member.
                    if (cmObj is CmGeometricObj)
                    {
                        entities.Add((CmGeometricObj)cmObj);
                    }
                    if (cmObj is IEnumerable<CmGeometricObj>)
                    {
                        foreach (var entity in ((IEnumerable<CmGeometricObj>)cmObj))
                            entities.Add(entity);
                    }

                }  // end of using (CoeTransaction transaction = new CoeTransaction())
            }  // end of foreach (UInt32 objectID in objectList)

        }

        /// <summary>
        /// The exclusion volume becomes a box whose size is the thickness vector, placed at the
        /// pose origin without the half-height shift used for RectangularBox.
        /// </summary>
        private static object ProcessExclusionVolume(IntPtr pObj)
        {
            CoepGetTRANS(pObj, out Point3D origin, out Quaternion rotation);
            // With a null default, a missing thickness gives Vector3D.ZAxis. Only an explicit
            // zero-length vector is rejected by the check below.
            CoepGetVEC3(CoeUtils.CoeoGetNamedParam(pObj, "thickness", 0), out Vector3D thickness, null);
            if (thickness.IsZeroLength) return null;

            return new CmRectangularBox(origin, rotation, thickness);
        }

        /// <summary>
        /// Fills in the mapped intensity range only when maxMappedValue from the file is near zero.
        /// A range already set by the file is left untouched.
        /// </summary>
        private static void VerifyIntensityMappingRange(double minIntensity, double maxIntensity, short[] intensityList, int setSize,
                                    ref double minMappedValue, ref double maxMappedValue)
        {
            // Sources in order of preference: the file's min and max intensity when maxIntensity
            // is positive, then the actual range of the intensity list, and finally [0, 1].
            if (maxMappedValue < 1.0e-6)
            {
                // Use the value provided by the COE file.
                if (maxIntensity > 1.0e-6)
                {
                    minMappedValue = minIntensity;
                    maxMappedValue = maxIntensity;
                }
                // Get value range from the actual intensity list.
                else if (intensityList != null && intensityList.Length > 0)
                {
                    // Starting from the opposite extremes makes the first sample set both the
                    // minimum and the maximum.
                    short currentMaxVal = -32768;
                    short currentMinVal = 32767;
                    unsafe
                    {
                        fixed (short* pItensity = intensityList)
                        {
                            // Scans setSize samples, the mesh's vertex count. ProcessTriMesh has
                            // already checked that a non-empty list has exactly that many entries.
                            short* e = pItensity + setSize;
                            for (short* p = pItensity; p < e; ++p)
                            {
                                if (currentMinVal > (*p)) currentMinVal = (*p);
                                if (currentMaxVal < (*p)) currentMaxVal = (*p);
                            }
                        }
                    }
                    // Raw shorts are mapped to [0, 1] by (32768 + s) / 65535, the same mapping
                    // ProcessTriMesh uses per vertex. A raw range of -100 to 200 gives about
                    // 0.4985 to 0.5031.
                    minMappedValue = (32768 + currentMinVal) / 65535.0;
                    maxMappedValue = (32768 + currentMaxVal) / 65535.0;
                }
                    // Use the default value [0, 1] as black and white buster.
                    else
                {
                    minMappedValue = 0.0;
                    maxMappedValue = 1.0;
                }
            }
        }

        /// <summary>
        /// Standard six-sector HSV to RGB conversion, with h, s and v in [0, 1], producing 0 to 255
        /// channels.
        /// </summary>
        private static RGBA ConvertHsvToRgb(double h, double s, double v)
        {
            double r, g, b;

            // With zero saturation all three channels equal the value, a grey.
            if (s == 0.0)  // Achromatic, e.g. the given intensity = 0
            {
                r = v;
                g = v;
                b = v;
            }
            else
            {
                // Hues outside [0, 1) are reset to 0 (red), so h * 6 always falls in sector 0 to
                // 5.
                if (h < 0.0) h = 0.0;
                if (h >= 1.0) h = 0.0;

                // The integer part picks the sector and f is the position within it. For example h
                // 0.5 gives sector 3 with f 0, which is pure cyan at full saturation.
                h *= 6.0;
                int i = (int)h;
                double f = h - i;
                double p = v * (1.0 - s);
                double q = v * (1.0 - (s * f));
                double t = v * (1.0 - (s * (1.0 - f)));

                switch (i)
                {
                    case 0: r = v; g = t; b = p; break;
                    case 1: r = q; g = v; b = p; break;
                    case 2: r = p; g = v; b = t; break;
                    case 3: r = p; g = q; b = v; break;
                    case 4: r = t; g = p; b = v; break;
                    case 5: r = v; g = p; b = q; break;
                    default: r = 0.0; g = 0.0; b = 0.0; break;
                }  // end of switch

            }  // end of else

            // Channels are truncated, not rounded: 1.0 gives 255 and 0.999 gives 254.
            return new RGBA((int)(r * 255), (int)(g * 255), (int)(b * 255));
        }

        /// <summary>
        ///   <para>Convert intensity to RGB. Use HSV method here.</para>
        /// </summary>
        /// <param name="intensity">Pixel intensity.</param>
        /// <param name="minIts">
        /// <para>Minimum intensity for intensity mapping.</para>
        /// <para>This parameter is presumably used to "clip" the
        /// image before the extracting the color information.</para>
        /// </param>
        /// <param name="maxIts">
        /// <para>Maximum intensity for intensity mapping.</para>
        /// <para>This parameter is presumably used to "clip" the
        /// image before the extracting the color information.</para>
        /// </param>
        /// <returns>RGB color value.</returns>
        private static RGBA ConvertIntensityToRgb(double intensity, double minIts, double maxIts)
        {
            // Maps intensity linearly onto hue. When the range is empty the offset is used as it
            // is, which avoids a division by zero.
            double hue;
            if (maxIts == minIts) // CurrentMinVal == defaultMinVal
                hue = intensity - minIts;
            else
                hue = (intensity - minIts) / (maxIts - minIts);
            // Scaling by 0.667 spreads the range from red (hue 0) to blue (about 0.667). The
            // minimum gives (255, 0, 0) and the maximum gives (0, 0, 255) within truncation.
            double newHue = 0.667 * hue;

            // Saturation and value are both fixed at 1. Intensities far enough above the range
            // reach a hue of 1 or more and wrap back to red.
            return ConvertHsvToRgb(newHue, 1.0, 1.0);  // v,s,h in [0, 1]
        }

        /// <summary>
        /// Builds a triangle mesh with optional per-vertex normals and colours. Rejected meshes
        /// return the int 1, which is neither an entity nor a list, so the callers drop it.
        /// </summary>
        private static object ProcessTriMesh(IntPtr pObj)
        {
            CoepGetINT(CoeUtils.CoeoGetNamedParam(pObj, "vertexCount", 0), out int vertexCount, 0);
            CoepGetINT(CoeUtils.CoeoGetNamedParam(pObj, "faceCount", 0), out int faceCount, 0);
            // A mesh needs at least three vertices and one face as declared in the file.
            if (vertexCount < 3 || faceCount < 1)
                return 1;   // Not a valid mesh

            // The vertex array must be readable. Its length, not the declared vertexCount, decides
            // the number of vertices.
            int rstat = CoeUtils.CoepGetFloatArray(CoeUtils.CoeoGetNamedParam(pObj, "vertices", 0), out float[] floatPositionList);
            if (rstat != 1)
                return 1;   // Not a valid mesh

            // For example, declared vertexCount 10 with 24 floats gives 8 vertices, and that count
            // is used for every check below.
            int vertexCount1 = floatPositionList.Length / 3;
            if (vertexCount != vertexCount1)
                vertexCount = vertexCount1;

            // Normals, intensities and colours are optional, but each one that is present must
            // have exactly one entry per vertex or the mesh is rejected.
            rstat = CoeUtils.CoepGetFloatArray(CoeUtils.CoeoGetNamedParam(pObj, "normals", 0), out float[] floatNormalList);
            int normalCount = (rstat == 0) ? 0 : floatNormalList.Length / 3;
            if (normalCount > 0 && normalCount != vertexCount) return 1; // Not a valid mesh

            rstat = CoeUtils.CoepGetShortArray(CoeUtils.CoeoGetNamedParam(pObj, "intensities", 0), out short[] intensityList);
            int intensityCount = (rstat == 0) ? 0 : intensityList.Length;
            if (intensityCount > 0 && intensityCount != vertexCount) return 1; // Not a valid mesh

            rstat = CoeUtils.CoepGetUcharArray(CoeUtils.CoeoGetNamedParam(pObj, "colors", 0), out byte[] colorList);
            int colorCount = (rstat == 0) ? 0 : colorList.Length / 3;
            if (colorCount > 0 && colorCount != vertexCount) return 1; // Not a valid mesh

            // The triangle strip indices and lengths are passed through unchecked. Missing arrays
            // count as zero entries.
            rstat = CoeUtils.CoepGetIntArray(CoeUtils.CoeoGetNamedParam(pObj, "triStripIndices", 0), out int[] indexListArray);
            int indexCount = (rstat == 0) ? 0 : indexListArray.Length;

            rstat = CoeUtils.CoepGetIntArray(CoeUtils.CoeoGetNamedParam(pObj, "triStripLens", 0), out int[] indexListArrayLength);
            int indexLen = (rstat == 0) ? 0 : indexListArrayLength.Length;

            // Get intensity info from pObj
            int intensityMapType;
            int intensityMapMask;
            // Missing mapping parameters fall back to ClassificationScheme and ColorMaskBlue.
            CoepGetINT(CoeUtils.CoeoGetNamedParam(pObj, "intensityMapType", 0), out intensityMapType, (int)ColorMapping.ClassificationScheme);
            CoepGetINT(CoeUtils.CoeoGetNamedParam(pObj, "intensityMapMask", 0), out intensityMapMask, (int)ColorMapping.ColorMaskBlue);
            double minIntensity;
            double maxIntensity;
            // The file's intensity and mapped ranges default to 0, which makes
            // VerifyIntensityMappingRange choose the range itself.
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "minIntensity", 0), out minIntensity, 0.0);
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "maxIntensity", 0), out maxIntensity, 0.0);
            double minMappedValue;
            double maxMappedValue;
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "minMappedValue", 0), out minMappedValue, 0.0);
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "maxMappedValue", 0), out maxMappedValue, 0.0);

            // Must run before the colour loop below, because it fixes the mapped range used for
            // every vertex.
            VerifyIntensityMappingRange(minIntensity, maxIntensity, intensityList, vertexCount, ref minMappedValue, ref maxMappedValue);

            // Perform Transformation for position and normal
            CoepGetTRANS(pObj, out Point3D origin, out Quaternion rotation);
            // Positions are rotated here, but the pose origin is not added. It is passed
            // separately to CmTriangularMesh.
            var pVertexPosition = new Point3DFloat[vertexCount];   // Transformed position


            for (int i = 0; i < vertexCount; ++i)
            {
                int j = i * 3;  // Index in [x y z] array
                pVertexPosition[i] = (Point3DFloat)(rotation * new Point3D(floatPositionList[j], floatPositionList[j + 1], floatPositionList[j + 2]));
            }

            RGBA[] vertexRgbValue = null;
            // Intensities take precedence over explicit colours when both are present. A mesh with
            // neither gets a null colour array.
            if (intensityCount > 0)
            {
                vertexRgbValue = new RGBA[vertexCount];
                for (int i = 0; i < vertexCount; ++i)
                {
                    // Each raw short is mapped to [0, 1]: -32768 gives 0 and 32767 gives 1. That
                    // value is then coloured against the mapped range.
                    var currentIntensity = (32768 + intensityList[i]) / 65535.0;
                    vertexRgbValue[i] = ConvertIntensityToRgb(currentIntensity, minMappedValue, maxMappedValue);
                }
            }
            else if (colorCount > 0)
            {
                // Explicit colours are three bytes per vertex, in red, green, blue order.
                vertexRgbValue = new RGBA[vertexCount];
                for (int i = 0; i < vertexCount; ++i)
                {
                    int j = i * 3;  // Index in [r g b] array
                    vertexRgbValue[i] = new RGBA(colorList[j], colorList[j + 1], colorList[j + 2]);
                }
            }

            Vector3DFloat[] transdVertexNormal = null;
            if (normalCount > 0)
            {
                transdVertexNormal = new Vector3DFloat[vertexCount];
                // Normals are rotated but not translated, so only their direction follows the
                // pose.
                for (int i = 0; i < normalCount; ++i)
                {
                    int j = i * 3;  // Index in [nx ny nz] array
                    transdVertexNormal[i] = (Vector3DFloat)(rotation * new Vector3D(floatNormalList[j], floatNormalList[j + 1], floatNormalList[j + 2]));
                }
            }

            // The mesh keeps origin and rotated positions separately, and gets the scale,
            // translation and rotation transform later in ProcessEntity.
            return new CmTriangularMesh(origin, pVertexPosition, vertexRgbValue, transdVertexNormal,
                                        indexListArray, indexListArrayLength);
        }

        /// <summary>
        /// Point sets are always rejected, so ProcessEntity reports them as failed in processing.
        /// </summary>
        private static object ProcessPointSet(IntPtr pObj) { return null; }    // Does not support point set

        /////////////////////////////////////////////////////////////////////
        // Utility methods
        /////////////////////////////////////////////////////////////////////

        /// <summary>
        ///  <para>Read a TRANSFORM.</para>
        /// </summary>
        /// <param name="pObj">Object holding the TRANSFORM.</param>
        /// <param name="origin">translation.</param>
        /// <param name="rotation">rotation.</param>
        /// <returns>CoeStatus</returns>
        private static int CoepGetTRANS(IntPtr pObj, out Point3D origin, out Quaternion rotation)
        {
            // obtain the pose
            IntPtr pParam = CoeUtils.CoeoGetNamedParam(pObj, "pose", 0);
            // When a "pose" sub-object exists, rotation and translation are read from it.
            // Otherwise they are read from the object itself.
            if (pParam != IntPtr.Zero)
            {
                CoeUtils.CoepGetCoecObject(pParam, out pObj);
            }

            // Defaults are a default-constructed Quaternion and Point3D.Origin when either part is
            // missing.
            origin = Point3D.Origin;
            rotation = new Quaternion();

            pParam = CoeUtils.CoeoGetNamedParam(pObj, "rotation", 0);
            if (pParam != IntPtr.Zero)
            {
                // The double array is read as a vector part (elements 0 to 2) followed by a scalar
                // (element 3).
                if (CoeUtils.CoepGetDoubleArray(pParam, out double[] quat) == 1)
                    rotation = new Quaternion(new Vector3D(quat[0], quat[1], quat[2]), quat[3]);
            }

            // obtain the location
            pParam = CoeUtils.CoeoGetNamedParam(pObj, "translation", 0);
            // A translation that is present but malformed also leaves the origin at
            // Point3D.Origin.
            if (pParam != IntPtr.Zero)
                CoepGetPNT3(pParam, out origin, null);

            // Always reports success. Missing parts simply keep their defaults.
            return 1;
        }

        /// <summary>
        ///  <para>Read the name of an object.</para>
        /// </summary>
        /// <param name="pObj">Pointer to the entity</param>
        /// <param name="pVal">The name read.</param>
        /// <param name="defValue">Default value in case of failure.</param>
        /// <returns>CoeStatus</returns>
        private static int CoeoGetPNAME(IntPtr pObj, out String pVal, String defValue)
        {
            // Looks for a name in order: a "name" parameter, then "Name", then the annotation
            // group's "Name" entry, then its first entry.
            IntPtr pAnnot = CoeUtils.CoeoGetNamedParam(pObj, "name", 0);
            if (pAnnot == IntPtr.Zero)
            {
                pAnnot = CoeUtils.CoeoGetNamedParam(pObj, "Name", 0);
            }

            // The annotation fallback is tried only when the direct string read returns status 0.
            int rstat = CoepGetSTR(pAnnot, out pVal, defValue);
            if (rstat == 0)
            {
                pAnnot = CoeUtils.CoeoGetNamedParam(pObj, "annotations", 0);
                if (pAnnot == IntPtr.Zero)
                    return rstat;

                CoeUtils.CoepGetCoecObject(pAnnot, out IntPtr pGrpAnnot);
                CoeUtils.CoeoGetParamCount(pGrpAnnot, out uint count);
                if (count == 0)
                    return rstat;

                pAnnot = CoeUtils.CoeoGetNamedParam(pGrpAnnot, "Name", 0);
                if (pAnnot == IntPtr.Zero)
                {
                    // Without a "Name" annotation, the first annotation, whatever its name,
                    // supplies the value.
                    pAnnot = CoeUtils.CoeoGetParam(pGrpAnnot, 0);
                }
                if (pAnnot == IntPtr.Zero)
                    return rstat;

                CoeUtils.CoepGetCoecObject(pAnnot, out IntPtr pVal1);

                // The annotation's "value" parameter is read with the same default as the direct
                // lookup.
                rstat = CoepGetSTR(CoeUtils.CoeoGetNamedParam(pVal1, "value", 0), out pVal, defValue);
            }
            return rstat;
        }

        /// <summary>
        /// Reads any integer-like COE parameter as an int. A missing parameter gives the default
        /// with status 1.
        /// </summary>
        private static int CoepGetINT(IntPtr pParam, out int pVal, int defValue)
        {
            if (pParam == IntPtr.Zero)
            {
                pVal = defValue;
                return 1;
            }

            // The stored COE type picks the matching native getter, so one call handles bool
            // through ulong.
            CoeUtils.CoepGetType(pParam, out int pType);
            int rstat;
            switch (pType)
            {
                case CoeUtils.COE_BOOL:    // bool
                    {
                        rstat = CoeUtils.CoepGetBool(pParam, out int val);
                        pVal = val;
                        break;
                    }
                case CoeUtils.COE_CHAR:
                    {
                        rstat = CoeUtils.CoepGetChar(pParam, out char val);
                        pVal = val;
                        break;
                    }
                case CoeUtils.COE_UCHAR:    // uchar
                    {
                        rstat = CoeUtils.CoepGetUchar(pParam, out byte val);
                        pVal = val;
                        break;
                    }
                case CoeUtils.COE_SHORT:    // short
                    {
                        rstat = CoeUtils.CoepGetShort(pParam, out short val);
                        pVal = val;
                        break;
                    }
                case CoeUtils.COE_USHORT:    // uint16
                    {
                        rstat = CoeUtils.CoepGetUshort(pParam, out ushort val);
                        pVal = val;
                        break;
                    }
                case CoeUtils.COE_INT:    // int
                    {
                        rstat = CoeUtils.CoepGetInt(pParam, out int val);
                        pVal = val;
                        break;
                    }
                case CoeUtils.COE_UINT:    // uint
                    {
                        rstat = CoeUtils.CoepGetUint(pParam, out uint val);
                        // Unsigned values above int.MaxValue wrap in an unchecked context. For
                        // example 4294967295 becomes -1.
                        pVal = (int)val;
                        break;
                    }
                case CoeUtils.COE_LONG:    // long
                    {
                        rstat = CoeUtils.CoepGetLong(pParam, out int val);
                        pVal = val;
                        break;
                    }
                case CoeUtils.COE_ULONG:    // ulong
                    {
                        rstat = CoeUtils.CoepGetUlong(pParam, out uint val);
                        pVal = (int)val;
                        break;
                    }
                // An incompatible type is printed and gives 0 with status 0. The default is not
                // used in this case, unlike in CoepGetDBL.
                default:
                    {
                        CoePrint.printf("INT-Incompatible type {0} in reading parameter {1}\n", pType,
                                                    CoeUtils.CoepGetName(pParam));
                        pVal = 0;
                        rstat = 0;
                        break;
                    }
            }  // end of   switch (pType)

            return rstat;
        }

        /// <summary>
        /// Reads a float or double parameter as a double. A missing parameter gives the default
        /// with status 1.
        /// </summary>
        private static int CoepGetDBL(IntPtr pParam, out double pVal, double defValue)
        {
            if (pParam == IntPtr.Zero)
            {
                pVal = defValue;
                return 1;
            }

            int rstat;
            CoeUtils.CoepGetType(pParam, out int pType);
            switch (pType)
            {

                case CoeUtils.COE_FLOAT:   // float
                    {
                        rstat = CoeUtils.CoepGetFloat(pParam, out float val);
                        pVal = val;
                        break;
                    }
                case CoeUtils.COE_DOUBLE:   // for double
                    {
                        rstat = CoeUtils.CoepGetDouble(pParam, out double val);
                        pVal = val;
                        break;
                    }
                default:
                    {
                        CoePrint.printf("DBL-Incompatible type {0} in reading parameter {1}\n", pType,
                                                    CoeUtils.CoepGetName(pParam));
                        // An incompatible type is printed and returns the default with status 0.
                        pVal = defValue;
                        rstat = 0;
                        break;
                    }
            }

            return rstat;
        }

        /// <summary>
        /// The output starts as the default, or Vector3D.ZAxis when none is given, so every failure
        /// path leaves that value in place.
        /// </summary>
        private static int CoepGetVEC3(IntPtr pParam, out Vector3D pVal, Vector3D? defValue)
        {
            pVal = (defValue.HasValue ? defValue.Value : Vector3D.ZAxis);

            // A missing parameter reports success only when the caller supplied a default.
            if (pParam == IntPtr.Zero)
            {
                return (defValue.HasValue ? 1 : 0);
            }

            CoeUtils.CoepGetType(pParam, out int pType);
            // Only double arrays are accepted for vectors, unlike points, which also accept float
            // arrays.
            if (pType != CoeUtils.COE_DOUBLE_ARRAY)    // double array
            {
                CoePrint.printf("VEC-Incompatible type {0} in reading parameter {1}\n", pType,
                                            CoeUtils.CoepGetName(pParam));
                return 0;
            }

            int rstat = CoeUtils.CoepGetDoubleArray(pParam, out double[] data);
            // The array must hold exactly three values.
            if (rstat != 1 || data.Length != 3)
            {
                CoePrint.printf("Double array length is not 3 in reading parameter {0}\n",
                                            CoeUtils.CoepGetName(pParam));
                return 0;
            }

            pVal = new Vector3D(data[0], data[1], data[2]);
            // Reaching this line means the array had exactly three values, so the status is 1.
            return data.Length <= 3 ? 1 : 0;
        }

        /// <summary>
        /// Reads a point from a three-value float or double array. Every failure returns the
        /// default, or Point3D.Origin, with status 0.
        /// </summary>
        private static int CoepGetPNT3(IntPtr pParam, out Point3D pVal, Point3D? defValue)
        {
            if (pParam == IntPtr.Zero)
            {
                pVal = (defValue.HasValue ? defValue.Value : Point3D.Origin);
                return (defValue.HasValue ? 1 : 0);
            }

            CoeUtils.CoepGetType(pParam, out int pType);
            switch (pType)
            {
                // Float coordinates are widened to double.
                case CoeUtils.COE_FLOAT_ARRAY: // get Float array, cast to double
                    {
                        int rstat = CoeUtils.CoepGetFloatArray(pParam, out float[] data);
                        if (rstat != 1 || data.Length != 3)
                        {
                            CoePrint.printf("Float array length is not 3 in reading parameter {0}\n",
                                                        CoeUtils.CoepGetName(pParam));
                            pVal = (defValue.HasValue ? defValue.Value : Point3D.Origin);
                            return 0;
                        }

                        pVal = new Point3D(data[0], data[1], data[2]);
                        return data.Length <= 3 ? 1 : 0;
                    }  // end of float array
                case CoeUtils.COE_DOUBLE_ARRAY: // double array
                    {
                        int rstat = CoeUtils.CoepGetDoubleArray(pParam, out double[] data);
                        if (rstat != 1 || data.Length != 3)
                        {
                            CoePrint.printf("Double array length is not 3 in reading parameter {0}\n",
                                                        CoeUtils.CoepGetName(pParam));
                            pVal = (defValue.HasValue ? defValue.Value : Point3D.Origin);
                            return 0;
                        }

                        pVal = new Point3D(data[0], data[1], data[2]);
                        return data.Length <= 3 ? 1 : 0;
                    }  // end of double array
                // Any other COE type is printed and falls back to the default.
                default:
                    {
                        CoePrint.printf("PNT-Incompatible type {0} in reading parameter {1}\n", pType,
                                                    CoeUtils.CoepGetName(pParam));
                        pVal = (defValue.HasValue ? defValue.Value : Point3D.Origin);
                        return 0;
                    }
            }  // end of switch(pType)
        }

        /// <summary>
        /// Reads a flat array of x, y, z triples. A missing or malformed parameter leaves the
        /// output null with status 0.
        /// </summary>
        private static int CoepGetPNTS3(IntPtr pParam, out Point3D[] pVal)
        {
            pVal = null;
            if (pParam == IntPtr.Zero)
            {
                return 0;
            }

            CoeUtils.CoepGetType(pParam, out int pType);
            switch (pType)
            {
                // IMPORTANT: get Float array, cast to double
                case CoeUtils.COE_FLOAT_ARRAY:
                    {
                        int rstat = CoeUtils.CoepGetFloatArray(pParam, out float[] points);
                        // The length must be a multiple of 3. An empty array passes and gives zero
                        // points with status 1.
                        if (rstat != 1 || points.Length % 3 != 0)
                        {
                            CoePrint.printf("Float array length is not 3 times in reading parameter {0}\n",
                                                        CoeUtils.CoepGetName(pParam));
                            return 0;
                        }

                        // For example, 9 floats give 3 points taken from elements 0–2, 3–5 and
                        // 6–8.
                        int npoints = points.Length / 3;
                        pVal = new Point3D[npoints];
                        for (int i = 0, j = 0; i < npoints; ++i, j += 3)
                        {
                            pVal[i] = new Point3D(points[j], points[j + 1], points[j + 2]);
                        }

                        return 1;
                    }  // end of float array
                case CoeUtils.COE_DOUBLE_ARRAY:    // double array
                    {
                        int rstat = CoeUtils.CoepGetDoubleArray(pParam, out double[] points);
                        if (rstat != 1 || points.Length % 3 != 0)
                        {
                            CoePrint.printf("Double array length is not 3 times in reading parameter {0}\n",
                                                                CoeUtils.CoepGetName(pParam));
                            return 0;
                        }

                        int npoints = points.Length / 3;
                        pVal = new Point3D[npoints];
                        for (int i = 0, j = 0; i < npoints; ++i, j += 3)
                        {
                            pVal[i] = new Point3D(points[j], points[j + 1], points[j + 2]);
                        }

                        return 1;
                    }  // end of double array
                default:
                    {
                        CoePrint.printf("PNT-Incompatible type in reading parameter {0}\n",
                                                    CoeUtils.CoepGetName(pParam));
                        return 0;
                    }
            }  // end of switch(pType)
        }
        /// <summary>
        /// Same as CoepGetPNTS3 but for x, y pairs. The length must be even, and 6 values give 3
        /// points.
        /// </summary>
        private static int CoepGetPNTS2(IntPtr pParam, out Point2D[] pVal)
        {
            pVal = null;
            if (pParam == IntPtr.Zero)
            {
                return 0;
            }

            CoeUtils.CoepGetType(pParam, out int pType);
            switch (pType)
            {
                // IMPORTANT: get Float array, cast to double
                case CoeUtils.COE_FLOAT_ARRAY:
                    {
                        int rstat = CoeUtils.CoepGetFloatArray(pParam, out float[] points);
                        if (rstat != 1 || points.Length % 2 != 0)
                        {
                            CoePrint.printf("Float array length is not 2 times in reading parameter {0}\n",
                                                        CoeUtils.CoepGetName(pParam));
                            return 0;
                        }

                        int npoints = points.Length / 2;
                        pVal = new Point2D[npoints];
                        for (int i = 0, j = 0; i < npoints; ++i, j += 2)
                        {
                            pVal[i] = new Point2D(points[j], points[j + 1]);
                        }

                        return 1;
                    }  // end of float array
                case CoeUtils.COE_DOUBLE_ARRAY:    // double array
                    {
                        int rstat = CoeUtils.CoepGetDoubleArray(pParam, out double[] points);
                        if (rstat != 1 || points.Length % 2 != 0)
                        {
                            CoePrint.printf("Double array length is not 2 times in reading parameter {0}\n",
                                                                CoeUtils.CoepGetName(pParam));
                            return 0;
                        }

                        int npoints = points.Length / 2;
                        pVal = new Point2D[npoints];
                        for (int i = 0, j = 0; i < npoints; ++i, j += 2)
                        {
                            pVal[i] = new Point2D(points[j], points[j + 1]);
                        }

                        return 1;
                    }  // end of double array
                default:
                    {
                        CoePrint.printf("PNT-Incompatible type in reading parameter {0}\n",
                                                    CoeUtils.CoepGetName(pParam));
                        return 0;
                    }
            }  // end of switch(pType)
        }

        /// <summary>
        /// A missing parameter returns the default, with status 1 unless that default is null.
        /// Present parameters return the native getter's status.
        /// </summary>
        private static int CoepGetSTR(IntPtr pParam, out string pVal, string defValue)
        {
            if (pParam == IntPtr.Zero)
            {
                pVal = defValue;
                return defValue == null ? 0 : 1;
            }
            return CoeUtils.CoepGetString(pParam, out pVal);
        }

        /// <summary>
        /// Identifies a Vertex3d used as a text label: one whose annotation group has exactly one
        /// entry, named Text or Note, with a readable string value.
        /// </summary>
        private static bool IsTextObject(IntPtr pObj, out string textString)
        {
            textString = null;
            // Any other object type is not text. The name is compared exactly.
            if (string.Compare(CoeUtils.CoeoGetName(pObj), "Vertex3d") != 0)
            {
                return false;
            }

            IntPtr pAnnot = CoeUtils.CoeoGetNamedParam(pObj, "annotations", 0);
            if (pAnnot == IntPtr.Zero)
            {
                return false;
            }

            CoeUtils.CoepGetCoecObject(pAnnot, out IntPtr pGrpAnn);
            CoeUtils.CoeoGetParamCount(pGrpAnn, out uint count);
            // Vertices with no annotations or more than one annotation are treated as plain
            // points.
            if (count != 1)
            {
                return false;
            }

            // "Text" is looked up first and "Note" only when "Text" is absent.
            pAnnot = CoeUtils.CoeoGetNamedParam(pGrpAnn, "Text", 0);
            if (pAnnot == IntPtr.Zero)
            {
                pAnnot = CoeUtils.CoeoGetNamedParam(pGrpAnn, "Note", 0);
            }
            if (pAnnot == IntPtr.Zero)
            {
                return false;
            }

            CoeUtils.CoepGetCoecObject(pAnnot, out IntPtr pGrp);
            int rstat = CoepGetSTR(CoeUtils.CoeoGetNamedParam(pGrp, "value", 0), out textString, null);

            // With a null default, a missing "value" parameter gives status 0, so the vertex is
            // imported as a point.
            return rstat == 1;
        }
    }
}
