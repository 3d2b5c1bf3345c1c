namespace SelviZa.CycloneModel.Geometry.Exchange
{
    using System.Reflection;
    using SelviZa.Coexchange;
    using SelviZa.CycloneModel.Core;
    using SelviZa.CycloneModel.Infrastructure;
    using SelviZa.LinearAlgebra;
    using System;
    using System.Collections.Generic;

    #region CmImportCoe

    /// <summary>
    /// COE (CycloneModel standard import/export File) file importer.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class CmImportCoe : CoeDisposable, ICmImportCoe
    {
        /// <summary>
        /// Mapping association for object reading map, a special delegate type.
        /// </summary>
        /// <param name="pObj"></param>
        /// <returns></returns>
        private delegate object CoeObjectReader(IntPtr pObj);
        /// <summary>
        /// Is object disposed flag.
        /// </summary>
        private Boolean _Disposed;

        #region Constructors

        /// <summary>
        /// Static initializer, calls COE initialization with local key.
        /// </summary>
        static CmImportCoe()
        {
            UInt32[] key = { 0x00000000, 0x00000000 };
            CoeUtils.CoeInit("", "", key);
        }

        /// <summary>
        /// Initializes a new instance of the CmImportCoe class.
        /// </summary>
        /// <param name="fileName">Name of input COE file to be read.</param>
        public CmImportCoe(String fileName)
        {
            // The reader map is filled before the file is opened, so it is ready for any later
            // read.
            InitializeReaderMap();
            _CoeReader = CoeUtils.CoerOpen(fileName);
            // Failing to open the file does not throw. The instance stays usable, and Entities and
            // CoordinateSystems then return empty results.
            if (_CoeReader == IntPtr.Zero)
                CoePrint.printf("Failed to open file [{0}]\n", fileName);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the scaling parameter for read-out geometry.
        /// </summary>
        public Double Scale
        {
            get { return _Scale; }
            set { _Scale = value; UpdateTransform(); }
        }

        /// <summary>
        /// Gets or sets the translation parameter for read-out geometry.
        /// </summary>
        public Vector3D Translation
        {
            get { return _Translation; }
            set { _Translation = value; UpdateTransform(); }
        }

        /// <summary>
        /// Gets or sets the rotation parameter for read-out geometry.
        /// </summary>
        public Quaternion Rotation
        {
            get { return _Rotation; }
            // Rotation is stored as a copy of the value passed in.
            set { _Rotation = new Quaternion(value); UpdateTransform(); }
        }

        #endregion

        #region ICmImportCoe Members

        /// <summary>
        /// Gets the geometry objects from a coe file.
        /// </summary>
        public System.Collections.Generic.IEnumerable<CmGeometricObj> Entities { get { return ReadEntities(); } }

        /// <summary>
        /// Gets the coodinate systems from a coe file.
        /// </summary>
        public System.Collections.Generic.IEnumerable<CoeNamedUcs> CoordinateSystems { get { return ReadCoordinateSystems(); } }

        /// <summary>
        /// Close the COE file.
        /// </summary>
        public void Close()
        {
            // Close is idempotent: the handle is reset to zero, and later reads then return empty
            // results.
            if (_CoeReader != IntPtr.Zero)
            {
                CoeUtils.CoerClose(ref _CoeReader);
                _CoeReader = IntPtr.Zero;
            }
        }

        #endregion

        #region CoeDisposable Implementation

        /// <summary>
        /// Dsipose COE resource implementation.
        /// </summary>
        /// <param name="isDisposing">If true, dispose the object.</param>
        protected override void Dispose(Boolean isDisposing)
        {
            if (_Disposed)
                return;
            // The flag is set before Close, so a second Dispose call does nothing even if the
            // first one threw.
            _Disposed = true;

            if (isDisposing)
            {
                Close();
            }
        }

        #endregion

        #region Coordinate System

        /// <summary>
        /// Reads COE coordinate system.
        /// </summary>
        /// <returns>Enumeration of <see cref="CoeNamedUcs"/>.</returns>
        private IEnumerable<CoeNamedUcs> ReadCoordinateSystems()
        {
            // The list always starts with the "_NONE_" entry at index 0, marked current. Later
            // steps clear index 0 when a saved default or an unsaved current system is found, so
            // that at least one entry stays current.
            var coordsys = new List<CoeNamedUcs>();
            if (_CoeReader == IntPtr.Zero)
                return coordsys;

            // Default and Current CS.
            var namedUcs = new CoeNamedUcs();
            namedUcs.Name = "_NONE_";
            namedUcs.Alias = "<None>";
            namedUcs.IsCurrent = true;
            namedUcs.Rotation = new Quaternion();
            namedUcs.Translation = Vector3D.ZeroVector;
            coordsys.Add(namedUcs);

            // A missing ModelSpace object is not an error. The caller then gets only the "_NONE_"
            // entry.
            var pObj = CoeUtils.CoerReadNamedObject(_CoeReader, "ModelSpace", 0);
            if (pObj == IntPtr.Zero)
                return coordsys;
            IntPtr pCoecObject;
            var succeeded = CoeUtils.CoepGetCoecObject(CoeUtils.CoeoGetNamedParam(pObj, "defCoordSys", 0), out pCoecObject);
            if (succeeded == 1 && pCoecObject != IntPtr.Zero)
            {
                Point3D origin;
                Quaternion rotation;
                CoepGetTRANS(pCoecObject, out origin, out rotation);
                // Only the origin is scaled by Scale. The import Rotation and Translation are not
                // applied to coordinate systems.
                origin *= _Scale;
                namedUcs = new CoeNamedUcs();
                namedUcs.Name = "_DEFAULT_";
                namedUcs.Alias = "<Default>";
                namedUcs.IsCurrent = true;
                namedUcs.Rotation = new Quaternion(rotation);
                namedUcs.Translation = (Vector3D)origin;
                // When the file defines a default system, that system takes over the current flag
                // from "_NONE_".
                coordsys[0].IsCurrent = false;
                coordsys.Add(namedUcs);
            }
            // ModelSpace is released on both paths, whether or not it held a default system.
            CoeUtils.CoeoUnRef(ref pObj);

            UInt32 pSize;
            succeeded = CoeUtils.CoerGetNamedObjectCount(_CoeReader, "CoordSysMgr", out pSize);
            if (succeeded == 1 && pSize > 0)
            {
                for (UInt32 ii = 0; ii < pSize; ++ii)
                {
                    pObj = CoeUtils.CoerReadNamedObject(_CoeReader, "CoordSysMgr", ii);
                    if (pObj == IntPtr.Zero)
                        continue;
                    UInt32 listSize;
                    IntPtr listObj;
                    // A manager without a readable coordSysList counts as an empty list rather
                    // than as an error.
                    succeeded = CoeUtils.CoepGetCoecObject(CoeUtils.CoeoGetNamedParam(pObj, "coordSysList", 0), out listObj);
                    if (succeeded == 1)
                        CoeUtils.CoeoGetParamCount(listObj, out listSize);
                    else
                        listSize = 0;
                    for (UInt32 jj = 0; jj < listSize; ++jj)
                    {
                        var pParam = CoeUtils.CoeoGetParam(listObj, jj);
                        // Each list parameter's own name becomes both the Name and the Alias of
                        // the system, so names in the file are kept as they stand.
                        var name = CoeUtils.CoepGetName(pParam);
                        succeeded = CoeUtils.CoepGetCoecObject(pParam, out pCoecObject);
                        if (succeeded != 1 || pCoecObject == IntPtr.Zero)
                            continue;

                        Point3D origin;
                        Quaternion rotation;
                        CoepGetTRANS(pCoecObject, out origin, out rotation);
                        origin *= _Scale;
                        namedUcs = new CoeNamedUcs();
                        namedUcs.Name = name;
                        namedUcs.Alias = name;
                        namedUcs.IsCurrent = false;
                        namedUcs.Rotation = new Quaternion(rotation);
                        namedUcs.Translation = (Vector3D)origin;
                        coordsys.Add(namedUcs);
                    }
                    // Each manager object is released before the next one is read.
                    CoeUtils.CoeoUnRef(ref pObj);
                }
            }
            // Check current CS.
            IntPtr pMSView = CoeUtils.CoerReadNamedObject(_CoeReader, "ModelSpaceView", 0);
            if (pMSView != IntPtr.Zero)
            {
                succeeded = CoeUtils.CoepGetCoecObject(CoeUtils.CoeoGetNamedParam(pMSView, "currCoordSys", 0), out pCoecObject);
                // If currCoordSys cannot be read, the comparison below uses the identity rotation
                // at the origin.
                Point3D origin = new Point3D();
                Quaternion rotation = new Quaternion();
                if (succeeded == 1 && pCoecObject != IntPtr.Zero)
                    CoepGetTRANS(pCoecObject, out origin, out rotation);
                // The origin is scaled here so it compares on the same terms as the stored
                // entries, which were scaled the same way.
                origin *= _Scale;

                Int32 match = -1;
                for (Int32 ii = 0; ii < coordsys.Count; ++ii)
                {
                    // This is an exact equality test on rotation and translation, with no
                    // tolerance. Every entry that matches is marked current, so duplicates in the
                    // file can leave several entries flagged.
                    if (rotation == coordsys[ii].Rotation && (Vector3D)origin == coordsys[ii].Translation)
                    {
                        coordsys[ii].IsCurrent = true;
                        match = ii;
                    }
                }
                // No stored system matches the view's current one, so it is added under a
                // synthetic name and made the only new current entry besides any earlier matches.
                if (match < 0)  // Add a unsaved CS.
                {
                    namedUcs = new CoeNamedUcs();
                    namedUcs.Name = "_UNSAVED CS_";
                    namedUcs.Alias = "<Unsaved CS>";
                    namedUcs.IsCurrent = true;
                    namedUcs.Rotation = new Quaternion(rotation);
                    namedUcs.Translation = (Vector3D)origin;
                    coordsys[0].IsCurrent = false;
                    coordsys.Add(namedUcs);
                }
                CoeUtils.CoeoUnRef(ref pMSView);
            }

            return coordsys;
        }

        #endregion

        #region Read and Processing

        /// <summary>
        /// Reads objects from the COE file.
        /// </summary>
        /// <returns>Enumeration of <see cref="CmGeometricObj"/>.</returns>
        private IEnumerable<CmGeometricObj> ReadEntities()
        {
            var entities = new List<CmGeometricObj>();
            if (_CoeReader == IntPtr.Zero)
                return entities;

            var pObj = CoeUtils.CoerReadNamedObject(_CoeReader, "Header", 0);
            if (pObj == IntPtr.Zero)
            {
                CoePrint.printf("Error reading header object.\n");
                return entities;
            }
            UInt32[] objectList;
            // The header either points to a root group by index through rootLocation, or carries
            // objectList itself. Both paths end in the same array of object IDs.
            var pRootParam = CoeUtils.CoeoGetNamedParam(pObj, "rootLocation", 0);
            if (pRootParam != IntPtr.Zero)
            {
                UInt32 idx;
                CoeUtils.CoepGetUint(pRootParam, out idx);
                var pRootGroup = CoeUtils.CoerReadObject(_CoeReader, idx);
                CoeUtils.CoepGetUintArray(CoeUtils.CoeoGetNamedParam(pRootGroup, "objectList", 0), out objectList);
                CoeUtils.CoeoUnRef(ref pRootGroup);
            }
            else
            {
                CoeUtils.CoepGetUintArray(CoeUtils.CoeoGetNamedParam(pObj, "objectList", 0), out objectList);
            }
            CoeUtils.CoeoUnRef(ref pObj);
            // An objectList that is missing or unreadable gives an empty result instead of an
            // error.
            if (objectList == null)
                return entities;
            return ProcessEntityList(objectList);
        }

        /// <summary>
        /// Processes a list of entity objects from the COE file.
        /// </summary>
        /// <param name="objectList">Sequence of entity objects.</param>
        /// <returns>Enumeration of <see cref="CmGeometricObj"/>.</returns>
        private IEnumerable<CmGeometricObj> ProcessEntityList(IEnumerable<UInt32> objectList)
        {
            // This method is an iterator, so nothing is read until the caller enumerates. Each
            // enumeration of Entities runs ReadEntities again and reads the file again from the
            // start. Because the yield sits inside the using block, each object's transaction
            // stays open until the consumer asks for the next element.
            foreach (var objectID in objectList)
            {
                // One transaction per object ID, so whatever ReadAndTrack tracks is released
                // before the next object is read, or when enumeration stops early.
                using (var trans = new CoeTransaction())
                {
                    var pObj = trans.ReadAndTrack(_CoeReader, objectID);
                    // A top-level object that cannot be read ends the whole enumeration with an
                    // exception. This is unlike objects that are unsupported or fail processing:
                    // those only log a message and are skipped.
                    if (pObj == IntPtr.Zero)
                    {
                        CoePrint.printf("Failed to read from COE file.\n");
                        CoePrint.printf("Have you called CoeUtils.CoeInit with proper key?\n");
                        CoePrint.printf("Otherwise the COE file may be corrupt.\n");
                        throw new Exception("Failed to read from COE file.");
                    }

                    var io = ProcessEntity(pObj, objectID);
                    if (io == null)
                        continue;

                    // A handler result can be a single geometric object, or a list of them from a
                    // geometric group. Both are flattened into one output stream. Any other
                    // non-null result type is dropped here.
                    if (io is CmGeometricObj)
                    {
                        var element = (CmGeometricObj)io;
                        yield return element;
                    }
                    if (io is IEnumerable<CmGeometricObj>)
                    {
                        foreach (var e in (IEnumerable<CmGeometricObj>)io)
                            yield return e;
                    }
                }
            }
        }

        /// <summary>
        /// Processes an entity object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <param name="objectID">Integer ID of the object being read.</param>
        /// <returns>An instance of <see cref="CmGeometricObj"/>.</returns>
        private Object ProcessEntity(IntPtr pObj, UInt32 objectID)
        {
            // The handler is looked up by the exact object type name. Names missing from
            // ReaderEntries are logged with their object ID and yield no geometry.
            var name = CoeUtils.CoeoGetName(pObj);
            if (!ReaderEntries.TryGetValue(name, out var reader))
            {
                CoePrint.printf("COE object [{0}] at position {1} not supported.", name, objectID);
                return null;
            }

            Object result;
            try
            {
                // Any exception from a handler or from cap handling is caught and logged, and the
                // object becomes null. One bad object therefore never stops the import of the
                // rest.
                result = reader(pObj);

                // Caps are read from the raw object after the handler has built the surface. This
                // is because cap kinds are stored as separate child objects, not as handler
                // parameters.
                if (result is CmCappableSurface)
                    HandleCaps(pObj, result as CmCappableSurface);
            }
            catch (Exception ex)
            {
                CoePrint.printf("Exception in CoeImport.ProcessEntity.\n{0}", ex);
                result = null;
            }

            if (result == null)
                CoePrint.printf("COE object [{0}] at position {1} failed in processing.", name, objectID);

            // The skip handlers return the type name as a string. This branch turns that marker
            // into "no output" without logging a processing failure.
            if (result is String)
                return null;   // Object being ignored by design

            // Appearance and annotations are attached before the transform is applied. Only
            // objects that derive from CmGeometricObj receive the import transform.
            if (result is CmGeometricObj)
            {
                ProcessAppearance((CmGeometricObj)result, pObj);
                ProcessAnnotations((CmGeometricObj)result, pObj);
                ((CmGeometricObj)result).TransformBy(_Transform);
            }
            return result;
        }

        /// <summary>
        /// Mapping association for object reading map.
        /// </summary>
        private void InitializeReaderMap()
        {
            // The map is cleared first, so calling this again rebuilds it instead of failing on
            // duplicate keys. Several type names share one handler, for example both spellings of
            // the point set name and both line names.
            ReaderEntries.Clear();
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
            ReaderEntries["GeometricGroup"] = ProcessGeometricGroup;
            ReaderEntries["Line3d"] = ProcessLine3d;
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

        #endregion

        #region Special Cases Processing

        /// <summary>
        /// A handler to process not supported object types.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>String of the object type name.</returns>
        private static Object ProcessNotSupported(IntPtr pObj)
        {
            var name = CoeUtils.CoeoGetName(pObj);
            CoePrint.printf("COE object [{0}] is not supported.\n", name);
            return name;
        }

        /// <summary>
        /// A handler to process designed skip types.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>String of the object type name.</returns>
        private static Object ProcessSkipObject(IntPtr pObj)
        {
            var name = CoeUtils.CoeoGetName(pObj);
            CoePrint.printf("COE object [{0}] skipped.\n", name);
            return name;
        }

        #endregion

        #region Element Geometry Appearance

        /// <summary>
        /// Processes appearance information associated with an entity object.
        /// </summary>
        /// <param name="element">Entity being processed.</param>
        /// <param name="pObj">Pointer to the info object.</param>
        private static void ProcessAppearance(CmGeometricObj element, IntPtr pObj)
        {
            var pCoecObject = IntPtr.Zero;
            var param = CoeUtils.CoepGetCoecObject(CoeUtils.CoeoGetNamedParam(pObj, "appearance", 0), out pCoecObject);
            if (param == 1)
            {
                // The colour is taken only when it has exactly three bytes.
                param = CoeUtils.CoepGetUcharArray(CoeUtils.CoeoGetNamedParam(pCoecObject, "diffuseColor", 0), out var colorArray);
                if (param == 1 && colorArray.Length == 3)
                {
                    element.Appearance.DiffusionColor = new RGBA(colorArray, 0);
                }
            }
        }

        #endregion

        private static Dictionary<String, Int32> suppressedKeys;
        private static String KEYSUPPRESS = "SKEY,CatalogItem";
        private static Boolean IsAnnotationKeySuppressed(String key)
        {
            // The lookup table is built on the first call from the comma and space separated list.
            // Key comparison ignores case.
            if (suppressedKeys == null)
            {
                suppressedKeys = new Dictionary<String, Int32>();
                foreach (var k in KEYSUPPRESS.Split(',', ' '))
                {
                    suppressedKeys[k] = 1;
                }
            }
            foreach (var entry in suppressedKeys)
            {
                if (String.Compare(entry.Key, key, true) == 0)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Processes annotation information associated with an entity object.
        /// </summary>
        /// <param name="element">Entity being processed.</param>
        /// <param name="pObj">Pointer to the info object.</param>
        private static void ProcessAnnotations(CmGeometricObj element, IntPtr pObj)
        {
            var pInfo = CoeUtils.CoeoGetNamedParam(pObj, "annotations", 0);
            if (pInfo == IntPtr.Zero)
                return;
            var pCoecObject = IntPtr.Zero;
            var param = CoeUtils.CoepGetCoecObject(pInfo, out pCoecObject);
            CoeUtils.CoeoGetParamCount(pCoecObject, out uint pSize);
            for (UInt32 ii = 0; ii < pSize; ++ii)
            {
                pInfo = CoeUtils.CoeoGetParam(pCoecObject, ii);
                var pInfoName = CoeUtils.CoepGetName(pInfo);
                CoeUtils.CoepGetCoecObject(pInfo, out var pAnnot);
                // Suppressed keys, such as catalogue references, are never copied to the element.
                if (IsAnnotationKeySuppressed(pInfoName))
                {
                    continue;
                }
                pInfo = CoeUtils.CoeoGetNamedParam(pAnnot, "value", 0);
                if (pInfo == IntPtr.Zero)
                    continue;
                // Type codes 1 to 9 are stored as integers, 10 and 11 as doubles, and 12 as a
                // string. Values of any other type are silently skipped.
                CoeUtils.CoepGetType(pInfo, out int tc);
                switch (tc)
                {
                    case CoeUtils.COE_BOOL:
                    case CoeUtils.COE_CHAR:
                    case CoeUtils.COE_UCHAR:
                    case CoeUtils.COE_SHORT:
                    case CoeUtils.COE_USHORT:
                    case CoeUtils.COE_INT:
                    case CoeUtils.COE_UINT:
                    case CoeUtils.COE_LONG:
                    case CoeUtils.COE_ULONG:
                        CoepGetINT(pInfo, out int ecode, 0);
                        element.AnnotSetValue(pInfoName, ecode);
                        break;

                    case CoeUtils.COE_FLOAT:
                    case CoeUtils.COE_DOUBLE:
                        CoepGetDBL(pInfo, out double dbl, 0.0);
                        element.AnnotSetValue(pInfoName, dbl);
                        break;

                    case CoeUtils.COE_STRING:
                        CoepGetSTR(pInfo, out var str, "");
                        element.AnnotSetValue(pInfoName, str);
                        break;
                }
            }
        }

        /// <summary>
        /// Fixes cap information associated with an entity built on the fly.
        /// </summary>
        /// <param name="pObj">Pointer to the cap object.</param>
        /// <param name="entity">Entity being processed.</param>
        private static void HandleCaps(IntPtr pObj, CmCappableSurface entity)
        {
            if (entity == null)
                return;
            for (Int32 ii = 0; ii < 2; ++ii)
            {
                // Index 0 and index 1 set Cap0 and Cap1 respectively. Cap type names that are not
                // recognised leave that end unchanged.
                var pCap = CoeUtils.CoeoGetNamedParam(pObj, CoeNames.gnamCap[ii], 0);
                if (pCap == IntPtr.Zero)
                {
                    continue;
                }
                CoeUtils.CoepGetCoecObject(pCap, out var pCapObj);
                if (pCapObj == IntPtr.Zero)
                    continue;
                var capType = CoeUtils.CoeoGetName(pCapObj);
                if (string.Compare(capType, "SemiEllipticCap") == 0)
                {
                    if (ii == 0) entity.Cap0 = CmCappableSurface.CapType.SemiElliptic;
                    else         entity.Cap1 = CmCappableSurface.CapType.SemiElliptic;
                }
                else if (string.Compare(capType, "FlatCap") == 0)
                {
                    if (ii == 0) entity.Cap0 = CmCappableSurface.CapType.Disc;
                    else         entity.Cap1 = CmCappableSurface.CapType.Disc;
                }
                else if (string.Compare(capType, "HemiSphericCap") == 0)
                {
                    if (ii == 0) entity.Cap0 = CmCappableSurface.CapType.Hemispheric;
                    else         entity.Cap1 = CmCappableSurface.CapType.Hemispheric;
                }
            }
        }

        #region Processing

        /// <summary>
        /// Processes a vertex object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmVertex"/> or null.</returns>
        private static Object ProcessVertex3d(IntPtr pObj)
        {
            // A Vertex3d whose only annotation is a Text or Note string counts as a text node and
            // is not imported.
            if (IsTextObject(pObj, out String textString))
            {
                CoePrint.printf("Text nodes will not be imported.");
                return null;
            }
            else
            {
                var param = CoeUtils.CoeoGetNamedParam(pObj, "position", 0);
                Point3D p;
                CoepGetPNT3(param, out p, null);
                return new CmVertex(p);
            }
        }

        /// <summary>
        /// Processes a line object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmLine3d"/>.</returns>
        private static Object ProcessLine3d(IntPtr pObj)
        {
            var param = CoeUtils.CoeoGetNamedParam(pObj, "startPoint", 0);
            Point3D p0;
            CoepGetPNT3(param, out p0, null);
            param = CoeUtils.CoeoGetNamedParam(pObj, "endPoint", 0);
            Point3D p1;
            CoepGetPNT3(param, out p1, null);
            return new CmLine3d(p0, p1);
        }

        /// <summary>
        /// Processes an arc object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmArc3d"/>.</returns>
        private static Object ProcessArc3d(IntPtr pObj)
        {
            Point3D center;
            Quaternion rotation;
            CoepGetTRANS(pObj, out center, out rotation);

            // Radius is mandatory parameter.
            var param = CoeUtils.CoeoGetNamedParam(pObj, "radius", 0);
            CoeUtils.CoepGetDouble(param, out var radius);
            param = CoeUtils.CoeoGetNamedParam(pObj, "endAngle", 0);
            // A missing endAngle gives a full circle.
            CoepGetDBL(param, out var endAngle, MathUtils.TwoPi);
            return new CmArc3d(center, rotation, radius, endAngle);
        }

        /// <summary>
        /// Processes an elliptic arc object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmEllipticArc3d"/>.</returns>
        private static Object ProcessEllipticArc3d(IntPtr pObj)
        {
            Point3D center;
            Quaternion rotation;
            CoepGetTRANS(pObj, out center, out rotation);

            // Radius is mandatory parameter.
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radiusX", 0), out var xRadius);
            // A missing radiusY defaults to radiusX, which gives a circular arc.
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "radiusY", 0), out var yRadius, xRadius);
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "startAngle", 0), out var startAngle, 0.0);
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "endAngle", 0), out var endAngle, MathUtils.TwoPi);
            // The sweep is normalised to be non-negative. For example, start 5.0 and end 1.0 give
            // -4.0, and adding 2π gives about 2.283.
            var sweepAngle = endAngle - startAngle;
            while (sweepAngle < 0.0)
                sweepAngle += MathUtils.TwoPi;
            return new CmEllipticArc3d(center, rotation, xRadius, yRadius, startAngle, sweepAngle);
        }

        /// <summary>
        /// Processes a polyline object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmPolyline3d"/> or null.</returns>
        private static Object ProcessPolyline3d(IntPtr pObj)
        {
            var param = CoeUtils.CoeoGetNamedParam(pObj, "vertices", 0);
            CoepGetPNTS3(param, out Point3D[] vertices);
            var vertexCount = vertices.Length;
            // Fewer than two vertices gives no geometry. Exactly two become a plain line instead
            // of a polyline.
            if (vertexCount < 2)
                return null;
            else if (vertexCount == 2)
                return new CmLine3d(vertices[0], vertices[1]);
            else
                return new CmPolyline3d(vertices);
        }

        /// <summary>
        /// Processes a planar polyline object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmPlanarPolyline"/>.</returns>
        private static Object ProcessPlanarPolyline3d(IntPtr pObj)
        {
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);

            // Vertex is mandatory parameter.
            CoepGetPNTS2(CoeUtils.CoeoGetNamedParam(pObj, "vertices", 0), out Point2D[] vertices);
            return new CmPlanarPolyline(vertices, origin, rotation);
        }

        /// <summary>
        /// Processes a planar polygon object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmPlanarPatch"/>.</returns>
        private static Object ProcessPlanarPatch(IntPtr pObj)
        {
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);

            // Vertex is mandatory parameter.
            CoepGetPNTS2(CoeUtils.CoeoGetNamedParam(pObj, "vertices", 0), out Point2D[] vertices);
            return new CmPlanarPatch(vertices, origin, rotation);
        }

        /// <summary>
        /// Processes a rectangular box object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmRectangularBox"/>.</returns>
        private static Object ProcessRectangularBox(IntPtr pObj)
        {
            Point3D pMin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out pMin, out rotation);

            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "width", 0), out var width);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height", 0), out var height);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "depth", 0), out var depth);
            // The pose places the box at its base. Lifting it by half the height along the rotated
            // Z axis gives the centre. For example, base (0,0,0), height 4 and identity rotation
            // give centre (0,0,2).
            var center = pMin + 0.5 * height * (rotation * Vector3D.ZAxis);
            // The size vector is ordered depth, width, height. This maps depth to X, width to Y
            // and height to Z of the box frame.
            return new CmRectangularBox(center, rotation, new Vector3D(depth, width, height));
        }

        /// <summary>
        /// Processes a planar polyline extrusion object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmPlanarPolylineExtrusion"/>.</returns>
        private static Object ProcessPlanarPolylineExtrusion(IntPtr pObj)
        {
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height", 0), out var height);
            CoepGetVEC3(CoeUtils.CoeoGetNamedParam(pObj, "direction", 0), out var direction, Vector3D.ZAxis);
            // The polygon outline is read with the patch handler, so the extrusion shares its pose
            // and vertex parsing. Height and direction are read from the same object.
            var planarPolyline = ProcessPlanarPatch(pObj) as CmPlanarPatch;
            if (planarPolyline == null)
                return null;
            return new CmPlanarPolylineExtrusion(planarPolyline, height, direction);
        }

        #region Steel Shapes Extrusion

        /// <summary>
        /// Processes a steel angle object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmSteelAngle"/>.</returns>
        private static Object ProcessSteelAngle(IntPtr pObj)
        {
            return ProcessSteelSection(pObj, "SteelAngle");
        }

        /// <summary>
        /// Processes a steel bar object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmSteelBar"/>.</returns>
        private static Object ProcessSteelBar(IntPtr pObj)
        {
            return ProcessSteelSection(pObj, "SteelBar");
        }

        /// <summary>
        /// Processes a steel channel object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmSteelChannel"/>.</returns>
        private static Object ProcessSteelChannel(IntPtr pObj)
        {
            return ProcessSteelSection(pObj, "SteelChannel");
        }

        /// <summary>
        /// Processes a steel rectangular tube object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmSteelRectangularTube"/>.</returns>
        private static Object ProcessSteelRectangularTube(IntPtr pObj)
        {
            return ProcessSteelSection(pObj, "SteelRectangularTube");
        }

        /// <summary>
        /// Processes a steel tee object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmSteelTee"/>.</returns>
        private static Object ProcessSteelTee(IntPtr pObj)
        {
            return ProcessSteelSection(pObj, "SteelTee");
        }

        /// <summary>
        /// Processes a steel wide flange object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmSteelWideFlange"/>.</returns>
        private static Object ProcessSteelWideFlange(IntPtr pObj)
        {
            return ProcessSteelSection(pObj, "SteelWideFlange");
        }

        /// <summary>
        /// Processes a steel section object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmStdShapeExtrusion"/>.</returns>
        private static Object ProcessSteelSection(IntPtr pObj)
        {
            // StdShapeExtrusion carries its own sectionType string. The typed steel handlers above
            // pass a fixed type name instead.
            CoeUtils.CoepGetString(CoeUtils.CoeoGetNamedParam(pObj, "sectionType", 0), out var sectionType);
            return ProcessSteelSection(pObj, sectionType);
        }

        /// <summary>
        /// Processes a steel section object read from a COE file with the section type.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <param name="sectionType">The specified steel shape type.</param>
        /// <returns>An instance of <see cref="CmStdShapeExtrusion"/>.</returns>
        private static Object ProcessSteelSection(IntPtr pObj, String sectionType)
        {
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);
            Double depth, width, length;
            Double flangeThickness = 0.0;
            Double webThickness = 0.0;

            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "depth", 0), out depth);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "width", 0), out width);
            var SteelShape = CmStdShapeExtrusion.SteelShapeFromName(sectionType);
            // Rectangular sections read no flange or web thickness, and both stay 0.
            if (SteelShape != CmStdShapeExtrusion.SteelShape.Rectangular)
            {
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "flangeThickness", 0), out flangeThickness);
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "webThickness", 0), out webThickness);
            }
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "length", 0), out length);
            return new CmStdShapeExtrusion(origin, rotation, sectionType, length, depth, width, flangeThickness, webThickness);
        }

        #endregion

        #region Steel Shapes Planar

        /// <summary>
        /// Processes a steel shape object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmStdShape"/>.</returns>
        private static Object ProcessSteelShape(IntPtr pObj)
        {
            CoeUtils.CoepGetString(CoeUtils.CoeoGetNamedParam(pObj, "sectionType", 0), out var sectionType);
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);
            Double depth, width;
            Double flangeThickness = 0.0;
            Double webThickness = 0.0;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "depth", 0), out depth);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "width", 0), out width);
            var shapeType = CmStdShapeExtrusion.SteelShapeFromName(sectionType);
            if (shapeType != CmStdShapeExtrusion.SteelShape.Rectangular)
            {
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "flangeThickness", 0), out flangeThickness);
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "webThickness", 0), out webThickness);
            }
            return new CmPlanarPolyline(origin, rotation, sectionType, depth, width, flangeThickness, webThickness);
        }

        #endregion

        /// <summary>
        /// Processes a cylinder object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmCylinder"/>.</returns>
        private static Object ProcessCylinder(IntPtr pObj)
        {
            Point3D center;
            Quaternion rotation;
            CoepGetTRANS(pObj, out center, out rotation);

            // Radius is mandatory parameter.
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius", 0), out var radius);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height", 0), out var height);
            // The cylinder axis is the pose Z axis. For example, centre (0,0,0), height 3 and
            // identity rotation put the apex at (0,0,3).
            var apex = center + height * (rotation * Vector3D.ZAxis);
            return new CmCylinder(center, apex, radius);
        }

        /// <summary>
        /// Processes a cone object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmCone"/>.</returns>
        private static Object ProcessCone(IntPtr pObj)
        {
            Point3D center;
            Quaternion rotation;
            CoepGetTRANS(pObj, out center, out rotation);

            // Radius is mandatory parameter.
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius0", 0), out var radius0);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius1", 0), out var radius1);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height", 0), out var height);
            var apex = center + height * (rotation * Vector3D.ZAxis);
            return new CmCone(center, apex, radius0, radius1);
        }

        /// <summary>
        /// Processes a reducer object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmReducer"/>.</returns>
        private static Object ProcessReducer(IntPtr pObj)
        {
            Point3D center;
            Quaternion rotation;
            CoepGetTRANS(pObj, out center, out rotation);

            // Radius is mandatory parameter.
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius0", 0), out var radius0);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius1", 0), out var radius1);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height", 0), out var height);
            // The direction is in the local frame and is rotated with the pose. A direction with
            // zero Z gives no reducer.
            CoepGetVEC3(CoeUtils.CoeoGetNamedParam(pObj, "direction", 0), out var direction, Vector3D.ZAxis);
            if (direction.Z == 0)
                return null;
            var apex = center + height * (rotation * direction);
            var normal = rotation * Vector3D.ZAxis;
            return new CmReducer(center, apex, normal, radius0, radius1);
        }

        /// <summary>
        /// Processes a sphere object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmSphere"/>.</returns>
        private static Object ProcessSphere(IntPtr pObj)
        {
            Point3D center;
            Quaternion rotation;
            CoepGetTRANS(pObj, out center, out rotation);

            // Radius is mandatory parameter.
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius", 0), out var radius);
            return new CmSphere(center, radius);
        }

        /// <summary>
        /// Processes a torus object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmTorus"/>.</returns>
        private static Object ProcessTorus(IntPtr pObj)
        {
            Point3D center;
            Quaternion rotation;
            CoepGetTRANS(pObj, out center, out rotation);

            // Radius is mandatory parameter.
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "majorRadius", 0), out var majorRadius);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "minorRadius", 0), out var minorRadius);
            // The minor radius is kept below the major one. For example, minor 10 with major 8
            // becomes 7.92.
            if (minorRadius >= majorRadius)
                minorRadius = 0.99 * majorRadius;
            // A missing miterCount defaults to 0.
            CoepGetINT(CoeUtils.CoeoGetNamedParam(pObj, "miterCount", 0), out var miterCount, 0);
            return new CmTorus(center, rotation, minorRadius, majorRadius, miterCount);
        }

        /// <summary>
        /// Processes an elbow object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmElbow"/>.</returns>
        private static Object ProcessElbow(IntPtr pObj)
        {
            Point3D center;
            Quaternion rotation;
            CoepGetTRANS(pObj, out center, out rotation);

            // Radius is mandatory parameter.
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "majorRadius", 0), out var majorRadius);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "minorRadius", 0), out var minorRadius);
            if (minorRadius >= majorRadius)
                minorRadius = 0.99 * majorRadius;
            // The elbow's end angle defaults to a quarter turn. Negative angles are wrapped into
            // the positive range by adding 2π.
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "endAngle", 0), out var endAngle, MathUtils.Pi / 2);
            while (endAngle < 0)
                endAngle += MathUtils.TwoPi;
            CoepGetINT(CoeUtils.CoeoGetNamedParam(pObj, "miterCount", 0), out var miterCount, 0);
            if (miterCount < -1) miterCount = -miterCount;
            // Miter counts above 63 are reset to 0.
            if (miterCount > 63) miterCount = 0;
            return new CmElbow(center, rotation, minorRadius, majorRadius, endAngle, miterCount);
        }

        /// <summary>
        /// Processes a reducing elbow object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmReducingElbow"/>.</returns>
        private static Object ProcessReducingElbow(IntPtr pObj)
        {
            Point3D center;
            Quaternion rotation;
            CoepGetTRANS(pObj, out center, out rotation);

            // Radius is mandatory parameter.
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "majorRadius", 0), out var majorRadius);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "minorRadius", 0), out var minorRadius0);
            // A missing minorRadius1 makes both ends the same size. The clamp below then applies
            // to each end separately.
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "minorRadius1", 0), out var minorRadius1, minorRadius0);
            if (minorRadius0 >= majorRadius)
                minorRadius0 = 0.99 * majorRadius;
            if (minorRadius1 >= majorRadius)
                minorRadius1 = 0.99 * majorRadius;
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "endAngle", 0), out var endAngle, MathUtils.Pi / 2);
            while (endAngle < 0)
                endAngle += MathUtils.TwoPi;
            CoepGetINT(CoeUtils.CoeoGetNamedParam(pObj, "miterCount", 0), out var miterCount, 0);
            if (miterCount < -1) miterCount = -miterCount;
            if (miterCount > 63) miterCount = 0;
            return new CmReducingElbow(center, rotation, minorRadius0, minorRadius1, majorRadius, endAngle, miterCount);
        }

        /// <summary>
        /// Processes a valve object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmValve"/>.</returns>
        private static Object ProcessValve(IntPtr pObj)
        {
            Point3D center;
            Quaternion rotation;
            CoepGetTRANS(pObj, out center, out rotation);

            // Radius is mandatory parameter.
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "coneRadius", 0), out var coneRadius);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "valveLength", 0), out var valveLength);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "stemLength", 0), out var stemLength);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "handwheelRadius", 0), out var handwheelRadius);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "handwheelOffset", 0), out var handwheelOffset);

            Double stemRadius, handwheelThickness;
            var pCycloneParam = CoeUtils.CoeoGetNamedParam(pObj, "cycloneParam", 0);
            if (pCycloneParam != IntPtr.Zero)
            {// User overwrites the default value.
                CoeUtils.CoepGetCoecObject(pCycloneParam, out var pParam);
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pParam, "stemThickness", 0), out stemRadius);
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pParam, "handwheelThickness", 0), out handwheelThickness);
            }
            else
            {// Use the default value.
                stemRadius = coneRadius / 10.0;
                handwheelThickness = coneRadius / 10.0;
            }
            // The valve body is centred on the pose: the base and apex lie half the valve length
            // either side along local Z. The stem offset runs along local Y.
            var apex = center + 0.5 * valveLength * (rotation * Vector3D.ZAxis);
            var baseCenter = center - 0.5 * valveLength * (rotation * Vector3D.ZAxis);
            var offsetCenter = center + stemLength * (rotation * Vector3D.YAxis);
            return new CmValve(baseCenter, apex, offsetCenter, coneRadius, stemLength, handwheelRadius, handwheelOffset, stemRadius, handwheelThickness);
        }

        /// <summary>
        /// Processes a flange object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmPipeFlange"/>.</returns>
        private static Object ProcessPipeFlange(IntPtr pObj)
        {
            Point3D center;
            Quaternion rotation;
            CoepGetTRANS(pObj, out center, out rotation);

            CoepGetINT(CoeUtils.CoeoGetNamedParam(pObj, "type", 0), out var type, 0);
            // A negative type gives no geometry. Type 0 is a plain pipe, type 1 a flange with pipe
            // and flange sizes merged, and any larger type a pipe with a flange.
            if (type < 0)
                return null;

            Double pipeRadius, pipeHeight;
            Double flangeRadius, flangeHeight;
            if (type == 0)
            {// Normal pipe.
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius", 0), out pipeRadius);
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height", 0), out pipeHeight);
                flangeRadius = pipeRadius;
                flangeHeight = pipeHeight;
            }
            else if (type == 1)
            {// Flange.
                CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "radius", 0), out pipeRadius, 0.0);
                CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "height", 0), out pipeHeight, 0.0);
                CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "flangeradius", 0), out flangeRadius, 0.0);
                CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "flangeheight", 0), out flangeHeight, 0.0);
                // For type 1, pipe and flange take the larger of each pair. For example, radii 2
                // and 3 both become 3.
                pipeRadius = flangeRadius = Math.Max(pipeRadius, flangeRadius);
                pipeHeight = flangeHeight = Math.Max(pipeHeight, flangeHeight);
            }
            else
            {// Pipe with isotropic Tee.
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius", 0), out pipeRadius);
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height", 0), out pipeHeight);
                CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "flangeradius", 0), out flangeRadius, pipeRadius);
                CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "flangeheight", 0), out flangeHeight, pipeHeight);
                // A missing pipe radius becomes three quarters of the flange radius. A pipe height
                // that is missing or equal to the flange height becomes 1.001 times the flange
                // height, so the flange is always strictly shorter.
                if (pipeRadius == 0.0)
                    pipeRadius = flangeRadius * 0.75;
                if (pipeHeight == 0.0 || pipeHeight == flangeHeight)
                    pipeHeight = flangeHeight * 1.001;
                // Flanges taller than their pipe, or narrower than it, give no geometry.
                if (flangeHeight > pipeHeight)  // Criteria used by the product.
                    return null;
                if (flangeRadius < pipeRadius)
                    return null;
            }

            var apex = center + pipeHeight * (rotation * Vector3D.ZAxis);
            return new CmFlange(center, apex, pipeRadius, flangeRadius, flangeHeight);
        }

        /// <summary>
        /// Processes a isotropic Tee object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmTee"/>.</returns>
        private static Object ProcessPipeTee(IntPtr pObj)
        {
            Point3D center;
            Quaternion rotation;
            CoepGetTRANS(pObj, out center, out rotation);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius", 0), out var pipeRadius);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height", 0), out var pipeHeight);
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "branchradius", 0), out var tRadius, pipeRadius);
            // A missing branch radius equals the run radius. A missing branch height equals the
            // run radius plus the branch radius.
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "branchheight", 0), out var tHeight, pipeRadius + tRadius);
            // The 1.001 factor allows a small tolerance. For example, with run radius 10 a branch
            // radius of up to 10.01 is accepted. The branch must also fit within half the run
            // height and reach at least the run radius.
            if (tRadius > pipeRadius * 1.001)
                return null;
            if (tRadius > pipeHeight * 1.001 / 2)
                return null;
            if (tHeight < pipeRadius / 1.001)
                return null;
            return new CmTee(center, rotation, pipeRadius, tRadius, pipeHeight, tHeight);
        }

        /// <summary>
        /// Processes a geometric group object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmGeometricGroup"/>.</returns>
        private Object ProcessGeometricGroup(IntPtr pObj)
        {
            // Returns a plain list rather than a group object. The caller flattens it into the
            // surrounding entity stream, so group structure is not kept.
            var entities = new List<CmGeometricObj>(32);
            ReadGeometricGroup(pObj, entities);
            return entities;
        }

        /// <summary>
        /// A handler to process read geometric group into the output result.
        /// </summary>
        /// <param name="pGroup">The pointer of the geometric group.</param>
        /// <param name="entities">The collection of geometric entities in current group.</param>
        private void ReadGeometricGroup(IntPtr pGroup, ICollection<CmGeometricObj> entities)
        {
            // Group members are read through ProcessEntity, the same path as top-level objects.
            // Nested groups therefore recurse, and each member gets its own appearance,
            // annotations and transform. The list returned for the group is not a CmGeometricObj,
            // so ProcessEntity does not transform the members a second time.
            CoeUtils.CoepGetUintArray(CoeUtils.CoeoGetNamedParam(pGroup, "objectList", 0), out var objectIDList);
            if (objectIDList == null || objectIDList.Length == 0)
                return;
            foreach (var objectID in objectIDList)
            {
                using (var trans = new CoeTransaction())
                {
                    // Unlike the top-level loop, a member that fails to read is not treated as
                    // fatal here. Its zero pointer goes on to ProcessEntity.
                    var pObj = trans.ReadAndTrack(_CoeReader, objectID);
                    var output = ProcessEntity(pObj, objectID);
                    if (output == null)
                    {
                        continue;
                    }
                    if (output is CmGeometricObj)
                    {
                        var element = (CmGeometricObj)output;
                        entities.Add(element);
                    }
                    if (output is IEnumerable<CmGeometricObj>)
                    {
                        foreach (var e in (IEnumerable<CmGeometricObj>)output)
                            entities.Add(e);
                    }
                }
            }
        }

        /// <summary>
        /// Processes a exclusion volume object extruded from minWorkingRange.
        /// </summary>
        /// <param name="pObj">The pointer to the building block.</param>
        /// <returns></returns>
        private static Object ProcessExclusionVolume(IntPtr pObj)
        {
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);
            CoepGetVEC3(CoeUtils.CoeoGetNamedParam(pObj, "thickness", 0), out var thickness, null);
            // A zero-size exclusion volume gives no geometry.
            if (thickness.IsZeroLength)
                return null;
            return new CmRectangularBox(origin, rotation, thickness);
        }

        /// <summary>
        /// Verifies mapping range for later intensity mapping.
        /// </summary>
        /// <param name="minIntensity">Value of minIntensity.</param>
        /// <param name="maxIntensity">Value of maxIntensity.</param>
        /// <param name="intensityList">List of vertex intensities read from COE file.</param>
        /// <param name="setSize">Size of the vertex list.</param>
        /// <param name="minMappedValue">Value of minMappedValue.</param>
        /// <param name="maxMappedValue">Value of maxMappedValue.</param>
        /// <remarks>
        /// Luminance value: 0~65535, mapped to -32768~32767.
        /// </remarks>
        private static unsafe void VerifyIntensityMappingRange(Double minIntensity, Double maxIntensity, Int16[] intensityList, Int32 setSize,
            ref Double minMappedValue, ref Double maxMappedValue)
        {
            // The mapping range is only derived when the file gives none, meaning maxMappedValue
            // is effectively zero. An explicit range in the file is kept unchanged.
            if (maxMappedValue < 1e-06)
            {
                // Preference order: the explicit min and max intensity, then the range actually
                // present in the intensity list, then the full range 0 to 1.
                if (maxIntensity > 1e-06)
                {
                    minMappedValue = minIntensity;
                    maxMappedValue = maxIntensity;
                }
                else if (intensityList != null && intensityList.Length > 0)
                {
                    Int16 maxListVal = Int16.MinValue;
                    Int16 minListVal = Int16.MaxValue;
                    fixed (Int16* pIL = intensityList)
                    {
                        // The loop walks setSize entries. The caller passes the vertex count
                        // derived from the vertex array, which the mesh handler has already
                        // checked against the intensity list length.
                        for (var pIntensity = pIL; pIntensity < pIL + setSize; ++pIntensity)
                        {
                            if (minListVal > *pIntensity)
                                minListVal = *pIntensity;
                            if (maxListVal < *pIntensity)
                                maxListVal = *pIntensity;
                        }
                    }

                    // Stored intensities are signed 16-bit and are shifted into 0..1. For example,
                    // -32768 maps to 0/65535 = 0, and 32767 maps to 65535/65535 = 1.
                    minMappedValue = (Double)(32768 + minListVal) / 65535;
                    maxMappedValue = (Double)(32768 + maxListVal) / 65535;
                }
                else
                {
                    minMappedValue = 0.0;
                    maxMappedValue = 1.0;
                }
            }
        }

        /// <summary>
        /// Converts HSV to RGB color space.
        /// </summary>
        /// <param name="h">Hue.</param>
        /// <param name="s">Saturation.</param>
        /// <param name="v">Value.</param>
        /// <returns>RGBA color.</returns>
        /// <remarks>
        /// Reference: http://www.easyrgb.com/index.php?X=MATH&H=21#text21
        /// </remarks>
        private static RGBA ConvertHsvToRgb(Double h, Double s, Double v)
        {
            Double R, G, B;

            if (s == 0.0)
            {                                                   //HSV color is achromatic
                R = G = B = v;
            }
            else
            {
                if (h < 0.0)
                    h = 0.0;
                if (h >= 1.0)                                  //h must be < 1
                    h = 0.0;                                    //if h == 1, then h = 0

                // The hue is split into six sectors. For example, h = 0.5 becomes 3.0, so I = 3
                // and f = 0, which gives R = p, G = q = v, B = v: cyan at full saturation.
                h *= 6.0;
                var I = (Int32)h;                              //Integer part of h (0, 1, 2, 3, 4 or 5)
                var f = h - I;                                 //Fractional part of h
                var p = v * (1.0 - s);
                var q = v * (1.0 - (s * f));
                var t = v * (1.0 - (s * (1.0 - f)));
                switch (I)
                {
                    case 0:
                        R = v;
                        G = t;
                        B = p;
                        break;
                    case 1:
                        R = q;
                        G = v;
                        B = p;
                        break;
                    case 2:
                        R = p;
                        G = v;
                        B = t;
                        break;
                    case 3:
                        R = p;
                        G = q;
                        B = v;
                        break;
                    case 4:
                        R = t;
                        G = p;
                        B = v;
                        break;
                    case 5:
                        R = v;
                        G = p;
                        B = q;
                        break;
                    default:
                        R = G = B = 0.0;
                        break;
                }
            }
            // Channels are truncated, not rounded, so 0.999 * 255 gives 254.
            return new RGBA((Int32)(R * 255), (Int32)(G * 255), (Int32)(B * 255));
        }

        /// <summary>
        /// Converts intensity to RGB color space.
        /// </summary>
        /// <param name="intensity">Intensity mapped from [-32768, 32767] to [0, 1].</param>
        /// <param name="minIts">Mapped minimum intensity range from COE.</param>
        /// <param name="maxIts">Mapped maximum intensity range from COE.</param>
        /// <returns>RGBA color value.</returns>
        /// <remarks>
        /// Implemented according to scanner emulator spec.
        /// </remarks>
        private static RGBA ConvertIntensityToRgb(Double intensity, Double minIts, Double maxIts)
        {
            Double scaleIts;
            // A zero-width range avoids division by zero. The intensity is then only offset, not
            // normalised.
            if (maxIts == minIts)
                scaleIts = intensity - minIts;
            else
                scaleIts = (intensity - minIts) / (maxIts - minIts);
            // A scaled intensity of 0 gives hue 0 (red) and 1 gives hue 0.667 (blue), so low to
            // high runs from red toward blue. For example, scaleIts 0.5 gives h ≈ 0.33, which is
            // green.
            var h = 0.667 * scaleIts;
            return ConvertHsvToRgb(h, 1.0, 1.0);
        }

        /// <summary>
        /// Processes a mesh object read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmTriangularMesh"/>.</returns>
        private static Object ProcessTriMesh(IntPtr pObj)
        {
            Int32 ecode;
            Int32 vertexCount, faceCount, intensityMapType, intensityMapMask;
            Single[] vertexList, vertexNormalList;
            Int16[] intensityList;
            Byte[] colorList;
            Int32[] triStripList, faceSizeList;
            Double minIntensity, maxIntensity, minMappedValue, maxMappedValue;

            CoepGetINT(CoeUtils.CoeoGetNamedParam(pObj, "vertexCount", 0), out vertexCount, 0);
            CoepGetINT(CoeUtils.CoeoGetNamedParam(pObj, "faceCount", 0), out faceCount, 0);
            // A mesh needs at least three vertices and one face. Anything smaller is rejected
            // before any arrays are read.
            if (vertexCount < 3 || faceCount < 1)
                return 1;
            ecode = CoeUtils.CoepGetFloatArray(CoeUtils.CoeoGetNamedParam(pObj, "vertices", 0), out vertexList);
            if (ecode != 1)
                return 1;
            // The vertex array length wins over the stored vertexCount. Every later size check
            // compares against this corrected count.
            var vertexSize = vertexList.Length / 3;
            if (vertexCount != vertexSize)
                vertexCount = vertexSize;

            ecode = CoeUtils.CoepGetFloatArray(CoeUtils.CoeoGetNamedParam(pObj, "normals", 0), out vertexNormalList);
            // Normals, intensities and colours are optional. When present, each must supply
            // exactly one entry per vertex or the whole mesh is rejected.
            var normalSize = ecode == 0 ? 0 : vertexNormalList.Length / 3;
            if (normalSize > 0 && normalSize != vertexCount)
                return 1;

            ecode = CoeUtils.CoepGetShortArray(CoeUtils.CoeoGetNamedParam(pObj, "intensities", 0), out intensityList);
            var intensitySize = ecode == 0 ? 0 : intensityList.Length;
            if (intensitySize > 0 && intensitySize != vertexCount)
                return 1;

            ecode = CoeUtils.CoepGetUcharArray(CoeUtils.CoeoGetNamedParam(pObj, "colors", 0), out colorList);
            var colorSize = ecode == 0 ? 0 : colorList.Length / 3;
            if (colorSize > 0 && colorSize != vertexCount)
                return 1;

            CoeUtils.CoepGetIntArray(CoeUtils.CoeoGetNamedParam(pObj, "triStripIndices", 0), out triStripList);
            var triStripSize = ecode == 0 ? 0 : triStripList.Length;

            ecode = CoeUtils.CoepGetIntArray(CoeUtils.CoeoGetNamedParam(pObj, "triStripLens", 0), out faceSizeList);

            CoepGetINT(CoeUtils.CoeoGetNamedParam(pObj, "intensityMapType", 0), out intensityMapType, 1);
            CoepGetINT(CoeUtils.CoeoGetNamedParam(pObj, "intensityMapMask", 0), out intensityMapMask, 2);
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "minIntensity", 0), out minIntensity, 0.0);
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "maxIntensity", 0), out maxIntensity, 0.0);
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "minMappedValue", 0), out minMappedValue, 0.0);
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "maxMappedValue", 0), out maxMappedValue, 0.0);
            VerifyIntensityMappingRange(minIntensity, maxIntensity, intensityList, vertexSize, ref minMappedValue, ref maxMappedValue);

            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);

            // Transform the geometric object to target CS including normals.
            var vList = new Point3DFloat[vertexCount];
            for (Int32 ii = 0; ii < vertexCount; ++ii)
            {
                var index = ii * 3;
                vList[ii] = (Point3DFloat)(rotation * new Point3D(vertexList[index], vertexList[index + 1], vertexList[index + 2]));
            }

            // Format intensity data into color.
            RGBA[] cList = null;
            // Intensities take priority over explicit colours when a mesh carries both.
            if (intensitySize > 0)
            {
                cList = new RGBA[vertexCount];
                for (Int32 ii = 0; ii < vertexCount; ++ii)
                {
                    // This is the same signed-to-unit mapping as in VerifyIntensityMappingRange,
                    // so the value and the range are on one scale.
                    var mapIntensity = (Double)(32768 + intensityList[ii]) / 65535;
                    cList[ii] = ConvertIntensityToRgb(mapIntensity, minMappedValue, maxMappedValue);
                }
            }
            else if (colorSize > 0)
            {
                cList = new RGBA[vertexCount];
                for (Int32 ii = 0; ii < vertexCount; ++ii)
                {
                    var index = ii * 3;
                    cList[ii] = new RGBA(colorList[index], colorList[index + 1], colorList[index + 2]);
                }
            }

            Vector3DFloat[] nList = null;
            if (normalSize > 0)
            {
                nList = new Vector3DFloat[vertexCount];
                for (Int32 ii = 0; ii < vertexCount; ++ii)
                {
                    var index = ii * 3;
                    nList[ii] = (Vector3DFloat)(rotation * new Vector3D((Double)vertexNormalList[index], (Double)vertexNormalList[index + 1], (Double)vertexNormalList[index + 2]));
                }
            }

            return new CmTriangularMesh(origin, vList, cList, nList, triStripList, faceSizeList);
        }

        /// <summary>
        /// Processes a array of 3D point objects read from a COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <returns>An instance of <see cref="CmGeometricObj"/>.</returns>
        private static Object ProcessPointSet(IntPtr pObj)
        {
            return null;
        }

        #endregion

        #region Get Utilities

        /// <summary>
        /// Gets the origin and rotation title in top level object from the COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <param name="origin">Origin of the geometry.</param>
        /// <param name="rotation">Rotation of the geometry.</param>
        private static Int32 CoepGetTRANS(IntPtr pObj, out Point3D origin, out Quaternion rotation)
        {
            // A pose child object, if present, replaces pObj for the lookups below. Otherwise
            // rotation and translation are read straight from the object.
            var pParam = CoeUtils.CoeoGetNamedParam(pObj, "pose", 0);
            if (pParam != IntPtr.Zero)
            {
                CoeUtils.CoepGetCoecObject(pParam, out pObj);
            }
            // Missing rotation or translation fall back to identity and origin. The method always
            // returns 1, so callers cannot tell a missing pose from a real one.
            origin = Point3D.Origin;
            rotation = new Quaternion();

            pParam = CoeUtils.CoeoGetNamedParam(pObj, "rotation", 0);
            if (pParam != IntPtr.Zero)
            {
                var rc = CoeUtils.CoepGetDoubleArray(pParam, out var tempRotation);
                if (rc == 1)
                    rotation = new Quaternion(new Vector3D(tempRotation[0], tempRotation[1], tempRotation[2]), tempRotation[3]);
            }
            pParam = CoeUtils.CoeoGetNamedParam(pObj, "translation", 0);
            if (pParam != IntPtr.Zero)
                CoepGetPNT3(pParam, out origin, null);
            return 1;
        }

        /// <summary>
        /// Gets the name string of an object or a parameter from the COE file.
        /// </summary>
        /// <param name="pObj">Pointer to the object read.</param>
        /// <param name="pVal">Value of the parameter read.</param>
        /// <param name="defValue">Default name in case the parameter is missing.</param>
        /// <returns>Integer zero or one.</returns>
        /// <remarks>
        /// The name is specified in either object.name, object.Name or 
        /// object.annotations.Name parameters.
        /// The annotations.Name is parsed if necessary.
        /// </remarks>
        private static Int32 CoeoGetPNAME(IntPtr pObj, out String pVal, String defValue)
        {
            // The lowercase name is tried before Name. If neither gives a string, the name falls
            // back to the annotation called Name, or else the first annotation.
            var pParam = CoeUtils.CoeoGetNamedParam(pObj, "name", 0);
            if (pParam == IntPtr.Zero)
                   pParam = CoeUtils.CoeoGetNamedParam(pObj, "Name", 0);
            var ecode = CoepGetSTR(pParam, out pVal, defValue);
            if (ecode == 0)
            {
                IntPtr pParamSetObj;
                pParam = CoeUtils.CoeoGetNamedParam(pObj, "annotations", 0);
                if (pParam == IntPtr.Zero)
                    return ecode;
                CoeUtils.CoepGetCoecObject(pParam, out pParamSetObj);
                CoeUtils.CoeoGetParamCount(pParamSetObj, out var pSize);
                if (pSize == 0)
                    return ecode;
                pParam = CoeUtils.CoeoGetNamedParam(pParamSetObj, "Name", 0);
                if (pParam == IntPtr.Zero)
                    pParam = CoeUtils.CoeoGetParam(pParamSetObj, 0);
                if (pParam == IntPtr.Zero)
                    return ecode;
                CoeUtils.CoepGetCoecObject(pParam, out var pAnnotObj);
                ecode = CoepGetSTR(CoeUtils.CoeoGetNamedParam(pAnnotObj, "value", 0), out pVal, defValue);
            }
            return ecode;
        }

        /// <summary>
        /// Gets the integer value of a parameter from the COE file.
        /// </summary>
        /// <param name="pParam">Pointer to the object read.</param>
        /// <param name="pVal">Value of the parameter read.</param>
        /// <param name="defValue">Default value in case the parameter is missing.</param>
        /// <returns>Integer zero or one.</returns>
        /// <remarks>
        /// The value type could be Boolean, Char, Short, Int or Long, signed or unsigned.
        /// The parsed value will be converted to Int32.
        /// </remarks>
        private static Int32 CoepGetINT(IntPtr pParam, out Int32 pVal, Int32 defValue)
        {
            // A missing parameter gives the default and still reports success. An incompatible
            // type reports failure and yields 0, not the default.
            if (pParam == IntPtr.Zero)
            {
                pVal = defValue;
                return 1;
            }
            Int32 ecode;
            CoeUtils.CoepGetType(pParam, out var tc);
            switch (tc)
            {
                case CoeUtils.COE_BOOL:
                    ecode = CoeUtils.CoepGetBool(pParam, out var pBool);
                    pVal = pBool;
                    break;

                case CoeUtils.COE_CHAR:
                    ecode = CoeUtils.CoepGetChar(pParam, out var pChar);
                    pVal = pChar;
                    break;

                case CoeUtils.COE_UCHAR:
                    ecode = CoeUtils.CoepGetUchar(pParam, out var pUchar);
                    pVal = pUchar;
                    break;

                case CoeUtils.COE_SHORT:
                    ecode = CoeUtils.CoepGetShort(pParam, out var pShort);
                    pVal = pShort;
                    break;

                case CoeUtils.COE_USHORT:
                    ecode = CoeUtils.CoepGetUshort(pParam, out var pUshort);
                    pVal = pUshort;
                    break;

                case CoeUtils.COE_INT:
                    ecode = CoeUtils.CoepGetInt(pParam, out var pInt);
                    pVal = pInt;
                    break;

                case CoeUtils.COE_UINT:
                    ecode = CoeUtils.CoepGetUint(pParam, out var pUint);
                    // Unsigned and 64-bit values are converted with a plain cast, so values
                    // outside the Int32 range wrap instead of being clamped.
                    pVal = (Int32)pUint;
                    break;

                case CoeUtils.COE_LONG:
                    ecode = CoeUtils.CoepGetLong(pParam, out var pLong);
                    pVal = pLong;
                    break;

                case CoeUtils.COE_ULONG:
                    ecode = CoeUtils.CoepGetUlong(pParam, out var pUlong);
                    pVal = (Int32)pUlong;
                    break;

                default:
                    CoePrint.printf("INT-Incompatible type {0} in reading parameter {1}\n", tc, CoeUtils.CoepGetName(pParam));
                    pVal = 0;
                    ecode = 0;
                    break;
            }
            return ecode;
        }

        /// <summary>
        /// Gets the double value of a parameter from the COE file.
        /// </summary>
        /// <param name="pParam">Pointer to the object read.</param>
        /// <param name="pVal">Value of the parameter read.</param>
        /// <param name="defValue">Default value in case the parameter is missing.</param>
        /// <returns>Integer zero or one.</returns>
        /// <remarks>
        /// The value type could be Float or Double.
        /// </remarks>
        private static Int32 CoepGetDBL(IntPtr pParam, out Double pVal, Double defValue)
        {
            // A missing parameter and an incompatible type both yield the default. Only the
            // incompatible type reports failure.
            if (pParam == IntPtr.Zero)
            {
                pVal = defValue;
                return 1;
            }
            Int32 ecode;

            CoeUtils.CoepGetType(pParam, out var tc);
            switch (tc)
            {
                case CoeUtils.COE_FLOAT:
                    ecode = CoeUtils.CoepGetFloat(pParam, out var tempFloat);
                    pVal = tempFloat;
                    break;

                case CoeUtils.COE_DOUBLE:
                    ecode = CoeUtils.CoepGetDouble(pParam, out var pDbl);
                    pVal = pDbl;
                    break;

                default:
                    CoePrint.printf("DBL-Incompatible type {0} in reading parameter {1}\n", tc, CoeUtils.CoepGetName(pParam));
                    pVal = defValue;
                    ecode = 0;
                    break;
            }
            return ecode;
        }

        /// <summary>
        /// Gets the Vector3D value of a parameter from the COE file.
        /// </summary>
        /// <param name="pParam">Pointer to the object read.</param>
        /// <param name="pVal">Value of the parameter read.</param>
        /// <param name="defValue">Default value in case the parameter is missing.</param>
        /// <returns>Integer zero or one.</returns>
        /// <remarks>
        /// The value type may only be Double, and the length must be 3.
        /// </remarks>
        private static Int32 CoepGetVEC3(IntPtr pParam, out Vector3D pVal, Vector3D? defValue)
        {
            // With no default, the output still holds the Z axis, but a missing parameter reports
            // failure.
            pVal = defValue.HasValue ? defValue.Value : Vector3D.ZAxis;
            if (pParam == IntPtr.Zero)
                return defValue.HasValue ? 1 : 0;

            CoeUtils.CoepGetType(pParam, out var tc);
            if (tc != CoeUtils.COE_DOUBLE_ARRAY)
            {
                CoePrint.printf("VEC-Incompatible type {0} in reading parameter {1}\n", tc, CoeUtils.CoepGetName(pParam));
                return 0;
            }

            var succeeded = CoeUtils.CoepGetDoubleArray(pParam, out var pDblArray);
            if (succeeded != 1 || pDblArray.Length != 3)
            {
                CoePrint.printf("Double array length is not 3 in reading parameter {0}\n", CoeUtils.CoepGetName(pParam));
                return 0;
            }

            pVal = new Vector3D(pDblArray[0], pDblArray[1], pDblArray[2]);
            return pDblArray.Length > 3 ? 0 : 1;
        }

        /// <summary>
        /// Gets the single Point3D value of a parameter from the COE file.
        /// </summary>
        /// <param name="pParam">Pointer to the object read.</param>
        /// <param name="pVal">Value of the parameter read.</param>
        /// <param name="defValue">Default value in case the parameter is missing.</param>
        /// <returns>Integer zero or one.</returns>
        /// <remarks>
        /// The value type may only be Float or Double. But the number of points in the 
        /// array must be 1.
        /// </remarks>
        private static Int32 CoepGetPNT3(IntPtr pParam, out Point3D pVal, Point3D? defValue)
        {
            // Type 23 is read as a float array and type 24 as a double array. Either must hold
            // exactly three values.
            if (pParam == IntPtr.Zero)
            {
                pVal = defValue.HasValue ? defValue.Value : Point3D.Origin;
                return defValue.HasValue ? 1 : 0;
            }

            CoeUtils.CoepGetType(pParam, out var tc);
            Int32 ecode;
            switch (tc)
            {
                case CoeUtils.COE_FLOAT_ARRAY:
                    {
                        var rc = CoeUtils.CoepGetFloatArray(pParam, out var pFArray);
                        if (rc != 1 || pFArray.Length != 3)
                        {
                            CoePrint.printf("Float array length is not 3 in reading parameter {0}\n", CoeUtils.CoepGetName(pParam));
                            pVal = defValue.HasValue ? defValue.Value : Point3D.Origin;
                            return 0;
                        }
                        pVal = new Point3D(pFArray[0], pFArray[1], pFArray[2]);
                        ecode = pFArray.Length > 3 ? 0 : 1;
                    }
                    break;

                case CoeUtils.COE_DOUBLE_ARRAY:
                    {
                        var rc = CoeUtils.CoepGetDoubleArray(pParam, out var pDArray);
                        if (rc != 1 || pDArray.Length != 3)
                        {
                            CoePrint.printf("Double array length is not 3 in reading parameter {0}\n", CoeUtils.CoepGetName(pParam));
                            pVal = defValue.HasValue ? defValue.Value : Point3D.Origin;
                            return 0;
                        }
                        pVal = new Point3D(pDArray[0], pDArray[1], pDArray[2]);
                        ecode = pDArray.Length > 3 ? 0 : 1;
                    }
                    break;

                default:
                    CoePrint.printf("PNT-Incompatible type {0} in reading parameter {1}\n", tc, CoeUtils.CoepGetName(pParam));
                    pVal = defValue.HasValue ? defValue.Value : Point3D.Origin;
                    ecode = 0;
                    break;
            }
            return ecode;
        }

        /// <summary>
        /// Gets the Point3D array of a parameter from the COE file.
        /// </summary>
        /// <param name="pParam">Pointer to the object read.</param>
        /// <param name="pVal">Value of the parameter read.</param>
        /// <returns>Integer zero or one.</returns>
        /// <remarks>
        /// The value type may be Float or Double. And the number of points
        /// in the array must be more thatn 1.
        /// </remarks>
        private static Int32 CoepGetPNTS3(IntPtr pParam, out Point3D[] pVal)
        {
            pVal = null;
            if (pParam == IntPtr.Zero)
                return 0;

            CoeUtils.CoepGetType(pParam, out var tc);
            switch (tc)
            {
                case CoeUtils.COE_FLOAT_ARRAY:
                    {
                        var rc = CoeUtils.CoepGetFloatArray(pParam, out var pFArray);
                        // The flat array must be a multiple of three. For example, 9 values give 3
                        // points, and 10 values are rejected with a null result.
                        if (rc != 1 || pFArray.Length % 3 != 0)
                        {
                            CoePrint.printf("Float array length is not 3 times in reading parameter {0}\n", CoeUtils.CoepGetName(pParam));
                            return 0;
                        }
                        var count = pFArray.Length / 3;
                        pVal = new Point3D[count];
                        for (Int32 ii = 0, jj = 0; ii < count; ++ii, jj += 3)
                            pVal[ii] = new Point3D(pFArray[jj], pFArray[jj + 1], pFArray[jj + 2]);
                    }
                    return 1;

                case CoeUtils.COE_DOUBLE_ARRAY:
                    {
                        var rc = CoeUtils.CoepGetDoubleArray(pParam, out var pDArray);
                        if (rc != 1 || pDArray.Length % 3 != 0)
                        {
                            CoePrint.printf("Double array length is not 3 times in reading parameter {0}\n", CoeUtils.CoepGetName(pParam));
                            return 0;
                        }
                        var count = pDArray.Length / 3;
                        pVal = new Point3D[count];
                        for (Int32 ii = 0, jj = 0; ii < count; ++ii, jj += 3)
                            pVal[ii] = new Point3D(pDArray[jj], pDArray[jj + 1], pDArray[jj + 2]);
                    }
                    return 1;
            }

            CoePrint.printf("PNT-Incompatible type in reading parameter {0}\n", CoeUtils.CoepGetName(pParam));
            return 0;
        }

        /// <summary>
        /// Gets the Point2D array of a parameter from the COE file.
        /// </summary>
        /// <param name="pParam">Pointer to the object read.</param>
        /// <param name="pVal">Value of the parameter read.</param>
        /// <returns>Integer zero or one.</returns>
        /// <remarks>
        /// The value type may be Float or Double. And the number of points
        /// in the array must be more thatn 1.
        /// </remarks>
        private static Int32 CoepGetPNTS2(IntPtr pParam, out Point2D[] pVal)
        {
            pVal = null;
            if (pParam == IntPtr.Zero)
                return 0;

            CoeUtils.CoepGetType(pParam, out var tc);
            switch (tc)
            {
                case CoeUtils.COE_FLOAT_ARRAY:
                    {
                        var rc = CoeUtils.CoepGetFloatArray(pParam, out var pFArray);
                        // The flat array must be a multiple of two. For example, 8 values give 4
                        // points.
                        if (rc != 1 || pFArray.Length % 2 != 0)
                        {
                            CoePrint.printf("Float array length is not 2 times in reading parameter {0}\n", CoeUtils.CoepGetName(pParam));
                            return 0;
                        }
                        var count = pFArray.Length / 2;
                        pVal = new Point2D[count];
                        for (Int32 ii = 0, jj = 0; ii < count; ++ii, jj += 2)
                            pVal[ii] = new Point2D(pFArray[jj], pFArray[jj + 1]);
                    }
                    return 1;

                case CoeUtils.COE_DOUBLE_ARRAY:
                    {
                        var rc = CoeUtils.CoepGetDoubleArray(pParam, out var pDArray);
                        if (rc != 1 || pDArray.Length % 2 != 0)
                        {
                            CoePrint.printf("Double array length is not 2 times in reading parameter {0}\n", CoeUtils.CoepGetName(pParam));
                            return 0;
                        }
                        var count = pDArray.Length / 2;
                        pVal = new Point2D[count];
                        for (Int32 ii = 0, jj = 0; ii < count; ++ii, jj += 2)
                            pVal[ii] = new Point2D(pDArray[jj], pDArray[jj + 1]);
                    }
                    return 1;
            }

            CoePrint.printf("PNT-Incompatible type in reading parameter {0}\n", CoeUtils.CoepGetName(pParam));
            return 0;
        }

        /// <summary>
        /// Gets a string from a parameter.
        /// </summary>
        /// <param name="pParam">Pointer to current parameter.</param>
        /// <param name="pVal">Value of current parameter.</param>
        /// <param name="defValue">Default value to be used when the parameter does not have valid value.</param>
        /// <returns>Integer zero or one.</returns>
        private static Int32 CoepGetSTR(IntPtr pParam, out String pVal, String defValue)
        {
            if (pParam == IntPtr.Zero)
            {
                pVal = defValue;
                // A missing parameter counts as success only when a non-null default was given.
                return (defValue != null) ? 1 : 0;
            }

            return CoeUtils.CoepGetString(pParam, out pVal);
        }

        /// <summary>
        /// Judges whether the object is a text string object.
        /// </summary>
        /// <param name="pObj">The text string object pointer.</param>
        /// <param name="textString">The string contained in the text string object.</param>
        private static Boolean IsTextObject(IntPtr pObj, out String textString)
        {
            textString = null;
            if (String.Compare(CoeUtils.CoeoGetName(pObj), "Vertex3d") != 0)
                return false;
            var pParam = CoeUtils.CoeoGetNamedParam(pObj, "annotations", 0);
            if (pParam == IntPtr.Zero)
                return false;
            CoeUtils.CoepGetCoecObject(pParam, out var pParamSetObj);
            CoeUtils.CoeoGetParamCount(pParamSetObj, out var pSize);
            // Only an annotation set with exactly one entry can mark a text node.
            if (pSize != 1)
                return false;
            pParam = CoeUtils.CoeoGetNamedParam(pParamSetObj, "Text", 0);
            if (pParam == IntPtr.Zero)
                pParam = CoeUtils.CoeoGetNamedParam(pParamSetObj, "Note", 0);
            if (pParam == IntPtr.Zero)
                return false;
            CoeUtils.CoepGetCoecObject(pParam, out var pAnnotObj);
            var ecode = CoepGetSTR(CoeUtils.CoeoGetNamedParam(pAnnotObj, "value", 0), out textString, null);
            return ecode == 1;
        }

        #endregion

        #region Instance Variables

        /// <summary>
        /// Instance field of reference to COE file.
        /// </summary>
        private IntPtr _CoeReader = IntPtr.Zero;

        /// <summary>
        /// Instance field for scaling factor.
        /// </summary>
        private Double _Scale = 1.0;

        /// <summary>
        /// Instance field for rotation quaternion.
        /// </summary>
        private Quaternion _Rotation = new Quaternion();

        /// <summary>
        /// Instance field for translation vector.
        /// </summary>
        private Vector3D _Translation = Vector3D.ZeroVector;

        /// <summary>
        /// Instance field for current transform.
        /// </summary>
        private CmTransform _Transform = new CmTransform();

        /// <summary>
        /// Reference association for object reading map.
        /// </summary>
        private readonly SortedDictionary<String, CoeObjectReader> ReaderEntries = new SortedDictionary<String, CoeObjectReader>();

        /// <summary>
        /// Updates instance transform field with current setting.
        /// </summary>
        private void UpdateTransform()
        {
            // Rebuilt from scratch on every setter call, so _Transform always matches the latest
            // Scale, Translation and Rotation. The three factors are multiplied in a fixed order;
            // changing that order changes where imported geometry lands.
            _Transform = new CmTransform(_Scale) * new CmTransform(_Translation) * new CmTransform(_Rotation);
        }

        #endregion
    }

    #endregion
}
