/*
 * A command that starts the pipe modeler through CwApi.LaunchPipeModeler and then returns
 * Succeeded. It reads nothing from the command data.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using CloudWorx.UIDialog;
using CloudWorx.UIDialog.Helpers;
using SelviZa.RevitModeling;
using MessageBox = System.Windows.Forms.MessageBox;
using Autodesk.Revit.UI.Selection;
using System.Windows.Forms;
using SelviZa.CloudWorx;
using CloudWorx.Factories;

namespace CloudWorx
{
    [Transaction(TransactionMode.Manual)]
    public class PipeModeler : CwExternalCommandModeling
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            CwApi.LaunchPipeModeler();
            return Result.Succeeded;
        }
    }
}
