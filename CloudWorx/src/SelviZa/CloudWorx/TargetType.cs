/*
 * Sequential integer codes 0 to 5 for target kinds, with UNKNOWN as the highest value, 5.
 */
namespace SelviZa.CloudWorx
{
    public static class TargetType
    {
        public const int BLACK_AND_WHITE = 0;
        public const int SPHERE = 1;
        public const int POINT_3D = 2;
        public const int BLUE_CIRCULAR = 3;
        public const int BLUE_SQUARE = 4;
        public const int UNKNOWN = 5;
    }
}
