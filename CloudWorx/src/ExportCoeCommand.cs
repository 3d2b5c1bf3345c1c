/*
 * Runs an export command as a single manual Revit transaction. It sets unit and project-transform
 * state, starts the transaction, shows the export form modally, and on OK runs the controller,
 * shows any logs, cleans up and commits. A user cancel, an empty export or any other exception
 * rolls back and returns Cancelled or Failed.
 */
namespace CloudWorx
{
    using System;
    using System.Reflection;

    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Visual;
    using Autodesk.Revit.UI;

    using CloudWorx.Log;
    using CloudWorx.Properties;
    using CloudWorx.Projectless;
    using CloudWorx.UI;

    using Garrolor.Coe.API;
    using Garrolor.Coe.Exceptions;
    using Garrolor.Coe.Tools;

    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    [Regeneration(RegenerationOption.Manual)]
    [Transaction(TransactionMode.Manual)]
    public class ExportCoeCommand : CwExternalCommandProjectless
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            UIApplication uiapp = commandData.Application;
            Document doc = uiapp.ActiveUIDocument.Document;
            var mainHwnd = ProcessFocus.GetCurrentProcessHandle();
            // The int setting becomes a flag: only a value of 1 selects US survey feet.
            Extensions.SetUSSurveyFeet(CloudWorxProj.UseUSSurveyFeet(false) == 1);
            Extensions.SetProjectTransform(doc);
            
            using (SafeTransaction t = new SafeTransaction(doc, "Export COE"))
            {
                t.Start();
                try
                {
                    var controller = new ExportCoeController(uiapp, ResManager.GetString(Resources.CoeFilter));
                    var coeForm = new ExportCoeForm() { Controller = controller };
                    // Passing the current process handle makes the dialog modal to that window.
                    coeForm.ShowDialog(mainHwnd);        
                    if (coeForm.DialogResult == System.Windows.Forms.DialogResult.OK)
                    {
                        // Runs inside the open transaction, so its changes are kept only by the
                        // commit below.
                        controller.Execute();

                        // display all log info
                        if (controller.Logs != null && controller.Logs.Count > 0)
                        {
                            // The log form is shown modeless, so the command goes on to cleanup
                            // and commit without waiting for it.
                            LogForm logForm = LogForm.Instance;
                            logForm.SetLogs(controller.Logs);
                            logForm.Show();
                        }
                        controller.Cleanup();

                        t.Commit();
                    }
                }
                catch (OperationCanceledByUserException)
                {
                    // The status check means RollBack is not called on a transaction that is
                    // already rolled back.
                    if (t.GetStatus() != TransactionStatus.RolledBack)
                    {
                        t.RollBack();
                    }
                    return Result.Cancelled;
                }
                catch (NothingToExportException)
                {
                    CrLog.MessageBox(ResManager.GetString(Resources.Error), ResManager.GetString(Resources.NothingToExportToCoe));
                    t.RollBack();
                    return Result.Failed;
                }
                catch (Exception)
                {
                    t.RollBack();
                    return Result.Failed;
                }
            }
            // Also reached when the dialog closes without OK, and then no commit or rollback is
            // called here.
            return Result.Succeeded;
        }
    }
}
