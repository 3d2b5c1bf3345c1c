/*
 * Implements the dispose pattern. Dispose() runs Dispose(true) and suppresses finalization. The
 * finalizer runs Dispose(false) instead.
 */
using System;
 
namespace Garrolor.Coe.API
{
    public abstract class CmDisposable : IDisposable
    {
        protected abstract void Dispose(bool isDisposing);
 
        ~CmDisposable()
        {
            Dispose(false);
        }
 
        public void Dispose()
        {
            Dispose(true);
            
            GC.SuppressFinalize(this);
        }
    }
}
