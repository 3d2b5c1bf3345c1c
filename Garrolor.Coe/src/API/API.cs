namespace Garrolor.Coe.API
{
    /// <summary>
    /// Holder of the library's shared statics, imported with using static by the models.
    /// </summary>
    public static class API
    {
    }
}
