/*
 * Recognises an element whose geometry is a single sphere, recording its centre and radius, and
 * rebuilds such a sphere from an imported record. SetEntity requires one solid and four
 * equal-length arcs among the traversed curve loops, then checks the solid's volume against the
 * volume implied by its surface area. Import converts the stored centre and radius, builds the
 * solid and keeps the resulting direct shape in Entity; failures go to Error instead of being
 * thrown.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Garrolor.Coe.API;
using SelviZa.LinearAlgebra;

namespace Garrolor.Coe.Models
{
    public class SphereModel : GeometryModel
    {
        #region Properties

        public Point3D CoeOrigin { get; set; }

        public double CoeRadius { get; set; }

        private XYZ Origin { get; set; }

        private double Radius { get; set; }

        #endregion

        #region Constructors

        public SphereModel()
        {
        }

        #endregion

        #region Methods

        public override bool SetEntity(Element entity, ViewDetailLevel detailLevel)
        {
            // Entity is assigned before any test, so it stays set even when the method returns
            // false.
            Entity = entity;
            Options geomOption = Utilities.GetGeometryExportOptions(detailLevel);
            GeometryElement elemGeometryElement = entity.get_Geometry(geomOption);
            IList<CurveLoop> curves = new List<CurveLoop>();
            GeometryVisitor.Travel(elemGeometryElement, curves, 4);

            var count = 0;
            double area = 0;
            double volume = 0;
            // count is the number of solids found; any count other than one rejects the element.
            var solid = Generic.FindSolidObject(elemGeometryElement, out count);
            if (count != 1)
                return false;

            area = solid.SurfaceArea;
            volume = solid.Volume;

            var isSphere = true;
            List<Arc> arcs = new List<Arc>();
            double length = 0;

            // Every curve must be an arc as long as the first curve, within 0.00001; any other
            // curve clears isSphere, which also ends the outer loop.
            for (int i = 0; i < curves.Count && isSphere; i++)
            {
                foreach (Curve curve in curves[i])
                {
                    if (curve is Arc)
                    {
                        arcs.Add(curve as Arc);
                    }
                    else
                    {
                        isSphere = false;
                    }

                    if (length == 0)
                    {
                        length = curve.Length;
                    }
                    else if (Math.Abs(length - curve.Length) > 0.00001)
                    {
                        isSphere = false;
                    }
                }
            }

            if (arcs.Count == 4 && isSphere)
            {
                // Radius comes from the area A = 4πr²: A ≈ 12.566 gives r = 1 and v ≈ 4.18879,
                // which must match the solid's volume.
                var r = Math.Sqrt(area / (4.0 * Math.PI));
                var v = (4.0 / 3.0 * Math.PI);
                v *= r * r * r;

                // A volume that does not match the radius rejects the element.
                isSphere = volume > 0.0 && Math.Abs((v - volume) / volume) <= 0.00001;
                if (isSphere)
                {
                    // Centre and radius are read from the first arc, then converted back the way
                    // Import does.
                    CoeOrigin = arcs[0].Center.ToPoint3D();
                    CoeRadius = arcs[0].Radius.ApiToM();
                    Origin = CoeOrigin.ToXYZ();
                    Radius = CoeRadius.MToApi();
                }
            }

            return isSphere;
        }

        public override void Import(Document doc, GeometricObj entity)
        {
            try
            {
                // Parameter 0 holds the centre and parameter 1 the radius.
                CoeOrigin = entity._Parameters[0].ToPoint3D();
                CoeRadius = entity._Parameters[1].ToDouble();
                Origin = CoeOrigin.ToXYZ();
                Radius = CoeRadius.MToApi();

                Solid newSolid = Generic.CreateSphereAt(Origin, Radius);
                List<Solid> solids = new List<Solid>() { newSolid };
                //set category
                const BuiltInCategory builtInCategory = Autodesk.Revit.DB.BuiltInCategory.OST_GenericModel;
                Entity = Generic.CreateDirectShape(doc, solids, builtInCategory, "GARROLOR COE", "COEImporter");
            }
            catch (Exception ex)
            {
                Error = string.Format("Sphere: {0}".Translate(), ex.Message);
                return;
            }
        }

        public override string GetModelName()
        {
            return "Sphere";
        }

        #endregion
    }
}
