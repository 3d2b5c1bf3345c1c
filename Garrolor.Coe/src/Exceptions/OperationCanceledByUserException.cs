/*
 * Exception whose only content is a fixed message about cancellation by the user.
 */
using System;

namespace Garrolor.Coe.Exceptions
{
    public class OperationCanceledByUserException : Exception
    {
        public OperationCanceledByUserException()
            : base("Operation was canceled by user.")
        {
        }
    }
}
