namespace SelviZa.CycloneModel.Geometry.Exchange
{
    using System.Reflection;
    using SelviZa.LinearAlgebra;

    /// <summary>
    /// In-memory Csv structure for named ucs.
    /// </summary>
    [Obfuscation(
        Exclude = true,
        ApplyToMembers = true)
    ]
    public class CoeNamedUcs
    {
        public string Name;
        public string Alias;
        public bool IsCurrent;
        /// <summary>
        /// Starts as a default-constructed quaternion rather than null, so a record that never sets
        /// a rotation still carries a usable value.
        /// </summary>
        public Quaternion Rotation = new Quaternion();
        /// <summary>
        /// Defaults to the zero vector, so an unset translation places the origin unchanged.
        /// </summary>
        public Vector3D Translation = Vector3D.ZeroVector;
        /// <summary>
        /// Constructor.
        /// </summary>
        public CoeNamedUcs() { }
    }  // class
}
