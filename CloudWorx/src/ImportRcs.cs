/*
 * Revit command that runs CloudWorxProj.ImportRcs and reports success to Revit once that call
 * returns.
 */
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Coe4Revit;

namespace CloudWorx
{
	/// <summary>
	/// Manual mode means Revit opens no transaction for this command itself.
	/// </summary>
	[Transaction(TransactionMode.Manual)]
	public class ImportRcs : CwExternalCommandProjectless
	{
		public override Result Execute(ExternalCommandData commandData)
		{
			CloudWorxProj.ImportRcs();
			return Result.Succeeded;
		}
	}
}
