using Autodesk.Revit.UI;
using CloudWorx.UI;
using CloudWorx.Properties;

namespace CloudWorx.RevitApplication.RibbonPanelInitializer;

/// <summary>
/// Panel of project commands: a project pulldown, an import split button and the server
/// commands.
/// </summary>
internal partial class ProjectManageRibbonPanel
{
    public override void CreateRibbonPanel()
    {
        RibbonPanel ribbonPanel = _inputData.Application.CreateRibbonPanel( _inputData.TabName, ResManager.GetString( Resources.Project ) );

        PulldownButtonData projectButtonData = CreatePulldownButtonData(
            "Project",
            ResManager.GetString( Resources.ButtonItem_Text_Project ),
            ResManager.GetString( Resources.ButtonItem_ToolTip_Project ),
            "Project" );

        PulldownButton projectButton = ribbonPanel.AddItem( projectButtonData ) as PulldownButton;

        projectButton.AddPushButton( CreatePushButtonData(
            "Open Project",
            ResManager.GetString( Resources.MenuItem_Text_OpenProject ),
            ResManager.GetString( Resources.MenuItem_ToolTip_OpenProject ),
            "OpenProject", "", typeof( OpenProject ) ) );

        projectButton.AddPushButton( CreatePushButtonData(
            "Save Project",
            ResManager.GetString( Resources.MenuItem_Text_SaveProject ),
            ResManager.GetString( Resources.MenuItem_ToolTip_SaveProject ),
            "SaveProject", "", typeof( SaveProject ) ) );

        projectButton.AddPushButton( CreatePushButtonData(
            "Save Project As",
            ResManager.GetString( Resources.MenuItem_Text_SaveProjectAs ),
            ResManager.GetString( Resources.MenuItem_ToolTip_SaveProjectAs ),
            "SaveProjectAs", "", typeof( SaveProjectAs ) ) );

        projectButton.AddPushButton( CreatePushButtonData(
            "Close Project",
            ResManager.GetString( Resources.MenuItem_Text_CloseProject ),
            ResManager.GetString( Resources.MenuItem_ToolTip_CloseProject ),
            "CloseProject", "", typeof( CloseProject ) ) );

        // The split button shows the import used last; the first one is the general import.
        SplitButtonData importButtonData = CreateSplitButtonData(
            "Import",
            ResManager.GetString( Resources.MenuItem_Text_ImportPointCloud ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ImportPointCloud ),
            "ImportPointCloud" );

        SplitButton importButton = ribbonPanel.AddItem( importButtonData ) as SplitButton;

        importButton.AddPushButton( CreatePushButtonData(
            "Import Point Cloud",
            ResManager.GetString( Resources.MenuItem_Text_ImportPointCloud ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ImportPointCloud ),
            "ImportPointCloud", "", typeof( ImportModelSpaceView ) ) );

        importButton.AddPushButton( CreatePushButtonData(
            "Import BRIRIVO",
            ResManager.GetString( Resources.MenuItem_Text_ImportBririvo ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ImportBririvo ),
            "ImportBririvo", "", typeof( ImportBRIRIVO ) ) );

        importButton.AddPushButton( CreatePushButtonData(
            "Import MultiStation",
            ResManager.GetString( Resources.MenuItem_Text_ImportNovaMS ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ImportNovaMS ),
            "ImportNovaMS", "", typeof( ImportMultiStation ) ) );

        importButton.AddPushButton( CreatePushButtonData(
            "Import GeoCloud",
            ResManager.GetString( Resources.MenuItem_Text_ImportGeoCloud ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ImportGeoCloud ),
            "ImportGeoCloud", "", typeof( ImportGeoCloud ) ) );

        importButton.AddPushButton( CreatePushButtonData(
            "Import R360",
            ResManager.GetString( Resources.MenuItem_Text_ImportR360 ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ImportR360 ),
            "ImportR360", "", typeof( ImportR360 ) ) );

        importButton.AddPushButton( CreatePushButtonData(
            "Import Cyclone Enterprise",
            ResManager.GetString( Resources.MenuItem_Text_ImportCyEnt ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ImportCyEnt ),
            "ImportCyEnt", "", typeof( ImportCycloneEnterprise ) ) );

        importButton.AddPushButton( CreatePushButtonData(
            "Connect ReCap",
            ResManager.GetString( Resources.MenuItem_Text_ConnectRecapPc ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ConnectRecapPc ),
            "ConnectRecapPc", "", typeof( ImportRecap ) ) );

        PushButtonData connectToButtonData = CreatePushButtonData(
            "Connect To",
            ResManager.GetString( Resources.MenuItem_Text_ConnectTo ),
            ResManager.GetString( Resources.MenuItem_Tooltip_ConnectTo ),
            "ConnectTo", "", typeof( JetStreamExperienceCommand ) );

        PushButtonData changeJetServerButtonData = CreatePushButtonData(
            "Change JetStream Server",
            ResManager.GetString( Resources.MenuItem_Text_ChangeJetServer ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ChangeJetServer ),
            "ChangeJetServer", "", typeof( ChangeJetServer ) );

        // Server column: connect above change server.
        ribbonPanel.AddStackedItems( connectToButtonData, changeJetServerButtonData );
    }
}
