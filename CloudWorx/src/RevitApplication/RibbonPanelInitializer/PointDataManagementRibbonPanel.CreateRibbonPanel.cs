/*
 * Builds the point-display panel on the tab named in _inputData, with the title read from the
 * Rendering resource. Left to right, it adds a stack of three view toggles, the lone color map
 * button, a stack of three color modes, the density pulldown, a stack of three source tools and
 * the lone smart viewport button. Captions and tooltips come from resources through ResManager,
 * and each button binds the command type passed last. Related commands share one fifth argument:
 * the color modes use "colormode" and the five density entries use "pointdensity", while the load
 * limit uses "loadlimit".
 */
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UI;

namespace CloudWorx.RevitApplication.RibbonPanelInitializer;

/// <summary>
/// Panel of point display commands: visibility, the color map and the color modes, the point
/// density pulldown, and the point source tools.
/// </summary>
internal partial class PointDataManagementRibbonPanel
{
    /// <summary>
    /// Reads _inputData for the application and the tab name, so that data must be filled before
    /// the ribbon is built.
    /// </summary>
    public override void CreateRibbonPanel()
    {
        RibbonPanel ribbonPanel = _inputData.Application.CreateRibbonPanel( _inputData.TabName, ResManager.GetString( Resources.Rendering ) );

        // The three toggles are only built here. AddStackedItems below puts them in one column,
        // top to bottom in argument order.
        PushButtonData pointVisibilityButtonData = CreatePushButtonData(
            "Point Visibility",
            ResManager.GetString( Resources.MenuItem_Text_PointVisibility ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PointVisibility ),
            "PointVisibility", "pointvisibility", typeof( PointCloudVisibility ) );

        // Silhouette is the middle item of the first column.
        PushButtonData pointSilhouetteButtonData = CreatePushButtonData(
            "Point Silhouette",
            ResManager.GetString( Resources.MenuItem_Text_PointSilhouette ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PointSilhouette ),
            "PointSilhouette", "pointsilhouette", typeof( PointCloudSilhouette ) );

        // Caption and tooltip come from AcceleratedGraphics and AcceleratedGraphicsTooltip rather
        // than MenuItem_ resources.
        PushButtonData acceleratedGraphicsButtonData = CreatePushButtonData(
            "Accelerated Graphics",
            ResManager.GetString( Resources.AcceleratedGraphics ),
            ResManager.GetString( Resources.AcceleratedGraphicsTooltip ),
            "AcceleratedGraphics", "acceleratedgraphics", typeof( AcceleratedGraphics ) );

        // First column: visibility, silhouette, accelerated graphics.
        ribbonPanel.AddStackedItems( pointVisibilityButtonData, pointSilhouetteButtonData, acceleratedGraphicsButtonData );

        // Built before the color modes but added on its own, so it stands as a large button to the
        // left of their column.
        PushButtonData colorMappingButtonData = CreatePushButtonData(
            "Color Mapping",
            ResManager.GetString( Resources.MenuItem_Text_ColorMapping ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ColorMapping ),
            "ColorMapping", "colormapping", typeof( ColorMapping ) );

        // Each of the three color-mode buttons uses "colormode" as its fifth argument.
        PushButtonData colorFromScannerButtonData = CreatePushButtonData(
            "Color From Scanner",
            ResManager.GetString( Resources.MenuItem_Text_ColorFromScanner ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ColorFromScanner ),
            "ColorFromScanner", "colormode", typeof( ColorFromScanner ) );

        PushButtonData intensityHueButtonData = CreatePushButtonData(
            "Intensity Hue",
            ResManager.GetString( Resources.MenuItem_Text_IntensityHue ),
            ResManager.GetString( Resources.MenuItem_ToolTip_IntensityHue ),
            "IntensityHue", "colormode", typeof( IntensityHue ) );

        PushButtonData intensityGrayScaleButtonData = CreatePushButtonData(
            "Intensity Gray Scale",
            ResManager.GetString( Resources.MenuItem_Text_IntensityGrayScale ),
            ResManager.GetString( Resources.MenuItem_ToolTip_IntensityGrayScale ),
            "IntensityHue", "colormode", typeof( IntensityGrayScale ) );

        // The color map dialog stands alone; the second column holds the three color modes.
        ribbonPanel.AddItem( colorMappingButtonData );
        // AddStackedItems accepts two or three items, so a fourth color mode would need another
        // column or a pulldown.
        ribbonPanel.AddStackedItems( colorFromScannerButtonData, intensityHueButtonData, intensityGrayScaleButtonData );

        // Text and tooltip both use ButtonItem_Text_PointDensity. The cast holds because pulldown
        // data is added, and the entries below attach to the returned button.
        PulldownButton pointDensityButton = ribbonPanel.AddItem( CreatePulldownButtonData(
            "Point Density",
            ResManager.GetString( Resources.ButtonItem_Text_PointDensity ),
            ResManager.GetString( Resources.ButtonItem_Text_PointDensity ),
            "PointDensity" ) ) as PulldownButton;

        // Entries list top to bottom in call order: off, levels 1 to 4, then the load limit.
        pointDensityButton.AddPushButton( CreatePushButtonData(
            "Point Density Off",
            ResManager.GetString( Resources.MenuItem_Text_PointDensityOff ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PointDensityOff ),
            "PointDensityOff", "pointdensity", typeof( PointDensityLOff ) ) );

        // Each level binds its own command type, from PointDensityLOne to PointDensityLFour.
        pointDensityButton.AddPushButton( CreatePushButtonData(
            "Point Density Level 1",
            ResManager.GetString( Resources.MenuItem_Text_PointDensityLevel1 ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PointDensityLevel1 ),
            "PointDensityLevel1", "pointdensity", typeof( PointDensityLOne ) ) );

        pointDensityButton.AddPushButton( CreatePushButtonData(
            "Point Density Level 2",
            ResManager.GetString( Resources.MenuItem_Text_PointDensityLevel2 ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PointDensityLevel2 ),
            "PointDensityLevel2", "pointdensity", typeof( PointDensityLTwo ) ) );

        pointDensityButton.AddPushButton( CreatePushButtonData(
            "Point Density Level 3",
            ResManager.GetString( Resources.MenuItem_Text_PointDensityLevel3 ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PointDensityLevel3 ),
            "PointDensityLevel3", "pointdensity", typeof( PointDensityLThree ) ) );

        // Level 4 is the last density entry before the load limit.
        pointDensityButton.AddPushButton( CreatePushButtonData(
            "Point Density Level 4",
            ResManager.GetString( Resources.MenuItem_Text_PointDensityLevel4 ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PointDensityLevel4 ),
            "PointDensityLevel4", "pointdensity", typeof( PointDensityLFour ) ) );

        // The load limit caps the points shown, so it sits with the densities.
        pointDensityButton.AddPushButton( CreatePushButtonData(
            "Load Limit",
            ResManager.GetString( Resources.LoadLimit ),
            ResManager.GetString( Resources.MaxNumPointsToView ),
            "PointDensity", "loadlimit", typeof( LoadMaxSetting ) ) );

        // Starts the third column, which holds regenerate, sources and scan worlds in that order.
        PushButtonData regeneratePointsButtonData = CreatePushButtonData(
            "Regenerate Points",
            ResManager.GetString( Resources.MenuItem_Text_RegeneratePoints ),
            ResManager.GetString( Resources.MenuItem_ToolTip_RegeneratePoints ),
            "RegeneratePoints", "regeneratepoints", typeof( RegeneratePoints ) );

        // Point sources is the middle item of the third column.
        PushButtonData pointSourcesButtonData = CreatePushButtonData(
            "Point Sources",
            ResManager.GetString( Resources.MenuItem_Text_PointSources ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PointSources ),
            "PointSources", "pointsources", typeof( PointSources ) );

        // The ScanWorld explorer is the bottom item of the third column.
        PushButtonData scanWorldExplorerButtonData = CreatePushButtonData(
            "ScanWorld Explorer",
            ResManager.GetString( Resources.MenuItem_Text_ScanWorldExplorer ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ScanWorldExplorer ),
            "ScanWorldExplorer", "scanworldexplorer", typeof( ScanWorldExplorer ) );

        // Third column: regenerate, sources, scan worlds.
        ribbonPanel.AddStackedItems( regeneratePointsButtonData, pointSourcesButtonData, scanWorldExplorerButtonData );

        // Added last and not stacked, so it is the rightmost item of the panel and is shown large.
        ribbonPanel.AddItem( CreatePushButtonData(
            "Smart Viewport",
            ResManager.GetString( Resources.MenuItem_Text_SmartViewport ),
            ResManager.GetString( Resources.MenuItem_ToolTip_SmartViewport ),
            "SmartViewport", "smartviewport", typeof( SmartViewportCommand ) ) );
    }
}
