namespace ProductVersion
{
    /// <summary>
    /// Version constants are compile-time strings, so changing them requires rebuilding every
    /// assembly that references them.
    /// </summary>
    internal class VersionInfo
    {
        public const string CompanyName = "SelviZa, Inc";

        /// <summary>
        /// ProductVersionStr joins the four parts with dots, giving "2026.0.1.11689" for the values
        /// below.
        /// </summary>
        public const string
          VersionName = "2026",
          VersionMajor = "0",
          VersionMinor = "1",
          VersionBuild = "11689",
          LegalCopyright = "Copyright (C) -2026 SelviZa, Inc",

          ProductVersionStr = $"{VersionName}.{VersionMajor}.{VersionMinor}.{VersionBuild}";
    }
}
