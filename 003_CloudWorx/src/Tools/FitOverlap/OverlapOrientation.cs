namespace CloudWorx.Tools.FitOverlap
{
    /// <summary>
    /// Implicit values: Top is 0 and Bottom is 1.
    /// </summary>
    public enum OverlapOrientation
    {
        Top,
        Bottom
    }
}
