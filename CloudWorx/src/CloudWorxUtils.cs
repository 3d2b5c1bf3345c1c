using System;
using SelviZa.CloudWorx;
using SelviZa.CloudWorx.Interface;

namespace CloudWorx
{
	/// <summary>
	/// Start and end of the engine library, and the About box.
	/// </summary>
	public static class CloudWorxUtils
	{
		/// <summary>
		/// There is no licensee key to give; an empty key registers nothing.
		/// </summary>
		public static string GetLicenseeKey()
		{
			return "";
		}

		public static void Init()
		{
			if (CwApi.Initialize() != 0)
			{
				throw new Exception(CwApi.GetLastError());
			}
		}

		public static void Done()
		{
			CloudWorxProj.Release();
			CwApi.Uninitialize();
		}

		public static void About()
		{
			CwApi.LaunchAboutDialog();
		}
	}

	public static class CwUtils
	{
		/// <summary>
		/// The engine session of the interop assembly.
		/// </summary>
		public static ICwSession CreateSession()
		{
			return new SelviZa.CloudWorx.CoClass.CwSession();
		}
	}
}
