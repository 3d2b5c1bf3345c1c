/*
 * Each command class overrides Execute and passes one kind of import to a CloudWorxProj routine.
 * Only ImportRecap reads the Revit command data. Every Execute here returns Succeeded once its
 * call returns, so Revit sees Succeeded whatever the import routine did internally.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SelviZa.CloudWorx;

namespace CloudWorx
{
	/// <summary>
	/// With manual transaction mode Revit opens no transaction for the command, so any model change
	/// must happen inside a transaction opened by the called routine.
	/// </summary>
	[Transaction(TransactionMode.Manual)]
	public class ImportModelSpaceView : CwExternalCommandProjectless
	{
		public override Result Execute(ExternalCommandData commandData)
		{
			// An empty extension means no format filter, while ImportBRIRIVO passes ".bririvo" to restrict
			// the import.
			CloudWorxProj.ImportModelSpaceView("");
			return Result.Succeeded;
		}
	}

	[Transaction(TransactionMode.Manual)]
	public class ImportBRIRIVO : CwExternalCommandProjectless
	{
		public override Result Execute(ExternalCommandData commandData)
		{
			// This calls the same routine as ImportModelSpaceView, but limits the import to files
			// with this extension.
			CloudWorxProj.ImportModelSpaceView(".bririvo");
			return Result.Succeeded;
		}
    }

	[Transaction(TransactionMode.Manual)]
	public class ImportMultiStation : CwExternalCommandProjectless
	{
		public override Result Execute(ExternalCommandData commandData)
		{
			CloudWorxProj.ImportMultiStation();
			return Result.Succeeded;
		}
	}

	[Transaction(TransactionMode.Manual)]
	public class ImportGeoCloud : CwExternalCommandProjectless
	{
		public override Result Execute(ExternalCommandData commandData)
		{
			CloudWorxProj.ImportGeoCloud();
			return Result.Succeeded;
		}
	}

	[Transaction(TransactionMode.Manual)]
	public class ImportPtx : CwExternalCommandProjectless
	{
		public override Result Execute(ExternalCommandData commandData)
		{
			CloudWorxProj.ImportPtx();
			return Result.Succeeded;
		}
	}

	[Transaction(TransactionMode.Manual)]
	public class ImportR360 : CwExternalCommandProjectless
	{
		public override Result Execute(ExternalCommandData commandData)
		{
			CloudWorxProj.ImportR360();
			return Result.Succeeded;
		}
	}

	[Transaction(TransactionMode.Manual)]
	public class ImportCycloneEnterprise : CwExternalCommandProjectless
	{
		public override Result Execute(ExternalCommandData commandData)
		{
			CloudWorxProj.ImportCycloneEnterprise();
			return Result.Succeeded;
		}
	}

	[Transaction(TransactionMode.Manual)]
	public class ImportRecap : CwExternalCommandProjectless
	{
		public override Result Execute(ExternalCommandData commandData)
		{
			// The boolean from ImportRecap decides only whether the active document is
			// regenerated; the command reports Succeeded either way.
			if (CloudWorxProj.ImportRecap())
				CloudWorxProj.ForceRegenerate(commandData.Application.ActiveUIDocument);
			return Result.Succeeded;
		}
	}
}
