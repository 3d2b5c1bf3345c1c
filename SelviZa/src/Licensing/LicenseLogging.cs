using System.Diagnostics;

namespace SelviZa.Licensing
{
    /// <summary>
    /// Trace output of the licence search and checks; never throws on a bad format.
    /// </summary>
    internal static class LicenseLogging
    {
        public static void Write(string format, params object[] args)
        {
            Trace.Write(Format(format, args));
        }

        public static void WriteLine(string format, params object[] args)
        {
            Trace.WriteLine(Format(format, args));
        }

        /// <summary>
        /// A text without arguments is written as it is, braces included.
        /// </summary>
        private static string Format(string format, object[] args)
        {
            if (format == null || args == null || args.Length == 0)
                return format;
            try
            {
                return string.Format(format, args);
            }
            catch (System.FormatException)
            {
                return format;
            }
        }
    }
}
