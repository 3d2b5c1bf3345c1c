/*
 * A Revit updater that keeps point clouds pinned. When it is triggered, it queries the document's
 * point cloud instances for unpinned ones. If any are found, it shows an information message once
 * and sets each of them back to pinned. GetPointCloudFilter supplies a class filter for
 * PointCloudInstance elements, and the remaining members return the fixed id, name and priority
 * Revit asks an updater for.
 */
using System.Linq;
using Autodesk.Revit.DB;
using CloudWorx.UI;
using CloudWorx.Properties;
using SelviZa.CloudWorx;

namespace CloudWorx.Utils
{
    public class PointCloudPinUpdater : IUpdater
    {
        /// <summary>
        /// A new Guid is made each time the type loads, so the updater id differs between sessions.
        /// </summary>
        private static System.Guid id = System.Guid.NewGuid();
        private const string unpinOperationWindowName = "@unpinOperationWindowName";
        private readonly UpdaterId updaterId;

        public PointCloudPinUpdater(AddInId addInId)
        {
            updaterId = new UpdaterId(addInId, id);
        }

        public void Execute(UpdaterData data)
        {
            UpdatePointCloudsPinnedState(data.GetDocument());
        }

        public string GetAdditionalInformation()
        {
            return nameof(PointCloudPinUpdater);
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.Annotations;
        }

        public UpdaterId GetUpdaterId()
        {
            return updaterId;
        }

        public string GetUpdaterName()
        {
            return nameof(PointCloudPinUpdater);
        }

        internal ElementClassFilter GetPointCloudFilter()
        {
            return new ElementClassFilter(typeof(PointCloudInstance));
        }

        private void UpdatePointCloudsPinnedState(Document document)
        {
            if (document == null)
            {
                return;
            }

            // The Where query is deferred and runs again in Any and in the foreach, each time
            // against the current document state.
            var unpinnedPointClouds = PointCloudInstanceMaintain.GetPointCloudInstances(document, true).Where(p => !p.Pinned);
            if (unpinnedPointClouds.Any())
            {
                ShowInformationMessageAboutUnpinOperation();

                foreach (var pointCloud in unpinnedPointClouds)
                {
                    // Changes made in Execute become part of the transaction that triggered the
                    // updater.
                    pointCloud.Pinned = true;
                }
            }
        }

        private void ShowInformationMessageAboutUnpinOperation()
        {
            SelviZa.CloudWorx.CwUtil.RepeatInformation(unpinOperationWindowName, ResManager.GetString(Resources.IM_UnpinOperation));
        }
    }
}
