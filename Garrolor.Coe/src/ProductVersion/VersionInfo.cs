/*
 * Holds product identification strings as constants and is excluded from coverage.
 * ProductVersionStr repeats the name, major, minor and build literals joined by dots, so it has to
 * be edited together with them.
 */
using System.Diagnostics.CodeAnalysis;

namespace ProductVersion
{
    [ExcludeFromCodeCoverage]
    internal class VersionInfo
    {
        public const string CompanyName = "Example Geodata, Inc";
        public const string VersionName = "2026";
        public const string VersionMajor = "0";
        public const string VersionMinor = "1";
        public const string VersionBuild = "11689";
        public const string LegalCopyright = "Copyright (C) -2026 Example Geodata, Inc";
        public const string ProductVersionStr = "2026" + "." + "0" + "." + "1" + "." + "11689";
    }
}
