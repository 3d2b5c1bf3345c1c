using System;
using SelviZa.CloudWorx;

namespace CloudWorx
{
	static partial class ClashUtils
	{
		/// <summary>
		/// Stores a pointer in a double slot as its raw bits, the way DoubleArrayFromBuffer reads
		/// one back.
		/// </summary>
		public unsafe static void SetPointer(ref DCB_Data cbData, int index, IntPtr pointer)
		{
			fixed (double* pDlist = &cbData.dlist[index])
			{
				*(IntPtr*)pDlist = pointer;
			}
		}
	}
}
