/*
 * Maps a tee fitting between a Revit family instance and its COE description: origin, pose, two
 * radii and two heights. On export, SetEntity reads the four size parameters of a native COE_Tee
 * instance and derives a pose quaternion by moving and rotating the instance inside a
 * sub-transaction that is rolled back; any other instance falls back to face geometry. Import goes
 * the other way: it reads six COE parameters, places a Tee family instance at the world origin,
 * sets its sizes, orients it and moves it into place. Coe-prefixed values sit on the COE side of
 * ApiToM and MToApi, and the private ones hold Revit internal values.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Garrolor.Coe.API;
using SelviZa.LinearAlgebra;
using System;
using System.Collections.Generic;
using Extensions = Garrolor.Coe.API.Extensions;
using GeometryObject = Autodesk.Revit.DB.GeometryObject;
using Line = Autodesk.Revit.DB.Line;
using Point3D = SelviZa.LinearAlgebra.Point3D;
using Quaternion = SelviZa.LinearAlgebra.Quaternion;
using XYZ = Autodesk.Revit.DB.XYZ;

namespace Garrolor.Coe.Models
{
    public class TeeModel : GeometryModel
    {
        public FamilyInstance? Tee { get; set; }
        public Point3D CoeOrigin { get; set; }
        public Quaternion? CoePose { get; set; }
        public double CoeRadius { get; set; }
        public double CoeBranchRadius { get; set; }
        public double CoeHeight { get; set; }
        public double CoeBranchHeight { get; set; }
        private XYZ? Origin { get; set; }
        private XYZ? Axis { get; set; }
        private double Angle { get; set; }
        private double Radius { get; set; }
        private double BranchRadius { get; set; }
        private double Height { get; set; }
        private double BranchHeight { get; set; }
        /// <summary>
        /// Filled by Selection.GetSymbol, so the not-found error message can name the family file.
        /// </summary>
        private string _fileName = string.Empty;

        public TeeModel() { }

        /// <summary>
        /// Needs an open transaction on the document, because the pose step starts a
        /// SubTransaction. The native branch runs only when exportNative is set and the family name
        /// IsEqualTo COE_Tee. Every other instance goes to SetFaces and leaves the Coe properties
        /// unset.
        /// </summary>
        public void SetEntity(FamilyInstance fi, ViewDetailLevel detailLevel, bool exportNative)
        {
            Tee = fi;
            this.Entity = this.Tee;
            Family family = this.Tee.GetFamily();
            if (exportNative && family != null && family.Name.IsEqualTo(string.Format("COE_{0}", "Tee")))
            {
                this.IsNative = true;
                LocationPoint location = (this.Tee.Location as LocationPoint)!;
                this.Origin = location.Point;
                ReadParameters();
                // compute axis angle 
                using (SubTransaction st = new SubTransaction(this.Entity.Document))
                {
                    st.Start();
                    // Moving the instance to the world origin lets the rotations below, which use
                    // XYZ.Zero as their centre, turn it about its own insertion point.
                    fi.MoveElement(this.Entity.Document, -this.Origin);
                    XYZ yaw = fi.FacingOrientation.Normalize();
                    XYZ pitch = fi.HandOrientation.Normalize();
                    // The hand direction is turned onto -Y. The yaw term of the pose is PI/2 minus
                    // the plane angle, so a plane angle of exactly PI/2 gives zero yaw.
                    XYZ startYaw = -XYZ.BasisY;
                    XYZ endYaw = pitch;
                    // Parallel and anti-parallel vectors are excluded because their cross product
                    // is zero and gives no rotation axis. Both cases take the identity pose below.
                    if (!endYaw.IsAlmostEqualTo(startYaw) && !endYaw.IsAlmostEqualTo(-startYaw))
                    {
                        XYZ yawAxis = endYaw.CrossProduct(startYaw).Normalize();
                        double yawAngle = endYaw.AngleOnPlaneTo(startYaw, yawAxis);
                        this.CoePose = new Quaternion(yawAxis!.ToVector3D(), Math.PI / 2 - yawAngle);
                        fi.RotateElement(fi.Document, XYZ.Zero, yawAxis, yawAngle);
                        XYZ startPitch = XYZ.BasisY;
                        // yaw and pitch were read before the rotation above, so this is the normal
                        // of the instance's original hand and facing directions.
                        XYZ endPitch = pitch.CrossProduct(yaw).Normalize();
                        if (!startPitch.IsAlmostEqualTo(endPitch) && !startPitch.IsAlmostEqualTo(-endPitch))
                        {
                            XYZ pitchAxis = endPitch.CrossProduct(startPitch).Normalize();
                            double pitchAngle = endPitch.AngleOnPlaneTo(startPitch, pitchAxis);
                            Quaternion quaternion = new Quaternion(pitchAxis.ToVector3D(), -pitchAngle);
                            this.CoePose *= quaternion;
                        }
                    }
                    else
                    {
                        this.CoePose = new Quaternion(XYZ.BasisZ.ToVector3D(), 0);
                    }
                    // Rolling back undoes the move and both rotations, leaving the instance where
                    // it was; only the computed pose is kept.
                    st.RollBack();
                }
                this.CoeOrigin = this.Origin.ToPoint3D();
                this.CoeRadius = Extensions.ApiToM(this.Radius);
                this.CoeBranchRadius = Extensions.ApiToM(this.BranchRadius);
                this.CoeHeight = Extensions.ApiToM(this.Height);
                this.CoeBranchHeight = Extensions.ApiToM(this.BranchHeight);
            }
            else
            {
                // build shape
                SetFaces(detailLevel);
            }
        }

        /// <summary>
        /// Expects entity._Parameters in this order: origin, pose, radius, branch radius, height,
        /// branch height. Any exception, such as a missing index, is caught and stored in Error
        /// rather than passed on.
        /// </summary>
        public void Import(Document doc, GeometricObj entity, List<PipeType> pipeTypes, ref List<Element> _families)
        {
            try
            {
                this.CoeOrigin = entity._Parameters[0].ToPoint3D();
                this.CoePose = entity._Parameters[1].ToQuaternion();
                this.CoeRadius = entity._Parameters[2].ToDouble();
                this.CoeBranchRadius = entity._Parameters[3].ToDouble();
                this.CoeHeight = entity._Parameters[4].ToDouble();
                this.CoeBranchHeight = entity._Parameters[5].ToDouble();
                // convert to Revit API values
                this.Origin = this.CoeOrigin.ToXYZ();
                this.Angle = this.CoePose.Angle;
                this.Axis = this.CoePose.Axis.ToXYZ();
                this.Radius = Extensions.MToApi(this.CoeRadius);
                this.BranchRadius = Extensions.MToApi(this.CoeBranchRadius);
                this.Height = Extensions.MToApi(this.CoeHeight);
                this.BranchHeight = Extensions.MToApi(this.CoeBranchHeight);

                // get symbol
                FamilySymbol? fs = Selection.GetSymbol(doc, "Tee", ref _families, ref _fileName);
                if (fs != null)
                {
                    // The instance is created at XYZ.Zero so that every rotation below turns about
                    // its own origin before the final move.
                    fs.ActivateSymbol();
                    this.Tee = doc.Create.NewFamilyInstance(XYZ.Zero, fs, StructuralType.NonStructural);
                    this.Entity = this.Tee;
                    this.UpdateParameters();

                    // adjust orientation
                    Line axis = Extensions.CreateNewLineBound(doc, XYZ.Zero, XYZ.BasisZ);
                    // The fixed quarter turns, about Z and then about X, bring the family's local
                    // frame into the COE frame before the pose rotation. Swapping them changes the
                    // result, because rotations do not commute.
                    ElementTransformUtils.RotateElement(doc, this.Tee.Id, axis, Math.PI / 2);
                    axis = Extensions.CreateNewLineBound(doc, XYZ.Zero, XYZ.BasisX);
                    ElementTransformUtils.RotateElement(doc, this.Tee.Id, axis, Math.PI / 2);
                    axis = Extensions.CreateNewLineBound(doc, XYZ.Zero, this.Axis);
                    ElementTransformUtils.RotateElement(doc, this.Tee.Id, axis, this.Angle);

                    // set location
                    ElementTransformUtils.MoveElement(doc, this.Tee.Id, this.Origin);
                }
                else
                {
                    this.Error = string.Format(Extensions.Translate("Tee not created because {0} family was not found."), _fileName);
                }
            }
            catch (Exception e)
            {
                this.Error = string.Format(Extensions.Translate("Tee: {0}"), e.Message);
            }
        }

        /// <summary>
        /// Copies the four size parameters into the private Revit-unit fields. A parameter the
        /// family lacks leaves its field unchanged, which is 0 on a new model.
        /// </summary>
        private void ReadParameters()
        {
            if (this.Entity != null)
            {
                Parameter? PARAM_Radius = this.Entity.GetParameterByName("Nominal Radius");
                if (PARAM_Radius != null)
                {
                    this.Radius = PARAM_Radius.AsDouble();
                }
                Parameter? PARAM_BranchRadius = this.Entity.GetParameterByName("Branch Radius");
                if (PARAM_BranchRadius != null)
                {
                    this.BranchRadius = PARAM_BranchRadius.AsDouble();
                }
                Parameter? PARAM_Height = this.Entity.GetParameterByName("Height");
                if (PARAM_Height != null)
                {
                    this.Height = PARAM_Height.AsDouble();
                }
                Parameter? PARAM_BranchHeight = this.Entity.GetParameterByName("Branch Height");
                if (PARAM_BranchHeight != null)
                {
                    this.BranchHeight = PARAM_BranchHeight.AsDouble();
                }
            }
        }

        /// <summary>
        /// Writes the private fields back onto the instance and refreshes graphics after each
        /// successful Set. Parameters the family lacks are skipped.
        /// </summary>
        public void UpdateParameters()
        {
            if (this.Entity != null)
            {
                Document doc = this.Entity.Document;
                Parameter? PARAM_Radius = this.Entity.GetParameterByName("Nominal Radius");
                if (PARAM_Radius != null)
                {
                    PARAM_Radius.Set(this.Radius);
                    this.Entity.UpdateGraphics(doc);
                }
                Parameter? PARAM_BranchRadius = this.Entity.GetParameterByName("Branch Radius");
                if (PARAM_BranchRadius != null)
                {
                    PARAM_BranchRadius.Set(this.BranchRadius);
                    this.Entity.UpdateGraphics(doc);
                }
                Parameter? PARAM_Height = this.Entity.GetParameterByName("Height");
                if (PARAM_Height != null)
                {
                    PARAM_Height.Set(this.Height);
                    this.Entity.UpdateGraphics(doc);
                }
                Parameter? PARAM_BranchHeight = this.Entity.GetParameterByName("Branch Height");
                if (PARAM_BranchHeight != null)
                {
                    PARAM_BranchHeight.Set(this.BranchHeight);
                    this.Entity.UpdateGraphics(doc);
                }
            }
        }
    }
}
