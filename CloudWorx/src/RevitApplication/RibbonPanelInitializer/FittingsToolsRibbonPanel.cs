/*
 * Builds the localized Fitters panel on the CloudWorx tab from fifteen push buttons arranged as
 * five vertical stacks of three. Each button description is made first through the base helper,
 * which resolves its icons, help topic and availability class. The three descriptions are then
 * handed to AddStackedItems together. The argument order sets the top-to-bottom order inside a
 * stack, and the order of the AddStackedItems calls sets the left-to-right order of the stacks.
 */
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UI;
using Autodesk.Revit.DB;
using CloudWorx.Services;

namespace CloudWorx.RevitApplication.RibbonPanelInitializer;

internal class FittingsToolsRibbonPanel : BaseRibbonPanelInitializer
{
    public FittingsToolsRibbonPanel( RibbonPanelInitializerInputData inputData ) : base( inputData )
    {
    }

    public override void CreateRibbonPanel()
    {
        // Creating the panel by tab name requires the CloudWorx tab to exist already;
        // RibbonPanelsCreator creates it before calling this method.
        RibbonPanel ribbonPanel = _inputData.Application.CreateRibbonPanel( _inputData.TabName, ResManager.GetString( Resources.Fitters ) );

        // Fit Pipe resolves its icon to FitPipesToPointCloud.png in the icons16 and icons32
        // folders and its help to htm/fitpipe.htm.
        PushButtonData fitPipeButtonData = CreatePushButtonData(
            "Fit Pipe",
            ResManager.GetString( Resources.MenuItem_Text_FitPipe ),
            ResManager.GetString( Resources.MenuItem_ToolTip_FitPipe ),
            "FitPipesToPointCloud", "fitpipe", typeof( FitPipe ) );

        // The command type's FullName, including the ConnectMepCurves namespace, is stored as the
        // class to load from the add-in assembly.
        PushButtonData connectSystemsButtonData = CreatePushButtonData(
            "Connect Systems",
            ResManager.GetString( Resources.MenuItem_Text_ConnectSystems ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ConnectSystems ),
            "ConnectPipes", "connectpipes", typeof( CloudWorx.Tools.ConnectMepCurves.ConnectSystems ) );

        PushButtonData fitFlangeButtonData = CreatePushButtonData(
            "Fit Flange",
            ResManager.GetString( Resources.MenuItem_Text_FitFlange ),
            ResManager.GetString( Resources.MenuItem_ToolTip_FitFlange ),
            "FitFlangeWorkPoint", "fitflange", typeof( FitFlange ) );

        // First stack, top to bottom: pipe fitting, system connection and flange fitting.
        ribbonPanel.AddStackedItems( fitPipeButtonData, connectSystemsButtonData, fitFlangeButtonData);

        PushButtonData pipeModelerButtonData = CreatePushButtonData(
            "Pipe modeler",
            ResManager.GetString( Resources.MenuItem_Text_PipeModeler ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PipeModeler ),
            "PipeModeler", "pipemodeler", typeof( PipeModeler ) );

        // The icon name Steel-Ibeam and the help topic Fit_Steel_Section are passed as given. The
        // base class only adds the folder, size prefix and .png, or the htm/ prefix and .htm.
        PushButtonData fitSteelButtonData = CreatePushButtonData(
            "Fit Steel",
            ResManager.GetString( Resources.MenuItem_Text_FitSteel),
            ResManager.GetString( Resources.MenuItem_ToolTip_FitSteel ),
            "Steel-Ibeam", "Fit_Steel_Section", typeof( FitSteelSection ) );

        PushButtonData connectSteelsButtonData = CreatePushButtonData(
            "Connect Steels",
            ResManager.GetString( Resources.MenuItem_Text_ConnectSteels ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ConnectSteels ),
            "ConnectSteels", "ConnectSteels", typeof( CloudWorx.Tools.ConnectSteels.ConnectSteelsTool ) );

        // Second stack: pipe modeler, steel fitting and steel connection.
        ribbonPanel.AddStackedItems( pipeModelerButtonData, fitSteelButtonData, connectSteelsButtonData );

        PushButtonData fitWallButtonData = CreatePushButtonData(
            "Fit Wall",
            ResManager.GetString( Resources.MenuItem_Text_FitWall ),
            ResManager.GetString( Resources.MenuItem_ToolTip_FitWall ),
            "Wall", "Fit_Wall", typeof( FitWall ) );

        PushButtonData doorFitterButtonData = CreatePushButtonData(
            "Fit Door",
            ResManager.GetString( Resources.MenuItem_Text_FitDoor ),
            ResManager.GetString( Resources.MenuItem_ToolTip_FitDoor ),
            "Door", "Fit_Door", typeof( DoorFitter ) );

        // Fit Window uses the icon name Window, giving icons16\Window.png and icons32\Window.png.
        PushButtonData windowFitterButtonData = CreatePushButtonData(
            "Fit Window",
            ResManager.GetString( Resources.MenuItem_Text_FitWindow ),
            ResManager.GetString( Resources.MenuItem_ToolTip_FitWindow ),
            "Window", "Fit_Window", typeof( WindowFitter ) );

        // Third stack: wall, door and window fitters.
        ribbonPanel.AddStackedItems( fitWallButtonData, doorFitterButtonData, windowFitterButtonData );

        PushButtonData fitDuctButtonData = CreatePushButtonData(
            "Fit duct",
            ResManager.GetString( Resources.MenuItem_Text_FitDuct ),
            ResManager.GetString( Resources.MenuItem_ToolTip_FitDuct ),
            "Duct", "Duct", typeof( FitDuct ) );

        PushButtonData fitCableHolderButtonData = CreatePushButtonData(
            "Fit cable holder",
            ResManager.GetString( Resources.MenuItem_Text_FitCableHolder ),
            ResManager.GetString( Resources.MenuItem_ToolTip_FitCableHolder ),
            "FitCableHolder", "FitCableHolder", typeof( FitCableHolder ) );

        PushButtonData overlapTabButtonData = CreatePushButtonData(
            "Fit Overlap",
            ResManager.GetString( Resources.MenuItem_Text_FitOverlap ),
            ResManager.GetString( Resources.MenuItem_ToolTip_FitOverlap ),
            "FitOverlap", "FitOverlap", typeof( FitOverlapCommand ) );

        // Fourth stack: duct, cable holder and overlap fitters.
        ribbonPanel.AddStackedItems( fitDuctButtonData, fitCableHolderButtonData, overlapTabButtonData);

        PushButtonData fitColumnButtonData = CreatePushButtonData(
            "Fit Column",
            ResManager.GetString( Resources.MenuItem_Text_FitColumn ),
            ResManager.GetString( Resources.MenuItem_ToolTip_FitColumn ),
            "Column", "Fit_Column", typeof( FitColumn ) );

        // The workplane button is bound to the FitPatch command type and uses the help topic
        // htm/fitworkplane.htm.
        PushButtonData fitWorkplaneButtonData = CreatePushButtonData(
            "Fit Workplane",
            ResManager.GetString( Resources.MenuItem_Text_FitWorkplane ),
            ResManager.GetString( Resources.MenuItem_ToolTip_FitWorkplane ),
            "Workplane", "fitworkplane", typeof( FitPatch ) );

        PushButtonData purgeRefGeomButtonData = CreatePushButtonData(
            "Purge Reference Geometry",
            ResManager.GetString( Resources.MenuItem_Text_PurgeRefGeom ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PurgeRefGeom ),
            "Purge", "purgerefgeom", typeof( PurgeRefGeom ) );

        // Fifth and rightmost stack: column fitting, workplane fitting and purging of reference
        // geometry.
        ribbonPanel.AddStackedItems( fitColumnButtonData, fitWorkplaneButtonData, purgeRefGeomButtonData );
    }
}
