/*
 * Passes limit-box show and hide requests to LimitBoxDynamicDisplayer. Show turns center, size and
 * rotation into an origin plus three adjacent corners and redraws the shared box, while hide and
 * hide-all remove it.
 */
using Autodesk.Revit.DB;
using SelviZa.CloudWorx.Interface;

namespace CloudWorx
{
    public class LimitBoxEditService
    {
        public void OnLimitBoxShow(CwDouble3D center, CwDouble3D size, CwQuat4D quaternion, bool show)
        {
            XYZ[] points = LimitBoxUtils.GetLimitBoxCorners(center, size, quaternion);
            if (show)
            {
                LimitBoxDynamicDisplayer.DynamicDisplayLimitbox(points);
            }
            else
            {
                LimitBoxDynamicDisplayer.EndDynamicDisplayLimitbox();
            }
        }
        public void OnLimitBoxHideAll()
        {
            LimitBoxDynamicDisplayer.EndDynamicDisplayLimitbox();
        }
    }
}
