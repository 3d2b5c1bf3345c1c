/*
 * Imports a file chosen by the user into the active Revit document through ImportCoeController.
 * All its changes go into one transaction group, so they are either merged into a single undo step
 * or rolled back together. After unit and project-transform setup, a file dialog picks the file;
 * the controller then runs Execute and Update in separate transactions, and any logs are shown. A
 * user cancel returns Cancelled and any other exception returns Failed, both after rolling back
 * the group.
 */
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx.Utils;
using Garrolor.Coe.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using CloudWorx.UI;
using Garrolor.Coe.API;
using File = System.IO.File;
using Garrolor.Coe.Tools;
using SelviZa.RuntimeClass.CloudWorx;
using SelviZa.RuntimeTypes.CloudWorx;
using CloudWorx.UIDialog.Helpers;
using UITool = CloudWorx.UIDialog.Helpers.UITool;
using ICollection = System.Collections.ICollection;

namespace CloudWorx
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    public class ImportCoeCommand : CwExternalCommandProjectless
    {
        public override Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData)
        {
            var app = commandData.Application;
            var uiDoc = app.ActiveUIDocument;
            var doc = uiDoc.Document;
            // Units and the project transform are set on the import library before the controller
            // is created.
            Garrolor.Coe.API.Extensions.SetUSSurveyFeet(CloudWorxProj.UseUSSurveyFeet(false) == 1);
            Garrolor.Coe.API.Extensions.SetProjectTransform(doc);

            using (var transactionGroup = new TransactionGroup(doc))
            {
                transactionGroup.Start("Import COE");
                ImportCoeController controller = null;

                try
                {
                    controller = new ImportCoeController(app);

                    // The path starts empty, so the open-file dialog is always shown.
                    var file = string.Empty;
                    if (!File.Exists(file))
                    {
                        new ImportCoeForm().Controller = controller;
                        var dialog = new OpenFileDialog { Filter = ResManager.GetString(Properties.Resources.CoeFilter) };
                        if (dialog.ShowDialog(UITool.GetRevitWindowHandle(uiDoc)) == DialogResult.OK)
                        {
                            file = dialog.FileName;
                        }
                    }

                    // If the dialog is dismissed the path stays empty, the import is skipped, and
                    // the command still cleans up, assimilates and returns Succeeded.
                    if (File.Exists(file))
                    {
                        controller.SelectedFile = file;

                        // Execute runs before Update, each in its own transaction inside the
                        // group.
                        using (var transaction = new SafeTransaction(doc, "Execute"))
                        {
                            transaction.Start();
                            controller.Execute();
                            transaction.Commit();
                        }

                        using (var transaction = new SafeTransaction(doc, "Update"))
                        {
                            transaction.Start();
                            controller.Update();
                            transaction.Commit();
                        }

                        if (controller.Logs != null && controller.Logs.Count > 0)
                        {
                            LogForm logForm = LogForm.Instance;
                            logForm.SetLogs(controller.Logs);
                            logForm.Show();
                        }
                    }
                    controller.Cleanup();
                    transactionGroup.Assimilate();


                }
                catch (OperationCanceledByUserException)
                {
                    if (transactionGroup.GetStatus() != Autodesk.Revit.DB.TransactionStatus.RolledBack)
                    {
                        transactionGroup.RollBack();
                    }
                    return Autodesk.Revit.UI.Result.Cancelled;
                }

                catch (Exception)
                {
                    // Other exceptions are swallowed: cleanup runs first, and the finally block
                    // rolls back the group even if cleanup itself throws.
                    try
                    {
                        if (controller != null)
                        {
                            controller.Cleanup();
                        }
                    }
                    finally
                    {
                        if (transactionGroup.GetStatus() != Autodesk.Revit.DB.TransactionStatus.RolledBack)
                        {
                            transactionGroup.RollBack();
                        }
                    }
                    return Autodesk.Revit.UI.Result.Failed;
                }
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
