/*
 * Plain holder pairing a camera with a Revit view element id and an integer view id.
 */
using Autodesk.Revit.DB;
using SelviZa.CloudWorx.Interface;

namespace CloudWorx;

public class RevitViewCamera
{
    public ICwViewCamera _ViewCamera;
    public ElementId _ViewElemId;
    public int _ViewId;
    public RevitViewCamera(ICwViewCamera camera, ElementId viewElemId, int viewId)
    {
        _ViewCamera = camera;
        _ViewElemId = viewElemId;
        _ViewId = viewId;
    }
}
