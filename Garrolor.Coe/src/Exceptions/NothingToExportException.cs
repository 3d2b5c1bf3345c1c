/*
 * Exception with no message or data beyond the base Exception defaults.
 */
using System;

namespace Garrolor.Coe.Exceptions
{
    public class NothingToExportException : Exception
    {
        public NothingToExportException() : base()
        {
        }
    }
}
