/*
 * Static helpers that run interactive Revit picks (points on the cloud, in a view or on a plane,
 * elements, curves, planes, axes and entity points) and return XYZ values or Result codes. Several
 * pick methods clear the shared Cancelled flag first and raise it only when Revit throws
 * OperationCanceledException on ESC; other exceptions are logged or mapped to null or
 * Result.Failed. The geometry pickers pair each PickObject call with a private ISelectionFilter
 * whose accepted geometry types match the branches that later read the picked GeometryObject. A
 * cloud pick can also be ended from outside: TruSpacePointWasPicked stores a point and posts an
 * ESC key to the Revit window, and the waiting PickPointCloud call then returns that stored point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CloudWorx.UIDialog.Helpers;
using Garrolor.Coe.Commands.Models;
using Garrolor.Coe.Models;
using Garrolor.Coe.Utility;
using CloudWorx.Utils;
using CloudWorx.Utils.PickTools;
using SelviZa.CloudWorx.Interface;
using SelviZa.LinearAlgebra;
using CloudWorx;
using XYZ = Autodesk.Revit.DB.XYZ;
using OperationCanceledException = Autodesk.Revit.Exceptions.OperationCanceledException;

namespace CloudWorx
{
	internal static class PickTool
	{
		private static IntPtr mainWindowHandle;   //Revit applicationWindows handle
		private static bool waitingForPickPoint;        // If true, PickPoint dialog is active. 
		private static bool wasTruSpacePicked;        // If true, PickPoint was cancelled and a point was returned from the database.
		private static XYZ truSpacePickedPoint;       // Holds the point that was returned from the database 

		/// <summary>
		/// Cleared at the start of each pick method except the PickPointCloud overloads and
		/// PickViewScreenPoint, and set true only inside an OperationCanceledException handler;
		/// read it right after the pick, since the next pick resets it.
		/// </summary>
		public static bool Cancelled { get; private set; }
		/// <summary>
		/// Read only by PickPointInView: when set, its snap types are passed to
		/// Selection.PickPoint; when null, the overload without snap types is used.
		/// </summary>
		public static ObjectSnapTypes? ObjectSnapTypes { get; set; }
		/// <summary>
		/// Picks a point on the cloud surface through FenceTool and returns it in document
		/// coordinates, or null on a miss or cancel; pointInView is passed through from FenceTool
		/// so the caller can fall back to it.
		/// </summary>
		public static XYZ PickPointCloud(UIDocument uidoc, String prompt, out XYZ pointInView) {
			pointInView = null;
			CwDouble3D pickPoint;
			if (!FenceTool.GetPointOnSurface(uidoc, prompt, out pickPoint, out pointInView)) {
				CrLog.WriteLine("PickPointCloud failed to hit cloud, or cancelled (when pointInView is null).\n");
				return null;
			}
			// FenceTool yields a CwDouble3D; ConvertToDocumentBasis maps it into the document's
			// XYZ basis before it is returned.
			var xPt = ConvertToDocumentBasis.ToXYZPoint(uidoc.Document, pickPoint); 
			CrLog.WriteLine("Pick point on cloud returned [{0}]", xPt);
			return xPt;
		}
		
		/// <summary>
		/// Wraps the cloud pick with the state that lets TruSpacePointWasPicked end it from
		/// outside. The window handle and waitingForPickPoint must be set before the pick starts so
		/// a callback can post ESC. The result is chosen in rising priority: the cloud hit, then
		/// the view point (only when enableViewPick), then the stored TruSpace point.
		/// </summary>
		public static XYZ PickPointCloud(UIDocument uidoc, string prompt, bool enableViewPick=false) {
			mainWindowHandle = UITool.GetRevitWindowHandleIntPtr(uidoc);
			// Resetting this keeps a point stored during an earlier pick from overriding this one.
			wasTruSpacePicked = false;             // initialize these variables 
			waitingForPickPoint = true;
			
			XYZ pointInView;
			
			XYZ pickPoint = PickPointCloud(uidoc, prompt, out pointInView);
			if( pickPoint == null &&  enableViewPick)
			{
				pickPoint = pointInView;
			}
			if (wasTruSpacePicked)                        // If CwPickPoint() was called, use that point.
			{
				pickPoint = truSpacePickedPoint;
			}
			// From here on TruSpacePointWasPicked ignores callbacks, so a late one cannot post ESC
			// into an unrelated pick.
			waitingForPickPoint = false;
			
			return pickPoint;
		}
		
		/// <summary>
		/// Picks a free point in the active graphical view inside the TemporaryHideModelTool and
		/// LocalSwitchSketchPlane scopes, which are disposed in reverse order when the pick ends or
		/// throws. Returns null on cancel with Cancelled true, or on any other exception with the
		/// error logged and Cancelled left false.
		/// </summary>
		public static XYZ PickPointInView(UIDocument uidoc, String prompt)
		{
			// The two views are compared by Name only.
			if (uidoc.ActiveView.Name != uidoc.ActiveGraphicalView.Name) {
				// If the active view is a dependent, make the parent the active view before starting the pick
				uidoc.ActiveView = uidoc.ActiveGraphicalView;
			}
		
			Cancelled = false;
			XYZ point = null;
			try {
				using (TemporaryHideModelTool tempHideModel = new TemporaryHideModelTool(uidoc))
				{
					using (LocalSwitchSketchPlane swichSketchPlane = new LocalSwitchSketchPlane(uidoc, LocalSwitchSketchPlanEnum.AlignView, null, true))
					{
						// point is a captured local, so a value set by an earlier run of this
						// action survives a later run that is cancelled; the catch then keeps it
						// and leaves Cancelled false. Exceptions other than
						// OperationCanceledException leave the action and reach the outer catch.
						Action actionPick = () =>
						{
							try
							{
								if (ObjectSnapTypes != null)
								{
									point = uidoc.Selection.PickPoint(ObjectSnapTypes.Value, prompt);
								}
								else
								{
									point = uidoc.Selection.PickPoint(prompt);
								}
							}
							catch (OperationCanceledException)
							{
								if (point == null)
								{
									Cancelled = true;
									point = null;
								}
								else
								{
									Cancelled = false;
									// A point inside the pointcloud has been picked, or CwPickPoint() has succeeded.
									CrLog.WriteLine2("Pick point returned [{0}]", point);
								}
							}
						};
						// The action is first handed to the sketch-plane scope and then run
						// directly on the next line.
						swichSketchPlane.InitPickPointAction(actionPick);
						actionPick?.Invoke();
					}
				}
				
			}
			catch (Exception ex) {
				CrLog.WriteLine2("PickPointInView failed.\n{0}", ex);
				return null;
			}
			return point;
		}

		/// <summary>
		/// One PickPoint on the current work plane; ESC gives null with Cancelled true, any other
		/// failure gives null with a log entry and Cancelled false, so callers tell the two apart
		/// by Cancelled.
		/// </summary>
		public static XYZ PickPointOnPlane(UIDocument uidoc, String promptMessage) {
			Cancelled = false;
			XYZ point = null;
			try {
				point = uidoc.Selection.PickPoint(promptMessage);
			}
			catch (OperationCanceledException)  // If the ESC key was pressed, pick canceled
			{
				Cancelled = true;
				return null;
			}
			catch (Exception ex) {
				CrLog.WriteLine("PickPointOnPlane failed.\n{0}", ex);
				return null;
			}
			CrLog.WriteLine("Pick point on plane returned [{0}]", point);
			return point;
		}

		
		/// <summary>
		/// Extension form of Selection.PickObject; a null, empty or whitespace prompt selects the
		/// overload without a prompt. Same null and Cancelled rules as PickPointOnPlane.
		/// </summary>
		public static Reference PickObject(this UIDocument uiDocument, ObjectType objectType, string prompt = null) {
			Cancelled = false;
			try {
				return string.IsNullOrWhiteSpace(prompt) ?
					uiDocument.Selection.PickObject(objectType) :
					uiDocument.Selection.PickObject(objectType, prompt);
			}
			catch (OperationCanceledException) {
				Cancelled = true;
				return null;
			}
			catch (Exception exp) {
				CrLog.WriteLine("PickObject failed.\n{0}", exp);
				return null;
			}
		}
		
		/// <summary>
		/// Gathers model curves one pick at a time until ESC, which is the normal way to finish, so
		/// Cancelled stays false and the list is returned. The duplicates set is shared with the
		/// filter, so each id added here is rejected on later picks. The cast relies on the filter
		/// admitting only CurveElements of type ModelCurve.
		/// </summary>
		public static List<ModelCurve> PickCurves(this UIDocument uiDocument, string prompt, bool includeEllipse) {
			Cancelled = false;
			List<ModelCurve> curves = new List<ModelCurve>();
			HashSet<ElementId> duplicates = new HashSet<ElementId>();
			var curvesSelectionFilter = new CurvesSelectionFilter(uiDocument.Document, duplicates, includeEllipse);
			while (true) {
				try {
					var refCurve = uiDocument.Selection.PickObject(ObjectType.Element, curvesSelectionFilter, prompt);
					var id = refCurve.ElementId;
					if (duplicates.Add(id)) {
						curves.Add((ModelCurve)uiDocument.Document.GetElement(id));
					}
				}
				catch (OperationCanceledException) {
					break;
				}
				catch (Exception exp) {
					CrLog.WriteLine("PickObject failed.\n{0}", exp);
					// Any other failure logs, drops every curve gathered so far and keeps looping;
					// the ids already added remain in duplicates.
					curves.Clear();
				}
			}
			return curves;
		}
		
		/// <summary>
		/// Returns only the screen x and y from FenceTool.PickPointInview; the world point and
		/// camera it also yields are discarded, and Cancelled is not touched.
		/// </summary>
		public static Boolean PickViewScreenPoint(UIDocument uiDocument, string prompt, out Point2D point2D)
		{
			point2D = default;
			FenceTool tool = new FenceTool(uiDocument)
			{
				Prompt = prompt
			};
			if (!tool.PickPointInview(out var point, out var viewCamera, out var x, out var y))
			{
				return false;
			}
			point2D.X = x;
			point2D.Y = y;
			return true;
		}
		/// <summary>
		/// Picks a planar face or an arc. For a face, origin is the clicked point projected onto
		/// the face plane and patch wraps the face; for an arc, origin is the centre, normal the
		/// arc normal and patch stays null. ESC gives Result.Cancelled; any other failure or
		/// geometry type gives Result.Failed.
		/// </summary>
		public static Result PickPlane(UIDocument uidoc, String promptMessage, out XYZ origin, out XYZ normal, out PlanarPatchModel patch){
			Cancelled = false;
			origin = null;
			normal = null;
			patch = null;
			Document doc = uidoc.Document;
			Selection sel = uidoc.Selection;
			PlanarFacesSelectionFilter planarFacesSelectionFilter = new PlanarFacesSelectionFilter(doc);
			Reference planarFaceReference = null;
			try {
				planarFaceReference = sel.PickObject(ObjectType.PointOnElement, planarFacesSelectionFilter, promptMessage);
			}
			catch(OperationCanceledException)  // If the ESC key was pressed, select canceled
			{
				Cancelled = true;
				return Result.Cancelled;
			}
			catch (Exception e)
			{	
			    return Result.Failed;  
			}
			if (planarFaceReference == null) {
				return Result.Failed;
			}
			
			Element elementReference = doc.GetElement(planarFaceReference);
			GeometryObject objReference = elementReference.GetGeometryObjectFromReference(planarFaceReference);
			XYZ pick = planarFaceReference.GlobalPoint;
					
			if (objReference is PlanarFace) {
				PlanarFace planarFace = objReference as PlanarFace;
				patch = new PlanarPatchModel();
				patch.SetEntity(planarFace, uidoc.Document);
				origin = planarFace.Origin;
				normal = planarFace.FaceNormal;
				// Projection moves the origin to the clicked spot while keeping the same plane.
				origin = ProjectPointOnPlane(pick, origin, normal);
				return Result.Succeeded;
			}
			else if (objReference is Arc) {
				Arc arc = objReference as Arc;
				origin = arc.Center;
				normal = arc.Normal;
				return Result.Succeeded;
			}
			return Result.Failed;
		}
		/// <summary>
		/// Returns a point and direction from axis-bearing geometry: cylindrical, conical and
		/// revolved faces give their axis, lines their direction, arcs and ellipses their centre
		/// and normal. When needProject is true the origin is moved to the foot of the
		/// perpendicular from the clicked point onto that axis.
		/// </summary>
		public static Result PickAxis(UIDocument uidoc, String promptMessage, out XYZ origin, out XYZ dire, bool needProject = true) {
			Cancelled = false;
			origin = null;
			dire = null;
			Document doc = uidoc.Document;
			Selection sel = uidoc.Selection;
			AxisSelectionFilter axisSelectionFilter = new AxisSelectionFilter(doc);
			Reference planarFaceReference = null;
			try {
				planarFaceReference = sel.PickObject(ObjectType.PointOnElement, axisSelectionFilter, promptMessage);
			}
			catch(OperationCanceledException)  // If the ESC key was pressed, select canceled
			{
				Cancelled = true;
				return Result.Cancelled;
			}
			catch (Exception e)
			{	
				return Result.Failed;  
			}
			if (planarFaceReference == null) {
				return Result.Failed;
			}
			
			Element elementReference = doc.GetElement(planarFaceReference);
			GeometryObject objReference = elementReference.GetGeometryObjectFromReference(planarFaceReference);
					
			if(objReference is CylindricalFace)
			{
				CylindricalFace cFace = objReference as CylindricalFace;
				origin = cFace.Origin;
				dire = cFace.Axis;
				// An origin with X and Y both within 1e-8 of zero is treated as relative to the
				// element and shifted by its LocationPoint; face origin (0,0,3) with location
				// (10,5,0) gives (10,5,3). Elements without a LocationPoint keep the raw origin.
				if (Math.Abs(origin.X) < 0.00000001 && Math.Abs(origin.Y)< 0.00000001) {
					var location = elementReference.Location;
					if (location is LocationPoint) {
						XYZ cn = (location as LocationPoint).Point;
						origin = origin + cn;
					}
				}
			} 
			else if(objReference is ConicalFace)
			{
				ConicalFace cFace = objReference as ConicalFace;
				origin = cFace.Origin;
				dire = cFace.Axis;
				if (Math.Abs(origin.X) < 0.00000001 && Math.Abs(origin.Y)< 0.00000001) {
					var location = elementReference.Location;
					if (location is LocationPoint) {
						XYZ cn = (location as LocationPoint).Point;
						origin = origin + cn;
					}
				}
			} 
			else if(objReference is RevolvedFace)
			{
				RevolvedFace cFace = objReference as RevolvedFace;
				origin = cFace.Origin;
				dire = cFace.Axis;
				if (Math.Abs(origin.X) < 0.00000001 && Math.Abs(origin.Y)< 0.00000001) {
					var location = elementReference.Location;
					if (location is LocationPoint) {
						XYZ cn = (location as LocationPoint).Point;
						origin = origin + cn;
					}
				}
			} 
			else if (objReference is Autodesk.Revit.DB.Line) {
				Autodesk.Revit.DB.Line line = objReference as Autodesk.Revit.DB.Line;
				origin = line.Origin;
				dire = line.Direction;
			} else if (objReference is Arc) {
				Arc arc = objReference as Arc;
				origin = arc.Center;
				dire = arc.Normal;
				// Projection is switched off so the centre is returned whatever the caller passed.
				needProject = false;
			} else if (objReference is Ellipse) {
				Ellipse ell = objReference as Ellipse;
				origin = ell.Center;
				dire = ell.Normal;
				needProject = false;
			} else {
				return Result.Failed;
				
			}
			if (needProject){
				XYZ pick = planarFaceReference.GlobalPoint;
				if (pick != null) {
					// Example: axis origin (0,0,0), direction (0,0,2) and pick (1,2,5) give origin
					// (0,0,5).
					origin = ProjectPointOnLine(pick, origin, dire);
				}
			}
			return Result.Succeeded;
		}
		
		/// <summary>
		/// Returns the point on the picked entity nearest the click: projected onto a planar face
		/// or a line, moved onto the arc's circle, or a Point's own coordinate. ESC gives
		/// Result.Cancelled; other failures or geometry types give Result.Failed.
		/// </summary>
		public static Result PickEntityPoint(UIDocument uidoc, String promptMessage, out XYZ origin) {
			Cancelled = false;
			origin = null;
			Document doc = uidoc.Document;
			Selection sel = uidoc.Selection;
			PointSelectionFilter pointSelectionFilter = new PointSelectionFilter(doc);
			Reference planarFaceReference = null;
			try {
				planarFaceReference = sel.PickObject(ObjectType.PointOnElement, pointSelectionFilter, promptMessage);
			}
			catch(OperationCanceledException)  // If the ESC key was pressed, select canceled
			{
				Cancelled = true;
				return Result.Cancelled;
			}
			catch (Exception e)
			{	
				return Result.Failed;  
			}
			if (planarFaceReference == null) {
				return Result.Failed;
			}

			Element elementReference = doc.GetElement(planarFaceReference);
			GeometryObject objReference = elementReference.GetGeometryObjectFromReference(planarFaceReference);
			XYZ pick = planarFaceReference.GlobalPoint;
					
			if (objReference is PlanarFace) {
				PlanarFace planarFace = objReference as PlanarFace;
				origin = planarFace.Origin;
				XYZ normal = planarFace.FaceNormal;
				origin = ProjectPointOnPlane(pick, origin, normal);
				return Result.Succeeded;
			}
			else if (objReference is Autodesk.Revit.DB.Line) {
				Autodesk.Revit.DB.Line line = objReference as Autodesk.Revit.DB.Line;
				origin = line.Origin;
				XYZ dir = line.Direction;
				origin = ProjectPointOnLine(pick, origin, dir);
				return Result.Succeeded;
			}
			else if (objReference is Arc) {
				Arc arc = objReference as Arc;
				XYZ origin0 = arc.Center;
				XYZ normal0 = arc.Normal;
				double r = arc.Radius;
				// Removes the normal component of pick minus centre, then scales that in-plane
				// direction to the radius, giving the nearest point on the arc's full circle.
				// Example: centre at the origin, normal (0,0,1), radius 2, pick (3,4,7): vec is
				// (3,4,0) and origin becomes (1.2,1.6,0).
				var vec = pick - origin0 - (pick - origin0).DotProduct(normal0) * normal0;
				origin = origin0 + (r * vec.Normalize());
				return Result.Succeeded;
			}
			else if (objReference is Autodesk.Revit.DB.Point) {
				Autodesk.Revit.DB.Point point = objReference as Autodesk.Revit.DB.Point;
				origin = point.Coord;
				return Result.Succeeded;
			} else {
				return Result.Failed;
				
			}
		}
		
		/// <summary>
		/// Subtracts the signed distance along the unit normal, so the normal need not be unit
		/// length. Example: pt (1,2,5), origin (0,0,1), normal (0,0,3): n0 is (0,0,1), distance 4,
		/// result (1,2,1).
		/// </summary>
		public static XYZ ProjectPointOnPlane(XYZ pt, XYZ origin, XYZ normal) {
			var n0 = normal.Normalize();
			return pt - (pt - origin).DotProduct(n0) * n0;
		}
		
		/// <summary>
		/// Adds the component of pt minus origin along the unit direction; the direction need not
		/// be unit length.
		/// </summary>
		public static XYZ ProjectPointOnLine(XYZ pt, XYZ origin, XYZ dir) {
			var d0 = dir.Normalize();
			return origin + (pt - origin).DotProduct(d0) * d0;
		} 

		#region Selection filters
		
			/// <summary>
			/// Rejects any element whose id is in a set the caller owns and keeps filling, so
			/// elements picked after the filter was built are still excluded; subclasses decide
			/// validity through IsValid.
			/// </summary>
			internal abstract class SelectionFilterWithoutDuplicates : ISelectionFilter {
				private readonly Document _document;
				private readonly HashSet<ElementId> _addedElements;
				protected abstract bool IsValid(Element element);

				protected SelectionFilterWithoutDuplicates(Document document, HashSet<ElementId> addedElements) {
					_document = document;
					_addedElements = addedElements;
				}

				public bool AllowElement(Element elem) {
					return !_addedElements.Contains(elem.Id) && IsValid(elem);
				}

				/// <summary>
				/// Resolves the reference to its element and applies the same id and IsValid tests
				/// as AllowElement.
				/// </summary>
				public bool AllowReference(Reference reference, XYZ position) {
					var element = _document.GetElement(reference);
					return !_addedElements.Contains(element.Id) && IsValid(element);
				}
			}

			/// <summary>
			/// Accepts model curves whose geometry is an arc or a line, and an ellipse only when
			/// includeEllipse is set.
			/// </summary>
			private sealed class CurvesSelectionFilter : SelectionFilterWithoutDuplicates {
				private readonly bool _includeEllipse;

				public CurvesSelectionFilter(Document document, HashSet<ElementId> addedElements, bool includeEllipse) : base(document, addedElements) {
					_includeEllipse = includeEllipse;
				}

				protected override bool IsValid(Element element) {
					return element is CurveElement curveElement &&
						curveElement.CurveElementType == CurveElementType.ModelCurve &&
						IsValidCurveType(curveElement);
				}

				private bool IsValidCurveType(CurveElement curveElement) {
					return curveElement.GeometryCurve is Arc ||
						curveElement.GeometryCurve is Autodesk.Revit.DB.Line ||
						(_includeEllipse && curveElement.GeometryCurve is Ellipse);
				}
			}
			private class PlanarFacesSelectionFilter : ISelectionFilter
			{
				private Document doc;
				
				public PlanarFacesSelectionFilter(Document document)
				{
					doc = document;
				}
				
				/// <summary>
				/// Every element passes here; the real test is AllowReference on the geometry
				/// behind the reference, matching the two branches PickPlane handles.
				/// </summary>
				public bool AllowElement(Element elem) { return true; }
					
					public bool AllowReference(Reference reference, XYZ position) {
						Element element = doc.GetElement(reference);
						GeometryObject geomObject = element.GetGeometryObjectFromReference(reference);
					
					if (geomObject is PlanarFace || geomObject is Arc)
					{
						return true;
					}
					
					return false;
				}
			}
			
			/// <summary>
			/// Accepts exactly the six geometry types PickAxis has branches for.
			/// </summary>
			private class AxisSelectionFilter : ISelectionFilter
			{
				private Document doc;
				
				public AxisSelectionFilter(Document document)
				{
					doc = document;
				}
				
				public bool AllowElement(Element elem) { return true; }
					
				public bool AllowReference(Reference reference, XYZ position) {
					Element element = doc.GetElement(reference);
					GeometryObject geomObject = element.GetGeometryObjectFromReference(reference);
					
					if (geomObject is ConicalFace || geomObject is CylindricalFace
						|| geomObject is RevolvedFace || geomObject is Autodesk.Revit.DB.Line || geomObject is Arc || geomObject is Ellipse)
					{
						return true;
					}
					
					return false;
				}
			}

			/// <summary>
			/// Accepts exactly the four geometry types PickEntityPoint has branches for.
			/// </summary>
			private class PointSelectionFilter : ISelectionFilter
			{
				private Document doc;

				public PointSelectionFilter(Document document)
				{
					doc = document;
				}

				public bool AllowElement(Element elem) { return true; }

				public bool AllowReference(Reference reference, XYZ position) {
					Element element = doc.GetElement(reference);
					GeometryObject geomObject = element.GetGeometryObjectFromReference(reference);

					if (geomObject is PlanarFace || geomObject is Autodesk.Revit.DB.Line || geomObject is Arc || geomObject is Autodesk.Revit.DB.Point)
					{
						return true;
					}
					return false;
				}
			}
			
		#endregion  // Selection filters
		#region CwPointCloud

		// This callback function from CloudWorx process is called when the user has picked a point
		// outside of the point cloud and a point has been read from the database.
		public static void TruSpacePointWasPicked(XYZ pickedPoint) {
			// Acts only while the enableViewPick overload of PickPointCloud is waiting; clearing
			// the flag first makes any further callback for the same pick do nothing.
			if(waitingForPickPoint) {
				waitingForPickPoint = false;
				wasTruSpacePicked = true;
				truSpacePickedPoint = pickedPoint;
				// The posted ESC ends the pick in progress; PickPointCloud then finds
				// wasTruSpacePicked set and returns the stored point instead of the pick's own
				// result.
				CancelPickPoint();
			}
		}

		// This function is called when TruSpacePointWasPicked() is called.
		public static void CancelPickPoint() {
			// make a key press on ESC button to Revit 
			const uint WM_KEYDOWN = 0X100;
			const uint VK_ESCAPE = 0x1B;
			uint scanCode = PickTool.MapVirtualKey(VK_ESCAPE, 0);
			// WM_KEYDOWN lParam layout: repeat count 1 in bits 0 to 15 and the scan code from bit
			// 16; MapVirtualKey with map type 0 turns the virtual-key code into that scan code.
			uint lparam = 1 | (scanCode << 16);
			// PostMessage queues the key and returns without waiting; mainWindowHandle was stored
			// by PickPointCloud before waitingForPickPoint was set, so it names the window of the
			// current pick.
			PickTool.PostMessage(mainWindowHandle, WM_KEYDOWN, VK_ESCAPE, lparam); //send ESC key message to end this function.
		}

		[DllImport("user32.dll")]
		static extern uint MapVirtualKey(uint uCode, uint uMapType);
		[DllImport("user32.DLL")]
		public static extern bool PostMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);
		#endregion CwPointCloud
	}

	}
