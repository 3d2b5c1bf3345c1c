namespace Garrolor.Coe.Tools.Models
{
    /// <summary>
    /// One model element listed for the export.
    /// </summary>
    public class ExportCoeModel
    {
    }
}
