/*
 * Moves valve data between COE values and instances of the COE_Valve family. Import reads the
 * endpoints, radii, stem length and a pose quaternion and converts them to Revit-side values. It
 * places the family at the world origin, writes the sizes into its parameters, applies two fixed
 * turns and then the pose, and finally moves the valve to the midpoint of the endpoints. The
 * Element overload of SetEntity does the reverse for existing COE_Valve instances. The
 * FamilyInstance overload marks those instances as native and captures faces for any other family.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using SelviZa.LinearAlgebra;
using Garrolor.Coe.Exceptions;
using Garrolor.Coe.API;

namespace Garrolor.Coe.Models
{
    public class ValveModel : GeometryModel
    {
        public FamilyInstance Valve { get; set; }
        private string _fileName = string.Empty;

        //COE
        public Point3D CoeOrigin { get; set; }
        public Point3D CoeStart { get; set; }
        public Point3D CoeEnd { get; set; }
        public Quaternion CoePose { get; set; }
        public double CoeConeRadius { get; set; }
        public double CoeHeight { get; set; }
        public double CoeStemLength { get; set; }
        public double CoeHandRadius { get; set; }

        //API
        private XYZ StartPoint { get; set; }
        private XYZ EndPoint { get; set; }
        private XYZ Origin { get; set; }
        private XYZ Axis { get; set; }
        /// <summary>
        /// Angle is taken unchanged from the quaternion and passed to RotateElement, which takes
        /// radians.
        /// </summary>
        private double Angle { get; set; }
        private double ConeRadius { get; set; }
        private double HandRadius { get; set; }
        private double Height { get; set; }
        private double StemLength { get; set; }

        public ValveModel()
        {
        }

        /// <summary>
        /// Stores the instance as both Valve and Entity. A COE_Valve instance only gets IsNative
        /// set; for any other family, SetFaces reads faces at the given detail level.
        /// </summary>
        public void SetEntity(FamilyInstance fi, ViewDetailLevel detailLevel)
        {
            Valve = fi;
            Entity = Valve;
            var family = Valve.GetFamily();
            if (family != null && family.Name.IsEqualTo(string.Format("COE_{0}", "Valve")))
            {
                IsNative = true;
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
                // Parameter slots 0, 1, 3, 4, 5 and 9 are read; slots 2, 6, 7 and 8 are not used
                // here.
                CoeStart = entity._Parameters[0].ToPoint3D();
                CoeEnd = entity._Parameters[1].ToPoint3D();
                CoeConeRadius = entity._Parameters[3].ToDouble();
                CoeStemLength = entity._Parameters[4].ToDouble();
                CoeHandRadius = entity._Parameters[5].ToDouble();
                CoePose = entity._Parameters[9].ToQuaternion();

                // Height is the straight distance between the endpoints, and Origin below is their
                // midpoint; for example, start (0,0,0) and end (0,0,2) give height 2 and origin
                // (0,0,1).
                CoeHeight = (CoeStart - CoeEnd).Length;

                StartPoint = CoeStart.ToXYZ();
                EndPoint = CoeEnd.ToXYZ();
                Origin = (StartPoint + EndPoint) / 2;
                Angle = CoePose.Angle;
                Axis = CoePose.Axis.ToXYZ().Normalize();

                // Sizes pass through MToApi, so the private properties hold the Revit-side values
                // while the Coe* properties keep the input values.
                ConeRadius = CoeConeRadius.MToApi();
                HandRadius = CoeHandRadius.MToApi();
                StemLength = CoeStemLength.MToApi();
                Height = CoeHeight.MToApi();

                // Get COE_Valve library FamilySymbol
                var fs = API.Selection.GetSymbol(doc, "Valve", ref _families, ref _fileName);

                // _fileName is passed by ref to GetSymbol and is the name reported in Error when
                // no symbol comes back.
                if (fs != null)
                {
                    fs.ActivateSymbol();

                    // Placing the valve at XYZ.Zero means each rotation axis below, which runs
                    // through the origin, turns it in place; only the final MoveElement shifts it
                    // to Origin. Moving it first would make the rotations swing it around the
                    // world origin.
                    Valve = doc.Create.NewFamilyInstance(XYZ.Zero, fs, StructuralType.NonStructural);
                    Entity = Valve;

                    UpdateParameters();

                    // Fixed turns of +90° about Z and then -90° about X come before the pose. The
                    // Element overload of SetEntity cancels these two when reading a valve back,
                    // so a change here needs a matching change there.
                    var axis = API.Extensions.CreateNewLineBound(doc, XYZ.Zero, XYZ.BasisZ);
                    ElementTransformUtils.RotateElement(doc, Valve.Id, axis, 90 * Math.PI / 180);

                    axis = API.Extensions.CreateNewLineBound(doc, XYZ.Zero, XYZ.BasisX);
                    ElementTransformUtils.RotateElement(doc, Valve.Id, axis, -90 * Math.PI / 180);

                    axis = API.Extensions.CreateNewLineBound(doc, XYZ.Zero, Axis);
                    // The pose is applied as one rotation of Angle about the normalized pose axis
                    // through the origin.
                    ElementTransformUtils.RotateElement(doc, Valve.Id, axis, Angle);

                    ElementTransformUtils.MoveElement(doc, Valve.Id, Origin);
                }
                else
                {
                    Error = string.Format("Valve not created because {0} family was not found.".Translate(), _fileName);
                }
            }
            catch (Exception ex)
            {
                Error = string.Format("Valve: {0}".Translate(), ex.Message);
            }
        }

        /// <summary>
        /// Writes StemLength, HandRadius, ConeRadius and Height into the family parameters named
        /// Stem Length, Hand Radius, Fitting Radius and Height. A parameter that is absent is
        /// skipped, and graphics are refreshed after each write. The private values are set only by
        /// Import, so on a valve taken through SetEntity they stay at 0.
        /// </summary>
        public void UpdateParameters()
        {
            if (Entity != null)
            {
                var doc = Entity.Document;
                //STEM LENGTH
                var parameter = Entity.GetParameterByName("Stem Length");
                if (parameter != null)
                {
                    parameter.Set(StemLength);
                    Entity.UpdateGraphics(doc);
                }
                //HAND RADIUS
                parameter = Entity.GetParameterByName("Hand Radius");
                if (parameter != null)
                {
                    parameter.Set(HandRadius);
                    Entity.UpdateGraphics(doc);
                }
                //FITTING RADIUS
                parameter = Entity.GetParameterByName("Fitting Radius");
                if (parameter != null)
                {
                    parameter.Set(ConeRadius);
                    Entity.UpdateGraphics(doc);
                }
                //HEIGHT
                parameter = Entity.GetParameterByName("Height");
                if (parameter != null)
                {
                    parameter.Set(Height);
                    Entity.UpdateGraphics(doc);
                }
            }
        }

        #region GeometryModel

        public override string GetModelName()
        {
            // The same "Valve" key that Import passes to GetSymbol and that forms the COE_Valve
            // family name.
            return "Valve";
        }

        /// <summary>
        /// Accepts instances of the COE_Valve family and reads back the pose and sizes Import gave
        /// them: Import turns the family by Rz(90°), then Rx(-90°), then the pose.
        /// </summary>
        public override bool SetEntity(Element entity, ViewDetailLevel detailLevel)
        {
            // The null-conditional combined with != true rejects instances whose family is null as
            // well as instances of any other family.
            if (entity is not FamilyInstance fi || fi.GetFamily()?.Name.IsEqualTo(string.Format("COE_{0}", "Valve")) != true)
            {
                return false;
            }
            SetEntity(fi, detailLevel);
            // The cast throws if the instance has no point location. Because Import moved the
            // valve to the endpoint midpoint, this point is that midpoint.
            CoeOrigin = ((LocationPoint)fi.Location).Point.ToPoint3D();
            // Hand, facing and their cross product give the instance's axes, which CalculatePose
            // turns into a quaternion.
            var placed = Generic.CalculatePose(fi.HandOrientation.ToVector3D(), fi.FacingOrientation.ToVector3D(), fi.HandOrientation.CrossProduct(fi.FacingOrientation).ToVector3D());
            // If placed equals pose·Rx(-90°)·Rz(90°), multiplying by Rz(-90°) and then Rx(90°)
            // cancels both factors and leaves the pose.
            CoePose = placed * new Quaternion(Vector3D.ZAxis, -Math.PI / 2) * new Quaternion(Vector3D.XAxis, Math.PI / 2);
            // Sizes are taken as AsDouble returns them, with no conversion back, and default to 0
            // when a parameter is absent; CoeStart and CoeEnd are not set here.
            CoeStemLength = Entity.GetParameterByName("Stem Length")?.AsDouble() ?? 0;
            CoeHandRadius = Entity.GetParameterByName("Hand Radius")?.AsDouble() ?? 0;
            CoeConeRadius = Entity.GetParameterByName("Fitting Radius")?.AsDouble() ?? 0;
            CoeHeight = Entity.GetParameterByName("Height")?.AsDouble() ?? 0;
            return true;
        }

        #endregion
    }
}
