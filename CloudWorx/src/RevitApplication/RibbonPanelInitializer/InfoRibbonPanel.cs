/*
 * Adds the localized Info panel as the last panel on the CloudWorx tab. It has one standalone
 * point cloud information button, followed by a stack of help, about and defect report buttons.
 */
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UI;
using  CloudWorx.Services;

namespace CloudWorx.RevitApplication.RibbonPanelInitializer;

internal class InfoRibbonPanel : BaseRibbonPanelInitializer
{
    public InfoRibbonPanel( RibbonPanelInitializerInputData inputData ) : base( inputData )
    {
    }

    public override void CreateRibbonPanel()
    {
        RibbonPanel ribbonPanel = _inputData.Application.CreateRibbonPanel( _inputData.TabName, ResManager.GetString( Resources.Info ) );

        PushButtonData pointCloudInfoButtonData = CreatePushButtonData(
            "Point Cloud Info",
            ResManager.GetString( Resources.MenuItem_Text_PointCloudInfo ),
            ResManager.GetString( Resources.MenuItem_ToolTip_PointCloudInfo ),
            "PointCloudInfo", "pointinfo", typeof( PointCloudinfo ) );

        // Added alone, this button occupies its own column, while the next three share one column
        // through AddStackedItems.
        ribbonPanel.AddItem( pointCloudInfoButtonData );
        
        // The Help button's topic is _Introduction, so its contextual help opens
        // htm/_Introduction.htm in the help file.
        PushButtonData helpButtonData = CreatePushButtonData(
            "Help",
            ResManager.GetString( Resources.MenuItem_Text_Help ),
            ResManager.GetString( Resources.MenuItem_ToolTip_Help ),
            "Help", "_Introduction", typeof( HelpCloudWorx ) );

        PushButtonData aboutCloudWorxButtonData = CreatePushButtonData(
            "About CloudWorx",
            ResManager.GetString( Resources.MenuItem_Text_AboutCloudWorx ),
            ResManager.GetString( Resources.MenuItem_ToolTip_AboutCloudWorx ),
            "AboutUs", "about", typeof( AboutCloudWorx ) );

        // Defect Report uses the same string, DefectReport, as its internal name, icon name and
        // help topic.
        PushButtonData defectReportButtonData = CreatePushButtonData(
            "Defect Report",
            ResManager.GetString( Resources.MenuItem_Text_DefectReport ),
            ResManager.GetString( Resources.MenuItem_ToolTip_DefectReport ),
            "DefectReport", "DefectReport", typeof( DefectReport ) );

        ribbonPanel.AddStackedItems( helpButtonData, aboutCloudWorxButtonData, defectReportButtonData );        
    }
}
