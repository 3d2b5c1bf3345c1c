/*
 * Maps a torus between a COE description and Revit geometry. Import builds a torus solid at the
 * world origin, wraps it in a generic-model DirectShape, rotates it by the pose and moves it to
 * the COE origin. SetEntity works the other way: it accepts an element only when its geometry is
 * one solid bounded by exactly 16 arcs, and it recovers both radii from that solid's surface area
 * and volume.
 */
using Autodesk.Revit.DB;
using Garrolor.Coe.API;
using SelviZa.LinearAlgebra;
using Transform = Autodesk.Revit.DB.Transform;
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
    public class TorusModel : GeometryModel
    {
        public DirectShape? DsObj { get; set; }
        public Point3D CoeOrigin { get; set; }
        public Quaternion? CoePose { get; set; }
        public double CoeRadiusMinor { get; set; }
        public double CoeRadiusMajor { get; set; }
        public int CoeMiterCount { get; set; }
        private XYZ? Origin { get; set; }
        private XYZ? Axis { get; set; }
        private double Angle { get; set; }
        private Transform? Rotation { get; set; }
        public double RadiusMinor { get; set; }
        public double RadiusMajor { get; set; }

        public TorusModel() { }

        /// <summary>
        /// Expects entity._Parameters in this order: origin, pose, minor radius, major radius,
        /// miter count. The miter count is stored, but the solid is built from the two radii alone.
        /// Failures are recorded in Error rather than thrown.
        /// </summary>
        public override void Import(Document doc, GeometricObj entity)
        {
            try
            {
                this.CoeOrigin = entity._Parameters[0].ToPoint3D();
                this.CoePose = entity._Parameters[1].ToQuaternion();
                this.CoeRadiusMinor = entity._Parameters[2].ToDouble();
                this.CoeRadiusMajor = entity._Parameters[3].ToDouble();
                this.CoeMiterCount = entity._Parameters[4].ToInt();
                this.Origin = this.CoeOrigin.ToXYZ();
                this.Axis = this.CoePose.Axis.ToXYZ();
                this.Angle = this.CoePose.Angle;
                this.Rotation = Transform.CreateRotation(this.Axis!, this.Angle);
                this.RadiusMinor = Extensions.MToApi(this.CoeRadiusMinor);
                this.RadiusMajor = Extensions.MToApi(this.CoeRadiusMajor);
                List<Solid> solids = new List<Solid>();
                solids.Add(Generic.CreateTorus(doc, this.RadiusMinor, this.RadiusMajor));
                this.DsObj = Generic.CreateDirectShape(doc, solids, BuiltInCategory.OST_GenericModel, "GARROLOR COE", "COEImporter");
                this.Entity = this.DsObj;
                // adjust orientation
                Line axis = Extensions.CreateNewLineBound(doc, XYZ.Zero, Axis!);
                // This rotation turns about an axis through the world origin, so it has to come
                // before the move below.
                ElementTransformUtils.RotateElement(doc, this.DsObj.Id, axis, this.Angle);
                // set location
                ElementTransformUtils.MoveElement(doc, this.DsObj.Id, this.Origin!);
            }
            catch (Exception e)
            {
                this.Error = string.Format(Extensions.Translate("Torus: {0}"), e.Message);
            }
        }

        /// <summary>
        /// Returns false when the element has other than one solid, any edge that is not an arc, or
        /// other than 16 arcs. CoeOrigin may already be set from the centroid when that happens.
        /// </summary>
        public override bool SetEntity(Element entity, ViewDetailLevel detailLevel)
        {
            this.Entity = entity;
            Options options = Utilities.GetGeometryExportOptions(detailLevel);
            var geometry = entity.get_Geometry(options);
            // check faces and edges
            var curveLoopList = new List<CurveLoop>();
            GeometryVisitor.Travel(geometry, curveLoopList, GeometryVisitor.Enumerate.Edges);
            int solidCount = 0;
            double surfArea = 0.0f;
            double volume = 0.0f;
            foreach (GeometryObject obj in GeometryVisitor.GetGeometryEnumerable(geometry))
            {
                if (obj is Solid)
                {
                    Solid solid = obj as Solid;
                    this.CoeOrigin = solid.ComputeCentroid().ToPoint3D();
                    surfArea = solid.SurfaceArea;
                    volume = solid.Volume;
                    solidCount++;
                }
            }
            if (solidCount != 1) { return false; }
            // check if all edges are arcs
            bool allEdgesArcs = true;
            List<Arc> arcs = new List<Arc>();
            for (int i = 0; i < curveLoopList.Count && allEdgesArcs; ++i)
            {
                foreach (Curve curve in curveLoopList[i])
                {
                    if (curve is Arc)
                    {
                        arcs.Add(curve as Arc);
                    }
                    else
                    {
                        allEdgesArcs = false;
                    }
                }
            }
            // check number of edges: 2 circles of 8 segments each
            if(arcs.Count == 16 && allEdgesArcs == true)
            {
                // check if surface area and volume are compatible
                // S = 4*Pi*Pi*R*ro; V = 2*Pi*Pi*R*ro*ro
                double ro = 2 * volume / surfArea;
                // From S = 4 PI^2 R ro and V = 2 PI^2 R ro^2 it follows that V / S = ro / 2, so ro
                // = 2V / S, and R then follows from S. Example: R = 3 and ro = 1 give S about
                // 118.44 and V about 59.22; then ro = 2 * 59.22 / 118.44 = 1 and R = 118.44 / (4
                // PI^2) = 3.
                double R = surfArea / (4 * Math.PI * Math.PI * ro);
                if(Math.Abs(4 * Math.PI * Math.PI * R * ro - surfArea) <= 1E-5)
                {
                    this.CoeRadiusMinor = ro.ApiToM();
                    // create a tentative pose
                    this.CoePose = Generic.CalculatePose(arcs[0].XDirection.ToVector3D(), arcs[0].YDirection.ToVector3D(), arcs[0].Normal.ToVector3D());
                    this.CoeMiterCount = 0;
                    this.CoeRadiusMajor = R.ApiToM();
                    return true;
                }
            }
            // not a torus
            return false;
        }

        public override string GetModelName()
        {
            return "Torus";
        }

    }
}
