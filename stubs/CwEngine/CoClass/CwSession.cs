// Stand-in for the point-cloud engine's session object (COM): the root the add-in's
// CwUtils.CreateSession() creates; it hands out the factory creator.
using System;
using SelviZa.CloudWorx.Interface;

namespace SelviZa.CloudWorx.CoClass
{
    public class CwSession : ICwSession
    {
        private CwFactoryCreator _creator;
        private bool _disposed;

        public CwSession()
        {
        }

        public ICwFactoryCreator GetFactoryCreator(string name)
        {
            if (_disposed)
                throw new ObjectDisposedException(nameof(CwSession));
            return _creator ??= CwFactoryCreator.Create();
        }

        public void Dispose()
        {
            _disposed = true;
            _creator = null;
        }

        /// <summary>An instance of a coclass with only a private constructor.</summary>
        internal static T New<T>() where T : class
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }
}
