/*
 * Logs start and finish messages for an operation with the milliseconds elapsed between them. Both
 * pairs of overloads share one static Stopwatch that each start call restarts, so a start must be
 * followed by its finish before another start, or the time is measured from the later start.
 */
using System.Diagnostics;

namespace CloudWorx.Utils
{
    internal static class LoggerWithTimer
    {
        private const string logStartedMessage = "{0} started";
        /// <summary>
        /// Placeholder {0} is the time and {1} the name, matching the argument order at the finish
        /// call.
        /// </summary>
        private const string logFinishedMessage = "{1} finished. Total time {0} milliseconds";
        private static Stopwatch timer = new Stopwatch();

        internal static void WriteStartMessage(System.Type type)
        {
            WriteStartMessage(type.ToString());
        }

        internal static void WriteStartMessage(string operationName)
        {
            CrLog.WriteLineWithTime(logStartedMessage, operationName);
            timer.Restart();
        }

        internal static void WriteFinishMessage(System.Type type)
        {
            WriteFinishMessage(type.ToString());
        }

        internal static void WriteFinishMessage(string operationName)
        {
            timer.Stop();
            CrLog.WriteLineWithTime(logFinishedMessage, timer.ElapsedMilliseconds, operationName);
        }
    }
}
