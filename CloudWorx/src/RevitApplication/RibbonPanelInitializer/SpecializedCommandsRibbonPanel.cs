/*
 * Adds a localized Set Level By panel holding one two-button stack. One button sets a level chosen
 * by the user and the other sets a level at a point.
 */
using Autodesk.Revit.UI;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.Services;

namespace CloudWorx.RevitApplication.RibbonPanelInitializer;

internal class SpecializedCommandsRibbonPanel : BaseRibbonPanelInitializer
{
    public SpecializedCommandsRibbonPanel( RibbonPanelInitializerInputData inputData ) : base(inputData )
    {
    }

    public override void CreateRibbonPanel()
    {
        RibbonPanel ribbonPanel = _inputData.Application.CreateRibbonPanel( _inputData.TabName, ResManager.GetString( Resources.SetLevelBy ) );

        // Both buttons pass the help topic setlevelby, so they open the same page,
        // htm/setlevelby.htm; only their icons differ.
        PushButtonData setLeveByUserButtonData = CreatePushButtonData(
            "Set Level By User",
            ResManager.GetString( Resources.MenuItem_Text_SetLevelByUser ),
            ResManager.GetString( Resources.MenuItem_ToolTip_SetLevelByUser ),
            "SetLevelByUser", "setlevelby", typeof( SetLeveByUser ) );

        PushButtonData setLevelAtPointButtonData = CreatePushButtonData(
            "Set Level At Point",
            ResManager.GetString( Resources.MenuItem_Text_SetLevelAtPoint ),
            ResManager.GetString( Resources.MenuItem_ToolTip_SetLevelAtPoint ),
            "SetLevelByPoint", "setlevelby", typeof( SetLevelAtPoint ) );

        // With two descriptions, AddStackedItems builds a stack two buttons high instead of three.
        ribbonPanel.AddStackedItems( setLeveByUserButtonData, setLevelAtPointButtonData );
    }
}
