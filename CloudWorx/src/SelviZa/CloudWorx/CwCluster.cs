/*
 * Splits point sets into clusters and builds bounding volumes through native exports. FromPoints
 * returns an opaque cluster handle, and MoveNext is then called on it repeatedly. Each successful
 * call copies one cluster's points out of native memory, frees that memory and fills a four-point
 * range box.
 */
using System;
using System.Runtime.InteropServices;

namespace SelviZa.CloudWorx
{
	/// <summary>
	/// Point cloud segmentation functions
	/// </summary>
	public class CwCluster
	{
		[DllImport("CwControls.2022.dll", EntryPoint = "CwCluster_FromPoints")]
		public static extern
			IntPtr
		FromPoints(
			[In] PNT3D[] pPoints,
			Int32 nPoint,
			Double minDist,
			Double minSpacing
		);

		[DllImport("CwControls.2022.dll", EntryPoint = "CwCluster_MoveNext")]
		public static extern
			Int32
		MoveNext_(
			IntPtr cluster,
			[Out] out IntPtr pPoints,
			[Out] out Int32 nPoint,
			[In, Out] PNT3D[] rangeBox
		);

		public static unsafe
			Int32
		MoveNext(
			IntPtr cluster,
			[Out] out PNT3D[] points,
			[Out] out Int32 nPoint,
			[Out] out PNT3D[] rangeBox
		) {
			// Allocated before the call because the native side writes the four box corners into
			// this array in place.
			rangeBox = new PNT3D[ 4 ];
			
			IntPtr pts;
			int ret = MoveNext_( cluster, out pts, out nPoint, rangeBox );

			if (ret == 0)
			{

				// nPoint from the native call sizes the managed copy, and each PNT3D is copied one
				// element at a time from the raw pointer.
				points = new PNT3D[ nPoint ];
				PNT3D* pc = ( PNT3D* )pts.ToPointer();
				for ( int i = 0; i < nPoint; ++i )
				{

					points[ i ] = pc[ i ];

				}
                // The native buffer is released only after the copy, and only on success; on
                // failure an empty array is returned instead.
                CwUtil.FreeMem(ref pts);
			} else
				points = new PNT3D[0];
			return ret;
		}

		[DllImport("CwControls.2022.dll", EntryPoint = "CwCluster_MinimizeVolume")]
		public static extern
			Int32
		MinimizeVolume(
			[In] PNT3D[] pPoints,
			Int32 nPoint,
			[Out] PNT3D[] rangeBox
		);

		[DllImport("CwControls.2022.dll", EntryPoint = "CwCluster_BuildOctreeVolumesAll")]
		public static extern
			Int32
		BuildOctreeVolumesAll(
			Double minCellSize,
			[Out] CYBBOX[] pcubes,
			ref Int32 maxCube
		);

		[DllImport("CwControls.2022.dll", EntryPoint = "CwCluster_BuildOctreeVolumes")]
		public static extern
			Int32
		BuildOctreeVolumes(
			[In] PNT3D[] pPoints,
			Int32 nPoint,
			Double minCellSize,
			[Out] CYBBOX[] pcubes,
			ref Int32 maxCube
		);
	}
}
