/*
 * Builds the project panel on the tab named in _inputData, with the title read from the Project
 * resource. Left to right, it adds a project pulldown with four file commands, an import split
 * button with ten entries, and a two-item server column. The base helpers
 * CreatePulldownButtonData, CreateSplitButtonData and CreatePushButtonData build the data, and
 * each button binds the command type passed last. The split button's own text, tooltip and fourth
 * argument match its first entry, so before any import is used it looks the same as that entry.
 */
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
    /// <summary>
    /// Reads _inputData for the application and the tab name, so that data must be set before the
    /// ribbon is built.
    /// </summary>
    public override void CreateRibbonPanel()
    {
        RibbonPanel ribbonPanel = _inputData.Application.CreateRibbonPanel( _inputData.TabName, ResManager.GetString( Resources.Project ) );

        // The data is kept in a variable and added on the next line. The entries must be attached
        // to the PulldownButton that AddItem returns, not to this data.
        PulldownButtonData projectButtonData = CreatePulldownButtonData(
            "Project",
            ResManager.GetString( Resources.ButtonItem_Text_Project ),
            ResManager.GetString( Resources.ButtonItem_ToolTip_Project ),
            "Project" );

        // The cast holds because pulldown data is passed, and every project entry below depends on
        // it.
        PulldownButton projectButton = ribbonPanel.AddItem( projectButtonData ) as PulldownButton;

        // All four project entries use "project" as their fifth argument and appear in call order:
        // open, save, save as, close.
        projectButton.AddPushButton( CreatePushButtonData(
            "Open Project",
            ResManager.GetString( Resources.MenuItem_Text_OpenProject ),
            ResManager.GetString( Resources.MenuItem_ToolTip_OpenProject ),
            "OpenProject", "project", typeof( OpenProject ) ) );

        projectButton.AddPushButton( CreatePushButtonData(
            "Save Project",
            ResManager.GetString( Resources.MenuItem_Text_SaveProject ),
            ResManager.GetString( Resources.MenuItem_ToolTip_SaveProject ),
            "SaveProject", "project", typeof( SaveProject ) ) );

        // Save-as sits between save and close.
        projectButton.AddPushButton( CreatePushButtonData(
            "Save Project As",
            ResManager.GetString( Resources.MenuItem_Text_SaveProjectAs ),
            ResManager.GetString( Resources.MenuItem_ToolTip_SaveProjectAs ),
            "SaveProjectAs", "project", typeof( SaveProjectAs ) ) );

        // Close is the last entry of the project pulldown.
        projectButton.AddPushButton( CreatePushButtonData(
            "Close Project",
            ResManager.GetString( Resources.MenuItem_Text_CloseProject ),
            ResManager.GetString( Resources.MenuItem_ToolTip_CloseProject ),
            "CloseProject", "project", typeof( CloseProject ) ) );

        // The split button shows the import used last; the first one is the general import.
        SplitButtonData importButtonData = CreateSplitButtonData(
            "Import",
            ResManager.GetString( Resources.MenuItem_Text_ImportPointCloud ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ImportPointCloud ),
            "ImportPointCloud" );

        // The cast to SplitButton holds because split data is added. Entries can only be attached
        // after this, to the returned button.
        SplitButton importButton = ribbonPanel.AddItem( importButtonData ) as SplitButton;

        importButton.AddPushButton( CreatePushButtonData(
            "Import Point Cloud",
            ResManager.GetString( Resources.MenuItem_Text_ImportPointCloud ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ImportPointCloud ),
            "ImportPointCloud", "import", typeof( ImportModelSpaceView ) ) );

        // The file imports without an icon of their own show the general import icon.
        importButton.AddPushButton( CreatePushButtonData(
            "Import Cyclone",
            ResManager.GetString( Resources.MenuItem_Text_ImportCyclone ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ImportCyclone ),
            "ImportPointCloud", "import", typeof( ImportCyclone ) ) );

        importButton.AddPushButton( CreatePushButtonData(
            "Import PTX",
            ResManager.GetString( Resources.MenuItem_Text_ImportPtx ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ImportPtx ),
            "ImportPointCloud", "import", typeof( ImportPtx ) ) );

        importButton.AddPushButton( CreatePushButtonData(
            "Import RCS",
            ResManager.GetString( Resources.MenuItem_Text_ImportRcs ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ImportRcs ),
            "ImportPointCloud", "import", typeof( ImportRcs ) ) );

        // From here on, each import passes its own fourth argument instead of "ImportPointCloud".
        importButton.AddPushButton( CreatePushButtonData(
            "Import BRIRIVO",
            ResManager.GetString( Resources.MenuItem_Text_ImportBririvo ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ImportBririvo ),
            "ImportBririvo", "import", typeof( ImportBRIRIVO ) ) );

        importButton.AddPushButton( CreatePushButtonData(
            "Import MultiStation",
            ResManager.GetString( Resources.MenuItem_Text_ImportNovaMS ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ImportNovaMS ),
            "ImportNovaMS", "import", typeof( ImportMultiStation ) ) );

        // Every entry in this split button uses "import" as its fifth argument.
        importButton.AddPushButton( CreatePushButtonData(
            "Import GeoCloud",
            ResManager.GetString( Resources.MenuItem_Text_ImportGeoCloud ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ImportGeoCloud ),
            "ImportGeoCloud", "import", typeof( ImportGeoCloud ) ) );

        importButton.AddPushButton( CreatePushButtonData(
            "Import R360",
            ResManager.GetString( Resources.MenuItem_Text_ImportR360 ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ImportR360 ),
            "ImportR360", "import", typeof( ImportR360 ) ) );

        importButton.AddPushButton( CreatePushButtonData(
            "Import Cyclone Enterprise",
            ResManager.GetString( Resources.MenuItem_Text_ImportCyEnt ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ImportCyEnt ),
            "ImportCyEnt", "import", typeof( ImportCycloneEnterprise ) ) );

        // The ReCap connection is placed in the import list and shares its "import" argument, so
        // it groups with the file imports.
        importButton.AddPushButton( CreatePushButtonData(
            "Connect ReCap",
            ResManager.GetString( Resources.MenuItem_Text_ConnectRecapPc ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ConnectRecapPc ),
            "ConnectRecapPc", "import", typeof( ImportRecap ) ) );

        // Both server buttons use "jetstream". They stay as data until AddStackedItems puts them
        // in one column, which becomes the rightmost item of the panel.
        PushButtonData connectToButtonData = CreatePushButtonData(
            "Connect To",
            ResManager.GetString( Resources.MenuItem_Text_ConnectTo ),
            ResManager.GetString( Resources.MenuItem_Tooltip_ConnectTo ),
            "ConnectTo", "jetstream", typeof( JetStreamExperienceCommand ) );

        // Sits below the connect button in the server column.
        PushButtonData changeJetServerButtonData = CreatePushButtonData(
            "Change JetStream Server",
            ResManager.GetString( Resources.MenuItem_Text_ChangeJetServer ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ChangeJetServer ),
            "ChangeJetServer", "jetstream", typeof( ChangeJetServer ) );

        // Server column: connect above change server.
        ribbonPanel.AddStackedItems( connectToButtonData, changeJetServerButtonData );
    }
}
