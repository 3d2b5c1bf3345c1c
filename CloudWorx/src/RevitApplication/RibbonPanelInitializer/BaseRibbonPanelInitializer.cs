/*
 * Builds Revit ribbon button descriptions for the panel classes that derive from it. Each derived
 * class implements CreateRibbonPanel and calls the protected Create*Data helpers. When an image
 * name is given, each helper looks up a 16-pixel and a 32-pixel PNG under the shared icons folder.
 * Push buttons also bind to a command type in the add-in assembly and may get a help topic from
 * the compiled help file. When the command type implements the availability interface, it also
 * serves as its own availability check.
 */
using Autodesk.Revit.UI;
using System;
using System.IO;
using CloudWorx.UI;
using System.Windows.Media.Imaging;
using CloudWorx.Properties;
using CloudWorx.Tools.TruSpace;

namespace CloudWorx.RevitApplication.RibbonPanelInitializer;

internal abstract class BaseRibbonPanelInitializer
{
    /// <summary>
    /// Medium selects the icons16 folder and Large selects the icons32 folder.
    /// </summary>
    private enum ImageSize { Medium, Large }
    
    /// <summary>
    /// Shared settings passed in by the panel creator; one instance serves every panel.
    /// </summary>
    protected readonly RibbonPanelInitializerInputData _inputData;

    public abstract void CreateRibbonPanel();

    protected BaseRibbonPanelInitializer( RibbonPanelInitializerInputData inputData )
    {
        _inputData = inputData;
    }

    protected PulldownButtonData CreatePulldownButtonData( string name, string text, string toolTip, string imageName = null )
    {
        PulldownButtonData pulldownButtonData = new PulldownButtonData( name, text );
        pulldownButtonData.ToolTip = toolTip;

        // A null or empty imageName leaves the button without images.
        if( imageName != null && imageName.Length > 0 )
        {
            SetImages( pulldownButtonData, imageName );
        }

        return pulldownButtonData;
    }

    protected SplitButtonData CreateSplitButtonData( string name, string text, string toolTip, string imageName = null )
    {
        SplitButtonData splitButtonData = new SplitButtonData( name, text );
        splitButtonData.ToolTip = toolTip;

        if( imageName != null && imageName.Length > 0 )
        {
            SetImages( splitButtonData, imageName );
        }

        return splitButtonData;
    }

    /// <summary>
    /// image and help are read through Length with no null check, so pass an empty string to skip
    /// either one.
    /// </summary>
    protected PushButtonData CreatePushButtonData( string name, string text, string tip, string image, string help, Type classType )
    {
        PushButtonData pushButtonData = 
            new PushButtonData(
                name: name,
                text: text,
                assemblyName: _inputData.AddInPath,
                className: classType.FullName );

        pushButtonData.ToolTip = tip;

        if( image.Length > 0 )
        {
            SetImages( pushButtonData, image );
        }

        // Help is attached only when both the topic and the help file path are non-empty; for
        // example, help "coe" becomes the topic htm/coe.htm.
        if( help.Length > 0 && _inputData.HelpPath.Length > 0 )
        {
            ContextualHelp contextualHelp = 
                new ContextualHelp( 
                    helpLocation: ContextualHelpType.ChmFile, 
                    helpPath: _inputData.HelpPath );

            contextualHelp.HelpTopicUrl = "htm/" + help + ".htm";

            pushButtonData.SetContextualHelp( contextualHelp );
        }

        // The interface is matched by name, so a command type that implements it is also
        // registered as its own availability class.
        if( IsAvailabilityInterfacePresent( classType ) )
        {
            pushButtonData.AvailabilityClassName =  classType.FullName;
        }
        
        return pushButtonData;
    }

    private bool IsAvailabilityInterfacePresent( Type command )
    {
        return command.GetInterface( "IExternalCommandAvailability" ) != null;
    }

    /// <summary>
    /// A missing file leaves that image slot as it was rather than clearing it.
    /// </summary>
    private void SetImages( ButtonData button, string bitmapFile )
    {
        BitmapImage image = CreateImage( bitmapFile, ImageSize.Medium );
        if( image != null )
        {
            button.Image = image;
        }

        image = CreateImage( bitmapFile, ImageSize.Large );
        if( image != null )
        {
            button.LargeImage = image;
        }
    }

    private BitmapImage CreateImage( string bitmapFile, ImageSize imageSize )
    {
        // For bitmapFile "CoeImport" at Medium size, the path becomes
        // ButtonIconsFolder\icons16\CoeImport.png.
        string resolution = imageSize == ImageSize.Medium ? "icons16\\" : "icons32\\";
                
        string iconPath = resolution + bitmapFile + ".png";

        // Get the image and fill the source
        var imagePath = Path.Combine( _inputData.ButtonIconsFolder, iconPath );
        if( File.Exists( imagePath ) )
        {
            var image = new BitmapImage();

            image.BeginInit();
            image.UriSource = new Uri( imagePath, UriKind.Absolute );
            // OnLoad reads the whole file during EndInit, so the image does not depend on the file
            // afterwards.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.EndInit();

            return image;
        }

        return null;
    }
}
