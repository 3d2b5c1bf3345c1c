/*
 * Revit commands that open, close and save the CloudWorx project through CloudWorxProj.
 * CloseProject is the only one that checks the model before acting. It deletes the point cloud
 * instance from the active document before the project is released, and it stops if that leaves a
 * shared-model violation.
 */
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SelviZa.CloudWorx;
using CloudWorx.UI;
using CloudWorx.UIDialog.Helpers;
using CloudWorx.Properties;

namespace CloudWorx
{
	[Transaction(TransactionMode.Manual)]
	public class OpenProject : CwExternalCommandProjectless
	{
		public override Result Execute(ExternalCommandData commandData)
		{
			CloudWorxProj.OpenProject();
			// After opening, the point cloud instance in the active document is updated only when
			// ViewIsActive reports 5.
			if (CwApi.ViewIsActive() == 5)
				PointCloudInstanceMaintain.HidePointCloudInstance(commandData.Application.ActiveUIDocument.Document, false);
			return Result.Succeeded;
		}
	}

	[Transaction(TransactionMode.Manual)]
	public class CloseProject : CwExternalCommandProjectless
	{
		public override Result Execute(ExternalCommandData commandData)
		{
			// If the current view contains a point cloud close it, thus releasing the exclusive lock on the project
			if (CloudWorxProj.ViewIsActive() == 0 && !SafeTransaction.GetShareModelViolation(commandData.Application.ActiveUIDocument.Document))
			{
				// side-effect: will close project
				PointCloudInstanceMaintain.DeletePointCloudInstance(commandData.Application.ActiveUIDocument.Document, true);
				// The check is repeated because the deletion can change the shared-model state.
				// Returning Cancelled here skips CloseProject, so the project stays open.
				if (SafeTransaction.GetShareModelViolation(commandData.Application.ActiveUIDocument.Document))
					return Result.Cancelled;
			}
			// A false from ProjectLoaded(true) ends the command as Cancelled before CloseProject
			// is reached.
			if (!ProjectLoaded(true))
				return Result.Cancelled;
			CloudWorxProj.CloseProject(false);
			return Result.Succeeded;
		}
	}

	[Transaction(TransactionMode.Manual)]
	public class SaveProject : CwExternalCommandNoPoints
	{
		public override Result Execute(ExternalCommandData commandData)
		{
			CloudWorxProj.SaveProject(false);
			return Result.Succeeded;
		}
	}

	[Transaction(TransactionMode.Manual)]
	public class SaveProjectAs : CwExternalCommandNoPoints
	{
		public override Result Execute(ExternalCommandData commandData)
		{
			CloudWorxProj.SaveProjectAs(false);
			return Result.Succeeded;
		}
	}
}
