/*
 * Shared tolerance constants used by the equality tests. The squared and trigonometric values are
 * derived from the base ones, so they must change together.
 */
namespace SelviZa.LinearAlgebra
{
    public static class Tolerances
	{
        private const double _Length = 0.00001;
		/// <summary>
		/// The square of _Length (1e-5 squared).
		/// </summary>
		private const double _LengthSquared = 1.0000000000000002e-10;

		private const double _Epsilon = 0.00000001;

		private const float _EpsilonFloat = 0.000001f;

		private const double _Angle = 0.0000001;
		/// <summary>
		/// Approximately sin²(_Angle) and cos(_Angle) for _Angle = 1e-7, that is 1e-14 and 1 -
		/// 5e-15.
		/// </summary>
		private const double _SinSquaredAngle = 9.999999999999965e-15;
		private const double _CosAngle = 0.999999999999995;

        public static double Length
        {
            get
            {
                return _Length;
            }
        }
        public static double LengthSquared
        {
            get
            {
                return _LengthSquared;
            }
        }

        public static double Epsilon
        {
            get
            {
                return _Epsilon;
            }
        }

        public static float EpsilonFloat
        {
            get
            {
                return _EpsilonFloat;
            }
        }

        public static double Angle
        {
            get
            {
                return _Angle;
            }
        }
        
        public static double SinSquaredAngle
        {
            get
            {
                return _SinSquaredAngle;
            }
        }

        public static double CosAngle
        {
            get
            {
                return _CosAngle;
            }
		}
	}
}
