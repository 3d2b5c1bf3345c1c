/*
 * Creates Revit grids from picked patches. Execute collects the non-template plan views, gets
 * settings from GridLineToolForm, then loops on DoFitting, which adds one grid per pick through
 * DoBaselineProjection. The fields are set in Execute before the loop and read on every pass.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UI;
using System;
using System.Linq;
using System.Windows.Forms;

namespace CloudWorx
{
	[Transaction(TransactionMode.Manual)]
	public class GridLineToolCommand : CwExternalCommand
	{
		private Document _document;
		private UIDocument _uiDocument;
		private GridLineToolSettings _settings;

		public override Result Execute(ExternalCommandData commandData)
		{
			_uiDocument = commandData.Application.ActiveUIDocument;
			_document = _uiDocument.Document;

			var levels = new FilteredElementCollector(_document)
				.OfCategory(BuiltInCategory.OST_Views)
				.ToElements()
				.Where(v => v is ViewPlan)
				.Cast<ViewPlan>()
				.Where(v => !v.IsTemplate)
				.ToList();

			// The form falls back to the first view in this list, so the command stops here with a
			// message rather than showing an empty choice.
			if(levels.Count == 0)
			{
				CrLog.ErrorBox(ResManager.GetString(Resources.Error), ResManager.GetString(Resources.CreatePlanView), null);
				return Result.Failed;
			}

			var formInput = new GridLineFormInput()
			{
				Document = _document,
				Views = levels
			};

			var form = new GridLineToolForm(formInput);

			if(form.ShowDialog(UIDialog.Helpers.UITool.GetRevitWindowHandle(_uiDocument)) != DialogResult.OK)
			{
				return Result.Cancelled;
			}

			_settings = form.Settings;

			// Each pass creates at most one grid. The loop ends when DoFitting returns false: when
			// the pick fails, or after the active view is switched.
			do
			{
			}
			while(DoFitting());

			return Result.Succeeded;
		}

		private bool DoFitting()
		{
			switch(_settings.Mode)
			{
				case GridLineToolMode.WallBaseLineProjection:
					if(!DoBaselineProjection())
					{
						return false;
					}
					break;
				default:
					throw new Exception($"Unrecognized grid tool mode: {_settings.Mode}");
			}

			if(_settings.SwitchToViewAfterFitting)
			{
				_uiDocument.ActiveView = _settings.View;
				return false;
			}

			return true;
		}

		private bool DoBaselineProjection()
		{
			XYZ line2ndPoint;

			if(!FitWall.PickPatch(ResManager.GetString(Resources.PickTypePickPoint),
				_uiDocument,
				out var patch,
				"Select a patch with baseline",
				null))
			{
				return false;
			}

			// The plane is horizontal at the selected view's level elevation. The patch corner
			// closest to it in height becomes the grid's first endpoint.
			XYZ planeNormal = XYZ.BasisZ;
			double viewHeight = _settings.View.GenLevel.Elevation;

			var planeToProjectOn = RevitVerUtil.CreatePlane(_document, planeNormal, new XYZ(0, 0, viewHeight));

			var nearestPoint = Util.GetMin(patch.points,
				v => Math.Abs(RevitUtil.SignedDistanceTo(planeToProjectOn, v)));

			var nearestPointIndex = patch.points.ToList().IndexOf(nearestPoint);

			// Indices wrap around the patch outline. For example, with 4 points and nearest index
			// 0, next is (0+1+4)%4 = 1 and prev is (0-1+4)%4 = 3.
			var nextPoint = patch.points[(nearestPointIndex + 1 + patch.points.Length) % patch.points.Length];
			var prevPoint = patch.points[(nearestPointIndex - 1 + patch.points.Length) % patch.points.Length];

			var nextSegment = nearestPoint - nextPoint;
			var prevSegment = nearestPoint - prevPoint;

			// Takes the neighbour whose edge has the smaller vertical component, so the grid
			// follows the flatter of the two edges meeting at that corner.
			if(Math.Abs(nextSegment.DotProduct(planeNormal)) <
				Math.Abs(prevSegment.DotProduct(planeNormal)))
			{
				line2ndPoint = nextPoint;
			}
			else
			{
				line2ndPoint = prevPoint;
			}

			// Flattening keeps the line horizontal at nearestPoint's Z, not at the level
			// elevation.
			line2ndPoint = new XYZ(line2ndPoint.X, line2ndPoint.Y, nearestPoint.Z);

			Util.DoTransaction(_document, "Baseline creation", () =>
			{
				var line = Line.CreateBound(nearestPoint, line2ndPoint);

				Grid.Create(_document, line);
			});

			return true;
		}
	}
}
