/*
 * Immutable bundle of the Revit application, add-in assembly path, help file path and icons folder
 * that every panel initializer reads.
 */
using Autodesk.Revit.UI;

namespace CloudWorx.RevitApplication.RibbonPanelInitializer;

internal class RibbonPanelInitializerInputData
{
    public RibbonPanelInitializerInputData( UIControlledApplication application, string addInPath, string helpPath, string buttonIconsFolder )
    {
        Application = application;
        AddInPath = addInPath;
        HelpPath = helpPath;
        ButtonIconsFolder = buttonIconsFolder;
    }

    /// <summary>
    /// The tab name is fixed, so every panel lands on the same CloudWorx tab.
    /// </summary>
    public string TabName => "CloudWorx";
    
    public UIControlledApplication Application { get; }

    public string AddInPath { get; }

    public string HelpPath { get; }

    public string ButtonIconsFolder { get; }
}
