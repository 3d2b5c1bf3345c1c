/*
 * Temporarily orients the active view for a quick slice and puts it back afterwards. The
 * constructor records the view's work plane and, for a 3D view, its orientation before calling
 * SketchUtils.OrientQuickSlice, and Dispose restores both, so it fits a using block.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx.Utils;

namespace CloudWorx;

public class QuickSliceWorkplaneSwitcher : IDisposable
{
    private readonly View3D view3d;
    private readonly Plane prevPlane;
    private readonly ViewOrientation3D prevOrient;
    private readonly UIDocument uidoc;

    public QuickSliceWorkplaneSwitcher(UIDocument _uidoc, bool isNeeded)
    {
        // With isNeeded false nothing is saved and uidoc stays null, which makes Dispose do
        // nothing.
        if (!isNeeded)
        {
            return;
        }
            
        View curView = CloudWorxProj.GetActiveView(_uidoc);
        prevPlane = curView.SketchPlane?.GetPlane();
        view3d = curView as View3D;
        prevOrient = view3d?.GetOrientation();
        SketchUtils.OrientQuickSlice(_uidoc);
        uidoc = _uidoc;
    }

    public void Dispose()
    {
        if (uidoc != null)
        {
            if (prevPlane != null)
            {
                WorkPlaneUtils.SetCurrentWorkPlane(uidoc, prevPlane.Origin, prevPlane.XVec, prevPlane.YVec, prevPlane.Normal);
            }
            if (view3d != null)
                Util.DoTransaction(uidoc.Document, "Restore view orientation", () => view3d.SetOrientation(prevOrient));
        }
    }
}
