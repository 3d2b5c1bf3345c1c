/*
 * Converts flange family instances between the Revit document and an exchanged form made of an
 * origin, a quaternion pose and radius and thickness values. On export, SetEntity collects face
 * patches, or reads the family parameters and derives the pose from the hand orientation. It does
 * the latter for the matching flange family, or when no patches result. On import, Import reads
 * seven values from the entity's parameter list and places an instance of the flange symbol at the
 * world origin. It then writes the sizes through UpdateParameters, rotates the instance and moves
 * it into place.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Garrolor.Coe.API;
using LA = SelviZa.LinearAlgebra;
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB.Plumbing;

namespace Garrolor.Coe.Models
{
    public class FlangeModel : GeometryModel
    {
        public FamilyInstance Flange { get; set; }
        public LA.Point3D CoeOrigin { get; set; }
        public LA.Quaternion CoePose { get; set; }
        public LA.Point3D CoeTop { get; set; }
        public double CoeRadius { get; set; }
        public double CoeFlangeRadius { get; set; }
        public double CoeFlangeThickness { get; set; }
        public int CoeFlangeType { get; set; }
        public int CoeType { get; set; }

        /// <summary>
        /// Document-side counterparts of the Coe values. Import fills them by converting with
        /// MToApi, and UpdateParameters writes the three lengths back to the instance.
        /// </summary>
        private XYZ Origin { get; set; }
        private XYZ Top { get; set; }
        private XYZ Axis { get; set; }
        public double Angle { get; set; }

        private double Radius { get; set; }
        private double FlangeRadius { get; set; }
        private double FlangeThickness { get; set; }

        /// <summary>
        /// Passed by reference to GetSymbol and reported in the error message when no symbol comes
        /// back.
        /// </summary>
        private string _fileName;

        public FlangeModel()
        {
        }

        public void SetEntity(FamilyInstance fi, ViewDetailLevel detailLevel, bool exportNative)
        {
            Flange = fi;
            Entity = Flange;

            var fam = Flange.GetFamily();
            // Native export needs both the caller's flag and a family whose name matches
            // COE_Flange; otherwise the instance is first exported as faces.
            IsNative = exportNative && fam != null && fam.Name.IsEqualTo(string.Format("COE_{0}", "Flange"));
            if (!IsNative)
            {
                SetFaces(detailLevel);
            }

            // Falls back to native export when face collection yields no patches, so a flange
            // without patches is still exported from its parameters.
            if (IsNative || Patches.Count == 0)
            {
                IsNative = true;

                var lp = Flange.Location as LocationPoint;
                Origin = lp.Point;
                ReadParameters();

                // The element is translated by -Origin inside a sub-transaction that is rolled
                // back afterwards, so the document is left as it was.
                using (var st = new SubTransaction(Entity.Document))
                {
                    st.Start();
                    Entity.MoveElement(Entity.Document, -Origin);

                    fi.FacingOrientation.Normalize();
                    var direction = fi.HandOrientation.Normalize();
                    // The pose is measured against -Y; when the hand direction is parallel to it
                    // the cross product would be zero, so a rotation about Z by the same formula
                    // is used instead.
                    var xDir = -XYZ.BasisY;
                    if (!(direction.IsAlmostEqualTo(xDir) || direction.IsAlmostEqualTo(-xDir)))
                    {
                        // Example: a hand direction of +X gives axis X × (−Y) = −Z and an angle on
                        // that plane of π/2, so the pose is a rotation of π − π/2 = π/2 about −Z.
                        var axis = direction.CrossProduct(xDir).Normalize();

                        var angle = direction.AngleOnPlaneTo(xDir, axis);
                        CoePose = new LA.Quaternion(axis.ToVector3D(), Math.PI - angle);
                    }
                    else
                        CoePose = new LA.Quaternion(XYZ.BasisZ.ToVector3D(), direction.IsAlmostEqualTo(xDir) ? Math.PI : 0);

                    // The pose is then composed on the right with a −90° turn about X.
                    var minusQuarterTurnAboutX = new LA.Quaternion(XYZ.BasisX.ToVector3D(), -Math.PI / 2);
                    CoePose *= minusQuarterTurnAboutX;
                    st.RollBack();
                }

                CoeOrigin = Origin.ToPoint3D();
                CoeRadius = Radius.ApiToM();
                CoeFlangeRadius = FlangeRadius.ApiToM();
                CoeFlangeThickness = FlangeThickness.ApiToM();
            }
        }

        /// <summary>
        /// Parameter slots are: 0 origin, 1 pose, 2 top, 3 radius, 4 flange radius, 5 thickness, 6
        /// flange type. Any exception, including a list with fewer than seven entries, is caught
        /// and stored in Error instead of propagating.
        /// </summary>
        public void Import(Document doc, GeometricObj entity, List<PipeType> pipeTypes, ref List<Element> _families)
        {
            try
            {
                CoeOrigin = entity._Parameters[0].ToPoint3D();
                CoePose = entity._Parameters[1].ToQuaternion();
                CoeTop = entity._Parameters[2].ToPoint3D();
                CoeRadius = entity._Parameters[3].ToDouble();
                CoeFlangeRadius = entity._Parameters[4].ToDouble();
                CoeFlangeThickness = entity._Parameters[5].ToDouble();
                CoeFlangeType = entity._Parameters[6].ToInt();

                Origin = CoeOrigin.ToXYZ();
                Axis = CoePose.Axis.ToXYZ();
                Angle = CoePose.Angle;
                Top = CoeTop.ToXYZ();
                Radius = CoeRadius.MToApi();
                FlangeRadius = CoeFlangeRadius.MToApi();
                FlangeThickness = CoeFlangeThickness.MToApi();

                // A null symbol leads to the error branch, which reports _fileName, and no
                // instance is created.
                var symbol = doc.GetSymbol("Flange", ref _families, ref _fileName);
                if (symbol != null)
                {
                    symbol.ActivateSymbol();
                    // The instance is created at the world origin so both rotations below, whose
                    // lines pass through XYZ.Zero, turn it in place. The move to Origin must come
                    // last, or the rotations would swing it around the origin.
                    Flange = doc.Create.NewFamilyInstance(XYZ.Zero, symbol, StructuralType.NonStructural);
                    Entity = Flange;
                    // Sizes are written before the transforms; UpdateParameters needs Entity,
                    // which the previous line sets.
                    UpdateParameters();
                    var line = Extensions.CreateNewLineBound(doc, XYZ.Zero, XYZ.BasisY);
                    ElementTransformUtils.RotateElement(doc, Flange.Id, line, -Math.PI / 2);
                    line = Extensions.CreateNewLineBound(doc, XYZ.Zero, Axis);
                    ElementTransformUtils.RotateElement(doc, Flange.Id, line, Angle);
                    ElementTransformUtils.MoveElement(doc, Flange.Id, Origin);
                }
                else
                    Error = string.Format("Flange not created because {0} family was not found.".Translate(), _fileName);
            }
            catch (Exception ex)
            {
                Error = string.Format("Flange: {0}".Translate(), ex.Message);
            }
        }

        /// <summary>
        /// Each of the three lengths is written only when the instance has a parameter of that
        /// name, with a graphics refresh after each write; a null Entity makes this a no-op. The
        /// values written are the document-side lengths that Import sets.
        /// </summary>
        public void UpdateParameters()
        {
            if (Entity != null)
            {
                var doc = Entity.Document;
                var pr = Entity.GetParameterByName("Radius");
                if (pr != null)
                {
                    pr.Set(Radius);
                    Entity.UpdateGraphics(doc);
                }

                pr = Entity.GetParameterByName("Flange Outside Radius");
                if (pr != null)
                {
                    pr.Set(FlangeRadius);
                    Entity.UpdateGraphics(doc);
                }

                pr = Entity.GetParameterByName("Flange Thickness");
                if (pr != null)
                {
                    pr.Set(FlangeThickness);
                    Entity.UpdateGraphics(doc);
                }
            }
        }

        /// <summary>
        /// An absent parameter leaves the matching length at its previous value, which is 0 on a
        /// new model.
        /// </summary>
        private void ReadParameters()
        {
            Parameter pr = Entity.GetParameterByName("Radius");
            if (pr != null)
                Radius = pr.AsDouble();
            pr = Entity.GetParameterByName("Flange Outside Radius");
            if (pr != null)
                FlangeRadius = pr.AsDouble();
            pr = Entity.GetParameterByName("Flange Thickness");
            if (pr != null)
                FlangeThickness = pr.AsDouble();
        }
    }
}
