using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SelviZa.CloudWorx
{
	/// <summary>
	///	Wrapper for API to clip displayed point cloud
	/// </summary>
	public class CwClipping
	{
		#region Group functions

		/// <summary>
		/// Get count of clipping groups.
		/// </summary>
		/// <returns>Number of clipping groups</returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GroupGetCount")]
		public static extern Int32 GroupGetCount();

		/// <summary>
		/// Get name and active state of clipping group
		/// </summary>
		/// <param name="i">In: Group index</param>
		/// <param name="name">[out param] group name</param>
		/// <param name="active">[out param] If true, flags it as active</param>
		/// <returns>0 on success</returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GroupGet", CharSet = CharSet.Unicode)]
        public static extern Int32 GroupGet([In] Int32 i,[Out] StringBuilder name,[Out] out Boolean active);

		/// <include file='docs/CwClipping.xml' path='CwClipping/Members[@name="GroupGet"]/*'/>
		public static Int32 GroupGet(Int32 i,out String name,out Boolean active) {
			// The group name is written into this 128-character buffer. The native side gets the
			// builder's capacity as the space it may fill.
			StringBuilder n = new StringBuilder(128);
			// This calls the StringBuilder import, not this overload, because the argument types
			// differ.
			Int32 ret = GroupGet(i,n,out active);
			// Copied regardless of ret. On failure the name may be empty or partial, so callers
			// should check the return code first.
			name = n.ToString();
			return ret;
		}

		/// <summary>
		///	Delete a clipping group
		/// </summary>
		/// <param name="i"> Group index</param>
		/// <returns>0 on success</returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GroupDelete")]
		public static extern Int32 GroupDelete(Int32 i);

		/// <summary>
		/// Create a clipping group
		/// </summary>
		/// <param name="name">Group name</param>
		/// <returns>0 on success</returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GroupCreate", CharSet = CharSet.Unicode)]
		public static extern Int32 GroupCreate( [In] String name );

		/// <summary>
		/// Set a clipping group to be an active one.
		/// </summary>
		/// <param name="i"> Group index</param>
		/// <returns>0 on success</returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GroupSetActive")]
		public static extern Int32 GroupSetActive( [In] Int32 i );

		/// <summary>
		/// Set a clipping group to be active only for read and slice operations.
		/// </summary>
		/// <param name="i"> Group index</param>
		/// <returns>0 on success</returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GroupSetActiveForRead")]
        public static extern Int32 GroupSetActiveForRead( [In] Int32 i );

		/// <summary>
		/// Renames a clipping group
		/// </summary>
		/// <param name="i">group index</param>
		/// <param name="name">new name</param>
		/// <returns>0 on success</returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GroupRename", CharSet = CharSet.Unicode)]
		public static extern Int32 GroupRename( [In] Int32 i, [In] String name );

		#endregion

		#region Clipping Methods

		/// <summary>
		/// Get count of clippings.
		/// </summary>
		/// <returns>Returns an integer representing the count of clippings.</returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GetCount")]
		public static extern Int32 GetCount();

		/// <summary>
		/// Retrieves information about the current clipping.
		/// </summary>
		/// <param name="i">Index of the clipping group.</param>
		/// <param name="ctype">Clipping method. 0 for slice, 1 for volume.</param>
		/// <param name="name">The name of the clipping group.</param>
		/// <param name="enable">Indicates whether the clipping is enabled (true) or disabled (false)</param>
		/// <param name="inverse">Indicates whether the clipping is inversed.</param>
		/// <param name="thickness">The slice thickness.</param>
		/// <returns>Returns 0 on success, or a non-zero error code on failure.</returns>

		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GetInfo", CharSet = CharSet.Unicode)]
		public static extern Int32 GetInfo(
			[In] Int32 i,
			//SCY_CLIP_METHOD
			[Out] out Int32 ctype,
			[Out] StringBuilder name,
			[Out] out Boolean enable,
			[Out] out Boolean inverse,
			[Out] out Double thickness
		);

		/// <summary>
		/// Retrieves information about the current clipping.
		/// </summary>
		/// <param name="i">Index of the clipping group.</param>
		/// <param name="ctype">Clipping method. 0 for slice, 1 for volume.</param>
		/// <param name="name">The name of the clipping group.</param>
		/// <param name="enable">Indicates whether the clipping is enabled (true) or disabled (false)</param>
		/// <param name="inverse">Indicates whether the clipping is inversed.</param>
		/// <param name="thickness">The slice thickness.</param>
		/// <returns>Returns 0 on success, or a non-zero error code on failure.</returns>
		/// <remarks>This method provides an alternative signature for the `GetInfo` function, accepting the `name` parameter as a string instead of a `StringBuilder`.</remarks>
		public static Int32 GetInfo( Int32 i, out Int32 ctype, out String name, out Boolean enable, out Boolean inverse, out Double thickness) {
            // Same 128-character name buffer as GroupGet. The clipping name must fit within it.
            StringBuilder n = new StringBuilder(128);
			// ctype carries the native clip method as an integer: 0 for slice, 1 for volume.
			Int32 ret = GetInfo( i, out ctype, n, out enable, out inverse, out thickness);
			// Read even if the call failed. Check ret before using name or the other out values.
			name = n.ToString();
			return ret;
		}

		/// <summary>
		/// Returns the filter of the specified clipping.
		/// </summary>
		/// <param name="i">Index of the clipping to retrieve the filter for.</param>
		/// <returns>The filter of the specified clipping.  <para>On failure, returns nullptr.</para></returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GetAt")]
		public static extern IntPtr GetAt( Int32 i );

		/// <summary>
		/// Deletes a clipping at the specified index.
		/// </summary>
		/// <param name="i">Index of the clipping to delete.</param>
		/// <returns>0 on success, non-zero error code on failure.</returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_DeleteAt")]
		public static extern Int32 DeleteAt( Int32 i );

		/// <summary>
		/// Clears all clippings from the current environment.
		/// </summary>
		/// <returns>0 on success, non-zero error code on failure.</returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_ClearAll")]
		public static extern Int32 ClearAll();

		/// <summary>
		/// Update clipping in the specified group.
		/// </summary>
		/// <param name="i">Index of the clipping to update.</param>
		/// <param name="filter">The updated clipping filter.</param>
		/// <returns>0 on success, non-zero error code on failure.</returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_UpdateAt")]
		public static extern Int32 UpdateAt( Int32 i, IntPtr filter );

		/// <summary>
		/// Moves the current slice forward/backward by the slice thickness.
		/// </summary>
		/// <param name="forward">If true, moves forward, otherwise moves backwards.</param>
		/// <returns>0 on success, non-zero error code on failure.</returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_SliceForward")]
		public static extern Int32 SliceForward( Boolean forward );

		/// <summary>
		/// Enables or disables the clipping state at the specified index.
		/// </summary>
		/// <param name="i">Index of the clipping to enable or disable.</param>
		/// <param name="enable">If true, enables the clipping; otherwise, disables it.</param>
		/// <returns>0 on success, non-zero error code on failure.</returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_EnableAt")]
		public static extern Int32 EnableAt( Int32 i, Boolean enable );

		/// <summary>
		/// Sets the inverse state of the clipping at the specified index.
		/// </summary>
		/// <param name="i">Index of the clipping to set the inverse state for.</param>
		/// <param name="inverse">If true, sets the clipping to be inversed; otherwise, sets it to normal.</param>
		/// <returns>0 on success, or an error code on failure.</returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_InverseAt")]
		public static extern Int32 InverseAt( Int32 i, Boolean inverse );

		/// <summary>
		/// Renames the clipping at the specified index.
		/// </summary>
		/// <param name="i">Index of the clipping to rename.</param>
		/// <param name="name">The new name for the clipping.</param>
		/// <returns>0 on success, <para>non-zero error code on failure.</para></returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_Rename", CharSet = CharSet.Unicode)]
		public static extern Int32 Rename( Int32 i, [In] String name );

		/// <summary>
		/// Updates the slice thickness for the clipping at the specified index.
		/// </summary>
		/// <param name="i">Index of the clipping to update.</param>
		/// <param name="newThick">New slice thickness.</param>
		/// <returns>0 on success, <para>non-zero error code on failure</para></returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_ChangeSliceThickness")]
        public static extern Int32 ChangeSliceThickness( Int32 i, Double newThick );

		#endregion

		#region Slice Methods

		/// <summary>
		/// Get slice plane (normal).
		/// </summary>
		/// <param name="refNormal">[in] To resolve sign - need a reference to a point (camera) on the positive side of the normal</param>
		/// <param name="pOrigin">[out]Returns slice origin  if refernece normal is not given  set to 0, 0, 0</param>
		/// <param name="pNormal">[out] Returns in global space and normalized</param>
		/// <param name="pThickness">[out] Returns slice thickness; caller should pass null if the data is not required</param>
		/// <returns>0 on success, non-zero error code on failure</returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GetSlicePlane")]
		[Obsolete("Obsolete please call the new method with first parameter nullable.")]
		public static extern
			Int32
		GetSlicePlane(
			ref PNT3D refNormal,
			[Out] out PNT3D pOrigin,
			[Out] out PNT3D pNormal,
			[Out] out Double pThickness
		);

		/// <summary>
		/// Same native entry point as the obsolete overload, but the reference point goes in as a
		/// raw pointer so that IntPtr.Zero can stand for "no reference". The nullable GetSlicePlane
		/// wrapper is the intended caller.
		/// </summary>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GetSlicePlane")]
		public static extern
			Int32
		GetSlicePlane_(
			IntPtr refNormal,
			[Out] out PNT3D pOrigin,
			[Out] out PNT3D pNormal,
			[Out] out Double pThickness
		);

		/// <summary>
		/// Reads slice plane from the API
		/// </summary>
		/// <param name="refNormal">[in] To resolve sign - need a reference to a point (camera) on the positive side of the normal, use null if it is not important?</param>
		/// <param name="pOrigin">[out]Returns slice origin  if refernece normal is not given  set to 0, 0, 0</param>
		/// <param name="pNormal">[out] Returns in global space and normalized</param>
		/// <param name="pThickness">[out] Returns slice thickness; caller should pass null if the data is not required</param>
		/// <returns>0 on success, non-zero error code on failure</returns>
		public static
			Int32
		GetSlicePlane(
			PNT3D? refNormal,
			[Out] out PNT3D pOrigin,
			[Out] out PNT3D pNormal,
			[Out] out Double pThickness
		) 
		{
			// A zero pointer tells the native side that no reference point was given. In that case
			// the origin comes back as 0, 0, 0 and the sign of the normal is not resolved.
			IntPtr normalPtr = System.IntPtr.Zero;
			if (refNormal.HasValue)
			{ 
				// Unmanaged memory is needed because a nullable struct cannot be passed by ref to
				// native code. It holds exactly one PNT3D.
				normalPtr = Marshal.AllocHGlobal(Marshal.SizeOf<PNT3D>(refNormal.Value));
				// fDeleteOld is false because the block is freshly allocated and holds no earlier
				// structure to release.
				Marshal.StructureToPtr(refNormal.Value, normalPtr, false);            
			}
			// The copy must stay alive for the whole native call, so it is freed only after the
			// call returns.
			Int32 ret = GetSlicePlane_(normalPtr,out pOrigin, out pNormal, out pThickness);
			// The free depends on the same HasValue test as the allocation, so the block is freed
			// exactly once and a zero pointer is never freed.
			if (refNormal.HasValue)
			{ 
				// If GetSlicePlane_ throws, this line is skipped and the block stays allocated.
				Marshal.FreeHGlobal(normalPtr);
			}
			// The out values are only meaningful when ret is 0.
			return ret;
        }

		#endregion

		#region Box methods

		/// <summary>
		/// Get bounding box (currently only for slice - not for whole environment).
		/// </summary>
		/// <param name="pBox">[out] Caller should allocate the structure</param>
		/// <returns>0 on success, non-zero error code on failure</returns>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwClipping_GetBoundingBox")]
		public static extern Int32 GetBoundingBox( [Out] out CYBBOX pBox );

		#endregion	


	}
}
