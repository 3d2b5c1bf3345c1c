/*
 * Revit external commands that each hand off to TruSpaceService, passing the active UI document
 * where the service needs one. Open and Close are made mutually exclusive through
 * IsTruSpaceOpened, so only one of them is offered at a time, while the other commands have no
 * availability check.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace CloudWorx.Tools.TruSpace
{	
	/// <summary>
	/// Manual mode means Revit opens no transaction for the command, so any model change must start
	/// its own.
	/// </summary>
	[Transaction(TransactionMode.Manual)]
	public class TruSpaceOpen : CwExternalCommand, IExternalCommandAvailability
	{
		public override Result Execute(ExternalCommandData commandData)
		{
			return TruSpaceService.OpenTruSpace(commandData.Application.ActiveUIDocument);
		}
		public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
		{
			return !TruSpaceService.IsTruSpaceOpened;
		}
	}

	[Transaction(TransactionMode.Manual)]
	public class TruSpaceClose : CwExternalCommand, IExternalCommandAvailability
	{
		public override Result Execute(ExternalCommandData commandData)
		{
			return TruSpaceService.CloseTruSpace();
		}
		public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
		{
			return TruSpaceService.IsTruSpaceOpened;
		}
	}

	[Transaction(TransactionMode.Manual)]
	public class TruSpaceSync : CwExternalCommand
	{
		public override Result Execute(ExternalCommandData commandData)
		{
			// Flips the sync toggle rather than setting a fixed state.
			return TruSpaceService.SyncTrySpace();
		}
	}

	[Transaction(TransactionMode.Manual)]
	public class TruSpaceShow : CwExternalCommand
	{
		public override Result Execute(ExternalCommandData commandData)
		{
			return TruSpaceService.ShowTruSpace();
		}
	}

    [Transaction(TransactionMode.Manual)]
    public class TruSpaceCameraOff : CwExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            return TruSpaceService.TurnOffTruSpaceCamera(commandData.Application.ActiveUIDocument);
        }
    }
}
