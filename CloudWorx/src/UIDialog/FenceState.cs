/*
 * Enumerates the ways of picking and the commands for polyline sketching.
 */
namespace CloudWorx.UIDialog
{
    public enum PickType
    {
        Fence,
        Point,
        TwoPoints
    }

    public enum PlineCommand
    {
        /// <summary>
        /// None is -1, so Cancel takes 0 and the remaining commands count up from 1.
        /// </summary>
        None = -1,
        Cancel = 0,
        Input,
        SketchOnce,
        Undo,
        CloseCurve,
        EndCurve,
        SegmentTypeChange,
    }
}
