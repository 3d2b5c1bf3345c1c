/*
 * Hides or shows the active view's work plane for the lifetime of a scope and puts it back on
 * Dispose. The constructor makes the change in its own transaction, and only when the current
 * state differs from the requested one. It sets _Pushed only when that transaction commits.
 * Dispose(true) then makes the opposite call in a second transaction and clears _Pushed. Use it in
 * a using block, because the finalizer path changes nothing in the document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

namespace CloudWorx
{
    public class HideOrShowSketchPlane : IDisposable
    {
        bool _Pushed;

        public HideOrShowSketchPlane(UIDocument uidoc, bool hide)
        {
            _Hide = hide;
            _UIDoc = uidoc;
            Document doc = uidoc.Document;

            View view = doc.ActiveView;

            // When the work plane is already in the requested state nothing is changed, so _Pushed
            // stays false and Dispose leaves the view alone.
            if (ActiveWorkPlane.IsHidden(doc) != hide)
            {
                using (var tran = new SafeTransaction(doc, "hide sketchplane"))
                {
                    tran.Start();
                    if (_Hide)
                        view.HideActiveWorkPlane();
                    else
                        view.ShowActiveWorkPlane();

                    // Only a committed change is marked for reversal, so a failed commit is never
                    // undone later.
                    if (tran.Commit() == TransactionStatus.Committed)
                        _Pushed = true;
                }
            }
        }

        #region "IDisposable implementation"

        private readonly UIDocument _UIDoc;

        private readonly bool _Hide;

        ~HideOrShowSketchPlane()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _Disposed;

        protected void Dispose(bool isDisposing)
        {
            if (_Disposed) return;                                      // This object has disposed itself already. Just exit.
            _Disposed = true;
            // The finalizer passes false, so it only sets _Disposed. Dispose runs at most once,
            // because _Disposed is set before any work is done.
            if (isDisposing && _Pushed)                             // This is a normal Dispose.
            {
                // The reversal acts on the view that is active when Dispose runs, read again from
                // _UIDoc, not on the view captured in the constructor.
                using (var tran = new SafeTransaction(_UIDoc.Document, "rollback sketchplane"))
                {
                    tran.Start();
                    if (_Hide)
                        _UIDoc.ActiveView.ShowActiveWorkPlane();
                    else
                        _UIDoc.ActiveView.HideActiveWorkPlane();
                    if (tran.Commit() == TransactionStatus.Committed)
                        _Pushed = false;
                }
            }
        }

        #endregion
    }
}
