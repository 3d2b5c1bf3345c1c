namespace Garrolor.Coe.Tools
{
    /// <summary>
    /// Import options of the import window.
    /// </summary>
    public class UiImportCoeModel
    {
    }
}
