/*
 * Converts between an exchanged reducer, described by an origin, a quaternion pose, end radii and
 * height, and an instance of a Revit reducer family. Import places the family at the world origin
 * and writes the radii and height into its parameters. It then stands the instance up along +Z,
 * lifts it by half its height, applies the pose and moves it to the origin. SetEntity reverses
 * this for native instances, reading parameters and orientation inside a subtransaction that is
 * rolled back, and otherwise falls back to SetFaces. The private fields hold Revit-side values;
 * the Coe* ones hold exchanged values converted with MToApi and ApiToM.
 */
using System;
using System.Collections.Generic;
using SelviZa.LinearAlgebra;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Garrolor.Coe.API;

namespace Garrolor.Coe.Models
{
    public class ReducerModel : GeometryModel
    {
        /// <summary>
        /// The placed or inspected family instance; both paths also set it as the base Entity.
        /// </summary>
        public FamilyInstance Reducer { get; set; }

        public Point3D CoeOrigin { get; set; }
        public Quaternion CoePose { get; set; }
        public Point3D CoeTop { get; set; }
        public Vector3D CoeDirection { get; set; }
        public double CoeRadius0 { get; set; }
        public double CoeRadius1 { get; set; }
        public double CoeHeight { get; set; }

        private XYZ Origin { get; set; }
        private XYZ Axis { get; set; }
        private double Angle { get; set; }
        private XYZ Top { get; set; }
        private XYZ Direction { get; set; }
        private double Radius0 { get; set; }
        private double Radius1 { get; set; }
        private double Height { get; set; }
        
        /// <summary>
        /// File name reported by Selection.GetSymbol, used in the error message when no symbol is
        /// found.
        /// </summary>
        private string _fileName;

        public ReducerModel() : base() { }

        /// <summary>
        /// Native export applies only when exportNative is set and the family is named COE_Reducer;
        /// any other instance is described by its faces instead.
        /// </summary>
        public void SetEntity(FamilyInstance fi, ViewDetailLevel detailLevel, bool exportNative)
        {
            this.Reducer = fi;
            this.Entity = this.Reducer;
            var fa = fi.GetFamily();

            if (exportNative && fa != null && fa.Name.IsEqualTo(string.Format("COE_{0}", "Reducer")))
            {
                // Native object
                IsNative = true;
                LocationPoint location = fi.Location as LocationPoint;
                Origin = location.Point;
                // Fills Radius0, Radius1 and Height from the instance; Height is needed in the
                // next step.
                ReadParameters();

                // Everything inside the subtransaction is undone by RollBack, so the document
                // keeps its state and only the computed values survive.
                using (var sub = new SubTransaction(this.Entity.Document))
                {
                    sub.Start();
                    // Stepping back half the height along the hand direction turns the location
                    // point into the base point that Import takes as Origin; e.g. Height 4 and
                    // hand +X move (10,0,0) to (8,0,0).
                    Origin -= fi.HandOrientation.Normalize() * Height / 2.0;
                    fi.MoveElement(Entity.Document, -Origin);

                    XYZ x = fi.FacingOrientation.Normalize();
                    XYZ z = fi.HandOrientation.Normalize();
                    XYZ y = z.CrossProduct(x).Normalize();
                    XYZ p = XYZ.BasisZ;
                    // When the hand direction is already +Z, the pose falls back to the identity
                    // rotation, which points the reducer the same way.
                    if (!z.IsAlmostEqualTo(p))
                    {
                        // The rows facing, their cross product and hand form a rotation matrix,
                        // whose transpose gives the pose quaternion.
                        Matrix3x3 m = new Matrix3x3(x.ToVector3D(), y.ToVector3D(), z.ToVector3D());
                        this.CoePose = new Quaternion(m.Transpose());
                    }
                    else
                    {
                        this.CoePose = new Quaternion(XYZ.BasisZ.ToVector3D(), 0.0);
                    }

                    sub.RollBack();
                }

                this.CoeOrigin = Origin.ToPoint3D();
                CoeRadius0 = Radius0.ApiToM();
                CoeRadius1 = Radius1.ApiToM();
                CoeHeight = Height.ApiToM();
                // CoeDirection is always +Z on this path, with the orientation held in CoePose.
                CoeDirection = XYZ.BasisZ.ToVector3D();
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
                // Parameters 0 to 6 must come in order origin, pose, top, direction, start radius,
                // end radius, height; any exception is caught and stored in Error.
                CoeOrigin = entity._Parameters[0].ToPoint3D();
                CoePose = entity._Parameters[1].ToQuaternion();
                CoeTop = entity._Parameters[2].ToPoint3D();
                CoeDirection = entity._Parameters[3].ToVector3D();
                CoeRadius0 = entity._Parameters[4].ToDouble();
                CoeRadius1 = entity._Parameters[5].ToDouble();
                CoeHeight = entity._Parameters[6].ToDouble();
                Origin = CoeOrigin.ToXYZ();
                Axis = CoePose.Axis.ToXYZ();
                Angle = CoePose.Angle;
                Top = CoeTop.ToXYZ();
                Direction = CoeDirection.ToXYZ();
                Radius0 = CoeRadius0.MToApi();
                Radius1 = CoeRadius1.MToApi();
                Height = CoeHeight.MToApi();

                // Looks up the Reducer family symbol and records its file name in _fileName; a
                // null result skips creation and reports that name.
                FamilySymbol symbol = Selection.GetSymbol(doc, "Reducer", ref _families, ref _fileName);

                if (symbol != null)
                {
                    symbol.ActivateSymbol();
                    Reducer = doc.Create.NewFamilyInstance(XYZ.Zero, symbol, StructuralType.NonStructural);
                    this.Entity = Reducer;
                    // Parameters are set while the instance still sits at the origin, before any
                    // transform.
                    UpdateParameters();

                    Autodesk.Revit.DB.Line axislineX = doc.CreateNewLineBound(XYZ.Zero, XYZ.BasisY);
                    // Rotating -90 degrees about Y turns +X into +Z, so the family's hand axis
                    // stands vertical; the lift by half the height then puts its base on the
                    // origin, matching the Origin that SetEntity derives.
                    ElementTransformUtils.RotateElement(doc, Reducer.Id, axislineX, -Math.PI / 2.0);
                    ElementTransformUtils.MoveElement(doc, Reducer.Id, XYZ.BasisZ * Height / 2);

                    Autodesk.Revit.DB.Line axislineZ = doc.CreateNewLineBound(XYZ.Zero, Axis);
                    // The pose rotates about an axis through the world origin, so it must come
                    // before the move to Origin.
                    ElementTransformUtils.RotateElement(doc, Reducer.Id, axislineZ, Angle);
                    ElementTransformUtils.MoveElement(doc, Reducer.Id, Origin);
                }
                else
                {
                    Error = string.Format("Reducer not created because {0} family was not found.".Translate(), _fileName);
                }
            }
            catch (Exception e)
            {
                this.Error = string.Format("Reducer: {0}".Translate(), e.Message);
            }
        }

        /// <summary>
        /// Writes the Revit-side radii and height into the instance's named parameters, skipping
        /// any the family lacks and refreshing graphics after each write.
        /// </summary>
        public void UpdateParameters()
        {
            if (this.Entity != null)
            {
                var doc = this.Entity.Document;
                var param = this.Entity.GetParameterByName("Fitting Start Radius");
                if (param != null)
                {
                    param.Set(Radius0);
                    this.Entity.UpdateGraphics(doc);
                }
                param = this.Entity.GetParameterByName("Fitting End Radius");
                if (param != null)
                
                {
                    param.Set(Radius1);
                    this.Entity.UpdateGraphics(doc);
                }
                param = this.Entity.GetParameterByName("Height");
                if (param != null)
                
                {
                    param.Set(Height);
                    this.Entity.UpdateGraphics(doc);
                }
            }
        }

        /// <summary>
        /// Inverse of UpdateParameters; a missing parameter leaves the matching field at its
        /// earlier value, zero on a fresh model.
        /// </summary>
        private void ReadParameters()
        {
            if (this.Entity != null)
            {
                var param = this.Entity.GetParameterByName("Fitting Start Radius");
                if (param != null)
                {
                    Radius0 = param.AsDouble();
                }
                param = this.Entity.GetParameterByName("Fitting End Radius");
                if (param != null)
                {
                    Radius1 = param.AsDouble();
                }
                param = this.Entity.GetParameterByName("Height");
                if (param != null)
                {
                    Height = param.AsDouble();
                }
            }
        }
    }
}
