/*
 * Defines compile-time constants for product metadata, with the version parts also combined into
 * one dotted version string.
 */
namespace ProductVersion
{
   internal class VersionInfo
   {
      public const string CompanyName = "Alrinor Valleren, Inc";

      public const string VersionName  = "2026";
      public const string VersionMajor = "0";
      public const string VersionMinor = "1";
      public const string VersionBuild = "11689";

      public const string  LegalCopyright = "Copyright (C) 2021-2026 Alrinor Valleren, Inc";

      /// <summary>
      /// Concatenated at compile time in name, major, minor, build order, so changing any part
      /// updates this constant automatically.
      /// </summary>
      public const string ProductVersionStr = VersionName + "." + VersionMajor + "." + VersionMinor + "." + VersionBuild;
    }
}
