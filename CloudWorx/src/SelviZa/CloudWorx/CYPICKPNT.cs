using System.Runtime.InteropServices;

namespace SelviZa.CloudWorx
{
    /// <summary>
    /// Result of a pick. A class, because the engine fills it when passed [In, Out] by value.
    /// color is packed r | g &lt;&lt; 8 | b &lt;&lt; 16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class CYPICKPNT
    {
        public int hasPick;
        public PNT3D point;
        public int hasIntensity;
        public double intensity;
        public int hasColor;
        public int color;
    }

    /// <summary>
    /// Camera of one view handed to the engine. A class, passed [In, Out] by value.
    /// fieldOfView is in radians (perspective views); orthoHeight is the model-units height of
    /// the view (orthographic views).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class CYUPDATEVIEW
    {
        public int view;
        public int width;
        public int height;
        public int isPerspective;
        public PNT3D eye;
        public PNT3D viewDir;
        public PNT3D upDir;
        public double fieldOfView;
        public double orthoHeight;
    }

    /// <summary>
    /// Projection of a view as a row-major 4x4 matrix. A class, passed [In, Out] by value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class CYPROJECTION
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public double[] matrix = new double[16];
    }

    /// <summary>
    /// Colour map settings: mode and scheme (Enums.cs ColormapMode/ColormapScheme), value range
    /// and single colour (0x00BBGGRR).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CYCOLORMAP
    {
        public int mode;
        public int scheme;
        public double minValue;
        public double maxValue;
        public int singleColor;
        public int reserved;
    }

    /// <summary>
    /// Camera of a scanner setup: position, orientation and field of view (radians).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CYSETUPCAMERAINFO
    {
        public PNT3D position;
        public QUA4D orientation;
        public double fieldOfView;
    }
}
