/*
 * Writes a 3D line to a file through CoeUtils. The constructor initialises the library and opens a
 * writer handle held in _wrt. WriteLine builds a ModelSpace object that lists a Line3d with start
 * and end point parameters, then writes that ModelSpace through the handle. The objects WriteLine
 * creates are tracked by a CoeTransaction and unreferenced when its using block ends. Close and
 * Dispose(true) close the handle once and zero it, so later calls skip it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviZa.Coexchange;
using SelviZa.LinearAlgebra;

namespace Garrolor.Coe.API
{
    public class CoeWriter: CmDisposable
    {

        /// <summary>
        /// Native writer handle; 0 means the open failed or the handle was already closed.
        /// </summary>
        nint _wrt;
        private bool _Disposed;
        public string FileName { get; set; }
        public CoeWriter(string fName)
        {
            uint[] cwxLicences = new uint[]{0x00000000u, 0x00000000u};
            CoeUtils.CoeInit("MELLANEX", "", cwxLicences);
            this.FileName = fName;
            _wrt = CoeUtils.CoewOpen(this.FileName);
            // A failed open is only printed, so the object is still constructed with _wrt equal to
            // 0.
            if (_wrt == 0) CoePrint.printf(Extensions.Translate("Failed to open file [{0}]\n"), FileName);
        }

        public void WriteLine(Point3D startPoint, Point3D endPoint)
        {
            using (var transaction = new CoeTransaction())
            {
                // When _wrt is nonzero it comes back as is and untracked; only a zero _wrt makes
                // the transaction create and track a new object named "Create Line".
                nint wrt = transaction.CreateAndTrack(this._wrt, "Create Line");
                if (wrt != 0)
                {
                    // Modelspace holds all the drawing elements (an area in which elements are placed)
                    nint ms = transaction.CreateAndTrack("ModelSpace");
                    CoeUtils.CoeoAddOrReplaceParam(ms, CoeUtils.CoepCreateFromString("name", "Revit Export"));

                    // Create a layer manager
                    nint layerMgr = transaction.CreateAndTrack("LayerMgr");
                    CoeUtils.CoepCreateFromUint("layerMgr", layerMgr.GetHashCode().ToUint());

                    // Create the line from its start and end points
                    nint line3d = transaction.CreateAndTrack("Line3d");
                    // The final 3 is the number of doubles taken from the array, one for each of
                    // x, y and z.
                    nint startP = CoeUtils.CoepCreateFromDoubleArray("startPoint", startPoint.ToDoubleArray(), 3);   // Assign the x,y,z coords to the start point
                    CoeUtils.CoeoAddOrReplaceParam(line3d, startP);
                    nint endP = CoeUtils.CoepCreateFromDoubleArray("endPoint", endPoint.ToDoubleArray(), 3);   // Assign the x,y,z coords to the end point
                    CoeUtils.CoeoAddOrReplaceParam(line3d, endP);

                    var lines = new List<nint>();
                    lines.Add(line3d);
                    // The Line3d handle goes into ModelSpace's modelSpaceViewList parameter as a
                    // uint array, which links the line to the ModelSpace that gets written.
                    CoeUtils.CoeoAddOrReplaceParam(ms, CoeUtils.CoepCreateFromUintArray("modelSpaceViewList", lines.ToUintArray()));

                    // Write it out
                    CoeUtils.CoewWriteObject(_wrt, ms);
                }
            }
        }


        public void Close()
        {
            if (_wrt != 0)
            {
                // Zeroing the handle after closing makes the check above skip any second Close or
                // Dispose call.
                CoeUtils.CoewClose(ref _wrt);
                _wrt = 0;
            }
        }



        #region Disposable
        
        protected override void Dispose(bool isDisposing)
        {
            if (!_Disposed)
            {
                // Setting the flag first makes repeated Dispose calls do nothing; the finalizer
                // path (false) leaves the handle untouched.
                _Disposed = true;
                if (isDisposing)
                {
                    Close();
                }
            }
        }
        
        #endregion
    }
}
