/*
 * Reads geometry out of a Coex file through the native CoeUtils reader and turns each stored
 * object into GeometricObj results. The constructor opens the file. Entities and EntitiesWithPos
 * first fetch the list of object positions, either from the file header or from the root node it
 * points to. They then read each object lazily inside a CoeTransaction and dispatch it by type
 * name through the ReaderEntries map to a Process* reader. Readers pull typed parameters with the
 * CoepGet* helpers, multiply lengths by _MToApi, and pass poses and points through
 * ApplyUcsTransform, which applies the UCS, the unit scale and the project transformation in that
 * order. The scale, project and UCS transformations are static and shared by all instances, and
 * one of GetImportCoordSystem, InitIdentityUcs or SetUcsTransform sets the UCS before enumeration.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SelviZa.Coexchange;
using SelviZa.LinearAlgebra;

namespace Garrolor.Coe.API
{
    /// <summary>
    /// Holds one native reader handle for its lifetime; Close or Dispose(true) releases it, and
    /// every read path returns nothing once the handle is zero.
    /// </summary>
    public class CoeImport : CmDisposable
    {
        /// <summary>
        /// Native reader handle returned by CoerOpen; IntPtr.Zero means the open failed or Close
        /// has run, and ReadObjectPositions checks it before any read.
        /// </summary>
        private IntPtr _CoeReader;
        /// <summary>
        /// Set on the first Dispose call so later calls return at once and Close is reached at most
        /// once through Dispose.
        /// </summary>
        private bool _Disposed;

        /// <summary>
        /// A static constructor runs once, before the first instance is created or a static member
        /// is used, so the library is initialized before any CoerOpen call.
        /// </summary>
        static CoeImport() {
            uint[] key = { 0u, 0u };
            CoeUtils.CoeInit("", "", key);
        }

        /// <summary>
        /// The reader map is filled before the file is opened so it exists even when opening fails.
        /// A failed open only prints a message and does not throw; the object is still built with a
        /// zero handle, and both entity properties then yield nothing.
        /// </summary>
        public CoeImport(String fileName) {
            InitializeReaderMap();
            this._CoeReader = CoeUtils.CoerOpen(fileName);
            if(this._CoeReader == IntPtr.Zero) {
                CoePrint.printf(Extensions.Translate("Failed to open file [{0}]\n"), fileName);
            }
            // Every length read from the file is multiplied by this reciprocal of
            // Extensions.DUT_METERS. The field is static, so the most recently constructed
            // instance sets the value for all instances.
            _MToApi = 1.0 / Extensions.DUT_METERS;
            // Static as well, so constructing any new importer resets the project transformation
            // that every instance's ApplyUcsTransform uses last.
            _ProjectTransformation = new Transformation(Extensions.InvTransform);
        }

        /// <summary>
        /// Each get runs a new read: the position list is fetched at once, while the objects are
        /// read only as the sequence is enumerated, so enumerating twice reads the file twice.
        /// </summary>
        public IEnumerable<GeometricObj> Entities {
            get { return ReadEntities(); }
        }

        /// <summary>
        /// Pairs each result with the file position it came from; a geometric group at one position
        /// produces several pairs that share the same key.
        /// </summary>
        public IEnumerable<KeyValuePair<uint, GeometricObj>> EntitiesWithPos {
            get { return ReadEntitiesWithPos(); }
        }

        #region Public methods
        ///<summary>Closes the Coex file.</summary>
        public void Close() {
            // The handle is zeroed after CoerClose so a second Close does nothing and later reads
            // see a closed reader.
            if(this._CoeReader != IntPtr.Zero) {
                CoeUtils.CoerClose(ref this._CoeReader);
                this._CoeReader = IntPtr.Zero;
            }
        }

        /*
        * Equipment Types as read from the coordinator tool.
        *	ENTITY_TYPE COE_OBJECTS AND ATTRIBUTES
        *   ----------- -------------------------------------------------------------
        *   COLUMNS     "Cylinder".
        *   PIPING      "Cylinder" (acceptable as fallback), "Elbow, "Reducer", "Reducer_Coaxial"
        *               "Valve","OffSetElbow", "ReducingElbow", "ReducingTee","Tee".
        *   BEAMS       "SteelWideFlange", "SteelChannel","SteelRectangularTube", "SteelTee", "SteelAngle",
        *               "SteelBar", "StdShape", "FabricatedShape", "FabricatedShapeError"
        *    DUCTS      "RectangularBox" ("ExclusionVolume" being tested).
        *    CABLE TRAYS     "PlanarPolylineExtrusion" ("ExclusionVolume" being tested)
        *    SPHERES    "Sphere"
        *    CONES      "Cone"
        *    CONVEYORS  "PlanarPolylineExtrusion" ("ExclusionVolume" being tested)
        *    VESSELS    "PlanarPolylineExtrusion"
        *    POLYLINES  "Polyline3d", "LineCurve3d"
        *    LINES      "Line"
        *
        * The best generic way to extract information is to read the TypeDef objects for every COE object.
        * There lies a crucial information about the parameters of the COE object and how the coordinator tool interprets them.
        */

        #endregion

        protected override void Dispose(Boolean isDisposing) {
            // When isDisposing is false this override leaves the native reader as it is; only the
            // disposing path calls Close.
            if(this._Disposed) {
                return;
            }
            this._Disposed = true;
            if(isDisposing) {
                this.Close();
            }
        }

        #region Internal Methods
        /// <summary>
        /// Returns null when no reader is open or the header object cannot be read. Otherwise it
        /// returns the array of object positions to visit at the top level, which later steps pass
        /// to CoerReadObject one by one.
        /// </summary>
        private IEnumerable<uint> ReadObjectPositions() {
            if(this._CoeReader == IntPtr.Zero) {
                return null;
            }

            uint[] objectList;
            IntPtr header = CoeUtils.CoerReadNamedObject(this._CoeReader, "Header");
            if(header == IntPtr.Zero) {
                CoePrint.printf("Error reading header object.\n");
                return null;
            }

            // When the header names a root location, the object list is taken from the node stored
            // at that position; without one, the header itself carries the list.
            IntPtr rootLocation = CoeUtils.CoeoGetNamedParam(header, "rootLocation");
            if(rootLocation != IntPtr.Zero) {
                uint ptrObj;
                CoeUtils.CoepGetUint(rootLocation, out ptrObj);
                IntPtr dnode = CoeUtils.CoerReadObject(this._CoeReader, ptrObj);
                CoeUtils.CoepGetUintArray(CoeUtils.CoeoGetNamedParam(dnode, "objectList"), out objectList);
                // The node and header objects are released with CoeoUnRef only after their uint
                // arrays have been copied out into objectList.
                CoeUtils.CoeoUnRef(ref dnode);
            }
            else {
                CoeUtils.CoepGetUintArray(CoeUtils.CoeoGetNamedParam(header, "objectList"), out objectList);
            }
            CoeUtils.CoeoUnRef(ref header);
            return objectList;
        }

        /// <summary>
        /// This is not an iterator, so the header is read as soon as the property is accessed. A
        /// null position list becomes an empty list, so callers never enumerate null.
        /// </summary>
        private IEnumerable<GeometricObj> ReadEntities() {
            IEnumerable<uint> objectList = ReadObjectPositions();
            if(objectList == null)
                return new List<GeometricObj>();
            else
                return ProcessEntityList(objectList);
        }

        /// <summary>
        /// An iterator: each object is read only when the consumer asks for the next element. A
        /// position whose read returns a zero pointer is skipped without any message.
        /// </summary>
        private IEnumerable<GeometricObj> ProcessEntityList(IEnumerable<uint> objectList)
        {
            foreach (uint pos in objectList)
            {
                // Because the yields sit inside the using block, the transaction stays open while
                // the consumer handles the yielded items and is disposed when the iterator moves
                // to the next position or the enumeration is disposed early.
                using (CoeTransaction trans = new CoeTransaction())
                {
                    IntPtr pObj = trans.ReadAndTrack(this._CoeReader, pos);
                    if (pObj != IntPtr.Zero)
                    {
                        object localRet = ProcessEntity(pObj, pos);
                        if (localRet != null)
                        {
                            // The results are tested separately: a single GeometricObj is yielded
                            // as is, while a group reader returns a List of GeometricObj, which is
                            // flattened into individual yields.
                            if (localRet is GeometricObj)
                            {
                                GeometricObj gObj = (GeometricObj)localRet;
                                yield return gObj;
                            }
                            if (localRet is IEnumerable<GeometricObj>)
                            {
                                foreach (GeometricObj g in (IEnumerable<GeometricObj>)localRet)
                                {
                                    yield return g;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same null-to-empty rule as ReadEntities, for the variant that keeps each object's file
        /// position.
        /// </summary>
        private IEnumerable<KeyValuePair<uint, GeometricObj>> ReadEntitiesWithPos() {
            IEnumerable<uint> objectList = ReadObjectPositions();
            if(objectList == null)
                return new List<KeyValuePair<uint, GeometricObj>>();
            else
                return ProcessEntityPosList(objectList);
        }

        /// <summary>
        /// Mirrors ProcessEntityList step for step, but wraps every yielded entity with the
        /// position it was read from.
        /// </summary>
        private IEnumerable<KeyValuePair<uint, GeometricObj>> ProcessEntityPosList(IEnumerable<uint> objectList)
        {
            foreach (uint objectID in objectList)
            {
                using (CoeTransaction trans = new CoeTransaction())
                {
                    IntPtr pObj = trans.ReadAndTrack(this._CoeReader, objectID);
                    if (pObj != IntPtr.Zero)
                    {
                        object localRet = ProcessEntity(pObj, objectID);
                        if (localRet != null)
                        {
                            if (localRet is GeometricObj)
                            {
                                GeometricObj gObj = (GeometricObj)localRet;
                                yield return new KeyValuePair<uint, GeometricObj>(objectID, gObj);
                            }
                            if (localRet is IEnumerable<GeometricObj>)
                            {
                                foreach (GeometricObj g in (IEnumerable<GeometricObj>)localRet)
                                {
                                    yield return new KeyValuePair<uint, GeometricObj>(objectID, g);
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Entity Reading

        /// <summary>
        /// Signature shared by all readers. They return a GeometricObj-derived result, a list of
        /// GeometricObj for groups, the type name as a string for skipped types, or null on
        /// rejection.
        /// </summary>
        private delegate object CoeObjectReader(IntPtr pObj);
        /// <summary>
        /// Static and shared, so while a group's children are processed it holds the child's
        /// position, and after the group it keeps the last child's.
        /// </summary>
        private static uint _CurrentEntityID = 0;  //This field is updated by ProcessEntity(pObj) method and is used by the WarnParameter(String) to print the Entity ID
        /// <summary>
        /// Read by every ApplyUcsTransform overload and set only through GetImportCoordSystem,
        /// InitIdentityUcs or SetUcsTransform; the value in effect is whichever of those ran last.
        /// </summary>
        private static Transformation _UcsTransformation;
        /// <summary>
        /// Static so that the static readers and ApplyUcsTransform can scale without an instance.
        /// </summary>
        private static Double _MToApi;

        /// <summary>
        /// Instance rather than static because the GeometricGroup reader is an instance method that
        /// needs this object's _CoeReader.
        /// </summary>
        private readonly SortedDictionary<String, CoeObjectReader> ReaderEntries = new SortedDictionary<string, CoeObjectReader>();
        /// <summary>
        /// Applied last in each ApplyUcsTransform overload, after the UCS transform and unit
        /// scaling.
        /// </summary>
        private static Transformation _ProjectTransformation;

        /// <summary>
        /// Prefixes the message with the position of the object currently being read, so a reader
        /// can report a corrected or rejected parameter.
        /// </summary>
        private static void WarnParameter(String message) {
            Console.WriteLine("COE object [{0}]: {1}", _CurrentEntityID, message);
            return;
        }

        /// <summary>
        /// Central dispatch used by the top-level lists and by group recursion. It looks up the
        /// reader by the object's type name, runs it with exceptions caught, and adjusts the result
        /// for callers.
        /// </summary>
        private object ProcessEntity(IntPtr pObj, uint objectID)
        {
            String entityType = CoeUtils.CoeoGetName(pObj);
            CoeObjectReader reader;

            // An unknown type name prints a message with its position and returns null without
            // calling any reader.
            if (!this.ReaderEntries.TryGetValue(entityType, out reader))
            {
                CoePrint.printf(Extensions.Translate("COE object [{0}] at position {1} not supported."), entityType, objectID);
                return null;
            }
            object obj;
            try
            {
                // Set before the reader runs so any WarnParameter call inside it reports this
                // object's position.
                _CurrentEntityID = objectID;
                obj = reader(pObj);  // Do the actual reading
                if (obj is CappableSurface)
                {
                    // Handle caps for complex geometries of types Cylinder, Cone, Valve, Flange, Tee, Reducer, ReducingElbow, Sphere, Torus, Elbow
                    HandleCaps(pObj, obj as CappableSurface);
                }
            }
            catch (Exception exc)
            {
                // Any exception thrown by a reader, including a null array read on a missing
                // parameter, is logged and turned into a null result, so one bad object does not
                // end the enumeration.
                WriteException(Extensions.Translate("Exception in CoeImport.ProcessEntity."), exc);
                obj = null;
            }

            // Null results, such as a discarded tee, a text vertex or a PointSet, print the
            // failed-processing message. A string from a skip reader is not null, so it passes
            // silently and is then turned into null below.
            if (obj == null)
            {
                CoePrint.printf(Extensions.Translate("COE object [{0}] at position {1} failed in processing."), entityType, objectID);
            }

            // Acceptable failure, such as a skipped or unsupported object.
            if (obj is String)
                return null;

            return obj;

        }

        /// <summary>
        /// Clears the map before filling it. Keys are the exact type names that CoeoGetName
        /// returns; several names share one reader and some names map to skip handlers.
        /// </summary>
        private void InitializeReaderMap()
        {
            ReaderEntries.Clear();
            // Types mapped to ProcessSkipObject are recognised but produce no geometry and no
            // failure message.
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
            // The only instance reader; it reenters ProcessEntity for each child, so nested groups
            // are flattened into one list.
            ReaderEntries["GeometricGroup"] = ProcessGeometricGroup;
            ReaderEntries["Line3d"] = ProcessLine3d;
            ReaderEntries["LineCurve3d"] = ProcessLine3d;
            ReaderEntries["PipeBranch"] = ProcessSkipObject;

            ReaderEntries["PlanarPatch"] = ProcessPlanarPatch;

            ReaderEntries["PlanarPolyline3d"] = ProcessPlanarPolyline3d;

            ReaderEntries["PlanarPolylineExtrusion"] = ProcessPlanarPolylineExtrusion;
            // Both spellings of the point set name are registered, so either is accepted and gives
            // no unsupported-type message.
            ReaderEntries["PointSet"] = ProcessPointSet;
            ReaderEntries["Pointset"] = ProcessPointSet;
            ReaderEntries["Polyline3d"] = ProcessPolyline3d;
            ReaderEntries["PolylineCurve3d"] = ProcessPolyline3d;

            ReaderEntries["RectangularBox"] = ProcessRectangularBox;

            ReaderEntries["Reducer"] = ProcessReducer; 

            ReaderEntries["ReducingElbow"] = ProcessReducingElbow;

            ReaderEntries["Sphere"] = ProcessSphere;

            // StdShape is read as a bare profile without length, while StdShapeExtrusion goes
            // through the extruded section reader and takes its section name from the object's
            // sectionType parameter.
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

        private static object ProcessNotSupported(IntPtr pObj) {
            String entityType = CoeUtils.CoeoGetName(pObj);
            CoePrint.printf(Extensions.Translate("COE object [{0}] is not supported.\n"), entityType);
            return entityType;
        }

        /// <summary>
        /// Returns the type name instead of null so ProcessEntity counts the object as an
        /// acceptable skip rather than a failure.
        /// </summary>
        private static object ProcessSkipObject(IntPtr pObj) {
            String entityType = CoeUtils.CoeoGetName(pObj);
            CoePrint.printf(Extensions.Translate("COE object [{0}] skipped.\n"), entityType);
            return entityType;
        }

        // --------- Cap handling code ---------
        private static void HandleCaps(IntPtr pObj, CappableSurface entity) {
            if(entity == null)
                return;

            int caps = 2;
            for(int i = 0; i < caps; ++i) {
                IntPtr pCapParm = CoeUtils.CoeoGetNamedParam(pObj, CoeNames.gnamCap[i], 0);
                if(pCapParm != IntPtr.Zero) {
                    IntPtr pCapObject;
                    CoeUtils.CoepGetCoecObject(pCapParm, out pCapObject);
                    if(pCapObject != IntPtr.Zero) {
                        String capType = CoeUtils.CoeoGetName(pCapObject);
                        if(String.Compare(capType, "SemiEllipticCap") == 0) {
                        }
                        else if(String.Compare(capType, "FlatCap") == 0) {
                        }
                        else if(String.Compare(capType, "HemiSphericCap") == 0) {
                        }
                    }
                }
            }
        }

        // VertexType 3D - Position parameter
        private static object ProcessVertex3d(IntPtr pObj) {
            // A Vertex3d that carries a single text annotation is treated as a label and rejected,
            // which ProcessEntity reports as a failed object.
            String entityText;
            if(IsTextObject(pObj, out entityText))
            {
                CoePrint.printf(Extensions.Translate("Text nodes will not be imported."));
                return null;
            }

            Point3D position;
            // A missing position parameter leaves the origin, since no default is passed, and that
            // point is still transformed.
            CoepGetPNT3(CoeUtils.CoeoGetNamedParam(pObj, "position"), out position, null);
            // Now transform final position from UCS to DUCS and CUCS
            ApplyUcsTransform(ref position);
            return new GeometricObj(CoeUtils.CoeoGetName(pObj), position);
        }

        // Line 3D - startPoint & endPoint parameters
        private static object ProcessLine3d(IntPtr pObj) {
            // Both end points are read without defaults, so a missing one becomes the origin; each
            // point gets the full UCS, scale and project transform.
            Point3D pt1, pt2;
            CoepGetPNT3(CoeUtils.CoeoGetNamedParam(pObj, "startPoint"), out pt1, null);
            CoepGetPNT3(CoeUtils.CoeoGetNamedParam(pObj, "endPoint"), out pt2, null);
            ApplyUcsTransform(ref pt1);
            ApplyUcsTransform(ref pt2);
            return new GeometricObj(CoeUtils.CoeoGetName(pObj), pt1, pt2);
        }

        // CircularArc3d - Position, Rotation, radius, & endAngle parameters
        private static object ProcessArc3d(IntPtr pObj) {
            // CoepGetTRANS already returns the pose transformed by UCS, scale and project, so only
            // the radius still needs scaling here.
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);

            double radius;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius"), out radius);
            double endAngle;
            // With no endAngle parameter the arc defaults to a full circle of 2π.
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "endAngle"), out endAngle, 2 * Math.PI);

            radius *= _MToApi;

            return new GeometricObj(CoeUtils.CoeoGetName(pObj), origin, rotation, radius, endAngle);
        }

        // EllipticArc3d - Position, Rotation, radiusX, radiusY, startAngle, & endAngle parameters
        private static object ProcessEllipticArc3d(IntPtr pObj) {
            // The pose comes back transformed; the two radii are scaled further down, and the
            // angles are left in the file's units.
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);

            double radiusX;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radiusX"), out radiusX);

            double radiusY;
            // Read before scaling, so a missing radiusY copies the raw radiusX, and both are then
            // scaled once below, giving a circular arc.
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "radiusY"), out radiusY, radiusX);

            double startAngle;
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "startAngle"), out startAngle, 0.0);

            double endAngle;
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "endAngle"), out endAngle, 2 * Math.PI);

            // Turns the angle pair into a non-negative sweep: start 5.0 and end 1.0 give -4.0, and
            // one added 2π makes about 2.283. A start equal to the end gives zero.
            double sweepAngle = endAngle - startAngle;
            while(sweepAngle < 0) {
                // The semantics here are that if the start angle is greater than the end angle
                // Make sure that the sweep angle goes upto the end angle by including startAngle.
                sweepAngle += (2 * Math.PI);
            }

            radiusX *= _MToApi;
            radiusY *= _MToApi;

            return new GeometricObj(CoeUtils.CoeoGetName(pObj), origin, rotation, radiusX, radiusY, startAngle, sweepAngle);
        }

        // --------- Start of Reading of Geometries ---------
        // Polyline3d - vertices parameter
        private static object ProcessPolyline3d(IntPtr pObj) {
            // Vertices are absolute points, not relative to a pose. When the parameter is missing
            // or its length is not a multiple of 3, vertices stays null and the Length read below
            // throws, which ProcessEntity catches.
            Point3D[] vertices;
            CoepGetPNTS3(CoeUtils.CoeoGetNamedParam(pObj, "vertices"), out vertices);

            int count = vertices.Length;
            // Fewer than two vertices cannot form a line, so the object is rejected.
            if(count < 2) {
                return null;
            }

            for(int i = 0; i < count; ++i) {
                ApplyUcsTransform(ref vertices[i]);
            }

            // A two-point polyline is returned as a Line3d entity, not under the object's own type
            // name.
            if(count == 2) {
                return new GeometricObj("Line3d", vertices[0], vertices[1]);
            }
            return new GeometricObj(CoeUtils.CoeoGetName(pObj), vertices);
        }

        // PlanarPolyline3d (Polygon3d) - TRANS, vertices parameters
        private static object ProcessPlanarPolyline3d(IntPtr pObj) {
            // The 2D vertices lie in the pose's local plane; only the pose is UCS-transformed, and
            // the vertices are just scaled, so a missing vertex array passes on as null.
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);

            Point2D[] vertices;
            CoepGetPNTS2(CoeUtils.CoeoGetNamedParam(pObj, "vertices"), out vertices);

            if(vertices != null) {
                for(int i = 0; i < vertices.Length; ++i) {
                    vertices[i] = _MToApi * vertices[i];
                }
            }

            return new GeometricObj(CoeUtils.CoeoGetName(pObj), vertices, origin, rotation);
        }

        // PlanarPatch (Polygon3d:WithHoles) - TRANS, vertices, holeVertices, holeVertexEndIndices parameters
        private static object ProcessPlanarPatch(IntPtr pObj) {
            // Like the planar polyline, but also reads hole outlines. Outer and hole vertices are
            // scaled separately, and each is skipped when null.
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);

            Point2D[] vertices;
            CoepGetPNTS2(CoeUtils.CoeoGetNamedParam(pObj, "vertices"), out vertices);

            Point2D[] holeVertices;
            CoepGetPNTS2(CoeUtils.CoeoGetNamedParam(pObj, "holeVertices"), out holeVertices);

            int[] holeVertexEndIndices;

            if(vertices != null) {
                for(int i = 0; i < vertices.Length; ++i) {
                    vertices[i] = _MToApi * vertices[i];
                }
            }
            if(holeVertices != null) {
                for(int i = 0; i < holeVertices.Length; ++i) {
                    holeVertices[i] = _MToApi * holeVertices[i];
                }
            }
            // The end indices point into holeVertices and are passed through unchanged, since they
            // are counts and not lengths.
            CoeUtils.CoepGetIntArray(CoeUtils.CoeoGetNamedParam(pObj, "holeVertexEndIndices"), out holeVertexEndIndices);

            return new GeometricObj(CoeUtils.CoeoGetName(pObj), vertices, origin, rotation, holeVertices, holeVertexEndIndices);
        }

        // RectangularBox (CartesianBox) - TRANS, width, height, & depth parameters
        private static object ProcessRectangularBox(IntPtr pObj) {
            // Width, height and depth map to the local Y, Z and X extents, and are passed in X, Y,
            // Z order as the size vector.
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);

            double width;     // Y
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "width"), out width);

            double height;     // Z
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height"), out height);

            double depth;     // X
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "depth"), out depth);

            width *= _MToApi;
            height *= _MToApi;
            depth *= _MToApi;

            // Moves the reference point half the height along the rotated Z axis; with height 2,
            // pos0 is one unit above the pose origin, the box's centre in Z.
            Point3D pos0 = origin + 0.5 * height * (rotation * Vector3D.ZAxis);
            return new GeometricObj(CoeUtils.CoeoGetName(pObj), pos0, rotation, new Vector3D(depth, width, height));
        }

        // PlanarPolylineExtrusion - Uses PlanarPatch and compare with a vertical direction vector
        // TRANS, height, vertices, & holeVertices parameters
        private static object ProcessPlanarPolylineExtrusion(IntPtr pObj) {
            // if quad is in the xy plane and axis is along z axis
            // the strip becomes a wall

            // if quad is xy plane and axis is along -y axis
            // the strip becomes a ceiling/roof/floor
            double height;
            // The extrusion height and direction are read here, with a direction defaulting to the
            // Z axis, before the profile is built.
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height"), out height);

            Vector3D direction;
            CoepGetVEC3(CoeUtils.CoeoGetNamedParam(pObj, "direction"), out direction, Vector3D.ZAxis);

            height *= _MToApi;
            // Reuses the planar patch reader on the same object, so pose, outline and holes are
            // read and scaled there. A null profile rejects the extrusion.
            GeometricObj quad = ProcessPlanarPatch(pObj) as GeometricObj;
            if(quad == null) {
                return null;
            }

            return new GeometricObj(CoeUtils.CoeoGetName(pObj), quad, height, direction);
        }

        // SteelAngle (SteelAngleShape) - TRANS, length, width, height, note, & thickness parameters
        private static object ProcessSteelAngle(IntPtr pObj) {
            // Each named steel reader passes a fixed section name to the shared extrusion reader,
            // so that reader's bar check matches only for the SteelBar entry.
            return ProcessSteelSection(pObj, "SteelAngle");
        }

        // SteelBar (SteelBarShape) - TRANS, length, width, height, & note parameters
        private static object ProcessSteelBar(IntPtr pObj) {
            return ProcessSteelSection(pObj, "SteelBar");
        }

        // SteelChannel (SteelCChannelShape) - TRANS, length, width, height, note, & thickness parameters
        private static object ProcessSteelChannel(IntPtr pObj) {
            return ProcessSteelSection(pObj, "SteelChannel");
        }

        // SteelRectangularTube (SteelRectangularTubeShape) - TRANS, length, width, height, thickness, & note parameters
        private static object ProcessSteelRectangularTube(IntPtr pObj) {
            return ProcessSteelSection(pObj, "SteelRectangularTube");
        }

        // SteelTee (SteelTeeShape) - TRANS, length, width, height, note, & thickness parameters
        private static object ProcessSteelTee(IntPtr pObj) {
            return ProcessSteelSection(pObj, "SteelTee");
        }

        // SteelWideFlange (SteelWFShape) - TRANS, length, width, height, note, & thickness parameters
        private static object ProcessSteelWideFlange(IntPtr pObj) {
            return ProcessSteelSection(pObj, "SteelWideFlange");
        }

        /// <summary>
        /// For StdShapeExtrusion the section name is read from the object; a missing sectionType
        /// makes the bar test compare whatever value CoepGetString leaves.
        /// </summary>
        private static object ProcessSteelSection(IntPtr pObj) {
            String sectionType;
            CoeUtils.CoepGetString(CoeUtils.CoeoGetNamedParam(pObj, "sectionType"), out sectionType);
            return ProcessSteelSection(pObj, sectionType);
        }

        /// <summary>
        /// Reads an extruded steel profile. The depth parameter becomes the section height, the
        /// flange and web thicknesses stay zero for bars, and every length is scaled after reading.
        /// </summary>
        private static object ProcessSteelSection(IntPtr pObj, String sectionType) {
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);

            double height, width;
            double fThickness = 0.0;
            double wThickness = 0.0;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "depth"), out height);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "width"), out width);
            // Only non-bar sections read flange and web thickness; a bar keeps both at 0.0.
            if(String.Compare(sectionType, "SteelBar") != 0) {
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "flangeThickness"), out fThickness);
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "webThickness"), out wThickness);
            }
            double length;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "length"), out length);

            width *= _MToApi;
            height *= _MToApi;
            fThickness *= _MToApi;
            wThickness *= _MToApi;
            length *= _MToApi;

            // All three points lie one length from the origin, along the rotated Z, X and Y axes.
            // pos1 is the end of the member, and the other two give the constructor its
            // orientation points.
            Point3D pos1 = origin + length * (rotation * Vector3D.ZAxis);
            Point3D zDir = origin + length * (rotation * Vector3D.XAxis);
            Point3D refPnt = origin + length * (rotation * Vector3D.YAxis);

            String pName = String.Empty;
            // The name is looked up under name, Name, then annotations; when none is found the out
            // value replaces the initial empty string with null.
            CoeoGetPNAME(pObj, out pName, null);

            return new GeometricObj(CoeUtils.CoeoGetName(pObj), origin, pos1, rotation, sectionType, pName,
                                        length, height, width, fThickness, wThickness, zDir, refPnt);
        }

        // SteelShape (CAShape) - TRANS, sectionType, width, height, flangeThickness, & webThickness parameters
        private static object ProcessSteelShape(IntPtr pObj) {
            // Same profile dimensions as the extruded section reader but without a length, so only
            // the pose and section are returned.
            String sectionType;
            CoeUtils.CoepGetString(CoeUtils.CoeoGetNamedParam(pObj, "sectionType"), out sectionType);

            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);

            double height, width;
            double fThickness = 0.0;
            double wThickness = 0.0;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "depth"), out height);
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "width"), out width);
            if(String.Compare(sectionType, "SteelBar") != 0) {
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "flangeThickness"), out fThickness);
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "webThickness"), out wThickness);
            }

            height *= _MToApi;
            width *= _MToApi;
            fThickness *= _MToApi;
            wThickness *= _MToApi;

            return new GeometricObj(CoeUtils.CoeoGetName(pObj), origin, rotation, sectionType, height, width,
                                        fThickness, wThickness);
        }

        // Cylinder (CirCylinder) - TRANS, radius, height, & thickness parameters
        private static object ProcessCylinder(IntPtr pObj) {
            // The cylinder runs from the pose origin along its rotated Z axis. Radius, height and
            // wall thickness are read without defaults and scaled together.
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);

            double radius0;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius"), out radius0);
            double height;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height"), out height);
            double thickness;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "thickness"), out thickness);

            radius0 *= _MToApi;
            height *= _MToApi;
            thickness *= _MToApi;

            // The axis end is height units along the rotated Z axis from the origin; with height
            // 3, pos1 is three units out.
            Point3D pos1 = origin + height * (rotation * Vector3D.ZAxis);
            return new CappableSurface(CoeUtils.CoeoGetName(pObj), origin, pos1, radius0, thickness);
        }

        // Cone (PointedCone) - TRANS, height, radius0, & radius1 parameters
        private static object ProcessCone(IntPtr pObj) {
            // Same axis construction as the cylinder, with separate radii at the origin end
            // (radius0) and the far end (radius1).
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);

            double radius0;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius0"), out radius0);

            double radius1;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius1"), out radius1);

            double height;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height"), out height);

            radius0 *= _MToApi;
            radius1 *= _MToApi;
            height *= _MToApi;

            Point3D pos1 = origin + height * (rotation * Vector3D.ZAxis);
            return new CappableSurface(CoeUtils.CoeoGetName(pObj), origin, pos1, radius0, radius1);
        }

        //Reducer - TRANS, height, radius0, radius1, direction parameters
        // Reducers are (eg. Conical Reducers vs Coaxial Reducers)
        private static object ProcessReducer(IntPtr pObj) {
            // The end centre is reached by moving along the rotated direction vector, whose local
            // Z component sets how far the reducer advances per unit of direction.
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);

            double radius0;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius0"), out radius0);
            double radius1;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius1"), out radius1);
            double height;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height"), out height);
            Vector3D direction;
            CoepGetVEC3(CoeUtils.CoeoGetNamedParam(pObj, "direction"), out direction, Vector3D.ZAxis);
            // A direction without a Z component would divide by zero below, so such reducers are
            // rejected.
            if(direction.Z == 0)  // We are interested only in reducers with non-zero Z axis.
            {
                return null;
            }

            radius0 *= _MToApi;
            radius1 *= _MToApi;
            height *= _MToApi;

            // Scales the direction so its local Z part equals the height: height 2 and direction
            // (1, 0, 2) give a factor of 1, so the end centre is origin plus rotation applied to
            // (1, 0, 2), offset one unit sideways.
            Point3D endOrigin = origin + (height / direction.Z * (rotation * direction));
            // Despite its name this is a vector, the rotated Z axis, which the constructor
            // receives as the end's axis.
            Vector3D endRotation = rotation * Vector3D.ZAxis;

            return new CappableSurface(CoeUtils.CoeoGetName(pObj),
                                        origin,
                                        rotation,
                                        endOrigin,
                                        endRotation,
                                        radius0,
                                        radius1,
                                        height);
        }

        // Sphere - TRANS & radius parameters
        private static object ProcessSphere(IntPtr pObj) {
            // The centre is the transformed pose origin; only the radius needs scaling.
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);

            double radius;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius"), out radius);
            radius *= _MToApi;

            return new GeometricObj(CoeUtils.CoeoGetName(pObj), origin, radius);
        }

        //Torus - TRANS, majorRadius, minorRadius, & miterCount parameters
        // This object could represent a solid torus, a solid elbow, or an annular elbow as per the semantics
        // of the parameters provided to this function.
        private static object ProcessTorus(IntPtr pObj) {
            // Major and minor radii are checked and corrected before scaling, so the comparison
            // uses the file's units.
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);

            double radius0;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "majorRadius"), out radius0);
            double radius1;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "minorRadius"), out radius1);
            // A minor radius that is not smaller is clamped to 99% of the major one: major 1.0 and
            // minor 1.2 become minor 0.99, with a warning.
            if(radius1 >= radius0) {
                WarnParameter("Major radius should be bigger than minor radius.");
                radius1 = 0.99 * radius0;
            }

            radius0 *= _MToApi;
            radius1 *= _MToApi;

            int miter;
            CoepGetINT(CoeUtils.CoeoGetNamedParam(pObj, "miterCount"), out miter, 0);

            // The minor radius is passed before the major one, in the constructor's order.
            return new GeometricObj(CoeUtils.CoeoGetName(pObj), origin, rotation, radius1, radius0, miter);

        }

        //Elbow - TRANS,majorRadius, minorRadius, endAngle, & miterCount
        private static object ProcessElbow(IntPtr pObj) {
            // Same radius check and clamp as the torus, plus a sweep angle and a miter count.
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);

            double radius0;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "majorRadius"), out radius0);
            double radius1;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "minorRadius"), out radius1);
            if(radius1 >= radius0) {
                WarnParameter("Major radius should be bigger than minor radius.");
                radius1 = 0.99 * radius0;
            }

            radius0 *= _MToApi;
            radius1 *= _MToApi;

            double endAngle;
            // The sweep defaults to a quarter turn; a negative value is wrapped into positive
            // range, so -π/2 becomes 3π/2.
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "endAngle"), out endAngle, Math.PI / 2);
            while(endAngle < 0)
                endAngle += 2 * Math.PI;                               // If the start angle is less than 0 go about to make it > 0.

            int miter;
            CoepGetINT(CoeUtils.CoeoGetNamedParam(pObj, "miterCount"), out miter, 0);
            // Counts below -1 are negated, so -5 becomes 5 while -1 is kept; anything above 63 is
            // reset to 0.
            if(miter < -1)
                miter *= -1;
            if(miter > 63)
                miter = 0;

            return new CappableSurface(CoeUtils.CoeoGetName(pObj),
                                       origin,
                                       rotation,
                                       radius1,
                                       radius0,
                                       endAngle,
                                       miter);
        }

        // ReducingElbow is being treated as an Offset Elbow. We now treat this as an
        // Elbow. So the CoeElbow class needs two Radius parameters - Radius1 & Radius2
        private static object ProcessReducingElbow(IntPtr pObj) {
            // Reads two minor radii for the two ends, each checked against the major radius on its
            // own.
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);
            // majorRadius and minorRadius define radii of the end in xy-plane.
            // minorRadius1 defines radius of the pipe excentricity
            double majorRadius;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "majorRadius"), out majorRadius);
            double minorRadius;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "minorRadius"), out minorRadius);
            double minorRadius1;
            // A missing minorRadius1 copies minorRadius before that value is clamped, so major
            // 1.0, minor 1.5 and no minorRadius1 give 1.5 for both, and both are then clamped to
            // 0.99.
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "minorRadius1"), out minorRadius1, minorRadius);

            if(minorRadius >= majorRadius) {
                WarnParameter("Major radius should be bigger than minor radius.");
                minorRadius = 0.99 * majorRadius;
            }
            if(minorRadius1 >= majorRadius) {
                WarnParameter("Major radius should be bigger than minor radius.");
                minorRadius1 = 0.99 * majorRadius;
            }

            majorRadius *= _MToApi;
            minorRadius *= _MToApi;
            minorRadius1 *= _MToApi;

            double endAngle;
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "endAngle"), out endAngle, Math.PI / 2);
            while(endAngle < 0)
                endAngle += 2 * Math.PI;       // If the start angle is less than 0 go about to make it > 0.

            int miter;
            CoepGetINT(CoeUtils.CoeoGetNamedParam(pObj, "miterCount"), out miter, 0);
            // Same miter rules as the plain elbow, but each correction here also logs a warning.
            if(miter < -1) {
                WarnParameter("Invalid miter count.");
                miter *= -1;
            }
            if(miter > 63) {
                WarnParameter("Invalid miter count.");
                miter = 0;
            }

            return new CappableSurface(CoeUtils.CoeoGetName(pObj),
                                       origin,
                                       rotation,
                                       minorRadius,
                                       minorRadius1,
                                       majorRadius,
                                       endAngle,
                                       miter);
        }

        //Valve - TRANS, coneRadius, valveLength, stemLength, handwheelRadius, handwheelOffset, cycloneParam
        // The cycloneParam contains stemThickness and handwheelThickness as its two parameters
        private static object ProcessValve(IntPtr pObj) {
            // The body is centred on the pose origin along its local Z, with the stem along local
            // Y. Stem and handwheel thickness come from a nested cycloneParam object.
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);

            double coneRadius;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "coneRadius"), out coneRadius);
            double valveLength;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "valveLength"), out valveLength);
            double stemLength;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "stemLength"), out stemLength);
            double stemThickness;
            double handwheelRadius;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "handwheelRadius"), out handwheelRadius);
            double handwheelOffset;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "handwheelOffset"), out handwheelOffset);
            double handwheelThickness;

            // The nested object is read only when cycloneParam exists; its two thickness values
            // are read without defaults.
            IntPtr pCyclo = CoeUtils.CoeoGetNamedParam(pObj, "cycloneParam");
            if(pCyclo != IntPtr.Zero) {         // If we can't find cycloneParam, we will just ignore these two values
                IntPtr pCycloneParam;
                CoeUtils.CoepGetCoecObject(pCyclo, out pCycloneParam);
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pCycloneParam, "stemThickness"), out stemThickness);
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pCycloneParam, "handwheelThickness"), out handwheelThickness);
            }
            else {
                // Computed from the raw cone radius, so these values get the same unit scaling as
                // the rest below.
                stemThickness = coneRadius / 10;    //Just some defaults
                handwheelThickness = coneRadius / 10;
            }

            coneRadius *= _MToApi;
            valveLength *= _MToApi;
            stemLength *= _MToApi;
            stemThickness *= _MToApi;
            handwheelRadius *= _MToApi;
            handwheelOffset *= _MToApi;
            handwheelThickness *= _MToApi;

            // The body spans half the valve length on each side of the origin: length 2 puts cPos0
            // and cPos1 one unit either way along local Z.
            Point3D cPos0 = origin - 0.5 * valveLength * (rotation * Vector3D.ZAxis);
            Point3D cPos1 = origin + 0.5 * valveLength * (rotation * Vector3D.ZAxis);
            // The stem top sits stemLength units from the origin along the rotated Y axis.
            Point3D hPos = origin + stemLength * (rotation * Vector3D.YAxis);

            return new CappableSurface(CoeUtils.CoeoGetName(pObj),
                cPos0,
                cPos1,
                hPos,
                coneRadius,
                stemLength,
                handwheelRadius,
                handwheelOffset,
                stemThickness,
                handwheelThickness,
                rotation);
        }

        // PipeFlange - TRANS, type, radius & height parameters
        // Here Flange means a solid cylinder with a diameter different
        // from the pipe diameter. See documentation for a better description.
        private static object ProcessPipeFlange(IntPtr pObj) {
            // The type code decides which parameters are required and how missing or inconsistent
            // values are corrected; every length is scaled only after those corrections.
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);

            int flangeType;
            CoepGetINT(CoeUtils.CoeoGetNamedParam(pObj, "type"), out flangeType, 0);  // 0=Group, 1=Weldolet, 2=FlangeType

            // Negative type codes are rejected outright.
            if(flangeType < 0)
                return null;

            double coneRadius;
            double height;
            double flangeRadius;
            double flangeHeight;
            // Type 0 has no separate flange: flange radius and height copy the main radius and
            // height.
            if(flangeType == 0) {
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius"), out coneRadius);
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height"), out height);
                flangeRadius = coneRadius;
                flangeHeight = height;
            }
            else if(flangeType == 1) {
                CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "radius"), out coneRadius, 0.0);
                CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "height"), out height, 0.0);

                CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "flangeradius"), out flangeRadius, 0.0);
                CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "flangeheight"), out flangeHeight, 0.0);
                // Both radii become the larger of the two values read, and both heights likewise:
                // radius 0.2 with flangeradius 0.3 gives 0.3 for each.
                coneRadius = flangeRadius = Math.Max(coneRadius, flangeRadius);   // Bug in output from Coordinator
                height = flangeHeight = Math.Max(height, flangeHeight);     // Bug in output from Coordinator
            }
            else // FlangeType 2, Only valid cases
            {
                // Reached by every type code above 1. Missing flange values default to the main
                // radius and height.
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius"), out coneRadius);
                CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height"), out height);

                CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "flangeradius"), out flangeRadius, coneRadius);
                CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "flangeheight"), out flangeHeight, height);

                // A zero main radius becomes three quarters of the flange radius, for example 0.4
                // to 0.3. A height that is zero or equal to the flange height becomes 1.001 times
                // it, so 0.1 becomes 0.1001.
                if(coneRadius == 0.0)
                    coneRadius = flangeRadius * 0.75;
                if(height == 0.0 || height == flangeHeight)
                    height = flangeHeight * 1.001;

                // After those corrections, a flange taller than the body or narrower than the main
                // radius is rejected.
                if(flangeHeight > height)
                    return null;
                if(flangeRadius < coneRadius)
                    return null;
            }

            coneRadius *= _MToApi;
            height *= _MToApi;
            flangeRadius *= _MToApi;
            flangeHeight *= _MToApi;

            // The far end is height units along the rotated Z axis, the same construction the
            // cylinder uses.
            Point3D pos1 = origin + height * (rotation * Vector3D.ZAxis);
            return new CappableSurface(CoeUtils.CoeoGetName(pObj), origin, rotation, pos1, coneRadius, flangeRadius, flangeHeight, flangeType);
        }

        //PipeTee- TRANS, radius, height, branchradius, & branchheight parameters
        private static object ProcessPipeTee(IntPtr pObj) {
            // Branch values default from the main pipe, and three size checks with a 0.1%
            // tolerance run on raw values before any scaling.
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);

            double mainRadius;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "radius"), out mainRadius);
            double mainHeight;
            CoeUtils.CoepGetDouble(CoeUtils.CoeoGetNamedParam(pObj, "height"), out mainHeight);

            double branchRadius;
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "branchradius"), out branchRadius, mainRadius);
            double branchHeight;
            // A missing branch height defaults to the sum of both radii, so main radius 1 with no
            // branch values gives branch radius 1 and height 2.
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "branchheight"), out branchHeight, mainRadius + branchRadius);

            // With main radius 1 and height 4: a branch radius of 1.0005 passes the first check, a
            // radius above 2.002 fails the second, and a branch height below about 0.999 fails the
            // third.
            if(branchRadius > mainRadius * 1.001) {
                WarnParameter("Branch radius is bigger than pipe radius. Object discarded.");
                return null;
            }
            if(branchRadius > mainHeight * 1.001 / 2) {
                WarnParameter("Branch radius is bigger than the height. Object discarded.");
                return null;
            }
            if(branchHeight < (mainRadius / 1.001)) {
                WarnParameter("Branch height is smaller than pipe radius. Object discarded.");
                return null;
            }

            mainRadius *= _MToApi;
            mainHeight *= _MToApi;
            branchHeight *= _MToApi;
            branchRadius *= _MToApi;
            return new CappableSurface(CoeUtils.CoeoGetName(pObj), origin, rotation, mainRadius, branchRadius, mainHeight, branchHeight);
        }
        // --------- End of Reading of Geometries ---------

        // GeometricGroup
        /// <summary> This method recursively reads all entities in a geometric group </summary>
        private object ProcessGeometricGroup(IntPtr pObj) {
            // Returns a List rather than a GeometricObj; the callers detect the IEnumerable and
            // flatten it.
            var entities = new List<GeometricObj>(32);

            ReadGeometricGroup(pObj, entities);

            return entities;
        }

        /// <summary>
        /// Reads the group's objectList and sends each child through ProcessEntity, so unsupported,
        /// skipped and failed children are handled as at the top level.
        /// </summary>
        private void ReadGeometricGroup(IntPtr pGroup, ICollection<GeometricObj> entities)
        {
            uint[] objectIDs;
            CoeUtils.CoepGetUintArray(CoeUtils.CoeoGetNamedParam(pGroup, "objectList"), out objectIDs);
            // An empty or missing child list leaves the collection unchanged, and the group then
            // yields no entities.
            if (objectIDs == null || objectIDs.Length == 0)
            {
                return;
            }

            foreach (uint id in objectIDs)
            {
                // Each child gets its own transaction, disposed before the next child is read.
                using (CoeTransaction trans = new CoeTransaction())
                {
                    IntPtr pChild = trans.ReadAndTrack(this._CoeReader, id);
                    // A child that is itself a group returns its own flattened list, which is
                    // copied in here, so nesting of any depth ends up flat.
                    object res = ProcessEntity(pChild, id);
                    if (res == null)
                        continue;
                    if (res is GeometricObj)
                    {
                        GeometricObj entity = (GeometricObj)res;
                        entities.Add(entity);
                    }
                    if (res is IEnumerable<GeometricObj>)
                    {
                        foreach (GeometricObj g in (IEnumerable<GeometricObj>)res)
                        {
                            entities.Add(g);
                        }
                    }
                }
            }
            return;
        }

        // ExclusionVolume - TRANS & thickness parameters
        // Encloses another entity (e.g. pipe) or space.
        // filled by the drain analysis program
        // ignored by Coordinator
        private static object ProcessExclusionVolume(IntPtr pObj) {
            // Reads a box-like volume as a pose and a thickness vector.
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation);

            Vector3D thickness;
            // With no default, a missing thickness parameter leaves the Z axis, and only a vector
            // read as zero length rejects the object.
            CoepGetVEC3(CoeUtils.CoeoGetNamedParam(pObj, "thickness"), out thickness, null);
            if(thickness.IsZeroLength) {
                return null;
            }
            thickness = _MToApi * thickness;
            return new GeometricObj(CoeUtils.CoeoGetName(pObj), origin, rotation, thickness);
        }

        // TriMesh
        private static object ProcessTriMesh(IntPtr pObj) {
            // The pose is read without the UCS step, so origin and rotation remain in file space
            // until each vertex is placed.
            Point3D origin;
            Quaternion rotation;
            CoepGetTRANS(pObj, out origin, out rotation, false);

            Point3D[] vertices;
            CoepGetPNTS3(CoeUtils.CoeoGetNamedParam(pObj, "vertices"), out vertices);

            double minValue;
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "minMappedValue"), out minValue, 0.0);
            double maxValue;
            CoepGetDBL(CoeUtils.CoeoGetNamedParam(pObj, "maxMappedValue"), out maxValue, 0.0);

            int[] stripIndices;
            CoeUtils.CoepGetIntArray(CoeUtils.CoeoGetNamedParam(pObj, "triStripIndices"), out stripIndices);

            int[] stripLengths;
            CoeUtils.CoepGetIntArray(CoeUtils.CoeoGetNamedParam(pObj, "triStripLens"), out stripLengths);

            // Vertices are given relative to the pose; each is placed by it, so the mesh itself
            // sits at the origin. They are narrowed to float only after the transform and unit
            // scaling are applied in double precision. Missing strip arrays make these loops
            // throw, which ProcessEntity catches.
            var pointsList = new List<Point3DFloat>();
            for(int i = 0; i < vertices.Length; ++i) {
                vertices[i] = origin + rotation * (Vector3D)vertices[i];
                ApplyUcsTransform(ref vertices[i]);
                pointsList.Add((Point3DFloat)vertices[i]);
            }

            var indicesList = new List<int>();
            for(int i = 0; i < stripIndices.Length; ++i) {
                indicesList.Add(stripIndices[i]);
            }

            var lengthsList = new List<int>();
            for(int i = 0; i < stripLengths.Length; ++i) {
                lengthsList.Add(stripLengths[i]);
            }

            return new GeometricObj(CoeUtils.CoeoGetName(pObj),
                Point3D.Origin,
                pointsList,
                indicesList,
                lengthsList);
        }


        // PointSet are not interesting.
        private static object ProcessPointSet(IntPtr pObj) {
            // Returns null rather than a type name, so ProcessEntity reports every point set as a
            // failed object.
            return null;
        }

        /// <summary>
        /// When the object has a pose parameter, rotation and translation are read from that nested
        /// object instead. A rotation is taken only when the four-element read reports success,
        /// otherwise it stays a default Quaternion. The method always returns 1.
        /// </summary>
        private static int CoepGetTRANS(IntPtr pObj, out Point3D origin, out Quaternion rotation, bool applyUCS = true) {
            IntPtr pPose = CoeUtils.CoeoGetNamedParam(pObj, "pose");
            if(pPose != IntPtr.Zero)    // If there is a pose, then get arrangement information from that.
            {
                // pObj is a by-value copy, so replacing it with the pose object affects only the
                // lookups below.
                CoeUtils.CoepGetCoecObject(pPose, out pObj);
            }

            origin = Point3D.Origin;
            rotation = new Quaternion();
            IntPtr p = CoeUtils.CoeoGetNamedParam(pObj, "rotation");
            double[] bfr;
            int cnt;
            if(p != IntPtr.Zero) {
                cnt = CoeUtils.CoepGetDoubleArray(p, out bfr);
                // The first three values become the vector part of the Quaternion constructor and
                // the fourth its scalar argument.
                if(cnt == 1) {
                    rotation = new Quaternion(new Vector3D(bfr[0], bfr[1], bfr[2]), bfr[3]);
                }
            }
            p = CoeUtils.CoeoGetNamedParam(pObj, "translation");
            if(p != IntPtr.Zero) {
                CoepGetPNT3(p, out origin, null);
            }

            // TriMesh passes false here: its pose places each vertex, and each vertex is then
            // transformed on its own.
            if(applyUCS)
            {
                // Applies UCS, scale and project to the whole pose at once, so both the origin and
                // the rotation are changed.
                ApplyUcsTransform(ref origin, ref rotation);
            }
            return 1;
        }

        /// <summary>
        /// Tries name, then Name. If neither yields a string, it reads the first annotation
        /// attribute, named Name or else at index 0, and takes that attribute's value. The count
        /// reports success; on every early return pVal keeps what the first lookup set.
        /// </summary>
        private static int CoeoGetPNAME(IntPtr pObj, out String pVal, String defValue) {
            IntPtr pName = CoeUtils.CoeoGetNamedParam(pObj, "name");
            if(pName == IntPtr.Zero) pName = CoeUtils.CoeoGetNamedParam(pObj, "Name");
            int count = CoepGetSTR(pName, out pVal, defValue);
            // Only a zero count from the direct lookups leads into the annotations; an empty
            // annotations object or one with no usable attribute returns the zero count unchanged.
            if(count == 0) {    // See if the annotations are available
                pName = CoeUtils.CoeoGetNamedParam(pObj, "annotations");
                if(pName == IntPtr.Zero) return count;
                uint nParam;
                IntPtr pAnno;
                CoeUtils.CoepGetCoecObject(pName, out pAnno);
                CoeUtils.CoeoGetParamCount(pAnno, out nParam);
                if(nParam == 0) return count;
                pName = CoeUtils.CoeoGetNamedParam(pAnno, "Name");
                if(pName == IntPtr.Zero) pName = CoeUtils.CoeoGetParam(pAnno, 0);
                if(pName == IntPtr.Zero) return count;

                IntPtr pAnnoAttribute;
                CoeUtils.CoepGetCoecObject(pName, out pAnnoAttribute);
                count = CoepGetSTR(CoeUtils.CoeoGetNamedParam(pAnnoAttribute, "value"), out pVal, defValue);
            }
            return count;
        }

        // Type INTEGER and CHAR
        private static int CoepGetINT(IntPtr pParam, out int pVal, int defValue) {
            // A missing parameter counts as success and yields the default, so readers treat an
            // absent optional integer like a read one.
            if(pParam == IntPtr.Zero) {
                pVal = defValue;
                return 1;
            }

            int count;
            int pType;
            CoeUtils.CoepGetType(pParam, out pType);
            switch(pType) {
                case CoeUtils.COE_BOOL:     // bool
                    int pInt;
                    count = CoeUtils.CoepGetBool(pParam, out pInt);
                    pVal = pInt;
                    break;
                case CoeUtils.COE_CHAR:     // char
                    char pChar;
                    count = CoeUtils.CoepGetChar(pParam, out pChar);
                    pVal = pChar;
                    break;
                case CoeUtils.COE_UCHAR:     // unsigned char
                    byte pByte;
                    count = CoeUtils.CoepGetUchar(pParam, out pByte);
                    pVal = pByte;
                    break;
                case CoeUtils.COE_SHORT:     // short
                    short pShort;
                    count = CoeUtils.CoepGetShort(pParam, out pShort);
                    pVal = pShort;
                    break;
                case CoeUtils.COE_USHORT:     // unsigned short
                    ushort pUShort;
                    count = CoeUtils.CoepGetUshort(pParam, out pUShort);
                    pVal = pUShort;
                    break;
                case CoeUtils.COE_INT:     // int
                    int pI;
                    count = CoeUtils.CoepGetInt(pParam, out pI);
                    pVal = pI;
                    break;
                case CoeUtils.COE_UINT:     // unsigned int
                    uint pUI;
                    count = CoeUtils.CoepGetUint(pParam, out pUI);
                    pVal = (int)pUI;
                    break;
                case CoeUtils.COE_LONG:     // long
                    int pL;
                    count = CoeUtils.CoepGetLong(pParam, out pL);
                    pVal = pL;
                    break;
                case CoeUtils.COE_ULONG:     // unsigned long
                    uint pUL;
                    count = CoeUtils.CoepGetUlong(pParam, out pUL);
                    pVal = (int)pUL;
                    break;

                // An unlisted parameter type logs the type and name and yields 0 with a zero
                // count; the default value is not used here.
                default:
                    CoePrint.printf(Extensions.Translate("INT-Incompatible type {0} in reading parameter {1}\n"), pType, CoeUtils.CoepGetName(pParam));
                    pVal = 0;
                    count = 0;
                    break;
            }

            return count;
        }

        // Type Double and Float
        private static int CoepGetDBL(IntPtr pParam, out double pVal, double defValue) {
            // A missing parameter yields the default with count 1. Float and double values are
            // both accepted and widened to double.
            if(pParam == IntPtr.Zero) {
                pVal = defValue;
                return 1;
            }

            int count;
            int pType;
            CoeUtils.CoepGetType(pParam, out pType);
            switch(pType) {
                case CoeUtils.COE_FLOAT:    //float
                    float fVal;
                    count = CoeUtils.CoepGetFloat(pParam, out fVal);
                    pVal = fVal;
                    break;
                case CoeUtils.COE_DOUBLE:    //double
                    double dBuff;
                    count = CoeUtils.CoepGetDouble(pParam, out dBuff); ;
                    pVal = dBuff;
                    break;

                // Unlike the integer reader, an unlisted type here falls back to the default
                // value, still with a zero count.
                default:
                    CoePrint.printf(Extensions.Translate("DBL-Incompatible type {0} in reading parameter {1}\n"), pType, CoeUtils.CoepGetName(pParam));
                    pVal = defValue;
                    count = 0;
                    break;
            }

            return count;
        }

        // Type Double Vector by default (Double Vector Array) (There is no Float VECTOR)
        private static int CoepGetVEC3(IntPtr pParam, out Vector3D pVal, Vector3D? defValue) {
            // The output starts as the default, or the Z axis when none is given. A missing
            // parameter then returns 1 only when a default was supplied.
            pVal = defValue.HasValue ? defValue.Value : Vector3D.ZAxis;
            if(pParam == IntPtr.Zero) {
                return (defValue.HasValue) ? 1 : 0;
            }
            int pType;
            CoeUtils.CoepGetType(pParam, out pType);
            if(pType != CoeUtils.COE_DOUBLE_ARRAY) {
                CoePrint.printf(Extensions.Translate("VEC-Incompatible type {0} in reading parameter {1}\n"), pType, CoeUtils.CoepGetName(pParam));
                return 0;
            }

            double[] bfr;
            // Accepts only a double array of exactly three values; any other length logs a message
            // and keeps the preset default or Z axis.
            if(CoeUtils.CoepGetDoubleArray(pParam, out bfr) != 1 || bfr.Length != 3) {
                CoePrint.printf(Extensions.Translate("Double array length is not 3 in reading parameter {0}\n"), CoeUtils.CoepGetName(pParam));
                return 0;
            }

            pVal = new Vector3D(bfr[0], bfr[1], bfr[2]);
            return (bfr.Length > 3) ? 0 : 1;    // An array with more than 3 values is considered an error
        }

        // Type PNT3 (Double[3], Float[3])
        private static int CoepGetPNT3(IntPtr pParam, out Point3D pVal, Point3D? defValue) {
            // Same default rules as the vector reader, but with the origin as fallback, and float
            // arrays are accepted as well as double arrays.
            if(pParam == IntPtr.Zero) {
                pVal = defValue.HasValue ? defValue.Value : Point3D.Origin;
                return (defValue.HasValue) ? 1 : 0;
            }

            int pType;
            CoeUtils.CoepGetType(pParam, out pType);
            switch(pType) {
                case CoeUtils.COE_FLOAT_ARRAY:        // float
                    float[] bfrFloat;
                    if(CoeUtils.CoepGetFloatArray(pParam, out bfrFloat) != 1 || bfrFloat.Length != 3) {
                        CoePrint.printf(Extensions.Translate("Float array length is not 3 in reading parameter {0}\n"), CoeUtils.CoepGetName(pParam));
                        pVal = defValue.HasValue ? defValue.Value : Point3D.Origin;
                        return 0;
                    }
                    pVal = new Point3D(bfrFloat[0], bfrFloat[1], bfrFloat[2]);
                    return (bfrFloat.Length > 3) ? 0 : 1;

                case CoeUtils.COE_DOUBLE_ARRAY:
                    double[] bfrDouble;
                    if(CoeUtils.CoepGetDoubleArray(pParam, out bfrDouble) != 1 || bfrDouble.Length != 3) {
                        CoePrint.printf(Extensions.Translate("Double array length is not 3 in reading parameter {0}\n"), CoeUtils.CoepGetName(pParam));
                        pVal = defValue.HasValue ? defValue.Value : Point3D.Origin;
                        return 0;
                    }
                    pVal = new Point3D(bfrDouble[0], bfrDouble[1], bfrDouble[2]);
                    return (bfrDouble.Length > 3) ? 0 : 1;

                default:
                    CoePrint.printf(Extensions.Translate("PNT-Incompatible type {0} in reading parameter {1}\n"), pType, CoeUtils.CoepGetName(pParam));
                    pVal = defValue.HasValue ? defValue.Value : Point3D.Origin;
                    return 0;
            }
        }

        // Type Array of PNT3 (Double[3][], Float[3][])
        private static int CoepGetPNTS3(IntPtr pParam, out Point3D[] pVal) {
            // Splits a flat float or double array into points, three values each: nine values give
            // three points. A length that is not a multiple of 3, or a missing parameter, returns
            // 0 with pVal null.
            pVal = null;
            if(pParam == IntPtr.Zero) {
                return 0;
            }

            int pType;
            int i, j;
            CoeUtils.CoepGetType(pParam, out pType);
            switch(pType) {
                case CoeUtils.COE_FLOAT_ARRAY:        // float
                    float[] fbfr;
                    if(CoeUtils.CoepGetFloatArray(pParam, out fbfr) != 1 || fbfr.Length % 3 != 0) {
                        CoePrint.printf(Extensions.Translate("Float array length is not 3 times in reading parameter {0}\n"), CoeUtils.CoepGetName(pParam));
                        return 0;
                    }
                    // Integer division is exact here because the length was checked as a multiple
                    // of 3.
                    int count = fbfr.Length / 3;
                    pVal = new Point3D[count];
                    for(i = 0, j = 0; i < count; ++i, j += 3) {
                        pVal[i] = new Point3D(fbfr[j], fbfr[j + 1], fbfr[j + 2]);
                    }
                    return 1;

                case CoeUtils.COE_DOUBLE_ARRAY:
                    double[] dbfr;
                    if(CoeUtils.CoepGetDoubleArray(pParam, out dbfr) != 1 || dbfr.Length % 3 != 0) {
                        CoePrint.printf(Extensions.Translate("Double array length is not 3 times in reading parameter {0}\n"), CoeUtils.CoepGetName(pParam));
                        return 0;
                    }
                    count = dbfr.Length / 3;
                    pVal = new Point3D[count];
                    for(i = 0, j = 0; i < count; ++i, j += 3) {
                        pVal[i] = new Point3D(dbfr[j], dbfr[j + 1], dbfr[j + 2]);
                    }
                    return 1;

                default:
                    CoePrint.printf(Extensions.Translate("PNT-Incompatible type in reading parameter {0}\n"), CoeUtils.CoepGetName(pParam));
                    return 0;
            }
        }

        // Type Array of PNT2 (Double[2][], Float[2][])
        private static int CoepGetPNTS2(IntPtr pParam, out Point2D[] pVal) {
            // Two-value version of the point array reader: six values give three 2D points, an odd
            // length or missing parameter leaves pVal null.
            pVal = null;
            if(pParam == IntPtr.Zero) {
                return 0;
            }

            int pType;
            int i, j;
            CoeUtils.CoepGetType(pParam, out pType);
            switch(pType) {
                case CoeUtils.COE_FLOAT_ARRAY:    // TYPE_BFLOAT
                    float[] fbfr;
                    if(CoeUtils.CoepGetFloatArray(pParam, out fbfr) != 1 || fbfr.Length % 2 != 0) {
                        CoePrint.printf(Extensions.Translate("Float array length is not 2 times in reading parameter {0}\n"), CoeUtils.CoepGetName(pParam));
                        return 0;
                    }
                    int count = fbfr.Length / 2;
                    pVal = new Point2D[count];
                    for(i = 0, j = 0; i < count; ++i, j += 2) {
                        pVal[i] = new Point2D(fbfr[j], fbfr[j + 1]);
                    }
                    return 1;

                case CoeUtils.COE_DOUBLE_ARRAY:    // TYPE_BDOUBLE
                    double[] dbfr;
                    if(CoeUtils.CoepGetDoubleArray(pParam, out dbfr) != 1 || dbfr.Length % 2 != 0) {
                        CoePrint.printf(Extensions.Translate("Double array length is not 2 times in reading parameter {0}\n"), CoeUtils.CoepGetName(pParam));
                        return 0;
                    }
                    count = dbfr.Length / 2;
                    pVal = new Point2D[count];
                    for(i = 0, j = 0; i < count; ++i, j += 2) {
                        pVal[i] = new Point2D(dbfr[j], dbfr[j + 1]);
                    }
                    return 1;

                default:
                    CoePrint.printf(Extensions.Translate("PNT-Incompatible type in reading parameter {0}\n"), CoeUtils.CoepGetName(pParam));
                    return 0;
            }
        }

        // Type String
        private static int CoepGetSTR(IntPtr pParam, out String pVal, String defValue) {
            // With a null default, a missing parameter returns 0 and sets pVal to null, so callers
            // can tell absent from present.
            if(pParam == IntPtr.Zero) {
                pVal = defValue;
                return (defValue != null) ? 1 : 0;       // When defValue == null, this behaves as non-default method
            }
            return CoeUtils.CoepGetString(pParam, out pVal);
        }

        /// <summary>
        /// True only for a Vertex3d whose annotations object has exactly one parameter, named Text
        /// or Note, whose nested object holds a readable value string; that string is returned
        /// through textString.
        /// </summary>
        private static bool IsTextObject(IntPtr pObj, out String textString) {
            textString = null;

            if(String.Compare(CoeUtils.CoeoGetName(pObj), "Vertex3d") != 0) {
                return false;
            }

            IntPtr pNotes = CoeUtils.CoeoGetNamedParam(pObj, "annotations");
            if(pNotes == IntPtr.Zero) {
                return false;
            }

            IntPtr pAnnotationObject;
            CoeUtils.CoepGetCoecObject(pNotes, out pAnnotationObject);
            uint nParam;
            CoeUtils.CoeoGetParamCount(pAnnotationObject, out nParam);
            // A vertex with several annotations is not treated as text.
            if(nParam != 1) {
                return false;
            }

            pNotes = CoeUtils.CoeoGetNamedParam(pAnnotationObject, "Text");
            if(pNotes == IntPtr.Zero) pNotes = CoeUtils.CoeoGetNamedParam(pAnnotationObject, "Note");
            if(pNotes == IntPtr.Zero) {
                return false;
            }

            IntPtr pValue;
            CoeUtils.CoepGetCoecObject(pNotes, out pValue);

            return (CoepGetSTR(CoeUtils.CoeoGetNamedParam(pValue, "value"), out textString, null) == 1);
        }


        /// <summary>
        /// Logs the full exception when its HRESULT is zero; otherwise logs only the message and
        /// the HRESULT in hexadecimal.
        /// </summary>
        private void WriteException(String message, Exception e) {
            int hr = Marshal.GetHRForException(e);
            if(hr == 0) {
                Console.WriteLine("{0}\n{1}", message, e);
            }
            else {
                Console.WriteLine("{0} HRESULT = {1:X}", message, hr);
            }
        }
        #endregion

        #region CoordTransform
        /// <summary>
        /// Reads rotation and translation straight from the given pose object, with no pose lookup,
        /// no unit scaling and no UCS or project transform. Missing parts stay the origin and a
        /// default Quaternion.
        /// </summary>
        public static int CoepGetCoordTrans(IntPtr pPose, out Point3D origin, out Quaternion rotation) {
            origin = Point3D.Origin;
            rotation = new Quaternion();
            IntPtr p = CoeUtils.CoeoGetNamedParam(pPose, "rotation");
            if(p != IntPtr.Zero) {
                double[] bfr;
                int cnt = CoeUtils.CoepGetDoubleArray(p, out bfr);
                if(cnt == 1) {
                    rotation = new Quaternion(new Vector3D(bfr[0], bfr[1], bfr[2]), bfr[3]);
                }
            }
            p = CoeUtils.CoeoGetNamedParam(pPose, "translation");
            if(p != IntPtr.Zero) {
                CoepGetPNT3(p, out origin, null);
            }
            return 1;
        }

        /// <summary>
        /// ImportCoeCoord derives a transformation from the open reader; its inverse is stored as
        /// the static UCS transform for all later reads, and its result code is passed back
        /// unchanged.
        /// </summary>
        public int GetImportCoordSystem() {
            Garrolor.Coe.Tools.ImportCoeCoord aCoordSystemSetter = new Garrolor.Coe.Tools.ImportCoeCoord();
            int res = aCoordSystemSetter.GetImportCoordSystem(this._CoeReader, out _UcsTransformation);
            // Reading the inverse assumes the out value was assigned, which an out parameter
            // guarantees.
            _UcsTransformation = _UcsTransformation.Inverse;

            return res;
        }

        /// <summary>
        /// Sets a default-constructed Transformation, so no coordinate-system change is applied
        /// before scaling and the project transform.
        /// </summary>
        public void InitIdentityUcs() {
            _UcsTransformation = new Transformation();
        }

        /// <summary>
        /// Stores a new Transformation built from the argument; like the other setters it affects
        /// every instance, since the field is static.
        /// </summary>
        public void SetUcsTransform(Transformation ucsTxf) {
            _UcsTransformation = new Transformation(ucsTxf);
        }

        /// <summary>
        /// Order matters: the UCS transform works in file units, then the point is scaled, then the
        /// project transform runs in scaled units.
        /// </summary>
        public static void ApplyUcsTransform(ref Point3D rPoint) {
            rPoint = _UcsTransformation.ApplyTo(rPoint);
            rPoint = _MToApi * rPoint;
            rPoint = _ProjectTransformation.ApplyTo(rPoint);
        }

        /// <summary>
        /// Rotates only, using the quaternion parts of the UCS and project transforms; a direction
        /// is not translated or scaled.
        /// </summary>
        public static void ApplyUcsTransform(ref Vector3D rAxis) {
            rAxis = _UcsTransformation.Quaternion * rAxis;
            rAxis = _ProjectTransformation.Quaternion * rAxis;
        }

        /// <summary>
        /// Builds a transformation from the pose, composes it with the UCS, scales only the
        /// translation, then composes the project transform, and writes back both the position and
        /// the rotation.
        /// </summary>
        public static void ApplyUcsTransform(ref Point3D rPoint, ref Quaternion quaterion) {
            Transformation tXf = new Transformation(rPoint, quaterion);
            tXf.Apply(_UcsTransformation);
            tXf.Translation = _MToApi * tXf.Translation;
            tXf.Apply(_ProjectTransformation);
            rPoint = tXf.Translation;
            quaterion = tXf.Quaternion;
        }
        #endregion
    }
}
