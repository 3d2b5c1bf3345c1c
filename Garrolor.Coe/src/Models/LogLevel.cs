using System;
using System.Reflection;

namespace Garrolor.Coe.Models
{
    /// <summary>
    /// The levels of Logging (Note: they are ordered based on their value, and that the UI relies on this ordering)
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Feature = "renaming")]
    public enum LogLevel
    {
        /// <summary>
        /// Default log level used for user communications
        /// </summary>
        Information,

        /// <summary>
        /// Log level for verbose failure info meant for informing users of results or clarification
        /// </summary>
        Warning,

        /// <summary>
        /// Log level for detailed operation info meant for users or debuggers
        /// </summary>
        Debug,

        /// <summary>
        /// Log level for major failures possibly requiring end user clarification
        /// </summary>
        Error,
        
        /// <summary>
        /// Fatal exception log level
        /// </summary>
        Exception,
    }
}
