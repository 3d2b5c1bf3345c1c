/*
 * Names two opening kinds, Window (0) and Door (1), in the same order as
 * CYWINDOWFITPARAM.ToolType.
 */
namespace CloudWorx.Utils
{
    public enum ElemType
    {
        Window,
        Door
    }
}
