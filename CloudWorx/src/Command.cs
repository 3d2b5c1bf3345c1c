/*
 * Defines the add-in's point cloud commands for Revit. Each class is an external command whose
 * Execute takes the active UIDocument from commandData, calls CwApi, PointDataManagement,
 * CloudWorxProj or PointCloudInstanceMaintain, and returns a Result. Many commands first call
 * VerifyRecap() and return Succeeded at once when it is true. The visibility, silhouette, density
 * and regenerate commands end with CloudWorxProj.ForceRegenerate so the view is redrawn. Commands
 * that need this session's point cloud instance look it up with GetCurrentPointCloudInstance and
 * return Failed when there is none. Every class runs in automatic transaction mode.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using SelviZa.CloudWorx;
using SelviZa.CloudWorx.Interface;

using CwUI = CloudWorx.UI;
using WF = System.Windows.Forms;

namespace CloudWorx
{
    [TransactionAttribute(TransactionMode.Automatic)]
    public class ColorMapping : CwExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            // The command ends with Succeeded and changes nothing when VerifyRecap() returns true.
            if (VerifyRecap())
                return Result.Succeeded;
            UIDocument uidoc = commandData.Application.ActiveUIDocument;

            // The instance is rebuilt only when ColorMappingManager returns true.
            // UpdatePointCloudInstance deletes this user's instances and creates a new one in a
            // single transaction group.
            if (PointDataManagement.ColorMappingManager())
                PointCloudInstanceMaintain.UpdatePointCloudInstance(uidoc.Document);
            return Result.Succeeded;
        }
    }

    [TransactionAttribute(TransactionMode.Automatic)]
    public class PointCloudVisibility : CwExternalCommandNoPoints
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;

            // Visibility only applies to the instance created by this process and user, so the
            // command fails when none exists.
            if (PointCloudInstanceMaintain.GetCurrentPointCloudInstance(uidoc.Document) == null)
                return Result.Failed;

            // toggle host visibility state, keep CloudWorx command state
            CwApi.GetPickVisible(out bool bHostVisible, out bool bCwVisible);
            // The host flag is negated and the engine flag is written back unchanged. Only the
            // host side flips.
            CwApi.PutPickVisible(!bHostVisible, bCwVisible);

            // bHostVisible still holds the state from before the toggle. A cloud that was visible
            // gets hide = true, and a hidden one is unhidden.
            if (CloudWorxProj.IsRecap())
                PointCloudInstanceMaintain.HidePointCloudInstance(uidoc.Document, bHostVisible);
            CloudWorxProj.ForceRegenerate(uidoc);

            return Result.Succeeded;
        }
    }

    [TransactionAttribute(TransactionMode.Automatic)]
    public class AcceleratedGraphics : CwExternalCommandProjectless
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            // The mode is read and its negation written back, so each run flips it.
            bool bEnable = !CwApi.GetHSPCFastPointListMode();
            CwApi.SetHSPCFastPointListMode(bEnable);
            string prompt = bEnable ? CwUI.ResManager.GetString(Properties.Resources.AcceleratedGraphicsEnable)
                : CwUI.ResManager.GetString(Properties.Resources.AcceleratedGraphicsDisable);
            // The reopen hint is added only when ViewIsActive() is positive. With nothing open the
            // prompt holds just the enable or disable text.
            if (CloudWorxProj.ViewIsActive() > 0)
                prompt += " " + CwUI.ResManager.GetString(Properties.Resources.AcceleratedGraphicsReopen);

            CrLog.MessageBox("Configuration change", prompt);
            return Result.Succeeded;
        }
    }

    [TransactionAttribute(TransactionMode.Automatic)]
    public class PointCloudSilhouette : CwExternalCommandNoPoints
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            UIDocument uidoc = commandData.Application.ActiveUIDocument;

            if (PointCloudInstanceMaintain.GetCurrentPointCloudInstance(uidoc.Document) == null)
                return Result.Failed;

            // Silhouette mode is not offered for Recap projects, so the command fails here before
            // touching any mode.
            if (CloudWorxProj.IsRecap())
                return Result.Failed;


            // When SupportSilhouette() returns 0, the bit tested with the mask 8 in
            // QueryPropertyTypes() picks which explanation is shown.
            if (CwApi.SupportSilhouette() == 0)
            {
                if ((CwApi.QueryPropertyTypes() & 8) == 0)
                {
                    /* The pointcloud doesn't have normal, the silhouette can't work */
                    CrLog.ErrorBox(null, SelviZa.CloudWorx.CwUtil.RscGetString(IDS.SilhouetteNANoNormal));
                }
                else
                {
                    /* It's not cyclon 9.5, we can't do silhouette, the silhouette can't work */
                    CrLog.ErrorBox(null, SelviZa.CloudWorx.CwUtil.RscGetString(IDS.SilhouetteNACyclone95));
                }
            }

            // GetSilhouetteMode() of 0 gives status true, so mode 1 is set. Any nonzero mode gives
            // false, so mode 0 is set. The command therefore toggles between the two modes.
            bool status = (CwApi.GetSilhouetteMode() == 0);  // status = true if we need to set silhouette mode

            CwApi.SetSilhouetteMode((status) ? 1 : 0);

            CloudWorxProj.ForceRegenerate(uidoc);

            return Result.Succeeded;
        }
    }

    [TransactionAttribute(TransactionMode.Automatic)]
    public class ColorFromScanner : CwExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            // ColorFromScanner, IntensityHue and IntensityGrayScale differ only in the
            // Colormodeltype passed here. None of them regenerates the view afterwards.
            PointDataManagement.ColorMode(commandData.Application.ActiveUIDocument.Document, Colormodeltype.rgb);
            return Result.Succeeded;
        }
    }

    [TransactionAttribute(TransactionMode.Automatic)]
    public class IntensityHue : CwExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            PointDataManagement.ColorMode(commandData.Application.ActiveUIDocument.Document, Colormodeltype.intensity);
            return Result.Succeeded;
        }
    }
    [TransactionAttribute(TransactionMode.Automatic)]
    public class IntensityGrayScale : CwExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            PointDataManagement.ColorMode(commandData.Application.ActiveUIDocument.Document, Colormodeltype.grayscale);
            return Result.Succeeded;
        }
    }

    [TransactionAttribute(TransactionMode.Automatic)]
    public class PointDensityLOff : CwExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            if (VerifyRecap())
                return Result.Succeeded;
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            // The five density commands differ only in this level value, 0 through 4. Each
            // regenerates the view afterwards so the new density is drawn.
            PointDataManagement.SetDensityLevel(uidoc.Document, 0);
            CloudWorxProj.ForceRegenerate(uidoc);
            return Result.Succeeded;
        }
    }

    [TransactionAttribute(TransactionMode.Automatic)]
    public class PointDensityLOne : CwExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            if (VerifyRecap())
                return Result.Succeeded;
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            PointDataManagement.SetDensityLevel(uidoc.Document, 1);
            CloudWorxProj.ForceRegenerate(uidoc);
            return Result.Succeeded;
        }
    }
    [TransactionAttribute(TransactionMode.Automatic)]
    public class PointDensityLTwo : CwExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            if (VerifyRecap())
                return Result.Succeeded;
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            PointDataManagement.SetDensityLevel(uidoc.Document, 2);
            CloudWorxProj.ForceRegenerate(uidoc);
            return Result.Succeeded;
        }
    }
    [TransactionAttribute(TransactionMode.Automatic)]
    public class PointDensityLThree : CwExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            if (VerifyRecap())
                return Result.Succeeded;
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            PointDataManagement.SetDensityLevel(uidoc.Document, 3);
            CloudWorxProj.ForceRegenerate(uidoc);
            return Result.Succeeded;
        }
    }
    [TransactionAttribute(TransactionMode.Automatic)]
    public class PointDensityLFour : CwExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            if (VerifyRecap())
                return Result.Succeeded;
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            PointDataManagement.SetDensityLevel(uidoc.Document, 4);
            CloudWorxProj.ForceRegenerate(uidoc);
            return Result.Succeeded;
        }
    }

    [TransactionAttribute(TransactionMode.Automatic)]
    public class ScanWorldExplorer : CwExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            if (VerifyRecap())
                return Result.Succeeded;
            // All three flags are true, so the dialog opens with scan, cache and modify enabled.
            CwApi.LaunchScanWorldExplorerDialogEx(/*bEnableScan*/true, /*bEnableCache*/true, /*bEnableModify*/true);

            return Result.Succeeded;
        }
    }

    [TransactionAttribute(TransactionMode.Automatic)]
    public class LoadMaxSetting : CwExternalCommandNoPoints
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            if (VerifyRecap())
                return Result.Succeeded;
            // UDS projects get an error box but still return Succeeded, so Revit does not report a
            // failure.
            if (CloudWorxProj.IsUds())
            {
                CrLog.ErrorBox(null, SelviZa.CloudWorx.CwUtil.RscGetString(IDS.JetNotSupported));
                return Result.Succeeded;
            }
            // CyRender changes needed before this command can be enabled for CyRender
            if (CloudWorxProj.IsCyRender())
                return Result.Succeeded;
            // The input form is shown modally, with the Revit main window as its owner.
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            var submitForm = new UIDialog.GetDisplayMaxInputForm();
            submitForm.ShowDialog(UIDialog.Helpers.UITool.GetRevitWindowHandle(uidoc));
            return Result.Succeeded;
        }
    }
    [TransactionAttribute(TransactionMode.Automatic)]
    public class ChangeJetServer : CwExternalCommandProjectlessAll
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            // The argument is 1, so the connection manager is asked to show the id.
            CwApi.LaunchManageConnections(/* bNeedShowId=*/1);
            return Result.Succeeded;
        }
    }
    [TransactionAttribute(TransactionMode.Automatic)]
    public class RegeneratePoints : CwExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            CloudWorxProj.ForceRegenerate(commandData.Application.ActiveUIDocument);
            return Result.Succeeded;
        }
    }
    [TransactionAttribute(TransactionMode.Automatic)]
    public class PointSources : CwExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            if (VerifyRecap())
                return Result.Succeeded;
            CwApi.LaunchPointSourceManagerDialog();
            return Result.Succeeded;
        }
    }
    [TransactionAttribute(TransactionMode.Automatic)]
    public class PointCloudinfo : CwExternalCommandProjectless
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            // With no active view there is nothing to pick, so only an empty-project notice is
            // shown.
            if (CloudWorxProj.ViewIsActive() == 0)
            {
                CrLog.MessageBox(CwUI.ResManager.GetString(Properties.Resources.PointCloudInfo),
                    CwUI.ResManager.GetString(Properties.Resources.EmptyProject));
                return Result.Succeeded;
            }
            if (!PointCloudVisible())
            {
                // if point cloud invisible, pick point would fail without any message, pop up a point source manager dialog immediately
                CwApi.LaunchPointSourceManagerDialog();
                return Result.Succeeded;
            }
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            // The pick returns null when no point is chosen. That case falls through to the point
            // source manager unless VerifyRecap() ends the command first.
            XYZ pickPnt = PickTool.PickPointCloud(uidoc,
                CwUI.ResManager.GetString(Properties.Resources.PickCloudPointCan));
            if (pickPnt == null)
            {
                if (VerifyRecap())
                    return Result.Succeeded;
                CwApi.LaunchPointSourceManagerDialog();
            }
            else
            {
                Units projUnits = uidoc.Document.GetUnits();
                // The picked point is formatted with the project's units, so the first line shows
                // the location as Revit measures it.
                string strPickAt = WinFormUtil.GetFormatedPoint(projUnits, new XYZ(pickPnt.X, pickPnt.Y, pickPnt.Z), 1);

                System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(1024);
                stringBuilder.AppendLine(string.Format(CwUI.ResManager.GetString(Properties.Resources.LocationAtPickFmt), strPickAt));
                // The pick is converted to the document basis and then to the engine's point
                // struct before the engine search. The results in nearPnt are used without a
                // reverse conversion.
                PNT3D rvtPickPos = CrCvt.ToPNT3D(ConvertToDocumentBasis.FromXYZPoint(uidoc.Document, pickPnt));
                CYPICKPNT nearPnt = new CYPICKPNT();

                // The cloud details are appended only when PickNearSeed returns 0 and reports a
                // hit. Otherwise the message box shows just the picked location.
                if (CwApi.PickNearSeed(ref rvtPickPos, 0.0, nearPnt) == 0 && nearPnt.hasPick != 0)
                {
                    XYZ xyzNearPnt = new XYZ(nearPnt.point.x, nearPnt.point.y, nearPnt.point.z);
                    string strPickInCloudAt = WinFormUtil.GetFormatedPoint(projUnits, xyzNearPnt, 1);
                    stringBuilder.AppendLine(string.Format(CwUI.ResManager.GetString(Properties.Resources.LocationInCloudFmt), strPickInCloudAt));
                    if (nearPnt.hasIntensity != 0)
                    {
                        stringBuilder.AppendLine(string.Format(CwUI.ResManager.GetString(Properties.Resources.IntensityAtPickFmt), nearPnt.intensity));
                    }
                    if (nearPnt.hasColor != 0)
                    {
                        // The packed color is split lowest byte first. For example, color
                        // 0x00FF8040 gives the arguments 64, 128 and 255.
                        stringBuilder.AppendLine(string.Format(CwUI.ResManager.GetString(Properties.Resources.ColorAtPickFmt),
                            nearPnt.color & 255, (nearPnt.color >> 8) & 255, (nearPnt.color >> 16) & 255));
                    }
                }
                CrLog.MessageBox(CwUI.ResManager.GetString(Properties.Resources.PointCloudInfo), stringBuilder.ToString());
            }
            return Result.Succeeded;
        }
    }
    [TransactionAttribute(TransactionMode.Automatic)]
    public class DefectReport : CwExternalCommandProjectlessAll
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            CwApi.DefectReport("", "");
            return Result.Succeeded;
        }
    }
}
