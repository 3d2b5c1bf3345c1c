/*
 * Converts between an exchanged rectangular box, given as a center, a quaternion pose and length,
 * width and height, and a Revit DirectShape. Import builds a closed rectangle profile around the
 * origin and extrudes it along +Z. It then shifts, rotates and moves the shape, in that order.
 * SetEntity works the other way: it walks an element's geometry into curve loops and accepts it
 * only as six four-line loops. Measured in a frame built from the first loop by CalculatePose,
 * those edges must share one length per axis.
 */
using System;
using System.Collections.Generic;
using SelviZa.LinearAlgebra;
using Transform = Autodesk.Revit.DB.Transform;
using Garrolor.Coe.API;
using Autodesk.Revit.DB;

namespace Garrolor.Coe.Models
{
    public class RectangularBoxModel : GeometryModel
    {
        /// <summary>
        /// The Revit element created by Import, which also hands it to the base Entity.
        /// </summary>
        public DirectShape RectangularBox { get; set; }

        public Point3D CoeCenter { get; set; }
        public Quaternion CoePose { get; set; }
        /// <summary>
        /// X, Y and Z are copied into CoeLength, CoeWidth and CoeHeight by both Import and
        /// SetEntity.
        /// </summary>
        public Vector3D CoeDimensions { get; set; }
        public double CoeLength { get; set; }
        public double CoeWidth { get; set; }
        public double CoeHeight { get; set; }
        /// <summary>
        /// Closed rectangle outline set by Import: five corners, the last repeating the first.
        /// </summary>
        public Point2D[] points { get; set; }

        /// <summary>
        /// Revit-side values derived from the Coe* ones during Import; Height is CoeHeight after
        /// MToApi.
        /// </summary>
        private double Height { get; set; }
        private List<XYZ> Points { get; set; }
        private XYZ Origin { get; set; }
        private XYZ Axis { get; set; }
        private double Angle { get; set; }
        private XYZ Direction { get; set; }

        public RectangularBoxModel() : base() { }

        public override void Import(Document doc, GeometricObj entity)
        {
            try
            {
                // Parameters 0, 1 and 2 must hold center, pose and dimensions in that order; any
                // exception raised here or below is caught and stored in Error.
                CoeCenter = entity._Parameters[0].ToPoint3D();
                CoePose = entity._Parameters[1].ToQuaternion();
                CoeDimensions = entity._Parameters[2].ToVector3D();
                CoeLength = CoeDimensions.X;
                CoeWidth = CoeDimensions.Y;
                CoeHeight = CoeDimensions.Z;

                // Corners run counter-clockwise around the origin and the fifth closes the loop;
                // e.g. length 2, width 1 gives (-1,-0.5), (1,-0.5), (1,0.5), (-1,0.5), (-1,-0.5).
                points = new Point2D[]
                {
                    new Point2D(-CoeLength / 2.0, -CoeWidth / 2.0),
                    new Point2D(CoeLength / 2.0, -CoeWidth / 2.0),
                    new Point2D(CoeLength / 2.0, CoeWidth / 2.0),
                    new Point2D(-CoeLength / 2.0, CoeWidth / 2.0),
                    new Point2D(-CoeLength / 2.0, -CoeWidth / 2.0)
                };

                Height = CoeHeight.MToApi();
                Points = points.Get2DProfile();
                Origin = CoeCenter.ToXYZ();
                Axis = CoePose.Axis.ToXYZ();
                Angle = CoePose.Angle;
                Direction = XYZ.BasisZ;
                var solids = new List<Solid>();
                // The profile lies around the origin and is extruded along +Z by Height.
                solids.Add(Generic.CreateExtrustion(doc, Points, Direction, Height));
                RectangularBox = Generic.CreateDirectShape(doc, solids, BuiltInCategory.OST_GenericModel, "GARROLOR COE", "COEImporter");
                this.Entity = RectangularBox;
                // The downward shift by half the height, e.g. 3 for Height 6, is done before the
                // rotation, which pivots about the world origin.
                ElementTransformUtils.MoveElement(doc, RectangularBox.Id, XYZ.BasisZ * -0.5 * Height);
                // The rotation axis passes through the world origin, so this rotation must come
                // before the final move to Origin; swapping them would swing the box around the
                // origin instead of turning it in place.
                Autodesk.Revit.DB.Line axislineRotation = doc.CreateNewLineBound(XYZ.Zero, Axis);
                ElementTransformUtils.RotateElement(doc, RectangularBox.Id, axislineRotation, Angle);
                ElementTransformUtils.MoveElement(doc, RectangularBox.Id, Origin);
            }
            catch (Exception e)
            {
                // Failures are reported through Error rather than thrown, so callers have to check
                // it.
                this.Error = string.Format("RectangularBox: {0}".Translate(), e.Message);
            }
        }

        /// <summary>
        /// Builds a frame from three points: z runs from sp to ep and xp only picks the x side.
        /// Returns null when either vector is shorter than 1e-05, when the two are equal within
        /// tolerance, or when they are parallel so their cross product vanishes.
        /// </summary>
        public static Quaternion CalculatePose(XYZ sp, XYZ ep, XYZ xp)
        {
            Vector3D vz = (ep - sp).ToVector3D();
            Vector3D vx = (xp - sp).ToVector3D();
            if (vz.Length < 1e-05 || vx.Length < 1e-05) return null;
            if (vz.EqualsWithinAbsoluteTolerance(vx)) return null;
            Vector3D vy = vz.Cross(vx);
            if (vy.Length < 1e-05)
                return null;
            // Recomputing x as y cross z makes it perpendicular to z while keeping it on xp's
            // side; e.g. sp at the origin, ep (0,0,2), xp (1,0,1) gives y (0,2,0) and x (4,0,0).
            vx = vy.Cross(vz);
            return Generic.CalculatePose(vz, vx, vy);
        }

        /// <summary>
        /// Recognizes an element as a rectangular box and fills the Coe* fields from it, returning
        /// false otherwise. CoePose may already be overwritten when false is returned, since it is
        /// set from the first loop before the edge checks.
        /// </summary>
        public override bool SetEntity(Element entity, ViewDetailLevel detailLevel)
        {

            Autodesk.Revit.DB.Options opt = Utilities.GetGeometryExportOptions(detailLevel);

            GeometryElement geometryElement = entity.get_Geometry(opt);
            var curveLoops = new List<CurveLoop>();
            // Collects the geometry's boundary loops; a box must give exactly six, one per face.
            GeometryVisitor.Travel(geometryElement, curveLoops, 6);

            var eps = 1e-05;

            bool isBox = false;

            // length
            double xDim = 0.0;
            // width
            double yDim = 0.0;
            // height
            double zDim = 0.0;

            // Identity until the first loop replaces it with the world-to-box transform used for
            // every later edge.
            Transform transform = Transform.CreateTranslation(new XYZ());

            if (curveLoops.Count == 6)
            {
                isBox = true;
                for (int i = 0; i < curveLoops.Count && isBox; ++i)
                {
                    var lines = new List<Autodesk.Revit.DB.Line>();
                    // Non-line curves are dropped here, so a face with arcs fails the four-line
                    // test below.
                    foreach (var curve in curveLoops[i])
                    {
                        if (curve is Autodesk.Revit.DB.Line)
                        {
                            lines.Add(curve as Autodesk.Revit.DB.Line);
                        }
                    }

                    // If count is not correct - it's not a box.
                    if (lines.Count != 4)
                    {
                        return false;
                    }

                    if (i == 0)
                    {
                        XYZ p0 = lines[0].Origin;
                        XYZ p1 = lines[1].Origin;
                        XYZ p2 = lines[2].Origin;
                        if (p2.IsAlmostEqualTo(p0) || p2.IsAlmostEqualTo(p1))
                        {
                            p2 = lines[3].Origin;
                        }

                        this.CoePose = CalculatePose(p0, p1, p2);
                        if (this.CoePose == null)
                        {
                            return false;
                        }

                        // With origin p0 and then inverted, the transform maps world coordinates
                        // into the box's own frame.
                        transform = CoePose.ToTransform();
                        transform.Origin = p0;
                        transform = transform.Inverse;
                    }

                    for (int j = 0; j < lines.Count && isBox; ++j)
                    {
                        // Line directions are unit vectors, so direction times length is the whole
                        // edge; OfVector ignores translation, so only the rotation applies.
                        // Absolute values make opposite edges compare equal.
                        var v = (transform.OfVector(lines[j].Direction) * lines[j].Length).ToVector3D();
                        v.X = Math.Abs(v.X);
                        v.Y = Math.Abs(v.Y);
                        v.Z = Math.Abs(v.Z);
                        if (v.X > eps)
                        {
                            // Zero means the axis has no length yet: the first edge with a
                            // component above eps sets it, and any later edge differing by more
                            // than eps rejects the box; e.g. x edges of 2, 2.000001 and 2.1 pass,
                            // pass and fail.
                            if (xDim == 0)
                            {
                                xDim = v.X;
                            }
                            else if (Math.Abs(v.X - xDim) > eps)
                            {
                                isBox = false;
                            }
                        }

                        if (v.Y > eps)
                        {
                            if (yDim == 0)
                            {
                                yDim = v.Y;
                            }
                            else if (Math.Abs(v.Y - yDim) > eps)
                            {
                                isBox = false;
                            }
                        }

                        if (v.Z > eps)
                        {
                            if (zDim == 0)
                            {
                                zDim = v.Z;
                            }
                            else if (Math.Abs(v.Z - zDim) > eps)
                            {
                                isBox = false;
                            }
                        }
                    }
                }
            }
            if (isBox)
            {
                this.CoeDimensions = new Vector3D(xDim, yDim, zDim);
                this.CoeLength = CoeDimensions.X;
                this.CoeWidth = CoeDimensions.Y;
                this.CoeHeight = CoeDimensions.Z;

                // Inverting again turns the transform back into box-to-world so the local center
                // point can be placed.
                transform = transform.Inverse;
                // The local point (xDim/2, yDim/2, -zDim) is what gets stored as CoeCenter; e.g.
                // dimensions 2, 4, 6 give local (1, 2, -6) before the transform.
                var c = new Vector3D(xDim / 2.0, yDim / 2.0, -zDim).ToXYZ();
                c = transform.OfPoint(c);
                this.CoeCenter = c.ToPoint3D();
            }
            return isBox;
        }

        public override string GetModelName()
        {
            return "Rectangular";
        }
    }
}
