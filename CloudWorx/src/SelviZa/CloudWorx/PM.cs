/*
 * Bit masks for point data channels, each given two equal-valued names; OR them together, e.g.
 * XYZ_DATA | COLOR_DATA = 5.
 */
namespace SelviZa.CloudWorx;

public static class PM
{
    public const int XYZ_DATA = 1,            Point     = 1;
    public const int INTENSITY_DATA = 2,      Intensity = 2;
    public const int COLOR_DATA = 4,          Color     = 4;
    public const int NORMAL_DATA = 8,         Normal    = 8;
    public const int CLASSIFICATION = 16,     Classification = 16;
    public const int SETUPIDX = 32,           SetupIdx  = 32;

    /// <summary>
    /// User types begin at 256, leaving bits 64 and 128 unused.
    /// </summary>
    public const int UserType1 = 256;
    public const int UserType2 = 512;
    public const int UserType3 = 1024;
    public const int UserType4 = 2048;
}
