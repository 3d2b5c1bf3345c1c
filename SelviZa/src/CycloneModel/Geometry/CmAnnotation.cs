/*
 * Holds one named value tagged with an AnnotationType. Each constructor sets the name, the tag and
 * only the field matching it, leaving the others at their defaults of empty string or zero.
 */
namespace SelviZa.CycloneModel.Geometry
{
    public class CmAnnotation
    {
        public AnnotationType _Type;

        public string _Name = "";

        public int _iValue = 0;

        public double _dValue = 0.0;

        public string _sValue = "";

        public CmAnnotation()
        {
            _Type = AnnotationType.Int32;
        }

        /// <summary>
        /// Copies all fields, including those the tag does not select.
        /// </summary>
        public CmAnnotation(CmAnnotation other)
        {
            _Name = other._Name;
            _Type = other._Type;
            _iValue = other._iValue;
            _dValue = other._dValue;
            _sValue = other._sValue;
        }

        public CmAnnotation(string name, int value)
        {
            _Name = name;
            _Type = AnnotationType.Int32;
            _iValue = value;
        }

        /// <summary>
        /// Single values are widened into _dValue; only _Type distinguishes them from doubles.
        /// </summary>
        public CmAnnotation(string name, float value)
        {
            _Name = name;
            _Type = AnnotationType.Single;
            _dValue = value;
        }

        public CmAnnotation(string name, double value)
        {
            _Name = name;
            _Type = AnnotationType.Double;
            _dValue = value;
        }

        public CmAnnotation(string name, string value)
        {
            _Name = name;
            _Type = AnnotationType.Text;
            _sValue = value;
        }
    }
}
