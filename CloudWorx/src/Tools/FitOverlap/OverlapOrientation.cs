namespace CloudWorx.Tools.FitOverlap
{
    /// <summary>
    /// Implicit values: AlongTops is 0 and AlongBottoms is 1.
    /// </summary>
    public enum OverlapOrientation
    {
        AlongTops,
        AlongBottoms
    }
}
