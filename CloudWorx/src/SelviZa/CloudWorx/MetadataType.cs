/*
 * Sequential integer tags 0 to 8 naming a metadata value's type; compare them for equality, not as
 * bit masks.
 */
namespace SelviZa.CloudWorx;

public static class MetadataType
{
    public const int BOOL     = 0;
    public const int INT      = 1;
    public const int INT64    = 2;
    public const int DOUBLE   = 3;
    public const int STRING   = 4;
    public const int DOUBLE3D = 5;
    public const int QUAT4D   = 6;
    public const int METADATA = 7;
    public const int COMPLEX  = 8;
}
