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
		oOrigin = XYZ.Zero;
		oNormal = XYZ.BasisZ;
		XYZ xYZ = PickTool.PickPointCloud(uiDoc, prompt, false);
		if (xYZ == null)
		{
			return false;
		}
		CwDouble3D cwDouble3D = ConvertToDocumentBasis.FromXYZPoint(uiDoc.Document, xYZ);
		CrLog.WriteLine("Fit patch from seed [{0}]", new object[1] { cwDouble3D });
		PNT3D[] array = new PNT3D[1] { CrCvt.ToPNT3D(cwDouble3D) };
		LoggerWithTimer.WriteStartMessage("GrowPatchInRangeA");
		int num = CwApi.GrowPatchInRangeA(array, 1, 1.0 * CwApi.GetLengthScale(), FitParameters.RmsError, 1, out var _, out var ptrPtsUsed, out var patchCenter, out var patchNormal);
		LoggerWithTimer.WriteFinishMessage("GrowPatchInRangeA");
		if (num == 0)
		{
			// Only the centre and normal are used, so the returned point buffer is released right
			// away.
			CwUtil.FreeMem(ref ptrPtsUsed);
			XYZ xYZ2 = ConvertToDocumentBasis.ToXYZPoint(uiDoc.Document, new CwDouble3D(patchCenter.x, patchCenter.y, patchCenter.z));
			XYZ          xYZ3  = ConvertToDocumentBasis.ToXYZVector(uiDoc.Document, new CwDouble3D(patchNormal.x, patchNormal.y, patchNormal.z));
			xYZ3 = xYZ3.Normalize();
			// The picked point is moved onto the fitted patch, so the origin stays under the
			// cursor rather than at the patch centre.
			xYZ2 = ProjectPointOnPlane(xYZ, xYZ2, xYZ3);
			oOrigin = xYZ2;
			oNormal = xYZ3;
			return true;
		}
		CrLog.WriteLine("Failed to grow patch from seed.", Array.Empty<object>());
		return false;
	}

	public static bool SetWorkPlaneFloorWall(UIDocument uiDoc, XYZ[] origins, XYZ[] planeNormals)
	{
		// A dot above 0.866 means the planes meet at less than about 30° or more than 150°, too
		// shallow for a reliable hinge line.
		if (Math.Abs(planeNormals[0].DotProduct(planeNormals[1])) > 0.866)
		{
			CrLog.MessageBox(IDS.Information, IDS.WPAngleFWTooSmall, Array.Empty<object>());
			return false;
		}
		XYZ xYZ = FlipToViewRightDirection(uiDoc, planeNormals[0].CrossProduct(planeNormals[1]).Normalize());
		XYZ xYZ2 = XYZ.BasisZ;
		XYZ xYZ3 = xYZ2.CrossProduct(xYZ).Normalize();
		// Rebuilds the X axis so X, Y and the vertical Z form an orthonormal right-handed frame.
		xYZ = xYZ3.CrossProduct(xYZ2);
		GetHingeLine(origins, planeNormals, out var hingePoint, out var hingeDir);
		XYZ origin = ProjectPointOnLine(origins[0], hingePoint, hingeDir);
		SetCurrentWorkPlane(uiDoc, origin, xYZ, xYZ3, xYZ2);
		return true;
	}

	public static bool SetWorkPlaneWallWall(UIDocument uiDoc, XYZ[] origins, XYZ[] planeNormals)
	{
		if (Math.Abs(planeNormals[0].DotProduct(planeNormals[1])) > 0.866)
		{
			CrLog.MessageBox(IDS.Information, IDS.WPAngleWWTooSmall, Array.Empty<object>());
			return false;
		}
		XYZ basisZ = XYZ.BasisZ;
		XYZ xYZ = FlipToViewRightDirection(uiDoc, planeNormals[0].CrossProduct(basisZ).Normalize());
		XYZ xYZ2 = basisZ.CrossProduct(xYZ).Normalize();
		GetHingeLine(origins, planeNormals, out var hingePoint, out var hingeDir);
		XYZ origin = ProjectPointOnLine(origins[0], hingePoint, hingeDir);
		SetCurrentWorkPlane(uiDoc, origin, xYZ, xYZ2, basisZ);
		return true;
	}

	public static bool SetWorkPlaneWall(UIDocument uiDoc, XYZ origin, XYZ planeNormal)
	{
		XYZ basisZ = XYZ.BasisZ;
		// A normal within about 30° of vertical is treated as a floor or ceiling, since crossing
		// it with BasisZ would be near zero.
		if (Math.Abs(planeNormal.DotProduct(basisZ)) > 0.866)
		{
			XYZ basisX = XYZ.BasisX;
			XYZ xYZ = planeNormal;
			XYZ xYZ2 = xYZ.CrossProduct(basisX).Normalize();
			basisX = FlipToViewRightDirection(uiDoc, xYZ2.CrossProduct(xYZ));
			xYZ = basisX.CrossProduct(xYZ2).Normalize();
			SetCurrentWorkPlane(uiDoc, origin, basisX, xYZ2, xYZ);
		}
		else
		{
			XYZ basisZ2 = XYZ.BasisZ;
			XYZ xYZ2 = planeNormal;
			XYZ xYZ = basisZ2.CrossProduct(xYZ2).Normalize();
			basisZ2 = xYZ2.CrossProduct(xYZ);
			xYZ = FlipToViewRightDirection(uiDoc, xYZ);
			xYZ2 = xYZ.CrossProduct(basisZ2).Normalize();
			SetCurrentWorkPlane(uiDoc, origin, xYZ, basisZ2, xYZ2);
		}
		return true;
	}

	public static bool SetCurrentWorkPlane(UIDocument uiDoc, XYZ origin, XYZ xAxis, XYZ yAxis, XYZ zAxis)
	{
		Document  document   = uiDoc.Document;
		Autodesk.Revit.DB.View activeView = CloudWorxProj.GetActiveView(uiDoc);
		if (activeView is View3D)
		{
			using TransactionGroup transactionGroup = new TransactionGroup(document, "_cwDefineWorkPlane");
			transactionGroup.Start();
			using (SafeTransaction safeTransaction = new SafeTransaction(document, "define workplane"))
			{
				safeTransaction.Start();
				try
				{
					CrLog.WriteLine("WorkPlane Origin = {0}", new object[1] { origin });
					CrLog.WriteLine("WorkPlane x Axis = {0}", new object[1] { xAxis });
					CrLog.WriteLine("WorkPlane y Axis = {0}", new object[1] { yAxis });
					CrLog.WriteLine("WorkPlane z Axis = {0}", new object[1] { zAxis });
					Plane plane = RevitVerUtil.CreatePlane(document, xAxis, yAxis, origin);
					Autodesk.Revit.DB.SketchPlane sketchPlane = Autodesk.Revit.DB.SketchPlane.Create(document, plane);
					activeView.SketchPlane = sketchPlane;
				}
				catch (Exception ex)
				{
					CrLog.ErrorBox(CloudWorx.UI.ResManager.GetString(CloudWorx.Properties.Resources.Exception), ex.Message, ex.StackTrace);
					// The first transaction is committed even on failure, and the group is then
					// disposed without Assimilate.
					safeTransaction.Commit();
					return false;
				}
				safeTransaction.Commit();
			}
			using (SafeTransaction safeTransaction2 = new SafeTransaction(document, "orient workplane"))
			{
				safeTransaction2.Start();
				try
				{
					(activeView as View3D).SetOrientation(new ViewOrientation3D(origin, yAxis, -zAxis));
				}
				catch (Exception ex2)
				{
					CrLog.ErrorBox(CloudWorx.UI.ResManager.GetString(CloudWorx.Properties.Resources.Exception), ex2.Message, ex2.StackTrace);
					return false;
				}
				safeTransaction2.Commit();
			}
			// Merges both transactions into one undo step.
			transactionGroup.Assimilate();
		}
		return true;
	}

	private static XYZ FlipToViewRightDirection(UIDocument uiDoc, XYZ axis)
	{
		XYZ rightDirection = CloudWorxProj.GetActiveView(uiDoc).RightDirection;
		// Keeps the chosen axis pointing right on screen so the work plane does not appear
		// mirrored.
		if (axis.DotProduct(rightDirection) < 0.0)
		{
			return -axis;
		}
		return axis;
	}

	public static XYZ ProjectPointOnPlane(XYZ pick, XYZ origin, XYZ normal)
	{
		return pick - (pick - origin).DotProduct(normal) * normal;
	}

	public static XYZ ProjectPointOnLine(XYZ pt, XYZ origin, XYZ dir)
	{
		return origin + (pt - origin).DotProduct(dir) * dir;
	}

	public static XYZ ProjectRayToPlane(XYZ pt, XYZ ray, XYZ origin, XYZ normal)
	{
		XYZ  xYZ  = origin - pt;
		// Signed distance from pt to the plane along its normal; dividing by ray·normal scales the
		// ray to reach the plane. A ray parallel to the plane divides by zero.
		double distance = xYZ.GetLength() * xYZ.Normalize().DotProduct(normal);
		return pt + distance / ray.DotProduct(normal) * ray;
	}

	public static bool GetHingeLine(XYZ[] origins, XYZ[] normals, out XYZ hingePoint, out XYZ hingeDir)
	{
		hingePoint = XYZ.Zero;
		hingeDir = XYZ.BasisZ;
		double num = normals[0].DotProduct(normals[1]);
		// Near-parallel normals (within about 18°) have no stable intersection line; callers then
		// keep the defaults Zero and BasisZ.
		if (Math.Abs(num) > 0.95)
		{
			return false;
		}
		hingeDir = normals[0].CrossProduct(normals[1]).Normalize();
		XYZ xYZ = ProjectPointOnPlane(origins[0], origins[1], normals[1]);
		double num2 = (xYZ - origins[0]).GetLength();
		// The first origin already lies on the second plane, so it is itself on the hinge line.
		if (num2 < 0.000001)
		{
			hingePoint = xYZ;
			return true;
		}
		XYZ xYZ2 = (xYZ - origins[0]).Normalize();
		XYZ xYZ3 = hingeDir.CrossProduct(normals[0]).Normalize();
		// xYZ3 lies in the first plane, perpendicular to the hinge; flip it so it points toward
		// the second plane, not away.
		if (xYZ3.DotProduct(xYZ2) < 0.0)
		{
			xYZ3 = -xYZ3;
		}
		// Distance from the first origin to the second plane, divided by sin of the angle between
		// normals, gives the distance in the first plane to the hinge. Example: walls at 90° (dot
		// 0), 2 ft apart → hinge 2 ft along xYZ3; at 60° (dot 0.5) → 2/0.866 ≈ 2.31 ft.
		hingePoint = origins[0] + num2 / Math.Sqrt(1.0 - num * num) * xYZ3;
		return true;
	}
}
