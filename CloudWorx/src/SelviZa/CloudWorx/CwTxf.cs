using System;
using System.Runtime.InteropServices;

namespace SelviZa.CloudWorx
{
	/// <summary>
	/// C# wrapper for ScyRgdBdyTxf functions.
	/// </summary>
	public class CwTxf
	{
		#region SCyRgdBdyTxf

		/// <summary>
		/// Multiply two transforms. The end result is: A=A*B.
		/// </summary>
		/// <param name="A">in/out Transform A.</param>
		/// <param name="B">in Transform B.</param>
		/// <returns>Result code</returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "SCyRgdBdyTxf_Multiply")]
		public static extern
			Int32
		Multiply(
			ref SCyRgdBdyTxf A,
			ref SCyRgdBdyTxf B
		);

		/// <summary>
		/// [in, out] Invert the transform
		/// </summary>
		/// <param name="A"></param>
		/// <returns></returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "SCyRgdBdyTxf_Invert")]
		public static extern
			Int32
		Invert(
			ref SCyRgdBdyTxf A
		);

		/// <summary>
		///  [in]  Apply the transformation to the array the 3d vertices.<br/>
		///	 [out] Transform the array of vertox.
		/// </summary>
		/// <param name="A">[in] Applies the given transformation</param>
		/// <param name="pnts">[in, out] pointer to an array of vertices to xform</param>
		/// <param name="nv">[in] number of vertices in array</param>
		/// <returns>NOERROR on sucess</returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "SCyRgdBdyTxf_Transform")]
		public static extern
			Int32
		Transform(
			ref SCyRgdBdyTxf A,
			[In, Out] SCyVec3Dbl[] pnts,
			Int32 nv
		);

		/// <summary>
		///  [in]  Rotate the array of 3D vertices using the txf completely ignoring the X and Y offset component of the Transform.<br/>
		///	 [out] Transform the array of vertox.
		/// </summary>


		/// <param name="A">[in] Rotate with the txf base </param>
		/// <param name="pnts">[in, out] pointer to an array of vertices to rotate</param>
		/// <param name="nv">[in] number of vertices in array</param>
		/// <returns>NOERROR on sucess</returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "SCyRgdBdyTxf_Rotate")]
		public static extern
			Int32
		Rotate(
			ref SCyRgdBdyTxf A,
			[In, Out] SCyVec3Dbl[] pnts,
			Int32 nv
		);
		#endregion

	}
}
