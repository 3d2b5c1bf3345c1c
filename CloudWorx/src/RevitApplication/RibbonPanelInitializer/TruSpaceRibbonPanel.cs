/*
 * Adds a localized TruSpace panel with two stacks. The first holds open and close, and the second
 * holds sync toggles, show or hide, and perspective camera off. All five buttons bind to command
 * types from the TruSpace tools namespace and share one contextual help page.
 */
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.Tools.TruSpace;
using CloudWorx.Services;

namespace CloudWorx.RevitApplication.RibbonPanelInitializer;

internal class TruSpaceRibbonPanel : BaseRibbonPanelInitializer
{
    public TruSpaceRibbonPanel(RibbonPanelInitializerInputData inputData) : base(inputData)
    {
    }

    public override void CreateRibbonPanel()
    {
        RibbonPanel ribbonPanel = _inputData.Application.CreateRibbonPanel( _inputData.TabName, ResManager.GetString( Resources.TruSpace ) );

        // The help argument truspace is the same for every button here, so each opens
        // htm/truspace.htm when the help file path is set.
        PushButtonData openTruSpaceButtonData = CreatePushButtonData(
            "Open TruSpace",
            ResManager.GetString( Resources.MenuItem_Text_OpenTruSpace ),
            ResManager.GetString( Resources.MenuItem_ToolTip_OpenTruSpace ),
            "OpenTruSpace", "truspace", typeof( TruSpaceOpen ) );

        PushButtonData closeTruSpaceButtonData = CreatePushButtonData(
            "Close TruSpace",
            ResManager.GetString( Resources.MenuItem_Text_CloseTruSpace ),
            ResManager.GetString( Resources.MenuItem_ToolTip_CloseTruSpace ),
            "CloseTruSpace", "truspace", typeof( TruSpaceClose ) );

        // Two-button stack, with the open button above the close button.
        ribbonPanel.AddStackedItems( openTruSpaceButtonData, closeTruSpaceButtonData );

        PushButtonData syncTogglesButtonData = CreatePushButtonData(
            "Sync Toggles",
            ResManager.GetString( Resources.MenuItem_Text_SyncToggles ),
            ResManager.GetString( Resources.MenuItem_ToolTip_SyncToggles ),
            "SyncToggles", "truspace", typeof( TruSpaceSync ) );

        // The combined show or hide command uses the icon name ShowTruSpace, giving
        // icons16\ShowTruSpace.png and icons32\ShowTruSpace.png.
        PushButtonData showHideTruSpaceButtonData = CreatePushButtonData(
            "Show/Hide TruSpace",
            ResManager.GetString( Resources.MenuItem_Text_ShowHideTruSpace ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ShowHideTruSpace ),
            "ShowTruSpace", "truspace", typeof( TruSpaceShow ) );

        PushButtonData perspCameraOffButtonData = CreatePushButtonData(
            "Perspective Camera Off",
            ResManager.GetString( Resources.MenuItem_Text_PerspCameraOff ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PerspCameraOff ),
            "PerspCameraOff", "truspace", typeof( TruSpaceCameraOff ) );

        // Second stack, placed to the right of the first; its buttons run top to bottom in
        // argument order.
        ribbonPanel.AddStackedItems( syncTogglesButtonData, showHideTruSpaceButtonData, perspCameraOffButtonData );
    }
}
