/*
 * Writes the given geometry models to a temporary file, passes it to CwApi.AlignPcToModelFile, and
 * on a zero result combines the returned transform with the current one and stores it.
 */
using System.Collections.Generic;
using Garrolor.Coe.API;
using File = System.IO.File;
using Garrolor.Coe.Models;
using System.IO;
using SelviZa.CloudWorx;

namespace CloudWorx.Tools.AlignToModel
{
    public static class AlignOptimizer
    {
        public static void Optimize(List<GeometryModel> geom)
        {
            // An empty list returns here, so no file is written and the transform is left
            // unchanged.
            if (geom.Count == 0)
                return;

            string tempfile = CwUtil.GetTempFileName(null, "Coe");
            // The using block disposes the export before the file is passed on for alignment.
            using (CoeExport export = new CoeExport(tempfile, false))
            {
                for (int i = 0; i < geom.Count; ++i)
                {
                    export.AddEntity(geom[i]);
                }
            }

            SCyRgdBdyTxf optform;
            if (CwApi.AlignPcToModelFile(tempfile, out optform) == 0)
            {
                SCyRgdBdyTxf transform = TransformUtils.GetTransformation();
                // Multiply takes both transforms by ref, and optform is the value stored
                // afterwards.
                SCyRgdBdyTxf.Multiply(ref optform, ref transform);
                TransformUtils.SetTransformation(optform);
            }

            // Runs on both the success and failure paths.
            File.Delete(tempfile);
        }
    }
}
