/*
 * Declares fixed-layout value types that mirror native records for assets, databases, views,
 * models, setups, targets, trajectories and color-map settings, so they can be marshaled across
 * interop. Every struct here uses sequential layout packed to 4 bytes. Text travels as inline
 * 16-bit arrays whose length is set by SizeConst rather than as string references, so each managed
 * array needs exactly that many elements when the struct is marshaled.
 */
using System;
using System.Runtime.InteropServices;

namespace SelviZa.CloudWorx
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CYASSET
    {
        /// <summary>
        /// Holds 40 16-bit units inline, the size named in the comment below; type uses the same
        /// size.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
        //DM_SIZE_CLOUDWORX_DB_ID
        public ushort[] name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
        //DM_SIZE_CLOUDWORX_DB_ID
        public ushort[] type;
        /// <summary>
        /// Holds 256 units inline after name and type, so the struct carries 40 + 40 + 256 = 336
        /// units, which is 672 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
        //MAX_PATH
        public ushort[] filename;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CYCLASSIFICATIONMAP
    {
        public int classModel;
    }

    //! Holds information about a connected database.
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CYDBINFOREF
    {
        /// <summary>
        /// machine, dbLogicName and dbName hold 40, 160 and 280 units inline, in that order.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
        public ushort[] machine;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 160)]
        public ushort[] dbLogicName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 280)]
        public ushort[] dbName;
        /// <summary>
        /// Four ints take 16 bytes, the size of a GUID, stored as raw ints instead of System.Guid.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public int[] guid;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CYDISTANCEMAP
    {
        /// <summary>
        /// A start value and a float step plus a center point; CYELEVATIONMAP has the same shape
        /// but uses an origin and a direction.
        /// </summary>
        public float startDistance;
        public float delta;
        public PNT3D center;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CYELEVATIONMAP
    {
        public float startElevation;
        public float delta;
        public PNT3D origin;
        public PNT3D elevationDir;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CYGEOTAG
    {
        /// <summary>
        /// name holds 40 units inline between the position and the three 64-bit ids.
        /// </summary>
        public PNT3D position;
        //DM_SIZE_GEOTAG
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
        public ushort[] name;
        public Int64 assetId;
        public Int64 geotagId;
        public Int64 setupId;
    }

    /// <summary>
    /// Size = 8 fixes the struct at exactly its two 4-byte floats, with no padding.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4, Size = 8)]
    public struct CYINTENSITYRANGE
    {
        public float minValue;
        public float maxValue;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CYMODELINFO
    {
        public UInt64 id;           // the id of the model
        public UInt64 sourceId;     // the id in the source database
        public UInt64 sceneRepId;
        //DM_SIZE_CLOUDWORX_DB_ID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
        public ushort[] name;
        public Double scale;
        public SCyRgdBdyTxf txf; // the orientation
        public PNT3D sceneRepOffset;
        public uint numRef;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CYMODELNODEINFO
    {

        public UInt64 id;           // the id of the model
        public UInt64 modelId;       // the model that this belongs to
        //DM_SIZE_CLOUDWORX_DB_ID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
        public ushort[] name;
        public SCyRgdBdyTxf txf; // the orientation
        public uint numChild;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CYMSVIEWREF
    {
        /// <summary>
        /// connectionStr is the largest buffer at 320 units; the machine, dbLogicName, dbName and
        /// guid fields that follow repeat the sizes used in CYDBINFOREF.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 320)]
        public ushort[] connectionStr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
        public ushort[] machine;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 160)]
        public ushort[] dbLogicName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 280)]
        public ushort[] dbName;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public int[] guid;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
        public ushort[] msviewName;
        /// <summary>
        /// 24 units of text are kept alongside the 64-bit creationTime, so the creation time
        /// travels both as text and as a number.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 24)]
        public ushort[] creationTimeStr;
        public UInt64 creationTime;
        public UInt64 numPoints;
        public int numSetups;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CYRANGECUBE
    {
        /// <summary>
        /// Exactly four PNT3D corners are laid out inline.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public PNT3D[] corners;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CYRECT
    {
        /// <summary>
        /// Four ints in the order left, top, right, bottom; that order is part of the layout.
        /// </summary>
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CYSETUPINFO
    {
        public SCyRgdBdyTxf pose;
        //DM_SIZE_CLOUDWORX_DB_ID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
        public ushort[] name;
        public UInt64 time;
        public int vertexIndex;
        public int setupIndex;
    };

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CYTARGETINFO
    {
        public int type;
        public PNT3D origin;
        public PNT3D normal;
        public double radius;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
        public ushort[] label; // DM_SIZE_CLOUDWORX_DB_ID
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CYTRAJECTORYINFO
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
        public ushort[] jobName;       // DM_SIZE_CLOUDWORX_DB_ID
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
        public ushort[] runName;       // DM_SIZE_CLOUDWORX_DB_ID
        public UInt64 startTime;
        public UInt64 stopTime;
        public Double timeScale;
        public int startSetupIndex;
        public double scaleFactor;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct CYTRAJECTORYVERTEX
    {
        /// <summary>
        /// Each vertex pairs a 64-bit time with a position, a QUA4D orientation, its setup index
        /// and a quality value.
        /// </summary>
        public UInt64 time;
        public PNT3D trans;
        public QUA4D orientation;
        public int setupIndex;
        public double quality;
    }
}
