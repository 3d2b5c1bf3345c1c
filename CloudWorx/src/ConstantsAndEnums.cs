/*
 * Gathers shared enums and constants for the transformation, alignment, fence, limit-box, column
 * and flange-fitting tools, a few library and family key strings, a fixed-layout struct carrying
 * pipe and flange fit geometry, and a mesh output interface. None of it holds state. The explicit
 * enum values and const fields are fixed at compile time, so renumbering them changes what every
 * caller stores or compares.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using SelviZa.CloudWorx;
using SelviZa.CloudWorx.ClickOnceSupport;
using SelviZa.CloudWorx.DataExChange;
using SelviZa.CloudWorx.Interface;
using SelviZa.CloudWorx.NetcoreWrapper;
using SelviZa.CloudWorx.Util;
using SelviZa.LinearAlgebra;

namespace CloudWorx
{
    /// <summary>
    /// None is 0, so a default value of this enum means no automatic transformation.
    /// </summary>
    public enum AutoTransformationMode
    {
        None,
        Move,
        Rotate,
        AlignToPlane,
        Align3Points,
        Align3Planes,
        Align2Axes,
        Align2Lines,
        Transform,
    }

    public enum ManualTransformationMode
    {
        MoveInUnits,
        MoveInPixels,
        Rotate,
        SetPosition,
        SetRotation,
        Transform,
        DiscardAll,
    }

    public enum AlignmentType
    {
        World,
        WorkPlane,
        View,
    }

    public enum AxisType
    {
        XAxis,
        YAxis,
        ZAxis
    }

    public enum FenceToolState
    {
        Rectangle,
        Polygon,
        Circle,
        Pick
    }

    public enum LimitBoxToolType
    {
        /// <summary>
        /// The explicit values 0..2 keep the numbers stable if the members are reordered.
        /// </summary>
        FourPoints = 0,
        ThreePoints = 1,
        TwoPointsAndHeight = 2
    }

    public enum GridLineToolMode
    {
        WallBaseLineProjection
    }

    public static class ConstUtil
    {
        #region Constants

        /// <summary>
        /// Multiply degrees by this to get radians, for example 90 * Deg2Rad = π/2 ≈ 1.5708.
        /// </summary>
        public const double Deg2Rad = Math.PI / 180;

        /// <summary>
        /// Lengths are in feet: 1 mm = 0.00328084 ft and 1 m = 3.28084 ft, so RmsErrorMax is
        /// exactly 1000 times RmsErrorMin.
        /// </summary>
        public const double RmsErrorMin = 0.00328084; // 1mm

        public const double RmsErrorMax = 3.28084; // 1m

        #endregion Constants

        #region Keys

        // Connectors

        public const String MetricLibraryKey = "Metric Library";

        public const String ImperialLibraryKey = "Imperial Library";

        public const String ElbowFamily = "Elbow - Generic";

        public const String NominalRadius = "Nominal Radius";

        #endregion Keys
    }

    public enum OverlapType
    {
        Floor,              //!< The floor overlap type.
        Ceiling,            //!< The ceiling overlap type.
        Roof,               //!< The roof overlap type.
    }

    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum PointCloudEngineType
    {
        CloudWorx = 2201,
    }

    public enum LocalSwitchSketchPlanEnum
    {
        AlignView,
        AlignViewAndAgainstCurrentSketchPlane
    }

    public enum ColumnType
    {
        /// <summary>
        /// -1 marks no column and leaves 0 and 1 for the two shapes; FitProfileType uses the same
        /// -1/0/1 scheme.
        /// </summary>
        None = -1,
        Round = 0,
        Rectangular = 1
    }

    /// <summary>
    /// Sequential layout with 4-byte packing fixes the field order and offsets, so reordering or
    /// inserting fields changes the layout.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct FitFlangeState
    {
        public int _Appliable;

        public XYZ _PipeStart;
        public XYZ _PipeEnd;
        public double _PipeRadius;

        public XYZ _CenterPoint;
        public double _FlangeRadius;
        public double _FlangeThickness;
        public double _HubRadius;
        public double _HubLength;
        public CwDouble3D _Axis;
    };

    public enum FitProfileType
    {
        INVALID = -1,
        Round = 0,
        Rectangular = 1,
    }

    public enum FlangeMethodType
    {
        Neighboring,
        East,
        North,
        Up,
        ViewX,
        ViewY,
        Twopoint,
        Threepoint
    }

    public enum FittingGeoType
    {
        Cylinder = 0,
        Patch = 1,
        Polyline = 2
    }

    public interface IMeshDump
    {
        /// <summary>
        /// Takes the three corner points of a triangle directly, whereas AddFace takes three int
        /// indices and SetPoints supplies a list of points.
        /// </summary>
        void Triangle(Point3D v1, Point3D v2, Point3D v3);

        void AddFace(int v1, int v2, int v3);

        void SetPoints(IList<Point3D> Points);
    }

    public enum Colormodeltype
    {
        rgb = 0,
        intensity,
        grayscale
    }
}
