/*
 * Converts pipes between Revit and an exchanged cylinder of start point, end point, radius and
 * optional insulation thickness. Export reads a pipe's location curve, length and diameter, and
 * finds its insulation in the list given to one constructor. Import creates a pipe of the first
 * pipe type and falls back to a generic-model solid when creation returns null. It then adds
 * insulation of the type given to the other constructor. UpdateDiameter writes the diameter and,
 * when needed, adds a matching size to the pipe's segment.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Garrolor.Coe.API;
using LA = SelviZa.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.Plumbing;

namespace Garrolor.Coe.Models
{
	public class PipeModel : GeometryModel
	{
		public Pipe Pipe { get; set; }
		public LA.Point3D CoeStartPoint { get; set; }
		public LA.Point3D CoeEndPoint { get; set; }
        public double CoeRadius { get; set; }
		public double CoeHeight { get; set; }
        public double InsulationThickness { get; private set; }
        private XYZ StartPoint { get; set; }
        private XYZ EndPoint { get; set; }
        private double Length { get; set; }
        private double Diameter { get; set; }

        /// <summary>
        /// Only one of these is set, depending on the constructor: the type is used on import, the
        /// list on export. The other stays null, and the methods using them check for that.
        /// </summary>
        private readonly PipeInsulationType _pipeInsulationType;
		private readonly IEnumerable<PipeInsulation> _pipeInsulations;

        public PipeModel(PipeInsulationType pipeInsulationType)
		{
			_pipeInsulationType = pipeInsulationType;
		}

		public PipeModel(IEnumerable<PipeInsulation> pipeInsulations)
		{
			_pipeInsulations = pipeInsulations;
		}

        /// <summary>
        /// Non-pipe elements and pipes without a location curve leave Length and Diameter at 0,
        /// which ends in the missing-parameters Error.
        /// </summary>
        public void SetEntity(Element elem)
        {
            Pipe = elem as Pipe;
            if (Pipe != null)
            {
                var lc = Pipe.Location as LocationCurve;
                if (lc != null)
                {
                    StartPoint = lc.Curve.GetStartPoint();
                    EndPoint = lc.Curve.GetLastPoint();
                    
                    var pr = Pipe.get_Parameter(BuiltInParameter.CURVE_ELEM_LENGTH);
                    if (pr != null)
                    {
                        Length = pr.AsDouble();
                    }
                    pr = Pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                    if (pr != null)
                    {
                        Diameter = pr.AsDouble();
                    }
                    // Radius is half the diameter, converted with ApiToM. Height comes from the
                    // curve length parameter, not the endpoint distance.
                    CoeRadius = (Diameter / 2).ApiToM();
                    CoeHeight = Length.ApiToM();

                    CoeStartPoint = StartPoint.ToPoint3D();
                    CoeEndPoint = EndPoint.ToPoint3D();

                    var insulation = GetPipeInslationFromPipe(Pipe);
                    if (insulation != null)
                    {
                        InsulationThickness = insulation.Thickness;
                    }
                }
            }
            if (Length.EQ(0) || Diameter.EQ(0))
            {
                Error = "Some parameters are missing.".Translate();
            }
        }

        /// <summary>
        /// The axis is dir × (−Z) and the angle is the one from dir to +Z. Example: a pipe along +X
        /// gives axis +Y and angle π/2.
        /// </summary>
        public LA.Quaternion GetPose()
        {
            var dir = (EndPoint - StartPoint);
            var axis = dir.CrossProduct(-XYZ.BasisZ);
            var angle = dir.AngleTo(XYZ.BasisZ);
            return new LA.Quaternion(axis.ToVector3D(), angle);
           
        }

        /// <summary>
        /// Creates a DirectShape in the given category and tags it with the two application
        /// identifier strings.
        /// </summary>
        public static DirectShape DSCreateElement(Document document, ElementId elmId, string appGuid, string appDataGuid)
        {
            var ds = DirectShape.CreateElement(document, elmId);
            ds.ApplicationId = appGuid;
            ds.ApplicationDataId = appDataGuid;
            return ds;
        }

        /// <summary>
        /// Parameter slots are 0 start, 1 end and 2 radius, plus slot 3 insulation thickness, read
        /// only when there are exactly four. Exceptions, including First on an empty pipeTypes
        /// list, are stored in Error.
        /// </summary>
        public void Import(Document doc, GeometricObj entity, PipingSystemType systemType, List<PipeType> pipeTypes, Level level)
        {
            try
            {
                CoeStartPoint = entity._Parameters[0].ToPoint3D();
                CoeEndPoint = entity._Parameters[1].ToPoint3D();
                CoeRadius = entity._Parameters[2].ToDouble();
                InsulationThickness = entity._Parameters.Length == 4 ? entity._Parameters[3].ToDouble() : 0;

                Diameter = CoeRadius.MToApi() * 2;
                StartPoint = CoeStartPoint.ToXYZ();
                EndPoint = CoeEndPoint.ToXYZ();
                Length = StartPoint.LengthTo(EndPoint);

                // Endpoints closer than this fixed threshold create nothing and report the length
                // in Error.
                if (Length > 0.00656)
                {
                    Pipe = Create.CreatePipe(doc, systemType, pipeTypes.First(), level, StartPoint, EndPoint);
                    Entity = Pipe;

                    // When CreatePipe returns null, a solid cylinder of the same diameter and
                    // length is built instead. Pipe stays null, so no insulation is added.
                    if (Pipe == null)
                    {
                        var dir = (EndPoint - StartPoint).Normalize();
                        // This vector is perpendicular to dir because its dot product
                        // x(z−y)+y(x−z)+z(y−x) is zero. Example: dir = +X gives normal (0,1,−1)/√2
                        // and normal2 = dir × normal = (0,1,1)/√2.
                        var normal = new XYZ(dir.Z - dir.Y, dir.X - dir.Z, dir.Y - dir.X).Normalize();
                        var normal2 = dir.CrossProduct(normal);
                        var cls = new List<Curve>();
                        // Two half arcs, the second on negated axes, close into a full circle
                        // around StartPoint, which is then extruded along dir by Length.
                        cls.Add(Arc.Create(StartPoint, Diameter / 2, 0, Math.PI, normal, normal2));
                        cls.Add(Arc.Create(StartPoint, Diameter / 2, 0, Math.PI, -normal, -normal2));
                        var ext = GeometryCreationUtilities.CreateExtrusionGeometry(
                            new List<CurveLoop>() { CurveLoop.Create(cls) }, dir, Length);
                        var ds = DSCreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel), "ExampleVendor", "CwCylinder");
                        ds.SetShape(new List<GeometryObject>() { ext });
                        Entity = ds;
                    }
                    
                    // Runs on both branches but only acts when a pipe was created, the thickness
                    // is non-zero and an insulation type was supplied.
                    AddPipeInsulation(doc);
                }
                else
                {
                    Error = string.Format("Pipe length to small: {0}".Translate(), Length);
                }
            }
            catch (Exception ex)
            {
                Error = string.Format("Cylinder: {0}".Translate(), ex.Message);
            }
        }

        /// <summary>
        /// Does nothing without a pipe or a diameter parameter. After setting the diameter, it
        /// looks for a segment size whose nominal diameter is within 0.00001 of it. If none is, it
        /// adds a size with that nominal diameter, scaled from the closest existing size.
        /// </summary>
        public void UpdateDiameter()
        {
            if (Pipe != null)
            {
                var doc = Pipe.Document;
                var pr = Pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM);
                if (pr != null)
                {
                    pr.Set(Diameter);

                    var prSegm = Pipe.get_Parameter(BuiltInParameter.RBS_PIPE_SEGMENT_PARAM);
                    if (prSegm != null)
                    {
                        var elm = Extensions.GetElementFromDocument(doc, prSegm.AsElementId());
                        if (elm != null)
                        {
                            var segm = elm as Segment;
                            if (segm != null)
                            {
                                var min = 10000000000.0; //the biggest value
                                MEPSize size = null;
                                bool seg = false;
                                // Keeps the size with the smallest nominal difference and stops
                                // early on a near match; seg records that such a match was found.
                                foreach (MEPSize sz in segm.GetSizes())
                                {
                                    if (size == null)
                                    {
                                        size = sz;
                                        min = Math.Abs(Diameter - sz.NominalDiameter);
                                    }
                                    else
                                    {
                                        var val = Math.Abs(Diameter - sz.NominalDiameter);
                                        if (val < min)
                                        {
                                            min = val;
                                            size = sz;
                                        }
                                    }
                                    if (min < 0.00001)
                                    {
                                        seg = true;
                                        break;
                                    }
                                }
                                // A segment with no sizes leaves size null, and nothing is added.
                                if (!seg && size != null)
                                {
                                    // x applies the closest size's wall share of its outer
                                    // diameter to the new diameter, so the inner/outer ratio
                                    // carries over. Example: Diameter 0.1 with closest inner 0.1
                                    // and outer 0.12 gives x ≈ 0.0167, inner ≈ 0.0833 and outer
                                    // 0.1.
                                    var x = Diameter * (size.OuterDiameter - size.InnerDiameter) / size.OuterDiameter;
                                    var y = Diameter - x;
                                    var z = Diameter;
                                    segm.AddSize(new MEPSize(Diameter, y, z, true, true));
                                }
                            }
                        }
                    }
                }
            }
        }

        private void AddPipeInsulation(Document doc)
        {
            if (InsulationThickness != 0 && Pipe != null && _pipeInsulationType != null)
            {
                PipeInsulation.Create(doc, Pipe.Id, _pipeInsulationType.Id, InsulationThickness);
            }
        }

        /// <summary>
        /// Returns the first insulation hosted by the pipe, or null when none matches or no list
        /// was given.
        /// </summary>
        private PipeInsulation GetPipeInslationFromPipe(Pipe pipe)
        {
            if (_pipeInsulations == null)
            {
                return null;
            }

            foreach (var pipeInsulation in _pipeInsulations)
            {
                if (pipeInsulation.HostElementId == pipe.Id)
                {
                    return pipeInsulation;
                }
            }

            return null;
        }
    }
}
