/*
 * Locates the add-in's files on disk. Paths come from the executing assembly or from the settable
 * BaseAssembly, and a recursive search returns one matching file.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;

namespace Garrolor.Coe.API
{
    public static class File
    {
        public static Assembly BaseAssembly { get; set; }

        public static string GetAssemblyPath()
        {
            return Assembly.GetExecutingAssembly().Location;
        }

        /// <summary>
        /// The first call with BaseAssembly unset stores the executing assembly, so later calls
        /// keep using that assembly.
        /// </summary>
        public static string GetApplicationPath()
        {
            if (BaseAssembly is null)
            {
                BaseAssembly = Assembly.GetExecutingAssembly();
            }

            return Path.GetDirectoryName(BaseAssembly.Location).EnsureEndsWithBackslash();
        }

        /// <summary>
        /// Returns null when nothing matches; when several files match, the first path GetFiles
        /// returns is taken.
        /// </summary>
        public static FileInfo FindInSubfolders(string dirPath, string fileName)
        {
            var fileInfo = default(FileInfo);

            var filePaths = Directory.GetFiles(dirPath, fileName, SearchOption.AllDirectories);
            if (filePaths != null && filePaths.Any())
            {
                fileInfo = new FileInfo(filePaths[0]);
            }

            return fileInfo;
        }
    }
}
