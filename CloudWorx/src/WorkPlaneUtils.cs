/*
 * Builds work planes from surfaces picked in a point cloud and sets them on the active 3D view.
 * GetPlane fits a plane patch around one picked point. The SetWorkPlane methods turn one or two
 * fitted planes into an axis frame whose x axis points toward the view's right. For two planes,
 * the origin is placed on their intersection line from GetHingeLine. SetCurrentWorkPlane then
 * creates the sketch plane and turns the view to look along the plane normal.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx.Utils;
using SelviZa.CloudWorx;
using SelviZa.CloudWorx.Interface;

namespace CloudWorx;
internal static class WorkPlaneUtils
{
	public static bool GetPlane(UIDocument uiDoc, string prompt, out XYZ oOrigin, out XYZ oNormal)
	{
		// Defaults stay in the out values when the method returns false.
		oOrigin = XYZ.Zero;
		oNormal = XYZ.BasisZ;
		XYZ pick = PickTool.PickPointCloud(uiDoc, prompt, false);
		if (pick == null)
		{
			return false;
		}
		CwDouble3D seed = ConvertToDocumentBasis.FromXYZPoint(uiDoc.Document, pick);
		CrLog.WriteLine("Fit patch from seed [{0}]", seed);
		PNT3D[] seeds = new PNT3D[1] { CrCvt.ToPNT3D(seed) };
		LoggerWithTimer.WriteStartMessage("GrowPatchInRangeA");
		// Grows a patch from the single seed within 1.0 scaled by the length scale; only the patch
		// center and normal are used.
		int status = CwApi.GrowPatchInRangeA(seeds, 1, 1.0 * CwApi.GetLengthScale(), FitParameters.RmsError, 1, out var _, out var ptrPtsUsed, out var patchCenter, out var patchNormal);
		LoggerWithTimer.WriteFinishMessage("GrowPatchInRangeA");
		if (status == 0)
		{
			// The used-points buffer is not read, so it is freed straight away.
			CwUtil.FreeMem(ref ptrPtsUsed);
			XYZ origin = ConvertToDocumentBasis.ToXYZPoint(uiDoc.Document, new CwDouble3D(patchCenter.x, patchCenter.y, patchCenter.z));
			XYZ normal = ConvertToDocumentBasis.ToXYZVector(uiDoc.Document, new CwDouble3D(patchNormal.x, patchNormal.y, patchNormal.z));
			normal = normal.Normalize();
			// Moves the patch center onto the fitted plane directly under the clicked point, so
			// the origin stays where the user clicked.
			origin = ProjectPointOnPlane(pick, origin, normal);
			oOrigin = origin;
			oNormal = normal;
			return true;
		}
		CrLog.WriteLine("Failed to grow patch from seed.");
		return false;
	}

	public static bool SetWorkPlaneFloorWall(UIDocument uiDoc, XYZ[] origins, XYZ[] planeNormals)
	{
		// 0.866 is cos 30°, so planes within 30° of parallel are rejected. This also keeps
		// GetHingeLine below its 0.95 limit, so its result here is always set.
		if (Math.Abs(planeNormals[0].DotProduct(planeNormals[1])) > 0.866)
		{
			CrLog.MessageBox(IDS.Information, IDS.WPAngleFWTooSmall);
			return false;
		}
		// The hinge direction becomes x. Crossing it with world up and back makes x horizontal
		// while z stays vertical.
		XYZ xAxis = FlipToViewRightDirection(uiDoc, planeNormals[0].CrossProduct(planeNormals[1]).Normalize());
		XYZ zAxis = XYZ.BasisZ;
		XYZ yAxis = zAxis.CrossProduct(xAxis).Normalize();
		xAxis = yAxis.CrossProduct(zAxis);
		GetHingeLine(origins, planeNormals, out var hingePoint, out var hingeDir);
		XYZ origin = ProjectPointOnLine(origins[0], hingePoint, hingeDir);
		SetCurrentWorkPlane(uiDoc, origin, xAxis, yAxis, zAxis);
		return true;
	}

	public static bool SetWorkPlaneWallWall(UIDocument uiDoc, XYZ[] origins, XYZ[] planeNormals)
	{
		if (Math.Abs(planeNormals[0].DotProduct(planeNormals[1])) > 0.866)
		{
			CrLog.MessageBox(IDS.Information, IDS.WPAngleWWTooSmall);
			return false;
		}
		XYZ basisZ = XYZ.BasisZ;
		// The first wall's normal crossed with up gives a horizontal x along that wall.
		XYZ xAxis = FlipToViewRightDirection(uiDoc, planeNormals[0].CrossProduct(basisZ).Normalize());
		XYZ yAxis = basisZ.CrossProduct(xAxis).Normalize();
		GetHingeLine(origins, planeNormals, out var hingePoint, out var hingeDir);
		XYZ origin = ProjectPointOnLine(origins[0], hingePoint, hingeDir);
		SetCurrentWorkPlane(uiDoc, origin, xAxis, yAxis, basisZ);
		return true;
	}

	public static bool SetWorkPlaneWall(UIDocument uiDoc, XYZ origin, XYZ planeNormal)
	{
		XYZ basisZ = XYZ.BasisZ;
		// A normal within 30° of vertical marks a floor or ceiling, so world X seeds the frame
		// instead of world up.
		if (Math.Abs(planeNormal.DotProduct(basisZ)) > 0.866)
		{
			XYZ basisX = XYZ.BasisX;
			XYZ zAxis = planeNormal;
			XYZ yAxis = zAxis.CrossProduct(basisX).Normalize();
			basisX = FlipToViewRightDirection(uiDoc, yAxis.CrossProduct(zAxis));
			// Recomputing z after the flip keeps the frame right-handed, so a flipped x also
			// reverses z against planeNormal.
			zAxis = basisX.CrossProduct(yAxis).Normalize();
			SetCurrentWorkPlane(uiDoc, origin, basisX, yAxis, zAxis);
		}
		else
		{
			XYZ yAxis = XYZ.BasisZ;
			XYZ zAxis = planeNormal;
			XYZ xAxis = yAxis.CrossProduct(zAxis).Normalize();
			yAxis = zAxis.CrossProduct(xAxis);
			xAxis = FlipToViewRightDirection(uiDoc, xAxis);
			zAxis = xAxis.CrossProduct(yAxis).Normalize();
			SetCurrentWorkPlane(uiDoc, origin, xAxis, yAxis, zAxis);
		}
		return true;
	}

	public static bool SetCurrentWorkPlane(UIDocument uiDoc, XYZ origin, XYZ xAxis, XYZ yAxis, XYZ zAxis)
	{
		Document  document   = uiDoc.Document;
		Autodesk.Revit.DB.View activeView = CloudWorxProj.GetActiveView(uiDoc);
		// Views that are not 3D are left unchanged, and the method still returns true.
		if (activeView is View3D)
		{
			using TransactionGroup transactionGroup = new TransactionGroup(document, "_cwDefineWorkPlane");
			transactionGroup.Start();
			using (SafeTransaction safeTransaction = new SafeTransaction(document, "define workplane"))
			{
				safeTransaction.Start();
				try
				{
					CrLog.WriteLine("WorkPlane Origin = {0}", origin);
					CrLog.WriteLine("WorkPlane x Axis = {0}", xAxis);
					CrLog.WriteLine("WorkPlane y Axis = {0}", yAxis);
					CrLog.WriteLine("WorkPlane z Axis = {0}", zAxis);
					// The plane is built from x and y only; zAxis is used only for the view
					// orientation.
					Plane plane = RevitVerUtil.CreatePlane(document, xAxis, yAxis, origin);
					Autodesk.Revit.DB.SketchPlane sketchPlane = Autodesk.Revit.DB.SketchPlane.Create(document, plane);
					activeView.SketchPlane = sketchPlane;
				}
				catch (Exception ex)
				{
					CrLog.ErrorBox(CloudWorx.UI.ResManager.GetString(CloudWorx.Properties.Resources.Exception), ex.Message, ex.StackTrace);
					safeTransaction.Commit();
					return false;
				}
				safeTransaction.Commit();
			}
			using (SafeTransaction orientTransaction = new SafeTransaction(document, "orient workplane"))
			{
				orientTransaction.Start();
				try
				{
					(activeView as View3D).SetOrientation(new ViewOrientation3D(origin, yAxis, -zAxis));
				}
				catch (Exception ex)
				{
					CrLog.ErrorBox(CloudWorx.UI.ResManager.GetString(CloudWorx.Properties.Resources.Exception), ex.Message, ex.StackTrace);
					return false;
				}
				orientTransaction.Commit();
			}
			transactionGroup.Assimilate();
		}
		return true;
	}

	private static XYZ FlipToViewRightDirection(UIDocument uiDoc, XYZ axis)
	{
		XYZ rightDirection = CloudWorxProj.GetActiveView(uiDoc).RightDirection;
		// Negates the axis so it never points against the view's right direction.
		if (axis.DotProduct(rightDirection) < 0.0)
		{
			return -axis;
		}
		return axis;
	}

	public static XYZ ProjectPointOnPlane(XYZ pick, XYZ origin, XYZ normal)
	{
		// normal must be unit length; e.g. pick (0,0,5), origin (0,0,2), normal Z gives (0,0,2).
		return pick - (pick - origin).DotProduct(normal) * normal;
	}

	public static XYZ ProjectPointOnLine(XYZ pt, XYZ origin, XYZ dir)
	{
		// dir must be unit length for the result to lie at the foot of the perpendicular.
		return origin + (pt - origin).DotProduct(dir) * dir;
	}

	public static XYZ ProjectRayToPlane(XYZ pt, XYZ ray, XYZ origin, XYZ normal)
	{
		XYZ toOrigin = origin - pt;
		// Length times the normalized dot equals toOrigin·normal, the signed distance of the plane
		// along the normal.
		double distance = toOrigin.GetLength() * toOrigin.Normalize().DotProduct(normal);
		// A ray parallel to the plane makes the divisor zero.
		return pt + distance / ray.DotProduct(normal) * ray;
	}

	public static bool GetHingeLine(XYZ[] origins, XYZ[] normals, out XYZ hingePoint, out XYZ hingeDir)
	{
		hingePoint = XYZ.Zero;
		hingeDir = XYZ.BasisZ;
		double normalsDot = normals[0].DotProduct(normals[1]);
		// Near-parallel planes (about 18° or less apart) have no stable intersection, so false is
		// returned with the defaults.
		if (Math.Abs(normalsDot) > 0.95)
		{
			return false;
		}
		hingeDir = normals[0].CrossProduct(normals[1]).Normalize();
		XYZ footOnSecondPlane = ProjectPointOnPlane(origins[0], origins[1], normals[1]);
		double distanceToSecondPlane = (footOnSecondPlane - origins[0]).GetLength();
		// The first origin already lies on the second plane, so it is on both planes and thus on
		// the hinge.
		if (distanceToSecondPlane < 0.000001)
		{
			hingePoint = footOnSecondPlane;
			return true;
		}
		XYZ towardSecondPlane = (footOnSecondPlane - origins[0]).Normalize();
		XYZ inPlaneDir = hingeDir.CrossProduct(normals[0]).Normalize();
		// inPlaneDir lies in the first plane, perpendicular to the hinge; flip it so it points toward
		// the second plane, not away.
		if (inPlaneDir.DotProduct(towardSecondPlane) < 0.0)
		{
			inPlaneDir = -inPlaneDir;
		}
		// Distance from the first origin to the second plane, divided by sin of the angle between
		// normals, gives the distance in the first plane to the hinge. Example: walls at 90° (dot
		// 0), 2 ft apart → hinge 2 ft along inPlaneDir; at 60° (dot 0.5) → 2/0.866 ≈ 2.31 ft.
		hingePoint = origins[0] + distanceToSecondPlane / Math.Sqrt(1.0 - normalsDot * normalsDot) * inPlaneDir;
		return true;
	}
}
