namespace Garrolor.Coe.API
{
    /// <summary>
    /// Represents a geometric object to be submitted to the COE as an individual geometry for a CIR
    /// </summary>
    public class GeometricObj
    {
        /// <summary>
        /// Geometry type name that pairs with the parameters below.
        /// </summary>
        public string _Type;

        public object[] _Parameters;
        
        public GeometricObj(string geomType, params object[] args)
        {
            _Type = geomType;
            _Parameters = new object[args.Length];
            // The arguments are copied into a new array, so later changes to the caller's array do
            // not show here.
            System.Array.Copy(args, _Parameters, args.Length);
        }

        public override string ToString()
        {
            // Shows the type and only the parameter count, for example Geom(Line)[2].
            return string.Format("Geom({0})[{1}]", _Type, _Parameters.Length);
        }
    }
    
    /// <summary>
    /// Represents a geometric object to be submitted to the COE as cappable when combined with other connected CappableSurface
    /// </summary>
    public class CappableSurface : GeometricObj
    {
        public CappableSurface(string geomType, params object[] args) : base(geomType, args)
        {
        }
    }
}
