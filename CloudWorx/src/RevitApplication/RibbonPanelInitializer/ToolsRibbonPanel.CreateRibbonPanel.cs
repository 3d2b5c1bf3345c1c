/*
 * Builds the general tools panel on the tab named in _inputData, with the title read from the
 * Tools resource. Left to right, it adds an align-object pulldown, a two-item alignment column, a
 * UCS pulldown, a three-item view column and a pulldown of four further tools. Pulldowns are added
 * first and then filled through the button that AddItem returns. Stacked buttons are built as data
 * and placed together by AddStackedItems. Each caption and tooltip is a resource string read
 * through ResManager, and each button binds the command type passed last.
 */
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UI;

namespace CloudWorx.RevitApplication.RibbonPanelInitializer;

/// <summary>
/// Panel of general tools: alignment, work plane (UCS) and measuring, with the rarer tools in a
/// last pulldown.
/// </summary>
internal partial class ToolsRibbonPanel
{
    /// <summary>
    /// Reads _inputData for the application and the tab name, so it must run after that data is
    /// set.
    /// </summary>
    public override void CreateRibbonPanel()
    {
        RibbonPanel ribbonPanel = _inputData.Application.CreateRibbonPanel( _inputData.TabName, ResManager.GetString( Resources.Tools ) );

        // Each pulldown on this panel passes one resource as both text and tooltip. The cast holds
        // because pulldown data is added.
        PulldownButton alignObjectButton = ribbonPanel.AddItem( CreatePulldownButtonData(
            "Align Object Tools",
            ResManager.GetString( Resources.ButtonItem_Text_AlignObjectTools ),
            ResManager.GetString( Resources.ButtonItem_Text_AlignObjectTools ),
            "AlignObjectTools" ) ) as PulldownButton;

        // Align and move both use "alignobject" and appear in this order in the pulldown.
        alignObjectButton.AddPushButton( CreatePushButtonData(
            "Align Object",
            ResManager.GetString( Resources.MenuItem_Text_AlignObject ),
            ResManager.GetString( Resources.MenuItem_ToolTip_AlignObject ),
            "AlignObject", "alignobject", typeof( AlignObjectCommand ) ) );

        alignObjectButton.AddPushButton( CreatePushButtonData(
            "Move Object",
            ResManager.GetString( Resources.MenuItem_Text_MoveObject ),
            ResManager.GetString( Resources.MenuItem_ToolTip_MoveObject ),
            "MoveObject", "alignobject", typeof( MoveObjectCommand ) ) );

        // Both alignment buttons use "aligntomodel". AddStackedItems places the automatic one on
        // top of the manual one.
        PushButtonData alignToModelAutoButtonData = CreatePushButtonData(
            "Align To Model Auto",
            ResManager.GetString( Resources.MenuItem_Text_AlignToModelAuto ),
            ResManager.GetString( Resources.MenuItem_ToolTip_AlignToModelAuto ),
            "AlignToModelAuto", "aligntomodel", typeof( AutoTransformationsCommand ) );

        PushButtonData alignToModelManualButtonData = CreatePushButtonData(
            "Align To Model Manual",
            ResManager.GetString( Resources.MenuItem_Text_AlignToModelManual ),
            ResManager.GetString( Resources.MenuItem_ToolTip_AlignToModelManual ),
            "AlignToModelManual", "aligntomodel", typeof( ManualTransformationsCommand ) );

        // Aligning the cloud to the model: automatic above manual.
        ribbonPanel.AddStackedItems( alignToModelAutoButtonData, alignToModelManualButtonData );

        // The three work-plane entries below all use "ucstools". They bind the WorkPlane command
        // types, in the order floor-wall, wall-wall, wall.
        PulldownButton ucsToolsButton = ribbonPanel.AddItem( CreatePulldownButtonData(
            "UCS Tools",
            ResManager.GetString( Resources.ButtonItem_Text_UcsTools ),
            ResManager.GetString( Resources.ButtonItem_Text_UcsTools ),
            "UcsTools" ) ) as PulldownButton;

        ucsToolsButton.AddPushButton( CreatePushButtonData(
            "UCS Floor Wall",
            ResManager.GetString( Resources.MenuItem_Text_Ucs_FloorWall ),
            ResManager.GetString( Resources.MenuItem_ToolTip_Ucs_FloorWall ),
            "Ucs_FloorWall", "ucstools", typeof( WorkPlaneFloorWallCommand ) ) );

        ucsToolsButton.AddPushButton( CreatePushButtonData(
            "UCS Wall Wall",
            ResManager.GetString( Resources.MenuItem_Text_Ucs_WallWall ),
            ResManager.GetString( Resources.MenuItem_ToolTip_Ucs_WallWall ),
            "Ucs_WallWall", "ucstools", typeof( WorkPlaneWallWallCommand ) ) );

        ucsToolsButton.AddPushButton( CreatePushButtonData(
            "UCS Wall",
            ResManager.GetString( Resources.MenuItem_Text_Ucs_Wall ),
            ResManager.GetString( Resources.MenuItem_ToolTip_Ucs_Wall ),
            "Ucs_Wall", "ucstools", typeof( WorkPlaneWallCommand ) ) );

        // The tooltip of this button is the resource MenuItem_Text_MeasureDistanceTooltip.
        PushButtonData measureDistanceButtonData = CreatePushButtonData(
            "Measure Distance",
            ResManager.GetString( Resources.MenuItem_Text_MeasureDistance ),
            ResManager.GetString( Resources.MenuItem_Text_MeasureDistanceTooltip ),
            "MeasureDistance", "measuredistance", typeof( MeasureDistance ) );

        // Zoom to face is the middle item of the view column.
        PushButtonData zoomToFaceButtonData = CreatePushButtonData(
            "Zoom To Face",
            ResManager.GetString( Resources.MenuItem_Text_ZoomToFace ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ZoomToFace ),
            "ZoomToFace", "zoomtoface", typeof( ZoomToFace ) );

        // The background button binds ChangeBackgroundColorToggler and is the bottom item of the
        // view column.
        PushButtonData backgroundColorButtonData = CreatePushButtonData(
            "Change Background Color",
            ResManager.GetString( Resources.MenuItem_Text_ChangeBackgroundColor ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ChangeBackgroundColor ),
            "ChangeBackgroundColor", "backgroundcolor", typeof( ChangeBackgroundColorToggler ) );

        // View column: measure, zoom, background.
        ribbonPanel.AddStackedItems( measureDistanceButtonData, zoomToFaceButtonData, backgroundColorButtonData );

        // Added last, so this pulldown is the rightmost item. Its entries list top to bottom in
        // call order.
        PulldownButton toolsButton = ribbonPanel.AddItem( CreatePulldownButtonData(
            "More Tools",
            ResManager.GetString( Resources.ButtonItem_Text_Tools ),
            ResManager.GetString( Resources.ButtonItem_Text_Tools ),
            "Tools" ) ) as PulldownButton;

        // Each further tool has its own fifth argument instead of a shared group.
        toolsButton.AddPushButton( CreatePushButtonData(
            "Ortho Image",
            ResManager.GetString( Resources.MenuItem_Text_OrthoImage ),
            ResManager.GetString( Resources.MenuItem_ToolTip_OrthoImage ),
            "OrthoImage", "orthoimage", typeof( OrthoImageCommand ) ) );

        toolsButton.AddPushButton( CreatePushButtonData(
            "Floor Flatness",
            ResManager.GetString( Resources.MenuItem_Text_FloorFlatness ),
            ResManager.GetString( Resources.MenuItem_ToolTip_FloorFlatness ),
            "FloorFlatness", "floorflatness", typeof( FloorFlatnessCommand ) ) );

        toolsButton.AddPushButton( CreatePushButtonData(
            "Points On Grid",
            ResManager.GetString( Resources.MenuItem_Text_PointsOnGrid ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PointsOnGrid ),
            "PointsOnGrid", "pointsongrid", typeof( PointsOnGridCommand ) ) );

        // No clash icon exists; the clipping manager's is shown.
        toolsButton.AddPushButton( CreatePushButtonData(
            "Clash Manager",
            ResManager.GetString( Resources.MenuItem_Text_ClashManager ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ClashManager ),
            "ClippingManager", "clashmanager", typeof( ClashManager ) ) );
    }
}
