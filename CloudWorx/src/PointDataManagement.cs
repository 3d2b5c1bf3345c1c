/*
 * Static helpers that forward point display settings to CwApi and then refresh point cloud
 * instances so the change is redrawn.
 */
using SelviZa.CloudWorx;

namespace CloudWorx;

internal static class PointDataManagement
{
    public static bool ColorMappingManager()
    {
        CwApi.LaunchColorMapDialogEx(true);
        return true;
    }

    /// <summary>
    /// Maps the enum to the string CwApi expects; any other value returns false and changes
    /// nothing.
    /// </summary>
    public static bool ColorMode(Autodesk.Revit.DB.Document document, Colormodeltype colormodel)
    {
        string strColorType;

        if (colormodel == Colormodeltype.rgb)
        {
            strColorType = "rgb";
        }
        else if (colormodel == Colormodeltype.grayscale)
        {
            strColorType = "grayscale";
        }
        else if (colormodel == Colormodeltype.intensity)
        {
            strColorType = "intensity";
        }
        else
        {
            return false;
        }

        CwApi.SetColorMode(strColorType);
        PointCloudInstanceMaintain.UpdatePointCloudInstance(document);
        return true;
    }

    public static void SetDensityLevel(Autodesk.Revit.DB.Document document, int newLevel)
    {
        var viewId = CloudWorxProj.GetActiveViewId();
        var oldLevel = 0;
        // A non-zero return is treated as failure for the active view, so the default level (view
        // -1) is read and later set instead. Instances refresh only when the level actually
        // changes.
        if (CwApi.GetDensityLevel(viewId, ref oldLevel) != 0)
        {
            viewId = -1; //Default density level
            CwApi.GetDensityLevel(viewId, ref oldLevel);
        }
        if (newLevel != oldLevel)
        {
            CwApi.SetDensityLevel(viewId, newLevel);
            PointCloudInstanceMaintain.UpdatePointCloudInstance(document);
        }
    }
}
