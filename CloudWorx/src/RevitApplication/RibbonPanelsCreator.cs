/*
 * Creates the CloudWorx ribbon tab and fills it with panels. The constructor wraps its arguments
 * in one shared input data object and builds the list of panel initializers. CreateRibbonPanels
 * then logs the paths, makes the tab and asks each initializer to add its panel.
 */
using System.Collections.Generic;
using Autodesk.Revit.UI;
using CloudWorx.RevitApplication.RibbonPanelInitializer;

namespace CloudWorx.RevitApplication;

internal class RibbonPanelsCreator
{
    private readonly IEnumerable<BaseRibbonPanelInitializer> _ribbonPanelInitializers;
    private readonly RibbonPanelInitializerInputData _inputData;

    public RibbonPanelsCreator( UIControlledApplication application, string addInPath, string helpPath, string buttonIconsFolder )
    {
        _inputData = new RibbonPanelInitializerInputData( application, addInPath, helpPath, buttonIconsFolder );

        // The initializers run in this list order, which is also the left-to-right order of the
        // panels on the tab.
        _ribbonPanelInitializers = new List<BaseRibbonPanelInitializer>
        {
            new ProjectManageRibbonPanel( _inputData ),
            new SpecializedCommandsRibbonPanel( _inputData ),
            new ClippingToolsRibbonPanel( _inputData ),
            new FittingsToolsRibbonPanel( _inputData ),
            new PointDataManagementRibbonPanel( _inputData ),
            new LineToolsRibbonPanel( _inputData ),
            new ToolsRibbonPanel( _inputData ),
            new CoeRibbonPanel( _inputData ),
            new TruSpaceRibbonPanel( _inputData ),
            new FamilyEditorRibbonPanel( _inputData ),
            new InfoRibbonPanel( _inputData )
        };
    }

    public void CreateRibbonPanels()
    {
        CrLog.WriteLine( "CloudWorx addin path is [{0}]", _inputData.AddInPath );
        CrLog.WriteLine( "Ribbon button folder is [{0}]", _inputData.ButtonIconsFolder );

        // The tab must exist before the loop, because every initializer creates its panel inside
        // the tab named TabName.
        _inputData.Application.CreateRibbonTab( _inputData.TabName );

        foreach( var ribbonPanelInitializer in _ribbonPanelInitializers )
        {
            ribbonPanelInitializer.CreateRibbonPanel();
        }
    }
}
