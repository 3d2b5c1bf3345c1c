namespace Garrolor.Coe.Tools.Models
{
    /// <summary>
    /// The piping fittings that have a COE_ family (Const.*_FAMILY).
    /// </summary>
    public enum PipeTypeModel
    {
        Elbow,
        Flange,
        Tee,
        Reducer,
        ReducingElbow,
        Valve,
    }
}
