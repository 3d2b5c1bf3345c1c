// Stand-in for the interfaces of the point-cloud engine's COM type library
// (SelviZa.CloudWorx.Interface), as plain managed interfaces: the members the add-in uses, and
// empty interfaces for those that only name a coclass of SelviZa/src/CloudWorx/CoClass.
using System;

namespace SelviZa.CloudWorx.Interface
{
    /// <summary>The engine session; it hands out the factory creator.</summary>
    public interface ICwSession : IDisposable
    {
        ICwFactoryCreator GetFactoryCreator(string name);
    }

    /// <summary>Gives the factories by name: ColorMap, Clipping, Project, Shape, StorageBrowser,
    /// View, Fitting, Clash, TruSpace.</summary>
    public interface ICwFactoryCreator
    {
        object GetFactory(string name);
    }

    public interface ICwShapeFactory
    {
        ICwCylinder CreateCylinder(CwDouble3D start, CwDouble3D end, double radius);
        ICwPlanarPatch CreatePatch(int nVertex, CwDouble3D[] boundary);
        ICwLine3d CreateLine(CwDouble3D start, CwDouble3D end);
        ICwArc3d CreateArc3P(CwDouble3D start, CwDouble3D mid, CwDouble3D end);
        ICwArc3d CreateCircle3P(CwDouble3D p0, CwDouble3D p1, CwDouble3D p2);
    }

    public interface ICwClippingFactory
    {
        ICwFence CreateRectangle(ICwViewCamera camera, int x0, int y0, int x1, int y1);
    }

    public interface ICwViewFactory
    {
        ICwViewCamera CreateViewCamera();
    }

    /// <summary>
    /// A view's camera. Frame: d = ViewDir, r = unit(d x UpDir), u = r x d; pixel (0,0) is the top-left
    /// corner, y grows downwards. Perspective: f = (Height/2)/tan(FieldOfView/2),
    /// px = Width/2 + f (q.r)/(q.d), py = Height/2 - f (q.u)/(q.d); orthographic: s = Height/ImageSize,
    /// px = Width/2 + s (q.r), py = Height/2 - s (q.u); q = p - CameraOrigin. The engine's native side
    /// (CYUPDATEVIEW) uses the same model.
    /// </summary>
    public interface ICwViewCamera
    {
        int Width { get; }
        int Height { get; }
        int ScalePolicy { get; }
        /// <summary>Model-units height of the view (orthographic).</summary>
        double ImageSize { get; }
        bool IsOrthographic { get; }
        CwDouble3D CameraOrigin { get; }
        /// <summary>Rotation taking X to the view's right, Y to its up and -Z to the view direction.</summary>
        CwQuat4D CameraRotation { get; }
        /// <summary>Vertical field of view in radians (perspective).</summary>
        double FieldOfView { get; }
        CwDouble3D ViewDir { get; }
        CwDouble3D UpDir { get; }
        bool HasNearClip { get; }
        bool HasFarClip { get; }
        double NearClip { get; }
        double FarClip { get; }

        /// <summary>Sets the camera: pixel size, projection, eye, view and up directions, vertical
        /// field of view (radians, perspective) and model-units view height (orthographic).</summary>
        void SetView(int width, int height, bool isOrthographic, CwDouble3D eye, CwDouble3D viewDir, CwDouble3D upDir,
            double fieldOfView, double orthoHeight);

        /// <summary>Pixel of a point; false when it lies behind the camera or outside the image.</summary>
        bool ProjectPoint(CwDouble3D p, out int px, out int py);

        /// <summary>The point of the pixel on the plane through p facing the camera.</summary>
        void UnprojectPoint(int px, int py, ref CwDouble3D p);
    }

    public interface ICwGeometricObj
    {
    }

    public interface ICwCurve3d : ICwGeometricObj
    {
        CwDouble3D StartPoint { get; }
        CwDouble3D EndPoint { get; }
    }

    public interface ICwLine3d : ICwCurve3d
    {
    }

    public interface ICwPolyline3d : ICwCurve3d
    {
        int VertexCount { get; }
        CwDouble3D Vertex(int i);
    }

    /// <summary>Arc of Radius about Pose.Translation, from the pose X axis sweeping EndAngle
    /// (radians) about the pose Z axis.</summary>
    public interface ICwArc3d : ICwCurve3d
    {
        CwRigidTxf Pose { get; }
        double Radius { get; }
        double EndAngle { get; }
    }

    public interface ICwSurface : ICwGeometricObj
    {
        CwRigidTxf Pose { get; }
        CwDouble3D Origin { get; }
    }

    /// <summary>Cylinder from Origin along the pose Z axis over Height.</summary>
    public interface ICwCylinder : ICwSurface
    {
        double Height { get; }
        double Radius { get; }
    }

    /// <summary>Planar patch: vertices in the pose's XY plane.</summary>
    public interface ICwPlanarPatch : ICwSurface
    {
        int VertexCount { get; }
        CwDouble2D Vertex(int i);
    }

    public interface ICwFence { }
    public interface ICwColorMappingFactory { }
    public interface ICwProjectFactory { }
    public interface ICwStorageBrowserFactory { }
    public interface ICwFittingFactory { }
    public interface ICwClashFactory { }
    public interface ICwTruSpaceFactory { }

    // Interfaces that only name a coclass.
    public interface ICwAppearance { }
    public interface ICwBitmapWithDepth { }
    public interface ICwCamera { }
    public interface ICwCappable { }
    public interface ICwCellEnumerator { }
    public interface ICwCircularFence { }
    public interface ICwClashResult { }
    public interface ICwClashTool { }
    public interface ICwClipPlanes { }
    public interface ICwClipping { }
    public interface ICwClippingGroup { }
    public interface ICwClippingManager { }
    public interface ICwCluster { }
    public interface ICwClusterEnumerator { }
    public interface ICwColorMapping { }
    public interface ICwCone { }
    public interface ICwDemolishManager { }
    public interface ICwDemolishVolume { }
    public interface ICwDistanceMapping { }
    public interface ICwElbow { }
    public interface ICwElevationMapping { }
    public interface ICwEllipticArc3d { }
    public interface ICwFindFlange { }
    public interface ICwFindFromSeed { }
    public interface ICwFindPatch { }
    public interface ICwFindSteel { }
    public interface ICwFitFromPoints { }
    public interface ICwFitPatch { }
    public interface ICwFitPolyline { }
    public interface ICwFitQuality { }
    public interface ICwFitResult { }
    public interface ICwFitSteel { }
    public interface ICwFittingTools { }
    public interface ICwFlange { }
    public interface ICwHalfSpace { }
    public interface ICwIntensityMapping { }
    public interface ICwLayer { }
    public interface ICwLayerManager { }
    public interface ICwLimitBox { }
    public interface ICwNode { }
    public interface ICwNodeEnumerable { }
    public interface ICwNodeEnumerator { }
    public interface ICwPickRay { }
    public interface ICwPlanarPolyline { }
    public interface ICwPlanarPolylineExtrusion { }
    public interface ICwPlane { }
    public interface ICwPlaneWithBasis { }
    public interface ICwPointBinaryEnumerator { }
    public interface ICwPointCloud { }
    public interface ICwPointEnumerable { }
    public interface ICwPointEnumerator { }
    public interface ICwPointRecord { }
    public interface ICwPointSource { }
    public interface ICwPointSourceManager { }
    public interface ICwPointVisualBlock { }
    public interface ICwPreferences { }
    public interface ICwProgressMonitor { }
    public interface ICwProject { }
    public interface ICwQueryConstraint { }
    public interface ICwRectangularBox { }
    public interface ICwReducer { }
    public interface ICwReducingElbow { }
    public interface ICwRenderAsBitmap { }
    public interface ICwRenderPoints { }
    public interface ICwRenderer { }
    public interface ICwScan { }
    public interface ICwScanEnumerable { }
    public interface ICwScanEnumerator { }
    public interface ICwScanWorldEnumerable { }
    public interface ICwScanWorldEnumerator { }
    public interface ICwScanWorldWithTransform { }
    public interface ICwScanner { }
    public interface ICwShapeFactoryEx { }
    public interface ICwSlice { }
    public interface ICwSphere { }
    public interface ICwStdShapeExtrusion { }
    public interface ICwStorageBrowser { }
    public interface ICwTee { }
    public interface ICwTorus { }
    public interface ICwTriangularMesh { }
    public interface ICwTruSpaceSetup { }
    public interface ICwUcs { }
    public interface ICwUcsManager { }
    public interface ICwUnifiedPointCloudEnumerable { }
    public interface ICwUnifiedPointCloudEnumerator { }
    public interface ICwValve { }
    public interface ICwVertex { }
    public interface ICwView { }
    public interface ICwViewSettings { }
}
