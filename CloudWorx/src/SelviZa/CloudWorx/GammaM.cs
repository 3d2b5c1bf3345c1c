using System.Runtime.InteropServices;

namespace SelviZa.CloudWorx
{
    public static class DProjectType
    {
        public const int None = 0;
        public const int JSE = 1; //Truespace Jet Stream Engine (TRP/MSP file)
        public const int BRIRIVO = 2; //Client Server Point Cloud Project (TRP/CP3 file)
        public const int R360 = 3;  //Import of Truespace Recorder data folder (*.TSR folder)
        public const int CyENT = 4; //Client Server Point Cloud Project (TRP/MSV file)
        public const int Cyclone = 5; //Local import of Cyclone Registered or WLR files (*.CWX)
        public const int External = 6;
    };

    /// <summary>
    /// Values are implicit, GRAY 0 through BGRE 6, so reordering changes the stored numbers.
    /// </summary>
    public enum ImagePixelType
    {
        GRAY,
        RGB,
        RGBA,
        BGR,
        BGRA,
        RGBE,
        BGRE
    };

    /// <summary>
    /// Sequential with 4-byte packing. m_roi is laid out inline as exactly 4 ints, so the managed
    /// array must have that length when the struct is marshalled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct M3DLUTCAMERA
    {
        public double m_scale;
        public double m_radius;
        public PNT3D m_sphereOrigin;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public int[] m_roi;
        public QUA4D m_orientation;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct M3DPINHOLE
    {
        public double m_xPrincipalPoint;
        public double m_yPrincipalPoint;
        public double m_xFocal;
        public double m_yFocal;
        /// <summary>
        /// Inlined as exactly 8 doubles (64 bytes). Allocate the array with 8 elements before
        /// marshalling.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public double[] m_distortions;
        public PNT3D m_position;
        public QUA4D m_orientation;
    };


    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct M3DDUALFISHEYE
    {
        public double m_nStartLimit;
        public double m_nEndLimit;
        public double m_nRadius;
        public PNT3D m_ptCamPosition_1;
        public PNT3D m_ptCamPosition_2;
        public QUA4D m_orientation;
    };
}
