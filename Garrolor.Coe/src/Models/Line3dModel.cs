/*
 * Moves straight model lines between Revit and two exchanged endpoints. Export takes a ModelCurve
 * and copies its endpoints only when its curve is a Line. Import reads the two endpoints and
 * creates a model curve between them.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Garrolor.Coe.API;
using LA = SelviZa.LinearAlgebra;
using System;

namespace Garrolor.Coe.Models
{
	public class Line3dModel : GeometryModel
	{
		public ModelCurve Curve { get; set; }
		public LA.Point3D CoeStartPoint { get; set; }
		public LA.Point3D CoeEndPoint { get; set; }

		private XYZ StartPoint { get; set; }
		private XYZ EndPoint { get; set; }

		public Line3dModel()
		{
		}

		public void SetEntity(Element elem)
		{
			Curve = elem as ModelCurve;
			if (Curve != null)
			{
				Entity = elem;
				SetCurve(Curve.GeometryCurve);
			}
		}

		/// <summary>
		/// Curves other than lines leave the points unchanged, so an arc or spline exports with no
		/// endpoints set.
		/// </summary>
		public void SetCurve(Curve curve)
		{
			var line = curve as Line;
			if (line != null)
			{
				StartPoint = line.GetStartPoint();
				EndPoint = line.GetLastPoint();
				CoeStartPoint = StartPoint.ToPoint3D();
				CoeEndPoint = EndPoint.ToPoint3D();
			}
		}

        /// <summary>
        /// Lines no longer than the application's short-curve tolerance are skipped without an
        /// error, leaving Curve and Entity unset. Exceptions, such as fewer than two parameters, go
        /// to Error.
        /// </summary>
        public override void Import(Document doc, GeometricObj entity)
        {
            try
            {
                CoeStartPoint = entity._Parameters[0].ToPoint3D();
                CoeEndPoint = entity._Parameters[1].ToPoint3D();

                StartPoint = CoeStartPoint.ToXYZ();
                EndPoint = CoeEndPoint.ToXYZ();
                if (StartPoint.LengthTo(EndPoint) > doc.Application.ShortCurveTolerance)
                {
                    var line = Extensions.CreateNewLineBound(doc, StartPoint, EndPoint);
                    Curve = Utilities.CreateModelCurve(doc, line);
                    Entity = Curve;
                }
            }
            catch (Exception ex)
            {
                Error = string.Format("Line3d: {0}".Translate(), ex.Message);
            }
        }
	}
}
