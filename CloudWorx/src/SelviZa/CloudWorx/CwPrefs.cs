/*
 * Reads and writes named preference values of several types through native exports, with one
 * getter and one setter for each type. Preference names travel as ANSI strings because of
 * CharSet.Ansi. The string value in SetValueAsString is forced to UTF-16 by LPWStr, and
 * GetValueAsString reads UTF-16 back through a raw pointer. The Double getter and setter pass
 * their unConvert flag straight through. The setters and the point and vector getters return an
 * Int32 code, while the bool, integer and Double getters return the value itself rather than a
 * status code.
 */
using System;
using System.Runtime.InteropServices;

namespace SelviZa.CloudWorx
{
	/// <summary>
	/// wrapper for CwPrefs functions
	/// </summary>
	public class CwPrefs
	{
		#region Get

		/// <include file='docs/CwPrefs.xml' path='CwPrefs/Members[@name="GetValueAsBool"]/*'/>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_GetValueAsBool", CharSet = CharSet.Ansi)]
		public static extern
		bool 
        GetValueAsBool(
			[In] String value
		);


		/// <include file='docs/CwPrefs.xml' path='CwPrefs/Members[@name="GetValueAsInt"]/*'/>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_GetValueAsInt", CharSet = CharSet.Ansi)]
		public static extern
			Int32
		GetValueAsInt(
			[In] String value
		);


		/// <include file='docs/CwPrefs.xml' path='CwPrefs/Members[@name="GetValueAsInt64"]/*'/>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_GetValueAsInt64", CharSet = CharSet.Ansi)]
		public static extern
			Int64
		GetValueAsInt64(
			[In] String name
		);


		/// <include file='docs/CwPrefs.xml' path='CwPrefs/Members[@name="GetValueAsDouble"]/*'/>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_GetValueAsDouble", CharSet = CharSet.Ansi)]
		public static extern
			 Double
		GetValueAsDouble(
			[In] String value,
			[In] Boolean unConvert
		);


		/// <summary>
		/// Raw import for the string getter: the native side returns a bare pointer rather than a
		/// marshalled string, so the public GetValueAsString below turns it into a managed string;
		/// the name argument is still sent as ANSI.
		/// </summary>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_GetValueAsString", CharSet = CharSet.Ansi)]
		public static extern
			IntPtr
		GetValueAsString_(
		  [In] String value
		);

		/// <include file='docs/CwPrefs.xml' path='CwPrefs/Members[@name="GetValueAsString"]/*'/>
		public unsafe static string GetValueAsString(string value) {
            // The returned pointer is not freed in this method, so the string is copied into
            // managed memory at once and does not depend on the native buffer afterwards.
            IntPtr ret = GetValueAsString_(value);

            // Casting to char* reads the buffer as 16-bit UTF-16 code units, the same encoding
            // SetValueAsString uses when it sends a value.
            char* s = (char*)ret.ToPointer();
            // new string(char*) copies units up to the first zero unit, so a buffer holding 'a',
            // 'b', 0 gives "ab"; a zero pointer gives an empty string.
            return new string(s);
        }

		/// <include file='docs/CwPrefs.xml' path='CwPrefs/Members[@name="GetValueAsPoint3D"]/*'/>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_GetValueAsPoint3D", CharSet = CharSet.Ansi)]
		public static extern
			Int32
		GetValueAsPoint3D(
			[In] String name,
			[Out] out PNT3D value
		);


		/// <include file='docs/CwPrefs.xml' path='CwPrefs/Members[@name="GetValueAsVector3D"]/*'/>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_GetValueAsVector3D", CharSet = CharSet.Ansi)]
		public static extern
			Int32
		GetValueAsVector3D(
			[In] String name,
			[Out] out PNT3D value
		);

		#endregion


		#region Set

		/// <include file='docs/CwPrefs.xml' path='CwPrefs/Members[@name="SetValueAsBool"]/*'/>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_SetValueAsBool", CharSet = CharSet.Ansi)]
		public static extern
			Int32
		SetValueAsBool(
			[In] String name,
			[In] Boolean value
		);


		/// <include file='docs/CwPrefs.xml' path='CwPrefs/Members[@name="SetValueAsInt"]/*'/>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_SetValueAsInt", CharSet = CharSet.Ansi)]
		public static extern
			Int32
		SetValueAsInt(
			[In] String name,
			[In] Int32 value
		);


		/// <include file='docs/CwPrefs.xml' path='CwPrefs/Members[@name="SetValueAsInt64"]/*'/>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_SetValueAsInt64", CharSet = CharSet.Ansi)]
		public static extern
			Int32
		SetValueAsInt64(
			[In] String name,
			[In] Int64 value
		);


		/// <include file='docs/CwPrefs.xml' path='CwPrefs/Members[@name="SetValueAsDouble"]/*'/>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_SetValueAsDouble", CharSet = CharSet.Ansi)]
		public static extern
			Int32
		SetValueAsDouble(
			[In] String name,
			[In] Double value,
			[In] Boolean unConvert
		);


		/// <include file='docs/CwPrefs.xml' path='CwPrefs/Members[@name="SetValueAsString"]/*'/>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_SetValueAsString", CharSet = CharSet.Ansi)]
		public static extern
			Int32
		SetValueAsString(
			[In] String name,
			[In, MarshalAs(UnmanagedType.LPWStr)] String value
		);


		/// <include file='docs/CwPrefs.xml' path='CwPrefs/Members[@name="SetValueAsPoint3D"]/*'/>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_SetValueAsPoint3D", CharSet = CharSet.Ansi)]
		public static extern
			Int32
		SetValueAsPoint3D(
			[In] String name,
			[In] ref PNT3D value
		);


		/// <include file='docs/CwPrefs.xml' path='CwPrefs/Members[@name="SetValueAsVector3D"]/*'/>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwPrefs_SetValueAsVector3D", CharSet = CharSet.Ansi)]
		public static extern
			Int32
		SetValueAsVector3D(
			[In] String name,
			[In] ref PNT3D value
		);
		#endregion

	}
}
