using System;
using System.Text;
using System.Runtime.InteropServices;

namespace SelviZa.CloudWorx
{
	/// <summary>
	/// Wrapper for API to operate UCSs in CloudWorx
	/// </summary>
	public class CwUcs
	{
		/// <summary>
		/// Get UCS count.
		/// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwUcs_GetCount")]
        public static extern Int32 GetCount();

		/// <summary>
		/// Get current UCS index.
		/// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwUcs_GetCurrent")]
        public static extern Int32 GetCurrent();

		/// <summary>
		/// Raw import. The native side writes a UTF-16 name into the caller's buffer. Use the
		/// overload below, which supplies that buffer.
		/// </summary>
		[DllImport("CwControls.2022.dll", EntryPoint = "CwUcs_GetAt", CharSet = CharSet.Unicode)]
        public static extern Int32 GetAt([In] Int32 i, [Out] StringBuilder name, [Out] out SCyRgdBdyTxf txf);
		
		/// <include file='docs/CwUcs.xml' path='CwUcs/Members[@name="GetAt"]/*'/>
		public static Int32 GetAt(Int32 i, out string name, out SCyRgdBdyTxf txf) 
		{
            // The buffer holds 128 characters. The name written into it must fit in that space.
            StringBuilder n = new StringBuilder(128);
			Int32 ret = GetAt(i, n, out txf );
			// The name is read even when the call fails, so check ret before trusting the name or
			// txf.
			name = n.ToString();
			return ret;
		}
	}
}
