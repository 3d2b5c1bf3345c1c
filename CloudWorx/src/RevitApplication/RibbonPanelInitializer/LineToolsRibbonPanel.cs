/*
 * Initializer for the line tools panel; its constructor only forwards the shared input data to the
 * base class.
 */
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.Services;

namespace CloudWorx.RevitApplication.RibbonPanelInitializer;

internal partial class LineToolsRibbonPanel : BaseRibbonPanelInitializer
{
    public LineToolsRibbonPanel(RibbonPanelInitializerInputData inputData)
        : base(inputData)
    {
    }
}
