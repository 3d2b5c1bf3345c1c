/*
 * Passes clipping requests carried in DCB_Data buffers to Revit point clouds. Plane data read
 * through the buffer becomes a multi-plane PointCloudFilter. The filter is either kept for later
 * application to every point cloud instance or used to sample points, which are written back into
 * a buffer the caller supplies. OnApplyFilter builds and stores the filter, and OnApplyFilter2
 * then applies and discards it, so the two must run in that order. A plane count above
 * MaxSectionPlanesCount makes RCPClippingManager compare the CwClipping items with its last
 * snapshot, and the items that changed are disabled once the filter has been applied.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.PointClouds;
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UI;
using SelviZa.CloudWorx;
using SelviZa.LinearAlgebra;

namespace CloudWorx.Tools.RPCClippingTool
{
    public static class RcpPointService
    {
        /// <summary>
        /// Upper limit of planes per filter; a request with more planes adds no new planes and
        /// instead triggers the clipping-item check in CreatePointFilter.
        /// </summary>
        public const int MaxSectionPlanesCount = 16;
        /// <summary>
        /// Filter built by OnApplyFilter and held until OnApplyFilter2 applies it and resets it to
        /// null, so each built filter is applied at most once.
        /// </summary>
        private static PointCloudFilter _filter;
        /// <summary>
        /// Planes of the last accepted request, kept between calls and passed to
        /// CreateMultiPlaneFilter.
        /// </summary>
        private static readonly List<Plane> _addedPlanes;
        private static readonly RCPClippingManager rcpClippingManager;
        
        static RcpPointService()
        {
            _addedPlanes = new List<Plane>();
            rcpClippingManager = new RCPClippingManager();
        }

        /// <summary>
        /// Refreshes the snapshot without comparing, which also clears any recorded differences, so
        /// a following OnApplyFilter2 disables nothing.
        /// </summary>
        public static void UpdateClippingItems() => rcpClippingManager.Update();
        
        public static void ShowMaxPlanesCountInformationMessage()=> rcpClippingManager.ShowMaxPlanesCountInformationMessage();

        public static void OnShowPointCloud(UIDocument uiDoc, ref DCB_Data cbData)
        {
            // dlist[0] acts as a flag here: zero hides the point cloud instances and any other
            // value shows them.
            var hide = cbData.dlist[0] == 0;
            PointCloudInstanceMaintain.HidePointCloudInstance(uiDoc.Document, hide);
        }

        public static void OnApplyFilter(UIDocument uiDoc, ref DCB_Data cbData)
        {
            _filter = CreatePointFilter(uiDoc, ref cbData);
        }

        /// <summary>
        /// Applies the pending filter to each instance, one transaction per instance; a null uiDoc
        /// only drops the pending filter and leaves the model and clipping items untouched.
        /// </summary>
        public static void OnApplyFilter2(UIDocument uiDoc)
        {
            if (uiDoc == null)
            {
                _filter = null;
                return;
            }

            var instances = GetAllPointCloudInstances(uiDoc);
            foreach (var pointCloudInstance in instances)
            {
                if (pointCloudInstance == null) continue;
                using (var transaction = new SafeTransaction(uiDoc.Document, "Clipping Filter"))
                {
                    transaction.Start();
                    pointCloudInstance.SetSelectionFilter(_filter);
                    // A null filter means no clipping, so the instance ignores selection filters;
                    // otherwise only the points that pass the filter stay visible.
                    pointCloudInstance.FilterAction = (_filter == null) ? SelectionFilterAction.Ignore : SelectionFilterAction.Isolate;
                    transaction.Commit();
                }
            }

            // Cleared after use, so a later call with no new OnApplyFilter removes clipping
            // instead of reapplying it.
            _filter = null;
            // Differences are recorded only by a CreatePointFilter call that exceeded the plane
            // limit, so clipping items are disabled only in that case.
            if (rcpClippingManager.IsNecessaryToDisableAnyClip)
            {
                rcpClippingManager.DisableClips();
            }
        }

        /// <summary>
        /// Buffer layout: dlist[0] picks bounding-box corners (zero) or filtered points, dlist[2]
        /// caps the filtered count, dlist[3] receives the point count and the bits of dlist[4] hold
        /// the address of the output array.
        /// </summary>
        public static unsafe void GetClippedPoints(UIDocument uiDoc, ref DCB_Data cbData)
        {
            // Reset first so that the caller sees zero points if anything below throws before the
            // count is written.
            cbData.dlist[3] = 0;

            IList<Point3D> points;
            // In filtered mode dlist[0] is also the plane count read by CreatePointFilter, so any
            // nonzero count selects this branch.
            if ((int) cbData.dlist[0] == 0)
            {
                GetPointCloudBoundingBox(uiDoc, out points);
            }
            else
            {
                var maxPointsCount = (int) cbData.dlist[2];
                var pointCloudFilter = CreatePointFilter(uiDoc, ref cbData);
                GetFilteredPoints(uiDoc, maxPointsCount, pointCloudFilter, out points);
            }

            cbData.dlist[3] = points.Count;
            var j = 0;
            fixed (double* clippedPoints = &cbData.dlist[4])
            {
                // The double in dlist[4] is not a coordinate: its bits are read as a pointer to
                // the caller's array, which must hold three doubles per point.
                var clippedPointsArray = (double*) *(nint*) clippedPoints;
                // Coordinates are written as X, Y, Z runs; two points fill six slots, with the
                // second point's X at index 3.
                for (var i = 0; i < points.Count; i++)
                {
                    clippedPointsArray[j++] = points[i].X;
                    clippedPointsArray[j++] = points[i].Y;
                    clippedPointsArray[j++] = points[i].Z;
                }
            }

            System.Diagnostics.Trace.WriteLine($"RCP Supplied clipped points count: {points.Count}");
        }

        /// <summary>
        /// Yields two points per instance, the Min and Max corners of its view-independent bounding
        /// box, so two instances give four points.
        /// </summary>
        public static void GetPointCloudBoundingBox(UIDocument uiDoc, out IList<Point3D> points)
        {
            points = new List<Point3D>();
            var instances = GetAllPointCloudInstances(uiDoc);
            foreach (var pointCloudInstance in instances)
            {
                var boundingBox = pointCloudInstance.get_BoundingBox(null);
                points.Add(ConvertPoint.XYZToPoint3D(boundingBox.Min));
                points.Add(ConvertPoint.XYZToPoint3D(boundingBox.Max));

                CrLog.WriteLine2("BoundingBox {0} {1} {2} - {3} {4} {5}",
                    boundingBox.Min.X, boundingBox.Min.Y, boundingBox.Min.Z,
                    boundingBox.Max.X, boundingBox.Max.Y, boundingBox.Max.Z);
            }
        }

        private static IList<PointCloudInstance> GetAllPointCloudInstances(UIDocument document)
        {
            return PointCloudInstanceMaintain.GetPointCloudInstances(document.Document, false);
        }

        /// <summary>
        /// dlist[0] is the plane count and the bits of dlist[1] are the address of four doubles per
        /// plane: a normal's X, Y, Z followed by an offset d.
        /// </summary>
        private static unsafe PointCloudFilter CreatePointFilter(UIDocument uiDoc, ref DCB_Data cbData)
        {
            fixed (double* pointCloudClipping = &cbData.dlist[1])
            {
                var numberOfclippingPlanes = (int) cbData.dlist[0];

                // Items are compared against the stored snapshot only when the count exceeds the
                // limit; otherwise the snapshot is only refreshed and earlier differences are
                // dropped.
                rcpClippingManager.Update(numberOfclippingPlanes > MaxSectionPlanesCount);
                if (numberOfclippingPlanes > MaxSectionPlanesCount)
                {
                    ShowMaxPlanesCountInformationMessage();
                    
                    // More than one changed item means all clips will be disabled, so no filter is
                    // built; with at most one change, control falls through and reuses the planes
                    // of the previous accepted request.
                    if (rcpClippingManager.IsNecessaryToDisableAllClips)
                    {
                        _addedPlanes.Clear();
                        return null;
                    }
                }
                else
                {
                    // The previous planes are discarded before parsing, so even a zero count
                    // leaves the list empty.
                    _addedPlanes.Clear();
                    

                    if (numberOfclippingPlanes == 0)
                    {
                        return null;
                    }

                    var pointCloudClippingDoubleAsPointerPointCloudClipping = (double*) *(nint*) pointCloudClipping;
                    for (var index1 = 0; index1 < numberOfclippingPlanes; index1++)
                    {
                        // Normalizing accepts a normal of any length; for plane values (0, 0, 2,
                        // 5) the normal becomes (0, 0, 1).
                        var clippingPlaneNormalVector = new XYZ(
                            pointCloudClippingDoubleAsPointerPointCloudClipping[index1 * 4],
                            pointCloudClippingDoubleAsPointerPointCloudClipping[index1 * 4 + 1],
                            pointCloudClippingDoubleAsPointerPointCloudClipping[index1 * 4 + 2]).Normalize();

                        var d = pointCloudClippingDoubleAsPointerPointCloudClipping[index1 * 4 + 3];
                        // The plane passes through the unit normal scaled by d, so (0, 0, 2, 5)
                        // gives the point (0, 0, 5) at distance 5 along the normal.
                        var clippingPlanePoint = new XYZ(
                            clippingPlaneNormalVector.X * d,
                            clippingPlaneNormalVector.Y * d,
                            clippingPlaneNormalVector.Z * d);
                        CrLog.WriteLine1("Clipping Planes {0} {1} {2} {3}",
                            clippingPlaneNormalVector.X, clippingPlaneNormalVector.Y,
                            clippingPlaneNormalVector.Z, d);
                        _addedPlanes.Add(RevitVerUtil.CreatePlane(uiDoc.Document, clippingPlaneNormalVector,
                            clippingPlanePoint));
                    }
                }
            }

            return PointCloudFilterFactory.CreateMultiPlaneFilter(_addedPlanes);
        }

        /// <summary>
        /// Collects points from every instance visible in the active view, converted to Revit
        /// internal coordinates; if an exception occurs it is logged, and the points gathered so
        /// far are returned.
        /// </summary>
        private static void GetFilteredPoints(UIDocument uiDoc, int maxPointsCount, PointCloudFilter pointCloudFilter, out IList<Point3D> points)
        {
            // Zero, negative or very large requests are clamped to 999999.
            if (maxPointsCount <= 0 || maxPointsCount >= 999999)
            {
                maxPointsCount = 999999;
            }

            points = new List<Point3D>();

            try
            {
                var view = ClashUtils.GetActiveView(uiDoc);
                var instances = GetAllPointCloudInstances(uiDoc);
                // This running total spans all instances, so the cap applies to the whole result:
                // with a cap of 1000 and 700 points from the first cloud, only 300 are taken from
                // the next.
                int numPoints = 0;

                foreach (var pointCloudInstance in instances)
                {
                    // With no active view every instance is sampled; otherwise instances hidden in
                    // that view are skipped.
                    if (view != null && pointCloudInstance.IsHidden(view))
                        continue;

                    double accuracy = 0.01;
                    PointCollection pointCollection = pointCloudInstance.GetPoints(pointCloudFilter, accuracy, maxPointsCount);

                    var transform = pointCloudInstance.GetTransform();

                    var ptCount = pointCollection.Count;
                    if (ptCount == 0)
                        continue;

                    CrLog.WriteLine1("Pointcloud {0} #points: {1}",
                                     pointCloudInstance.Name, ptCount);

                    PointIterator pointIterator = pointCollection.GetPointIterator();
                    while (pointIterator.MoveNext())
                    {
                        CloudPoint cloudPoint = pointIterator.Current;

                        // The points are in the point cloud's coordinate.  They need to be transformed to
                        // Revit's internal coordinate.
                        var revitPt = transform.OfPoint(new XYZ(cloudPoint.X, cloudPoint.Y, cloudPoint.Z));
                        points.Add(new Point3D(revitPt.X, revitPt.Y, revitPt.Z));
                        if (++numPoints >= maxPointsCount)
                            break;
                    }

                    // Also ends the outer loop once the shared cap is reached inside an instance.
                    if (numPoints >= maxPointsCount)
                        break;
                }
            }
            catch (Exception ex)
            {
                CrLog.WriteLine(ex.Message + ex.StackTrace);
            }
        }
    }

    /// <summary>
    /// Keeps a snapshot of each CwClipping item's enabled flag and, when asked, records which items
    /// changed since the previous snapshot so that they can be disabled.
    /// </summary>
    class RCPClippingManager
    {
        private readonly IList<int> _differentClippingItemsIndexes;
        private List<ClippingItem> _clippingItems;
        /// <summary>
        /// True only while DisableAll runs, which suppresses the information message during that
        /// loop.
        /// </summary>
        private bool _disableAllStarted = false;

        public RCPClippingManager()
        {
            _differentClippingItemsIndexes = new List<int>();
            _clippingItems = new List<ClippingItem>();
        }

        /// <summary>
        /// Two or more recorded changes call for disabling every clipping item; a single change
        /// calls for disabling only that item.
        /// </summary>
        public bool IsNecessaryToDisableAllClips => _differentClippingItemsIndexes.Count > 1;

        public bool IsNecessaryToDisableAnyClip => _differentClippingItemsIndexes.Count > 0;

        public void Update(bool checkDifferences = false)
        {
            _differentClippingItemsIndexes.Clear();

            List<ClippingItem> newClippingItems = GetClippingItems();
            if (checkDifferences)
            {
                // A change in item count records only one index, the last new item; going from 3
                // to 4 items records index 3.
                if (newClippingItems.Count != _clippingItems.Count)
                {
                    _differentClippingItemsIndexes.Add(newClippingItems.Count - 1);
                }
                else
                {
                    // With the same count, each item whose enabled flag flipped is recorded, so
                    // toggling items 1 and 4 records both and leads to disabling all.
                    for (int i = 0; i < _clippingItems.Count; i++)
                    {
                        if (_clippingItems[i].IsEnabled != newClippingItems[i].IsEnabled)
                        {
                            _differentClippingItemsIndexes.Add(i);
                        }
                    }
                }
            }

            _clippingItems = newClippingItems;
        }

        /// <summary>
        /// Acts on the differences from the last Update and then forgets them, so a second call
        /// does nothing until another checking Update.
        /// </summary>
        public void DisableClips()
        {
            if (IsNecessaryToDisableAllClips)
            {
                DisableAll();
            }
            else if (IsNecessaryToDisableAnyClip)
            {
                DisableClippingItem(_differentClippingItemsIndexes[0]);
            }

            _differentClippingItemsIndexes.Clear();
        }

        public void ShowMaxPlanesCountInformationMessage()
        {
            // The text shown depends on whether all clips are about to be disabled.
            if (!_disableAllStarted)
            {
                CrLog.InformationBox(
                    ResManager.GetString(Resources.MaxSectionPlanesCountInformationMessageTitle),
                    IsNecessaryToDisableAllClips
                        ? ResManager.GetString(Resources.DisableAllClippingItemsInformationMessage)
                        : ResManager.GetString(Resources.MaxSectionPlanesCountInformationMessage));
            }
        }

        /// <summary>
        /// Only the index and enabled flag from GetInfo are kept; the other outputs are discarded.
        /// </summary>
        private List<ClippingItem> GetClippingItems()
        {
            var allClippingItems = new List<ClippingItem>();
            ExecuteForEveryClippingItem((clippingItemIndex) =>
            {
                CwClipping.GetInfo(
                    clippingItemIndex,
                    out var clippingMode,
                    out var clippingName,
                    out var clippingEnable,
                    out var clippingVisibility,
                    out var clippingLimit);
                allClippingItems.Add(new ClippingItem(clippingItemIndex, clippingEnable));
            });
            return allClippingItems;
        }

        private void DisableAll()
        {
            _disableAllStarted = true;
            ExecuteForEveryClippingItem((clippingItemIndex) => { DisableClippingItem(clippingItemIndex); });
            _disableAllStarted = false;
        }

        private void DisableClippingItem(int clippingItemIndex)
        {
            CwClipping.EnableAt(clippingItemIndex, false);
        }

        /// <summary>
        /// The count is read once, so the action runs for indexes 0 to count-1 as they stood at the
        /// start.
        /// </summary>
        private void ExecuteForEveryClippingItem(Action<int> action)
        {
            int clippingItemsCount = CwClipping.GetCount();
            for (int i = 0; i < clippingItemsCount; i++)
                action(i);
        }
    }
}
