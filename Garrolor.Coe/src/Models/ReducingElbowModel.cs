/*
 * Converts between an exchanged reducing elbow, given as an origin, a quaternion pose, two minor
 * radii, a major radius, a sweep angle and a miter count, and an instance of a Revit
 * reducing-elbow family. Import places and sizes the family at the world origin and turns and
 * offsets it into a fixed base layout. It then applies the pose and moves it to the origin.
 * SetEntity recovers the pose from a native instance by rotating it into that layout inside a
 * rolled-back subtransaction and composing each step. It then derives the exchanged origin from
 * the sweep geometry. Non-native instances go through SetFaces.
 */
using System;
using System.Collections.Generic;
using SelviZa.LinearAlgebra;
using Garrolor.Coe.API;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;

namespace Garrolor.Coe.Models
{
    public class ReducingElbowModel : GeometryModel
    {
        /// <summary>
        /// The placed or inspected family instance; both paths also set it as the base Entity.
        /// </summary>
        public FamilyInstance ReducingElbow { get; set; }

        public Point3D CoeOrigin { get; set; }
        public Quaternion CoePose { get; set; }
        public double CoeRadiusMinor { get; set; }
        public double CoeRadiusMinor1 { get; set; }
        public double CoeRadiusMajor { get; set; }
        public double CoeSweepAngle { get; set; }
        public int CoeMiterCount { get; set; }

        private XYZ Origin { get; set; }
        private XYZ Axis { get; set; }
        private double Offset { get; set; }
        private double Angle { get; set; }
        private double SweepAngle { get; set; }
        private double MinorRadius { get; set; }
        private double MinorRadius1 { get; set; }
        private double MajorRadius { get; set; }

        /// <summary>
        /// File name reported by Selection.GetSymbol, used in the error message when no symbol is
        /// found.
        /// </summary>
        private string _fileName;

        public ReducingElbowModel() : base() { }

        /// <summary>
        /// Native export needs exportNative and a family named COE_ReducingElbow; anything else is
        /// described by its faces.
        /// </summary>
        public void SetEntity(FamilyInstance fi, ViewDetailLevel detailLevel, bool exportNative)
        {
            this.ReducingElbow = fi;
            this.Entity = this.ReducingElbow;

            var fa = fi.GetFamily();

            if (exportNative && fa != null && fa.Name.IsEqualTo(string.Format("COE_{0}", "ReducingElbow")))
            {
                // Native object
                IsNative = true;
                LocationPoint location = fi.Location as LocationPoint;
                Origin = location.Point;
                // Loads MajorRadius, MinorRadius, MinorRadius1 and SweepAngle, all needed after
                // the subtransaction.
                this.ReadParameters();

                XYZ x;
                XYZ z;
                using (var sub = new SubTransaction(this.Entity.Document))
                {
                    sub.Start();

                    // Moving the instance to the world origin lets every rotation below turn it in
                    // place about XYZ.Zero.
                    this.Entity.MoveElement(Entity.Document, -Origin);

                    // Facing and hand are captured before any rotation and are used again for the
                    // origin offset after the rollback.
                    x = fi.FacingOrientation.Normalize();
                    z = fi.HandOrientation.Normalize();
                    XYZ p = XYZ.BasisZ;
                    // Step one turns the hand direction onto +Z about the axis perpendicular to
                    // both; it is skipped when the hand is already parallel to +Z in either sense,
                    // since their cross product would vanish.
                    if (!z.IsAlmostEqualTo(p) && !z.IsAlmostEqualTo(-p))
                    {
                        XYZ y = z.CrossProduct(p).Normalize();
                        double a = z.AngleOnPlaneTo(p, y);
                        this.CoePose = new Quaternion(y.ToVector3D(), a);
                        fi.RotateElement(fi.Document, XYZ.Zero, y, a);
                    }

                    // Facing is read again because the first rotation changed it; step two turns
                    // it onto +Y the same way.
                    XYZ facing = fi.FacingOrientation.Normalize();
                    p = XYZ.BasisY;
                    if (!p.IsAlmostEqualTo(facing) && !p.IsAlmostEqualTo(-facing))
                    {
                        XYZ y = facing.CrossProduct(p).Normalize();
                        double a = facing.AngleOnPlaneTo(p, y);
                        var q = new Quaternion(y.ToVector3D(), a);
                        if (this.CoePose == null)
                        {
                            this.CoePose = q;
                        }
                        else
                        {
                            // Later rotations are multiplied on the left, so the quaternion
                            // accumulates the rotations in the order they are applied to the
                            // instance.
                            this.CoePose = q * this.CoePose;
                        }
                        fi.RotateElement(fi.Document, XYZ.Zero, y, a);
                    }

                    // Two fixed quarter turns, about Y and then about Z, finish bringing the
                    // instance into the base layout; CoePose is non-null from here on.
                    XYZ axis = XYZ.BasisY;
                    double angle = Math.PI / 2.0;
                    var quat = new Quaternion(axis.ToVector3D(), angle);
                    if (this.CoePose == null)
                    {
                        this.CoePose = quat;
                    }
                    else
                    {
                        this.CoePose = quat * this.CoePose;
                    }
                    fi.RotateElement(fi.Document, XYZ.Zero, axis, angle);

                    axis = XYZ.BasisZ;
                    angle = Math.PI / 2.0;
                    quat = new Quaternion(axis.ToVector3D(), angle);
                    this.CoePose = quat * this.CoePose;
                    fi.RotateElement(fi.Document, XYZ.Zero, axis, angle);

                    // The accumulated rotation maps the placed instance into the base layout, so
                    // its inverse is the pose that maps the layout back onto the placement.
                    this.CoePose = this.CoePose.Inverse;
                    // Rolling back undoes the move and all rotations; only CoePose and the
                    // captured x and z remain.
                    sub.RollBack();
                }

                // The location point lies off the exchanged origin by distFromCenterLoc along x
                // minus z. Normally that distance is MajorRadius times the tangent of half the
                // sweep, e.g. MajorRadius 2 and a 90 degree sweep give 2 * tan(45°) = 2. A 180
                // degree turn, where the tangent is undefined, uses twice MajorRadius minus
                // MinorRadius instead.
                this.Offset = MajorRadius - MinorRadius;
                double distFromCenterLoc = 0;
                if (SweepAngle.EQ(Math.PI)) // 180 deg turn
                {
                    distFromCenterLoc = 2 * Offset;
                }
                else
                {
                    distFromCenterLoc = MajorRadius * Math.Tan(SweepAngle / 2);
                }
                // With Origin (0,0,0), facing (1,0,0), hand (0,0,1) and distance 2 this gives
                // (2,0,-2).
                this.CoeOrigin = (Origin + (x - z) * distFromCenterLoc).ToPoint3D();

                CoeRadiusMajor = MajorRadius.ApiToM();
                CoeRadiusMinor = MinorRadius.ApiToM();
                CoeRadiusMinor1 = MinorRadius1.ApiToM();
                // The sweep angle is stored as read, without unit conversion.
                CoeSweepAngle = SweepAngle;
            }
            else
            {
                SetFaces(detailLevel);
            }
        }

        public void Import(Document doc, GeometricObj entity, List<PipeType> pipeTypes, ref List<Element> _families)
        {
            try
            {
                // Parameters 0 to 6 must come in order origin, pose, minor radius, second minor
                // radius, major radius, sweep angle, miter count; any exception is caught and
                // stored in Error.
                CoeOrigin = entity._Parameters[0].ToPoint3D();
                CoePose = entity._Parameters[1].ToQuaternion();
                CoeRadiusMinor = entity._Parameters[2].ToDouble();
                CoeRadiusMinor1 = entity._Parameters[3].ToDouble();
                CoeRadiusMajor = entity._Parameters[4].ToDouble();
                CoeSweepAngle = entity._Parameters[5].ToDouble();
                CoeMiterCount = entity._Parameters[6].ToInt();

                Origin = CoeOrigin.ToXYZ();
                Axis = CoePose.Axis.ToXYZ();
                Angle = CoePose.Angle;
                MinorRadius = CoeRadiusMinor.MToApi();
                MinorRadius1 = CoeRadiusMinor1.MToApi();
                MajorRadius = CoeRadiusMajor.MToApi();

                // Looks up the ReducingElbow family symbol and records its file name; a null
                // result skips creation and reports that name.
                FamilySymbol symbol = Selection.GetSymbol(doc, "ReducingElbow", ref _families, ref _fileName);

                if (symbol != null)
                {
                    symbol.ActivateSymbol();
                    this.ReducingElbow = doc.Create.NewFamilyInstance(XYZ.Zero, symbol, StructuralType.NonStructural); 
                    this.Entity = this.ReducingElbow;
                    // Sizes are written while the instance is still at the world origin.
                    UpdateParameters();

                    Autodesk.Revit.DB.Line axislineX = doc.CreateNewLineBound(XYZ.Zero, XYZ.BasisZ);
                    // A quarter turn about Z followed by shifts of MajorRadius along X and Y forms
                    // the base layout, e.g. MajorRadius 3 moves the instance by (3,3,0); both
                    // shifts come before the pose so they are rotated with it.
                    ElementTransformUtils.RotateElement(doc, ReducingElbow.Id, axislineX, Math.PI / 2.0);
                    ElementTransformUtils.MoveElement(doc, ReducingElbow.Id, XYZ.BasisX * MajorRadius);
                    ElementTransformUtils.MoveElement(doc, ReducingElbow.Id, XYZ.BasisY * MajorRadius);

                    Autodesk.Revit.DB.Line axislineZ = doc.CreateNewLineBound(XYZ.Zero, Axis);
                    // The pose rotates about an axis through the world origin, so it has to come
                    // before the final move to Origin.
                    ElementTransformUtils.RotateElement(doc, ReducingElbow.Id, axislineZ, Angle);
                    ElementTransformUtils.MoveElement(doc, ReducingElbow.Id, Origin);
                }
                else
                {
                    Error = string.Format("Reducing elbow not created because {0} family was not found.".Translate(), _fileName);
                }
            }
            catch (Exception e)
            {
                this.Error = string.Format("Reducing elbow: {0}".Translate(), e.Message);
            }
        }

        /// <summary>
        /// Writes the four sizes into the family's named parameters, skipping missing ones and
        /// refreshing graphics after each; Angle takes CoeSweepAngle as is, with no MToApi
        /// conversion.
        /// </summary>
        public void UpdateParameters()
        {
            if (this.Entity != null)
            {
                var doc = this.Entity.Document;
                var param = this.Entity.GetParameterByName("Center Radius");
                if (param != null)

                {
                    param.Set(MajorRadius);
                    this.Entity.UpdateGraphics(doc);
                }
                param = this.Entity.GetParameterByName("Fitting Start Radius");
                if (param != null)

                {
                    param.Set(MinorRadius);
                    this.Entity.UpdateGraphics(doc);
                }
                param = this.Entity.GetParameterByName("Fitting End Radius");
                if (param != null)

                {
                    param.Set(MinorRadius1);
                    this.Entity.UpdateGraphics(doc);
                }
                param = this.Entity.GetParameterByName("Angle");
                if (param != null)
                
                {
                    param.Set(CoeSweepAngle);
                    this.Entity.UpdateGraphics(doc);
                }
            }
        }

        /// <summary>
        /// Reads the same four parameters back into the private fields; a missing one keeps its
        /// previous value, zero on a fresh model.
        /// </summary>
        private void ReadParameters()
        {
            if (this.Entity != null)
            {
                var param = this.Entity.GetParameterByName("Center Radius");
                if (param != null)
                {
                    MajorRadius = param.AsDouble();
                }
                param = this.Entity.GetParameterByName("Fitting Start Radius");
                if (param != null)
                {
                    MinorRadius = param.AsDouble();
                }
                param = this.Entity.GetParameterByName("Fitting End Radius");
                if (param != null)
                {
                    MinorRadius1 = param.AsDouble();
                }
                param = this.Entity.GetParameterByName("Angle");
                if (param != null)
                {
                    SweepAngle = param.AsDouble();
                }
            }
        }
    }
}
