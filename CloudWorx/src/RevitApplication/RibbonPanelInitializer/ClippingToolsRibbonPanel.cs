/*
 * Initializer for the clipping tools panel; the constructor only hands the shared input data to
 * the base class.
 */
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.Services;

namespace CloudWorx.RevitApplication.RibbonPanelInitializer;

internal partial class ClippingToolsRibbonPanel : BaseRibbonPanelInitializer
{
    public ClippingToolsRibbonPanel(RibbonPanelInitializerInputData inputData) : base(inputData)
    {
    }
}
