/*
 * Adds a localized Family panel to the CloudWorx tab with two individual push buttons. Export
 * Points runs PublishPointsAsDxf and Import Points runs ImportDXFToFamily.
 */
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UI;

namespace CloudWorx.RevitApplication.RibbonPanelInitializer;

internal class FamilyEditorRibbonPanel : BaseRibbonPanelInitializer
{
    public FamilyEditorRibbonPanel(RibbonPanelInitializerInputData inputData) : base(inputData)
    {
    }

    public override void CreateRibbonPanel()
    {
        RibbonPanel ribbonPanel = _inputData.Application.CreateRibbonPanel( _inputData.TabName, ResManager.GetString( Resources.Family ) );

        // The icon names ExportDXF and ImportDXF differ from the button names. The help topics
        // resolve to htm/Export_Points.htm and htm/Import_Points.htm.
        ribbonPanel.AddItem( CreatePushButtonData(
            "Export Points",
            ResManager.GetString( Resources.MenuItem_Text_ExportPoints ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ExportPoints ), 
            "ExportDXF", "Export_Points", typeof( PublishPointsAsDxf ) ) );

        ribbonPanel.AddItem( CreatePushButtonData(
            "Import Points",
            ResManager.GetString( Resources.MenuItem_Text_ImportPoints ),
            ResManager.GetString( Resources.MenuItem_ToolTip_ImportPoints ), 
            "ImportDXF", "Import_Points", typeof( ImportDXFToFamily ) ) );
    }
}
