/*
 * Integer codes 1 through 8, one per tool choice; they run in sequence rather than as powers of
 * two, so they cannot be OR-combined.
 */
namespace SelviZa.CloudWorx;

public static class MULTILINETOOL
{
    public const int FENCE = 0x1;
    public const int FLOOR_PATTERN = 0x2;
    public const int PICK = 0x3;
    public const int PICK_POINTS = 0x4;
    public const int PICK_PLANES = 0x5;
    public const int PICK_PIPES = 0x6;
    public const int PICK_SURFACES = 0x7;
    public const int PICK_GEOMETRIES = 0x8;
}
