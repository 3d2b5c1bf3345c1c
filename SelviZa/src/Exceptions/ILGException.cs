/*
 * Exception contract with two settable detail strings and a method that logs the exception itself.
 */
namespace SelviZa.Exceptions
{
    public interface ILGException
    {
        string DebugDetail { get; set; }

        string MachineLocalDetail { get; set; }

        void Log();
    }
}
