/*
 * Converts callback data blocks into queued model-import requests and later runs them against a
 * Revit document. SetModelInfoParams reads the on flag, name and file name, and, when on, builds a
 * placement transform combined with the current UCS origin, then appends the entry to a static
 * per-document queue. ExecuteImport takes one entry per call from that queue, imports the .coe
 * file through the import controller inside a transaction, and deletes the file. Entries must be
 * queued by SetModelInfoParams before ExecuteImport can find any work for that document.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Garrolor.Coe.API;
using File = System.IO.File;
using Garrolor.Coe.Models;
using SelviZa.CloudWorx;
using SelviZa.LinearAlgebra;

namespace CloudWorx
{
    /// <summary>
    /// Handles model import
    /// </summary>
    public class ModelImportService
    {
        /// <summary>
        /// Container for model information
        /// </summary>
        private sealed class ModelInfo
        {
            /// <summary>
            /// Set from an integer flag greater than zero; txf and scale are filled only when it is
            /// true.
            /// </summary>
            public bool bOn = false;
            public string name = "";
            public string filename = "";
            public Garrolor.Coe.API.Transformation txf = null;
            public double scale = 0;
        }

        // Static dictionary to store pending imports per document
        private static Dictionary<Autodesk.Revit.UI.UIDocument, Queue<ModelInfo>> _pendingImports 
            = new Dictionary<Autodesk.Revit.UI.UIDocument, Queue<ModelInfo>>();

        /// <summary>
        /// Parses one callback block and queues the result for uiDoc; nothing is imported here.
        /// </summary>
        public static void SetModelInfoParams(Autodesk.Revit.UI.UIDocument uiDoc, ref DCB_Data cbData)
        {
            ModelInfo modelInfo = new ModelInfo();
            modelInfo.bOn = CwUtil.IntFromDcbPointer(ref cbData, 0) > 0;
            modelInfo.name = CwUtil.StringFromDcbPointer(ref cbData, 1);
            modelInfo.filename = CwUtil.StringFromDcbPointer(ref cbData, 2);
            if (modelInfo.bOn)
            {
                // dlist[4..6] give the translation and dlist[7..10] the quaternion components, in
                // the order the constructors take them.
                SelviZa.LinearAlgebra.Point3D inTransPoint = new SelviZa.LinearAlgebra.Point3D(cbData.dlist[4], cbData.dlist[5], cbData.dlist[6]);
                SelviZa.LinearAlgebra.Quaternion inTransQuat = new SelviZa.LinearAlgebra.Quaternion(cbData.dlist[7], cbData.dlist[8], cbData.dlist[9], cbData.dlist[10]);
                Garrolor.Coe.API.Transformation inTransform = new Garrolor.Coe.API.Transformation(inTransPoint, inTransQuat);
                var tf = TransformUtils.GetTransformation();
                var ucsOriginPoint = new SelviZa.LinearAlgebra.Point3D(tf.mDx, tf.mDy, tf.mDz);
                var ucsOriginQuat = new SelviZa.LinearAlgebra.Quaternion(tf.mU, tf.mV, tf.mW, tf.mS);
                var ucsOrigin = new Garrolor.Coe.API.Transformation(ucsOriginPoint, ucsOriginQuat);

                // Apply combines the UCS origin into inTransform before scaling, so the next step
                // scales the combined translation.
                inTransform.Apply(ucsOrigin);

                // Divides the translation by the length scale; with a scale of 2, a translation of
                // 10 becomes 5.
                inTransform.Translation = (1.0 / CwApi.GetLengthScale()) * inTransform.Translation;

                modelInfo.txf = inTransform;

                modelInfo.scale = cbData.dlist[11];

            }
            else
                CwUtil.StringFromDcbPointer(ref cbData, 3);

            CrLog.WriteLine("DCB_TruSpaceModel {0}\n", modelInfo.name);
            
            // Add to pending imports for this document
            if (_pendingImports.ContainsKey(uiDoc))
            {
                _pendingImports[uiDoc].Enqueue(modelInfo);
            }
            else
            {
                _pendingImports[uiDoc] = new Queue<ModelInfo>();
                _pendingImports[uiDoc].Enqueue(modelInfo);
            }
        }

        /// <summary>
        /// Execute pending model imports - called from external event handler
        /// </summary>
        /// <param name="uiDoc">UI document to import into</param>
        public void ExecuteImport(Autodesk.Revit.UI.UIDocument uiDoc)
        {
            if (!_pendingImports.ContainsKey(uiDoc))
            {
                return; // No pending imports
            }

            // A queue emptied by an earlier Dequeue stays in the dictionary until a later call
            // finds it empty and removes it.
            if (_pendingImports[uiDoc].Count == 0)
            {
                _pendingImports.Remove(uiDoc);
                return;
            }

            // Only one model is imported per call; any remaining entries wait for later calls.
            ModelInfo modelInfo = _pendingImports[uiDoc].Dequeue();

            // When the name is empty the entry is dropped and its file is left in place.
            if (modelInfo.name.IsEmpty())
                return;

            string file = modelInfo.filename;
            // The check ignores case and strips the last four characters, so "Model.OBJ" becomes
            // "Model.coe".
            if (file.ToLower().EndsWith(".obj"))
                file = file.Substring(0, file.Length - 4) + ".coe";

            if (modelInfo.bOn
                && file.ToLower().EndsWith(".coe"))
            {
                var cntrl = new Garrolor.Coe.Tools.ImportCoeController(uiDoc.Application);
                cntrl.SelectedFile = file;
                cntrl.ShouldPromptCoordSys = false;
                cntrl.UcsTransform = modelInfo.txf;
                // The controller's Execute runs between Start and Commit of a single transaction
                // on the document.
                using (var txn = new SafeTransaction(uiDoc.Document, "ImportModel"))
                {
                    txn.Start();
                    cntrl.Execute();
                    txn.Commit();
                }

                var geoms = new List<GeometryModel>();
                geoms.AddRange(cntrl.Pipes.ToList());
                geoms.AddRange(cntrl.Elbows.ToList());
                geoms.AddRange(cntrl.Flanges.ToList());
                geoms.AddRange(cntrl.Tees.ToList());
                geoms.AddRange(cntrl.Reducers.ToList());
                geoms.AddRange(cntrl.ReducingElbows.ToList());
                geoms.AddRange(cntrl.Valves.ToList());
                geoms.AddRange(cntrl.OtherGeometries);
            }
            // Runs whether or not the import happened, and deletes the .coe name when the original
            // ended in .obj.
            File.Delete(file);

        }
    }
}
