/*
 * Initializer for the project management panel, which comes first in the creator's list; the
 * constructor only forwards the shared input data.
 */
using Autodesk.Revit.UI;
using CloudWorx.UI;
using CloudWorx.Properties;
using CloudWorx.Services;

namespace CloudWorx.RevitApplication.RibbonPanelInitializer;

internal partial class ProjectManageRibbonPanel : BaseRibbonPanelInitializer
{
    public ProjectManageRibbonPanel(RibbonPanelInitializerInputData inputData) : base(inputData)
    {
    }
}
