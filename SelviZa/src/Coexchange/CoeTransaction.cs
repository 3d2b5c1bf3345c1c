/*
 * Tracks native object handles obtained through CoeUtils so they can be unreferenced together. The
 * create and read methods get a handle, record it and return it. Remove stops tracking a handle
 * without unreferencing it, and Release unreferences one handle early. Dispose(true) unreferences
 * every handle still tracked, once, so handles from a transaction in a using block are released
 * when that block ends.
 */
using System;
using System.Collections.Generic;
using SelviZa.CycloneModel.Geometry.Exchange;

namespace SelviZa.Coexchange
{
    public class CoeTransaction: CoeDisposable
    {
        #region Fields

        /// <summary>
        /// Used as a set keyed by handle, and the stored value is always 1. Adding the same handle
        /// twice keeps a single entry, so that handle is unreferenced only once.
        /// </summary>
        private readonly Dictionary<nint, int> _ReleasableObjects;

        private bool _Disposed = false;

        #endregion
        
        #region Public Methods

        public void Add(nint releasable)
        {
            // Zero handles, such as from a failed create or read, are never tracked, so nothing
            // tries to unreference them.
            if (releasable == 0) return;
            _ReleasableObjects[releasable] = 1;
        }

        public void Remove(nint releasable)
        {
            if (releasable == 0) return;

            if (_ReleasableObjects.ContainsKey(releasable))
            {
                _ReleasableObjects.Remove(releasable);
            }
        }

        public void Release(nint releasable)
        {
            if (releasable == 0) return;

            if (_ReleasableObjects.ContainsKey(releasable))
            {
                _ReleasableObjects.Remove(releasable);
               // The entry is removed before unreferencing, so Dispose does not unreference this
               // handle a second time.
               CoeUtils.CoeoUnRef(ref releasable);
            }
        }

        public nint CreateAndTrack(nint cfObject, String coeName)
        {
            // An existing nonzero handle is returned without being tracked, so the transaction
            // never unreferences it.
            if (cfObject != 0) return cfObject;
            return CreateAndTrack(coeName);
        }

        public nint CreateAndTrack(String coeName)
        {
            nint cfObject = CoeUtils.CoeoCreateNamed(coeName);
            Add(cfObject);
            return cfObject;
        }
        
        public nint ReadAndTrack(nint coeReader, String coeName, uint nth)
        {
            nint cfObject = CoeUtils.CoerReadNamedObject(coeReader, coeName, nth);
            Add(cfObject);
            CoePrint.PrintObject(cfObject, 0u, 1);
            return cfObject;
        }
        
        public nint ReadAndTrack(nint coeReader, uint nth)
        {
            nint cfObject = CoeUtils.CoerReadObject(coeReader, nth);
            Add(cfObject);
            return cfObject;
        }
        #endregion
        #region Disposable
         
        public CoeTransaction() 
        {
            _ReleasableObjects = new Dictionary<nint, int>();
        }
         
        protected override void Dispose(bool isDisposing)
        {
            if (!_Disposed)
            {
                _Disposed = true;
                if (isDisposing)
                {
                    foreach (var pair in _ReleasableObjects)
                    {
                        nint releasable = pair.Key;
                        // An exception from one handle is swallowed so the remaining handles are
                        // still unreferenced.
                        try
                        {
                            CoeUtils.CoeoUnRef(ref releasable);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    _ReleasableObjects.Clear();
                }
            }
        }

        #endregion
    }
}
