using System;

namespace SelviZa.Exceptions
{
    /// <summary>
    /// An argument that must not be null was null.
    /// </summary>
    public class NullArgumentException : ArgumentException
    {
        public NullArgumentException(string message) : base(message) { }
    }

    /// <summary>
    /// An argument had a value the method cannot use.
    /// </summary>
    public class IllegalArgumentException : ArgumentException
    {
        public IllegalArgumentException(string message) : base(message) { }
    }

    /// <summary>
    /// A matrix that must be inverted or solved is singular.
    /// </summary>
    public class SingularityException : ArithmeticException
    {
        public SingularityException(string message) : base(message) { }
    }

    /// <summary>
    /// The licence does not permit the call.
    /// </summary>
    public class LicensingException : Exception
    {
        public LicensingException(string message) : base(message) { }
    }
}
