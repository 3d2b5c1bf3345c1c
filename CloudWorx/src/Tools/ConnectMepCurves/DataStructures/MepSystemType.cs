/*
 * Lists the three MEP curve kinds: duct, pipe and conduit.
 */
namespace CloudWorx.Tools.ConnectMepCurves.DataStructures
{
    internal enum MepSystemType
    {
        Duct,
        Pipe,
        Conduit
    }
}
