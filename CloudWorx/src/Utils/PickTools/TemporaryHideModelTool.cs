/*
 * While an instance is alive, a crowded active view is reduced to point clouds. The constructor
 * counts non-type elements in the view and, from 100 up, temporarily isolates every point cloud
 * instance plus the ids in the static ElementsToShow list in a transaction. Dispose ends temporary
 * hide or isolate mode in another transaction, so the tool is meant for a using block.
 * ElementsToShow is shared by all instances and emptied only by Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using SelviZa.CloudWorx;

namespace CloudWorx.Utils.PickTools
{
    internal sealed class TemporaryHideModelTool : IDisposable
    {
        private bool _disposed;
        /// <summary>
        /// A count of exactly 100 already triggers isolation.
        /// </summary>
        private const int maxAllowedElementsCount = 100;
        private readonly Document _document;
        private readonly View _activeView;
        /// <summary>
        /// Records whether isolation was attempted, so disposing undoes the view mode only when the
        /// constructor changed it.
        /// </summary>
        private readonly bool isModelHidden;

        internal static List<ElementId> ElementsToShow { get; }

        static TemporaryHideModelTool()
        {
            ElementsToShow = new List<ElementId>();
        }

        internal static void Init()
        {
            ElementsToShow.Clear();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool isDisposing)
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            // Restoring happens only on an explicit Dispose; the finalizer passes false and leaves
            // the view as it is.
            if (isDisposing && isModelHidden)
            {
                ShowTemporaryIsolatedElements();
            }
        }

        internal TemporaryHideModelTool(UIDocument uiDocument)
        {
            _document = uiDocument.Document;
            _activeView = uiDocument.ActiveView;
            // The count is taken before any change to the view.
            isModelHidden = GetTotalElementsCount() >= maxAllowedElementsCount;
            if (isModelHidden)
            {
                TemporaryIsolatePointClouds();
            }
        }

        ~TemporaryHideModelTool()
        {
            Dispose(false);
        }

        private void TemporaryIsolatePointClouds()
        {
            Util.DoTransaction(_document, "Temporary isolate point clouds", () =>
            {
                // A failure is logged and the transaction callback still returns normally;
                // isModelHidden stays true, so Dispose still turns the temporary mode off.
                try
                {
                    var elementsToShow = new List<ElementId>();

                    elementsToShow.AddRange(PointCloudInstanceMaintain.GetPointCloudInstances(_document, true).Select(p => p.Id));
                    elementsToShow.AddRange(ElementsToShow);

                    _activeView.IsolateElementsTemporary(elementsToShow);
                }
                catch (Exception ex)
                {
                    CrLog.Write(ex);
                }
            });
        }

        private void ShowTemporaryIsolatedElements()
        {
            Util.DoTransaction(_document, "Show temporary isolated elements", () =>
            {
                // This turns off all temporary hide or isolate settings in the view, including any
                // that were set before the tool.
                _activeView.DisableTemporaryViewMode(TemporaryViewMode.TemporaryHideIsolate);
            });
        }

        private int GetTotalElementsCount()
        {
            // Passing the view id limits the count to elements visible in that view.
            return new FilteredElementCollector(_document, _activeView.Id).WhereElementIsNotElementType().GetElementCount();
        }
    }
}
