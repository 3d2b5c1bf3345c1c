/*
 * Adds a panel titled with the localized COE string to the CloudWorx tab. It holds two separate
 * push buttons, one for the import command and one for the export command.
 */
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UI;

namespace CloudWorx.RevitApplication.RibbonPanelInitializer;

internal class CoeRibbonPanel : BaseRibbonPanelInitializer
{
    public CoeRibbonPanel(RibbonPanelInitializerInputData inputData) : base(inputData)
    {
    }

    public override void CreateRibbonPanel()
    {
        RibbonPanel ribbonPanel = _inputData.Application.CreateRibbonPanel( _inputData.TabName, ResManager.GetString( Resources.COE ) );

        // Both buttons use the help topic htm/coe.htm. Their icons come from icons16\CoeImport.png
        // and icons32\CoeImport.png, and from the matching CoeExport files.
        ribbonPanel.AddItem( CreatePushButtonData(
            "COE Import",
            ResManager.GetString( Resources.MenuItem_Text_COEImport ),
            ResManager.GetString( Resources.MenuItem_ToolTip_COEImport ), 
            "CoeImport", "coe", typeof( ImportCoeCommand ) ) );

        ribbonPanel.AddItem( CreatePushButtonData(
            "COE Export",
            ResManager.GetString( Resources.MenuItem_Text_COEExport),
            ResManager.GetString( Resources.MenuItem_ToolTip_COEExport ),
            "CoeExport", "coe", typeof( ExportCoeCommand ) ) );
    }
}
