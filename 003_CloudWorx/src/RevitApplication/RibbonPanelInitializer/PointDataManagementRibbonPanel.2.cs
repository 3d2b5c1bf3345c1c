using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UI;

namespace CloudWorx.RevitApplication.RibbonPanelInitializer;

/// <summary>
/// Panel of point display commands: visibility and coloring in stacked columns, the point
/// density pulldown, and the point source tools.
/// </summary>
internal partial class PointDataManagementRibbonPanel
{
    public override void CreateRibbonPanel()
    {
        RibbonPanel ribbonPanel = _inputData.Application.CreateRibbonPanel( _inputData.TabName, ResManager.GetString( Resources.Rendering ) );

        PushButtonData pointVisibilityButtonData = CreatePushButtonData(
            "Point Visibility",
            ResManager.GetString( Resources.MenuItem_Text_PointVisibility ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PointVisibility ),
            "PointVisibility", "", typeof( PointCloudVisibility ) );

        PushButtonData pointSilhouetteButtonData = CreatePushButtonData(
            "Point Silhouette",
            ResManager.GetString( Resources.MenuItem_Text_PointSilhouette ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PointSilhouette ),
            "PointSilhouette", "", typeof( PointCloudSilhouette ) );

        PushButtonData acceleratedGraphicsButtonData = CreatePushButtonData(
            "Accelerated Graphics",
            ResManager.GetString( Resources.AcceleratedGraphics ),
            ResManager.GetString( Resources.AcceleratedGraphicsTooltip ),
            "AcceleratedGraphics", "", typeof( AcceleratedGraphics ) );

        // First column: visibility, silhouette, accelerated graphics.
        ribbonPanel.AddStackedItems( pointVisibilityButtonData, pointSilhouetteButtonData, acceleratedGraphicsButtonData );

        PushButtonData colorMappingButtonData = CreatePushButtonData(
            "Color Mapping",
            ResManager.GetString( Resources.MenuItem_Text_ColorMapping ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ColorMapping ),
            "ColorMapping", "", typeof( ColorMapping ) );

        PushButtonData colorFromScannerButtonData = CreatePushButtonData(
            "Color From Scanner",
            ResManager.GetString( Resources.MenuItem_Text_ColorFromScanner ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ColorFromScanner ),
            "ColorFromScanner", "", typeof( ColorFromScanner ) );

        PushButtonData intensityHueButtonData = CreatePushButtonData(
            "Intensity Hue",
            ResManager.GetString( Resources.MenuItem_Text_IntensityHue ),
            ResManager.GetString( Resources.MenuItem_ToolTip_IntensityHue ),
            "IntensityHue", "", typeof( IntensityHue ) );

        // Second column: the coloring modes.
        ribbonPanel.AddStackedItems( colorMappingButtonData, colorFromScannerButtonData, intensityHueButtonData );

        PulldownButton pointDensityButton = ribbonPanel.AddItem( CreatePulldownButtonData(
            "Point Density",
            ResManager.GetString( Resources.ButtonItem_Text_PointDensity ),
            ResManager.GetString( Resources.ButtonItem_Text_PointDensity ),
            "PointDensity" ) ) as PulldownButton;

        pointDensityButton.AddPushButton( CreatePushButtonData(
            "Point Density Off",
            ResManager.GetString( Resources.MenuItem_Text_PointDensityOff ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PointDensityOff ),
            "PointDensityOff", "", typeof( PointDensityLOff ) ) );

        pointDensityButton.AddPushButton( CreatePushButtonData(
            "Point Density Level 1",
            ResManager.GetString( Resources.MenuItem_Text_PointDensityLevel1 ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PointDensityLevel1 ),
            "PointDensityLevel1", "", typeof( PointDensityLOne ) ) );

        pointDensityButton.AddPushButton( CreatePushButtonData(
            "Point Density Level 2",
            ResManager.GetString( Resources.MenuItem_Text_PointDensityLevel2 ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PointDensityLevel2 ),
            "PointDensityLevel2", "", typeof( PointDensityLTwo ) ) );

        pointDensityButton.AddPushButton( CreatePushButtonData(
            "Point Density Level 3",
            ResManager.GetString( Resources.MenuItem_Text_PointDensityLevel3 ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PointDensityLevel3 ),
            "PointDensityLevel3", "", typeof( PointDensityLThree ) ) );

        pointDensityButton.AddPushButton( CreatePushButtonData(
            "Point Density Level 4",
            ResManager.GetString( Resources.MenuItem_Text_PointDensityLevel4 ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PointDensityLevel4 ),
            "PointDensityLevel4", "", typeof( PointDensityLFour ) ) );

        PushButtonData regeneratePointsButtonData = CreatePushButtonData(
            "Regenerate Points",
            ResManager.GetString( Resources.MenuItem_Text_RegeneratePoints ),
            ResManager.GetString( Resources.MenuItem_ToolTip_RegeneratePoints ),
            "RegeneratePoints", "", typeof( RegeneratePoints ) );

        PushButtonData pointSourcesButtonData = CreatePushButtonData(
            "Point Sources",
            ResManager.GetString( Resources.MenuItem_Text_PointSources ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PointSources ),
            "PointSources", "", typeof( PointSources ) );

        PushButtonData scanWorldExplorerButtonData = CreatePushButtonData(
            "ScanWorld Explorer",
            ResManager.GetString( Resources.MenuItem_Text_ScanWorldExplorer ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ScanWorldExplorer ),
            "ScanWorldExplorer", "", typeof( ScanWorldExplorer ) );

        // Third column: regenerate, sources, scan worlds.
        ribbonPanel.AddStackedItems( regeneratePointsButtonData, pointSourcesButtonData, scanWorldExplorerButtonData );

        ribbonPanel.AddItem( CreatePushButtonData(
            "Smart Viewport",
            ResManager.GetString( Resources.MenuItem_Text_SmartViewport ),
            ResManager.GetString( Resources.MenuItem_ToolTip_SmartViewport ),
            "SmartViewport", "", typeof( SmartViewportCommand ) ) );
    }
}
