// Stand-in of the host's API (Autodesk.Revit.Exceptions): the exception the host throws when the user cancels (Esc).
using System;

namespace Autodesk.Revit.Exceptions
{
    public class OperationCanceledException : ApplicationException
    {
        public OperationCanceledException() : base("The user cancelled the operation.") { }
        public OperationCanceledException(string message) : base(message) { }
    }
}
