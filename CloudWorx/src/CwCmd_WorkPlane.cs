using System.Windows.Forms;
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SelviZa.CloudWorx;
using CloudWorx.Modeling.Helpers;
using CloudWorx.Properties;
using CloudWorx.UIDialog;
using CloudWorx.UIDialog.Helpers;

namespace CloudWorx
{
/// <summary>
/// Define work plane using 2 points detected on floor and 2 detected on wall. Used to place landing doors.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class WorkPlaneFloorWallCommand : CwExternalCommandModeling
{
	public override Result Execute(ExternalCommandData commandData)
	{
		UIDocument uiDoc = commandData.Application.ActiveUIDocument;
		// Index 0 holds the floor pick and index 1 the wall pick. SetWorkPlaneFloorWall takes both
		// arrays in that order.
		XYZ[] wp_loc = new XYZ[2];
		XYZ[] wp_normal = new XYZ[2];
		// The pick order is fixed, floor first and then wall. Aborting either pick cancels the
		// command with no change to the work plane.
		if (!WorkPlaneUtils.GetPlane(uiDoc, CwUtil.RscGetString(IDS.PickFloorPoint), out wp_loc[0], out wp_normal[0]))
			return Result.Cancelled;
		if (!WorkPlaneUtils.GetPlane(uiDoc, CwUtil.RscGetString(IDS.PickWallPoint), out wp_loc[1], out wp_normal[1]))
			return Result.Cancelled;

		if (!WorkPlaneUtils.SetWorkPlaneFloorWall(uiDoc, wp_loc, wp_normal))
			return Result.Cancelled;

		return Result.Succeeded;
	}
}

/// <summary>
/// Define work plane using 2 points detected on wall. Used to place landing doors.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class WorkPlaneWallWallCommand : CwExternalCommandModeling
{
	public override Result Execute(ExternalCommandData commandData)
	{
		UIDocument uiDoc = commandData.Application.ActiveUIDocument;
		// Both picks are on walls, first and second in order. Aborting at any step cancels the
		// command.
		XYZ[] wp_loc = new XYZ[2];
		XYZ[] wp_normal = new XYZ[2];
		if (!WorkPlaneUtils.GetPlane(uiDoc, CwUtil.RscGetString(IDS.PickWallPoint1), out wp_loc[0], out wp_normal[0]))
			return Result.Cancelled;
		if (!WorkPlaneUtils.GetPlane(uiDoc, CwUtil.RscGetString(IDS.PickWallPoint2), out wp_loc[1], out wp_normal[1]))
			return Result.Cancelled;

		if (!WorkPlaneUtils.SetWorkPlaneWallWall(uiDoc, wp_loc, wp_normal))
			return Result.Cancelled;

		return Result.Succeeded;
	}
}

/// <summary>
/// Define work plane using 1 point detected on wall. Used to place single door.
/// </summary>
[Transaction(TransactionMode.Manual)]
public class WorkPlaneWallCommand : CwExternalCommandModeling
{
	public override Result Execute(ExternalCommandData commandData)
	{
		UIDocument uiDoc = commandData.Application.ActiveUIDocument;
		// A single wall pick both positions and orients the plane.
		XYZ wp_loc, wp_normal;
		if (!WorkPlaneUtils.GetPlane(uiDoc, CwUtil.RscGetString(IDS.PickWallPoint), out wp_loc, out wp_normal))
			return Result.Cancelled;

		if (!WorkPlaneUtils.SetWorkPlaneWall(uiDoc, wp_loc, wp_normal))
			return Result.Cancelled;

		return Result.Succeeded;
	}
}
}
