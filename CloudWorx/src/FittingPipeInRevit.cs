using System;
using System.IO;
using System.IO.Pipes;
using System.Collections.Generic;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Plumbing;
using SelviZa.CloudWorx.Geometrical3D;

namespace CloudWorx
{
    public class FittingPipeInRevit : FittingResultInRevit
    {
        public FittingPipeInRevit(UIDocument uiDoc) : base(uiDoc) { }

        // create a pipe based on a given axis
        public Element CreateCylinderInRevit(ElementId pipeId, XYZ bottom, XYZ top, double radius, ElementId pipeSegmentId, ElementId systemTypeId, bool createInsulation = false, double insulationThickness = 0.0, Level level = null)
        {
            // The group merges every inner transaction into one undo step, including a failed
            // first attempt and its deletion, so the user undoes the whole pipe at once.
            using (var group = new TransactionGroup(_document, "Pipe creating"))
            {
                group.Start();
                Element pipe = PipeAxis(pipeId, bottom, top, radius, pipeSegmentId, systemTypeId, createInsulation, insulationThickness, level);
                group.Assimilate();
                return pipe;
            }
        }

        // create a cylinder axis in Revit: for synchonization
        protected override Element PipeAxis(ElementId pipeId, XYZ bottom, XYZ top, double radius, ElementId pipeSegmentId, ElementId systemTypeId, bool createInsulation = false, double insulationThickness = 0.0, Level level = null)
        {
            // Normal vector perpendicular to the pipe axis
            XYZ direction = (top - bottom).Normalize();
            // Computed up front because only the model-line fallback needs it.
            XYZ norm = CompareUtils.PerpendicularVector(direction);

            if (level == null)
            {
                level = PointCloudInstanceMaintain.GetOrCreateLevel(_document, "CwPlaceholder");
            }

            // Create the pipe
            ElementId InsulationId = null;
            if (createInsulation)
            {
                FilteredElementCollector pipeTypeCollector = new FilteredElementCollector(_document).OfClass(typeof(PipeInsulationType));
                if (pipeTypeCollector.FirstElement() == null)
                {
                    try
                    {
                        // use transaction
                        using (SafeTransaction tx = new SafeTransaction(_document, "create insulation"))
                        {
                            tx.Start();

                            // The template project is expected next to the add-in assembly; any
                            // failure to open or copy it is only logged, and the code then
                            // continues without insulation.
                            String ExecPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                            string filePath = Path.Combine(ExecPath, @"LoadSystemFamilies.rvt");
                            Document rfaDoc = _document.Application.OpenDocumentFile(filePath);
                            InsulationId = rfaDoc.GetDefaultElementTypeId(ElementTypeGroup.PipeInsulationType);

                            CopyPasteOptions CopyOptions = new CopyPasteOptions();
                            ElementTransformUtils.CopyElements(rfaDoc, new List<ElementId>(new[] { InsulationId }), _document, Transform.Identity, CopyOptions);
                            CloudWorxProj.RefreshDoc();

                            tx.Commit();
                            // The collector is re-queried so the check below sees the type copied
                            // into this document, not the one in the template.
                            pipeTypeCollector = new FilteredElementCollector(_document).OfClass(typeof(PipeInsulationType));
                        }
                    }
                    catch (Exception e)
                    {
                        CrLog.WriteLine("Exception in PipeAxis:\n{0}", e.ToString());
                    }
                }
                if (pipeTypeCollector.FirstElement() != null)
                {
                    InsulationId = pipeTypeCollector.FirstElementId();

                    // Thickness equal to the radius still passes and leaves a pipe of zero radius;
                    // only a larger thickness is rejected.
                    if (insulationThickness > radius)
                    {
                        throw new Exception(UI.ResManager.GetString(Properties.Resources.InsulationLargerRadius));
                    }
                    // The fitted radius is the outer surface, so the insulation is taken off the
                    // pipe; e.g. radius 0.25 with thickness 0.05 makes a pipe of diameter 0.4 with
                    // 0.05 of insulation around it.
                    radius -= insulationThickness;
                }
                else
                {
                    // Without an insulation type the pipe is still created, just without
                    // insulation, and keeps the full fitted radius.
                    createInsulation = false;
                }
            }

            Pipe pipe = null;
            using (var tx = new SafeTransaction(_document, "add pipe axis"))
            {
                tx.Start();

                bool warning;
                pipe = RevitVerUtil.CreatePipe(_document, systemTypeId, pipeId, pipeSegmentId, level.Id, bottom, top, radius * 2.0, out warning);
                if (pipe != null)
                {
                    CreateUtils.SetColor(_document, pipe, FittingResultInRevit.ModelPipeColor);
                    StringEntityData.SetEntityName(pipe, "CwCenterline R" + radius.ToString());

                    if (createInsulation)
                    {
                        PipeInsulation.Create(_document, pipe.Id, InsulationId, insulationThickness);
                    }

                    if (tx.Commit() != TransactionStatus.Committed)
                    {
                        throw new Exception($"failed to commit transaction [{tx.GetName()}]");
                    }

                    // in case the creation of the pipe fails the model looks well (the pipe isnt existing) but has a wrong pipe cut in space where its suppose to be
                    // so in case of failure the element returned may seem to be right but in fact its not existent significally.
                    if (!warning) // if a warning occurs, the size of the model pipe may differ from the desired one so we remove and create a new one 
                    {
                        // another check: sometimes the creation ends up with a warning but produces no failure and a correct pipe on the other side.
                        // so we double check using the pipe size: when this is not correct we remove the element.

                        double diameter = pipe.get_Parameter(BuiltInParameter.CURVE_ELEM_DIAMETER).AsDouble();
                        // The relative diameter check accepts up to 6% deviation; e.g. requested
                        // 0.5 and actual 0.52 gives 0.02/0.52, about 3.8%, which passes, while a
                        // returned size of 0.6 gives about 16.7% and triggers the retry.
                        if (Math.Abs(diameter - radius * 2.0) / diameter < 0.06)
                        {
                            return pipe;
                        }
                    }
                }
            }

            // remove the failed pipe and create a new one
            using (var tx = new SafeTransaction(_document, "add pipe axis"))
            {
                tx.Start();

                // A pipe reaches this point either when creation produced a warning or when its
                // diameter was outside tolerance.
                if (pipe != null)
                {
                    _document.Delete(pipe.Id);
                }

                bool warning;
                pipe = RevitVerUtil.CreatePipe(_document, systemTypeId, pipeId, pipeSegmentId, level.Id, bottom, top, radius * 2.0, out warning);
                if (pipe != null)
                {
                    CreateUtils.SetColor(_document, pipe, FittingResultInRevit.ModelPipeColor);
                    StringEntityData.SetEntityName(pipe, "CwCenterline R" + radius.ToString());

                    if (createInsulation)
                    {
                        PipeInsulation.Create(_document, pipe.Id, InsulationId, insulationThickness);
                    }

                    if (tx.Commit() != TransactionStatus.Committed)
                    {
                        throw new Exception($"failed to commit transaction [{tx.GetName()}]");
                    }

                    // another check: sometimes the creation ends up with a warning but produces no failure and a correct pipe on the other side.
                    // so we double check using the pipe size: when this is not correct we remove the element.

                    if (!warning)
                    {
                        double diameter = pipe.get_Parameter(BuiltInParameter.CURVE_ELEM_DIAMETER).AsDouble();
                        if (Math.Abs(diameter - radius * 2.0) / diameter < 0.06)
                        {
                            return pipe;
                        }
                    }
                }
            }

            // the second pipe is committed but unusable: remove it before falling back
            if (pipe != null)
            {
                using (var tx = new SafeTransaction(_document, "remove pipe axis"))
                {
                    tx.Start();
                    _document.Delete(pipe.Id);
                    if (tx.Commit() != TransactionStatus.Committed)
                    {
                        throw new Exception($"failed to commit transaction [{tx.GetName()}]");
                    }
                }
            }

            // create a single PipeCylinder flag in a placeholder segment: only useful to get the synchonization status right
            try
            {
                using (var tx = new SafeTransaction(_document, "add pipe placeholder"))
                {
                    tx.Start();

                    Pipe dummypipe = RevitVerUtil.CreatePlaceholder(_document, systemTypeId, pipeId, pipeSegmentId, level.Id, bottom, top, radius * 2.0);
                    if (dummypipe != null)
                    {
                        CreateUtils.SetColor(_document, dummypipe, FittingResultInRevit.ModelPipeColor);
                        StringEntityData.SetEntityName(dummypipe, "CwCenterline R" + radius.ToString());

                        if (tx.Commit() != TransactionStatus.Committed)
                        {
                            throw new Exception($"failed to commit transaction [{tx.GetName()}]");
                        }

                        // in the case of placeholder synch doesnt matter if exists
                        return dummypipe;
                    }
                }
            }
            catch (Exception e)
            {
                CrLog.WriteLine("Exception in CyclnderAxis:\n{0}", e.ToString());
            }

            // create a model line cylinder flag: only useful to get the synchonization status right
            try
            {
                using (var tx = new SafeTransaction(_document, "add cylinder axis"))
                {
                    tx.Start();

                    Line line = RevitVerUtil.NewLine(bottom, top, true);
                    Plane plane = RevitVerUtil.CreatePlane(_document, norm, bottom);

                    SketchPlane sketchplane = SketchPlane.Create(_document, plane);
                    ModelLine modelline = _document.Create.NewModelCurve(line, sketchplane) as ModelLine;
                    CreateUtils.SetColor(_document, modelline, FittingResultInRevit.ModelPipeColor);
                    StringEntityData.SetEntityName(modelline, "CwCenterline R" + radius.ToString());

                    if (tx.Commit() != TransactionStatus.Committed)
                    {
                        throw new Exception($"failed to commit transaction [{tx.GetName()}]");
                    }

                    return modelline;
                }
            }
            catch (Exception e)
            {
                CrLog.WriteLine("Exception in CyclnderAxis:\n{0}", e.ToString());
            }
            // Every creation path failed; the caller must handle null.
            return null;
        }
    }
}
