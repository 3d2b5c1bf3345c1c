/*
 * Builds the line-tools panel on the tab named in _inputData. It first adds a pulldown holding the
 * seven "bestfit" entries. It then adds two columns of buttons that are built as data and placed
 * by AddStackedItems. Every caption and tooltip is read from resources through ResManager, and
 * each button is bound to the command type passed as its last argument. Items appear left to right
 * in the order they are added to the panel, and pulldown entries appear top to bottom in the order
 * of AddPushButton, so moving a call moves its button on screen.
 */
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UI;

namespace CloudWorx.RevitApplication.RibbonPanelInitializer;

/// <summary>
/// Panel of line tools: the line, arc and polyline fitters in one pulldown, then the tools that
/// build on fitted lines in two stacked columns.
/// </summary>
internal partial class LineToolsRibbonPanel
{
    /// <summary>
    /// Reads _inputData, so the tab name and application must already be set when the ribbon is
    /// built.
    /// </summary>
    public override void CreateRibbonPanel()
    {
        // The panel title is the LineTool resource, looked up at build time, so it follows the
        // resource language in use then.
        RibbonPanel ribbonPanel = _inputData.Application.CreateRibbonPanel( _inputData.TabName, ResManager.GetString( Resources.LineTool ) );

        // The pulldown passes one resource string as both text and tooltip. The cast relies on
        // AddItem returning the PulldownButton made from pulldown data, and the entries below are
        // attached to that returned button.
        PulldownButton plineToolsButton = ribbonPanel.AddItem( CreatePulldownButtonData(
            "Polyline Tools",
            ResManager.GetString( Resources.ButtonItem_Text_PlineTools ),
            ResManager.GetString( Resources.ButtonItem_Text_PlineTools ),
            "PlineTools" ) ) as PulldownButton;

        // One-point items grow from a single pick; the others fit through their picks.
        plineToolsButton.AddPushButton( CreatePushButtonData(
            "Line 1 Point",
            ResManager.GetString( Resources.MenuItem_Text_Line1P ),
            ResManager.GetString( Resources.MenuItem_ToolTip_Line1P ),
            "Line1P", "bestfit", typeof( BestGrowLine ) ) );

        // Two-point line fitter, placed second in the list after the one-point grow tool.
        plineToolsButton.AddPushButton( CreatePushButtonData(
            "Line 2 Points",
            ResManager.GetString( Resources.MenuItem_Text_Line2P ),
            ResManager.GetString( Resources.MenuItem_ToolTip_Line2P ),
            "Line2P", "bestfit", typeof( BestFitLine ) ) );

        plineToolsButton.AddPushButton( CreatePushButtonData(
            "Arc 1 Point",
            ResManager.GetString( Resources.MenuItem_Text_Arc1P ),
            ResManager.GetString( Resources.MenuItem_ToolTip_Arc1P ),
            "Arc1P", "bestfit", typeof( BestGrowArc ) ) );

        // Three-point arc fitter, placed after the one-point arc.
        plineToolsButton.AddPushButton( CreatePushButtonData(
            "Arc 3 Points",
            ResManager.GetString( Resources.MenuItem_Text_Arc3P ),
            ResManager.GetString( Resources.MenuItem_ToolTip_Arc3P ),
            "Arc3P", "bestfit", typeof( BestFitArc ) ) );

        plineToolsButton.AddPushButton( CreatePushButtonData(
            "Polyline 1 Point",
            ResManager.GetString( Resources.MenuItem_Text_Pline1P ),
            ResManager.GetString( Resources.MenuItem_ToolTip_Pline1P ),
            "Pline1P", "bestfit", typeof( BestGrowPolyline ) ) );

        // The polyline pair follows the same pattern: the one-point entry binds BestGrowPolyline
        // and the two-point entry binds BestFitPolyline.
        plineToolsButton.AddPushButton( CreatePushButtonData(
            "Polyline 2 Points",
            ResManager.GetString( Resources.MenuItem_Text_Pline2P ),
            ResManager.GetString( Resources.MenuItem_ToolTip_Pline2P ),
            "Pline2P", "bestfit", typeof( BestFitPolyline ) ) );

        // The settings entry shares the fifth argument "bestfit" with the six fitters and is added
        // last, so it ends the list.
        plineToolsButton.AddPushButton( CreatePushButtonData(
            "Polyline Settings",
            ResManager.GetString( Resources.MenuItem_Text_PlineConfig ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PlineConfig ),
            "PlineConfig", "bestfit", typeof( ConfigureBestFitLines ) ) );

        // These three objects are only data until AddStackedItems places them together. Each has
        // its own fifth argument rather than a shared one.
        PushButtonData lineToWallButtonData = CreatePushButtonData(
            "Lines To Walls",
            ResManager.GetString( Resources.MenuItem_Text_LineToWall ),
            ResManager.GetString( Resources.MenuItem_ToolTip_LineToWall ),
            "LineToWall", "linetowall", typeof( LinesToWallsTool ) );

        PushButtonData floorPlanButtonData = CreatePushButtonData(
            "Floor Plan",
            ResManager.GetString( Resources.MenuItem_Text_FloorPlan ),
            ResManager.GetString( Resources.MenuItem_Tooltip_FloorPlan ),
            "FloorPlan", "floorplan", typeof( FloorPlanner ) );

        PushButtonData fitSectionButtonData = CreatePushButtonData(
            "Fit Section",
            ResManager.GetString( Resources.MenuItem_Text_FitSection ),
            ResManager.GetString( Resources.MenuItem_ToolTip_FitSection ),
            "FitSection", "fitsection", typeof( FittingSection ) );

        // Second column: walls, floor plan, section from fitted lines.
        ribbonPanel.AddStackedItems( lineToWallButtonData, floorPlanButtonData, fitSectionButtonData );

        // Starts the last column, which AddStackedItems below fills with two buttons. Revit stacks
        // only two or three items in one column.
        PushButtonData qcPickButtonData = CreatePushButtonData(
            "QA/QC Construct Line",
            ResManager.GetString( Resources.MenuItem_Text_QCPick2Line ),
            ResManager.GetString( Resources.MenuItem_ToolTip_QCPick2Line ),
            "QCPick2Line", "qcpick", typeof( QCPickPoints ) );

        // Each of the two buttons in this column has its own fifth argument, "qcpick" or
        // "gridlinetool".
        PushButtonData gridLineToolButtonData = CreatePushButtonData(
            "Grid Line Tool",
            ResManager.GetString( Resources.MenuItem_Text_GridLineTool ),
            ResManager.GetString( Resources.MenuItem_ToolTip_GridLineTool ),
            "GridLineTool", "gridlinetool", typeof( GridLineToolCommand ) );

        // Last column: construct line above grid lines.
        ribbonPanel.AddStackedItems( qcPickButtonData, gridLineToolButtonData );
    }
}
