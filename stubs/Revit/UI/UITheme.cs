// Stand-in of the host's API (Autodesk.Revit.UI): the host's colour theme. The stand-in host
// has no window to theme, so the theme is the host's default, Light.
namespace Autodesk.Revit.UI
{
    public enum UITheme
    {
        Light = 0,
        Dark = 1
    }

    public static class UIThemeManager
    {
        public static UITheme CurrentTheme { get; internal set; } = UITheme.Light;
    }
}
