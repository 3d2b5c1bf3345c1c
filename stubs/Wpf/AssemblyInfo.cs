// Stand-in of WPF's PresentationCore assembly identity (see PresentationCore.csproj).
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]
[assembly: AssemblyFileVersion("4.0.0.0")]
[assembly: AssemblyTitle("PresentationCore (stand-in)")]
