namespace Garrolor.Coe.Models
{
    /// <summary>
    /// Represents the 5 possible steel shapes
    /// </summary>
    public enum SteelShapeTypes
    {
        /// <summary>
        /// The declaration order sets the underlying values, starting at 0; reordering changes any
        /// stored value.
        /// </summary>
        WideFlange,
        Tee,
        Channel,
        RectangularTube,
        Angle,
    }
}
