/*
 * Opens, closes and adjusts a TruSpace viewer through CwApi and tracks whether it is open. The
 * open flag is set only after TruSpaceOpen reports success. It is cleared only by a two-second
 * timer that polls the viewer's visibility, so closing does not clear it directly. Command
 * availability depends on the flag, while the camera method works on Revit views alone.
 */
using System;
using CloudWorx.Properties;
using CloudWorx.UI;
using SelviZa.CloudWorx;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System.Windows.Forms;

namespace CloudWorx.Tools.TruSpace
{
    internal static class TruSpaceService
    {
        /// <summary>
        /// Created on the first successful open and reused; its Tick handler is attached once, so
        /// reopening adds no duplicate handlers.
        /// </summary>
        private static Timer _truSpaceTimer;
        public static bool IsTruSpaceOpened
        {
            get { return _IsTruSpaceOpen; }
            private set { _IsTruSpaceOpen = value; }
        }

        private static void StartTruSpaceTimer()
        {
            if (_truSpaceTimer == null)
            {
                _truSpaceTimer = new Timer { Interval = 2000 };
                _truSpaceTimer.Tick += TimerTickCallback;
            }

            _truSpaceTimer.Start();
        }

        // Must not use XYZ point pick in buildup of the panorama image.
        // If point selected is below the terrestrial cloud, the image
        // contains the terrain.
        private static Result OpenViewerTruSpace()
        {
            // Opens the sync dialog with true and centers the viewer at the origin instead of at a
            // picked point.
            CwApi.LaunchTruSpaceSyncDialogEx(true, 0);
            var pnt3dCenter = new PNT3D(0, 0, 0);

            if (CwApi.TruSpaceOpen(ref pnt3dCenter) == ReturnCode.Success)
            {
                StartTruSpaceTimer();
                IsTruSpaceOpened = true;
                // Runs only on success: sets the Toggle sync state to 1 and the Dark, Box_On,
                // Annotations and Surfaces states to 0.
                CwApi.TruSpaceSetSyncState(
                    (int)CloudWorxApiEnums.TruSpaceSyncState.Sync_State_Toggle,
                    1, 0);
                CwApi.TruSpaceSetSyncState(
                    (int)CloudWorxApiEnums.TruSpaceSyncState.Sync_State_Dark,
                    0, 0);
                CwApi.TruSpaceSetSyncState(
                    (int)CloudWorxApiEnums.TruSpaceSyncState.Sync_State_Box_On,
                    0, 0);
                CwApi.TruSpaceSetSyncState(
                    (int)CloudWorxApiEnums.TruSpaceSyncState.Sync_State_Annotations,
                    0, 0);
                CwApi.TruSpaceSetSyncState(
                    (int)CloudWorxApiEnums.TruSpaceSyncState.Sync_State_Surfaces,
                    0, 0);
            }

            return Result.Succeeded;
        }

        private static Result OpenProTruSpace(UIDocument uiDoc)
        {
            XYZ pickPoint = PickTool.PickPointCloud(uiDoc, ResManager.GetString(Resources.PickCloudPointOpenTs), false);
            // A cancelled pick returns Failed before anything is launched.
            if (pickPoint == null)  // pick has been cancelled
            {
                return Result.Failed;
            }

            // The picked point is converted to document coordinates before it becomes the viewer
            // center.
            PNT3D pnt3dCenter = CrCvt.ToPNT3D(ConvertToDocumentBasis.FromXYZPoint(uiDoc.Document, pickPoint));

            CwApi.LaunchTruSpaceSyncDialogEx(false, 0);
            if (CwApi.TruSpaceOpen(ref pnt3dCenter) == ReturnCode.Success)
            {
                StartTruSpaceTimer();
                IsTruSpaceOpened = true;
            }

            // Succeeded is returned even when TruSpaceOpen fails; in that case the flag and timer
            // stay unchanged.
            return Result.Succeeded;
        }

        public static Result OpenTruSpace(UIDocument uiDoc)
        {
            return OpenProTruSpace(uiDoc);
        }

        public static Result CloseTruSpace()
        {
            // IsTruSpaceOpened stays true until the next timer tick finds the viewer invisible.
            CwApi.TruSpaceClose();
            return Result.Succeeded;
        }

        public static Result SyncTrySpace()
        {
            int iState = 0;
            double dValue = 0.0;
            CwApi.TruSpaceGetSyncState(
                (int)CloudWorxApiEnums.TruSpaceSyncState.Sync_State_Toggle,
                ref iState, ref dValue);
            // Writes 1 minus the current state, turning 0 into 1 and 1 into 0, and passes the
            // value that was read back unchanged.
            CwApi.TruSpaceSetSyncState(
                (int)CloudWorxApiEnums.TruSpaceSyncState.Sync_State_Toggle,
                1 - iState, dValue);

            return Result.Succeeded;
        }

        public static Result ShowTruSpace()
        {
            CwApi.TruSpaceSetVisible((int)CloudWorxApiEnums.TruSpaceVisibilityEnums.TS_Normal_Visibility);
            return Result.Succeeded;
        }

        /// <summary>
        /// A 3D view that is already isometric is left alone and Cancelled is returned; a
        /// perspective view that can toggle is switched inside its own transaction; in any other
        /// case the first isometric 3D view found, if there is one, is activated.
        /// </summary>
        public static Result TurnOffTruSpaceCamera(UIDocument uiDoc)
        {
            Autodesk.Revit.DB.View view = CloudWorxProj.GetActiveView(uiDoc);

            View3D view3D = view as View3D;
            if (view3D != null && !view3D.IsPerspective)
            {
                return Result.Cancelled;
            }

            View3D view3DToSwitchTo = view3D;
            if (view3DToSwitchTo != null && view3DToSwitchTo.CanToggleBetweenPerspectiveAndIsometric())
            {
                using (var t = new Transaction(uiDoc.Document, "Toggle to isometric"))
                {
                    t.Start();
                    view3DToSwitchTo.ToggleToIsometric();
                    t.Commit();
                }

                return Result.Succeeded;
            }

            var view3DToSwitchToIsometric = CloudWorxProj.GetFirstIsometricView(uiDoc);
            if (view3DToSwitchToIsometric != null)
            {
                uiDoc.ActiveView = view3DToSwitchToIsometric;
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Backing field of IsTruSpaceOpened; volatile so that reads see the latest write.
        /// </summary>
        private static volatile bool _IsTruSpaceOpen;

        private static void TimerTickCallback(object sender, EventArgs args)
        {
            int state = 0;
            int visible = 0;
            // Only the visibility output is used; zero stops polling and clears the open flag,
            // which makes the Open command available again.
            CwApi.TruSpaceGetVisible(ref visible, ref state);
            if (visible == 0)
            {
                _truSpaceTimer.Stop();
                IsTruSpaceOpened = false;
            }
        }
    }
}
