/*
 * Fits pipes to the point cloud and creates them as Revit pipes, one per pass, until the user
 * cancels a pick, a fence or the size dialog. Execute first collects levels, pipe types and piping
 * system types, stopping with Failed if a list is empty, then takes the settings from FitPipeForm.
 * Each pass fits a cylinder from a picked seed or a fence and lets the user confirm a size through
 * SetTypeSettings. It then makes sure the chosen segment is in the pipe type's routing preferences
 * and the size exists in that segment, before creating the pipe with optional insulation and
 * alignment. _settings and _wholeTubeDiameter are shared by these steps, which must run in that
 * order.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using CloudWorx.Factories;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.UIDialog;
using CloudWorx.UIDialog.Helpers;
using CloudWorx.Utils;
using SelviZa.CloudWorx;
using SelviZa.RevitModeling;
using MessageBox = System.Windows.Forms.MessageBox;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using Autodesk.Revit.DB.Plumbing;
using System.Windows.Forms;
using System.Linq;
using CloudWorx.Utils.CatalogUtils;
using Level = Autodesk.Revit.DB.Level;
using CatalogUtility = CloudWorx.Utils.CatalogUtils.CatalogUtility;

namespace CloudWorx
{
    /// <summary>
    /// Manual mode: the size and routing-rule changes below open their own transactions through
    /// Util.DoTransaction.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class FitPipe : CwExternalCommandModeling
    {
        private UIApplication _app;
        private Document _document;
        private UIDocument _uiDocument;
        /// <summary>
        /// Filled by GetSettings before the loop and read by every later step. It is null until
        /// then.
        /// </summary>
        private FitPipeOutput _settings;
        /// <summary>
        /// Outer diameter including insulation: first twice the fitted radius, then replaced by
        /// SetTypeSettings with the chosen size plus insulation.
        /// </summary>
        private double _wholeTubeDiameter;
        /// <summary>
        /// Pipe diameter without insulation. A fitted radius of 0.1 gives a whole diameter of 0.2,
        /// and with an insulation diameter thickness of 0.05 the pipe itself is 0.15.
        /// </summary>
        private double ActualPipeDiameter => _wholeTubeDiameter - _settings.InsulationDiameterThickness;

        public override Result Execute(ExternalCommandData commandData)
        {
           
            _app = commandData.Application;

            _uiDocument = _app.ActiveUIDocument;
            _document = _uiDocument.Document;

            List<Level> allLevels;
            if (!Util.GetLevels(_document, out allLevels))
            {
                return Result.Failed;
            }
            List<PipeType> pipeTypes;
            if (!GetPipeTypes(out pipeTypes))
            {
                return Result.Failed;
            }
            List<PipingSystemType> pipingSystemTypes;
            if (!GetSystemTypes(out pipingSystemTypes))
            {
                return Result.Failed;
            }
            // A cancelled settings dialog returns Cancelled, unlike the empty-list checks above,
            // which return Failed.
            if (!GetSettings(allLevels, pipeTypes, pipingSystemTypes, out _settings))
            {
                return Result.Cancelled;
            }

            // Leaves only through the returns for a cancelled pick, fence or size dialog. A bad
            // fit or oversized insulation just starts the next pass.
            while (true)
            {
                // -1 means no fit has run yet. After a fit, 0 leads to pipe creation, 100 skips
                // both creation and the failure message, and any other value shows the failure
                // message.
                int iResult = -1;
                PNT3D pointStart, pointEnd;

                double tubeRadius;

                if (_settings.PickType == UI.ResManager.GetString(Properties.Resources.PickTypePickPoint))
                {
                    XYZ revitSeed = PickTool.PickPointCloud(_uiDocument, UI.ResManager.GetString(Properties.Resources.PickPipeSeed), false);
                    if (revitSeed == null) //Picking is cancelled by user
                        return Result.Succeeded;
                    var seed = ConvertToDocumentBasis.FromXYZPoint(_document, revitSeed);
                    CrLog.WriteLine("Find cylinder from seed [{0}]", seed);
                    var seeds = new[] { CrCvt.ToPNT3D(seed) };

                    LoggerWithTimer.WriteStartMessage(GetType());
                    // The pipe standard from the settings is set before every fit but reset after
                    // it only when UseCatalog is on.
                    CatalogUtility.SetPipeStandart(_settings.Catalog); 
                    iResult = CwApi.GrowCylinderA(seeds, 1, FitParameters.RmsError, out pointStart, out pointEnd, out tubeRadius);
                    if(_settings.UseCatalog)
                        CatalogUtility.ResetStandart();
                    LoggerWithTimer.WriteFinishMessage(GetType());

                    // Both 0 and 100 pass here without logging, but only 0 reaches pipe creation
                    // below.
                    if (iResult == 0 || iResult == 100)
                    {
                        //proceed to show UI   
                    }
                    else
                    {
                        CrLog.WriteLine(@"Failed call to GrowCylinderA.");
                    }
                }
                else // there is a selection
                {
                    var fence = new FenceTool(_uiDocument);
                    var fenceType = Util.GetFenceType(_settings.PickType);
                    int[] pixelCoordinates;
                    // A false result from the fence tool ends the command as Succeeded.
                    if (!fence.CreateFence(fenceType, out pixelCoordinates))
                        return Result.Succeeded;

                    CrLog.WriteLine("Find cylinder from fence points.");

                    var viewParameters = CloudWorxProj.GetCameraParameters(_uiDocument);

                    LoggerWithTimer.WriteStartMessage(GetType());
                    CatalogUtility.SetPipeStandart(_settings.Catalog);
                    double deviation;
                    // The pixel array holds x,y pairs, so half its length is the point count.
                    iResult = CwApi.FitFenceCylinder(viewParameters._ViewId, pixelCoordinates.Length / 2, pixelCoordinates, FitParameters.RmsError,
                        out pointStart, out pointEnd, out tubeRadius, out deviation);
                    if (_settings.UseCatalog)
                        CatalogUtility.ResetStandart();
                    LoggerWithTimer.WriteFinishMessage(GetType());


                    if (iResult == 0)
                    {
                        // The check is strictly below the limit, so a deviation equal to
                        // FitParameters.RmsError counts as bad.
                        if (deviation < FitParameters.RmsError)
                        {
                            CrLog.WriteLine("Fit was successful with deviation = {0}", deviation);
                            //proceed to show UI  
                        }
                            
                        else
                        {
                            // Replacing 0 with 3 makes the check below skip creation and show the
                            // failure message. For example, a deviation of 0.02 against a limit of
                            // 0.01 ends up here.
                            iResult = 3;
                            CrLog.WriteLine("Fit was successful but the quality is bad: deviation = {0}", deviation);
                        }
                    }
                    else if(iResult != 100)
                    {
                        CrLog.WriteLine(@"Failed call to FitFencedCylinder.");
                    }
                }

                if (iResult == 0)
                {
                    _wholeTubeDiameter = 2 * tubeRadius;
                    
                    // If the insulation is as thick as or thicker than the fitted tube, the user
                    // is told and the loop moves to the next pick without creating anything.
                    if (ActualPipeDiameter <= 0)
                    {
                        CrLog.MessageBox(UI.ResManager.GetString(Properties.Resources.Info), UI.ResManager.GetString(Properties.Resources.InsulationLargerRadius));
                        continue;  
                    }

                    // The user confirms or changes the size here. Cancelling that dialog ends the
                    // command.
                    if(!SetTypeSettings())
                    {
                        return Result.Succeeded;
                    }

                    // These two checks must follow SetTypeSettings, because
                    // ValidateDiameterInSegment uses the diameter the user just chose.
                    ValidateSegmentInRoutingPreferences();

                    ValidateDiameterInSegment(ActualPipeDiameter);

                    // The fitted endpoints go from native PNT3D to Point3D, then to Revit XYZ in
                    // the document basis.
                    SelviZa.LinearAlgebra.Point3D startPoint = new SelviZa.LinearAlgebra.Point3D(pointStart.x, pointStart.y, pointStart.z);
                    SelviZa.LinearAlgebra.Point3D endPoint = new SelviZa.LinearAlgebra.Point3D(pointEnd.x, pointEnd.y, pointEnd.z);

                    XYZ revitStart = ConvertToDocumentBasis.ToXYZ(_document, startPoint);
                    XYZ revitEnd = ConvertToDocumentBasis.ToXYZ(_document, endPoint);
                    
                    var rvPipeModeler = new FittingPipeInRevit(_uiDocument);
                    // The radius passed is half the whole diameter, insulation included. The
                    // insulation flag and thickness from the settings go with it.
                    var pipe = (Pipe)rvPipeModeler.CreateCylinderInRevit(_settings.PipeType.Id, revitStart, revitEnd,
                        _wholeTubeDiameter / 2, _settings.PipeSegment.Id, _settings.PipingSystemType.Id, _settings.CreateInsulation, 
                        _settings.InsulationThickness, _settings.Level);
                    // An optional step on the created pipe, run only when the settings ask for
                    // alignment.
                    if (_settings.AlignPipe)
                    {
                        var uRotateFitting = new AlignElementToAxisUtility(pipe, _document);
                        uRotateFitting.AlignElementToCoordAxis();
                    }
                }
                else if(iResult != 100)
                {
                    CrLog.MessageBox(UI.ResManager.GetString(Properties.Resources.Info), UI.ResManager.GetString(Properties.Resources.FailFitPipe));
                }
            }
        }

        /// <summary>
        /// Adds diameter to the segment's sizes when no existing outer diameter lies within 0.001
        /// of it. The new size uses the value as its outer and nominal diameter and 0.93 of it as
        /// the inner diameter, so 0.2 gives an inner of 0.186.
        /// </summary>
        private void ValidateDiameterInSegment(double diameter)
        {
            var pipeSegment = _settings.PipeSegment;
            var sizes = pipeSegment.GetSizes();
            if (sizes.Any(v => Math.Abs(v.OuterDiameter - diameter) < 0.001))
            {
                return;
            }

            var existSameNominal = RevitVerUtil.ExistSame(diameter, sizes);
            double outerDiameter = diameter, innerDiameter = diameter * 0.93, nominalDiameter = diameter;
            Util.DoTransaction(_document, "Size adding to segment",() =>
            {
                // When RevitVerUtil.ExistSame reports a match for this diameter, the nominal is
                // replaced by the value from GetUniqueNominalDiameter. Otherwise the nominal stays
                // equal to the outer diameter.
                if (existSameNominal)
                {
                    nominalDiameter = RevitVerUtil.GetUniqueNominalDiameter(sizes,outerDiameter);
                    pipeSegment.AddSize(new MEPSize(nominalDiameter, innerDiameter, outerDiameter, true, true));
                }
                else
                {
                    pipeSegment.AddSize(new MEPSize(nominalDiameter, innerDiameter, outerDiameter, true,true));
                }
            });
        }

        /// <summary>
        /// Scans the Segments rule group of the chosen pipe type and returns as soon as a rule
        /// refers to the chosen segment. If none does, it appends a rule for that segment, with an
        /// empty description, in its own transaction.
        /// </summary>
        private void ValidateSegmentInRoutingPreferences()
        {
            var pipeSegmentId = _settings.PipeSegment.Id;

            RoutingPreferenceManager manager = _settings.PipeType.RoutingPreferenceManager;
            var count = manager.GetNumberOfRules(RoutingPreferenceRuleGroupType.Segments);
            for (int i = 0; i < count; i++)
            {
                RoutingPreferenceRule rule = manager.GetRule(RoutingPreferenceRuleGroupType.Segments, i);
                // Each rule's MEPPartId is loaded and cast to PipeSegment so its id can be
                // compared.
                PipeSegment segment = _document.GetElement(rule.MEPPartId) as PipeSegment;
                if (segment.Id == pipeSegmentId)
                {
                    return;
                }
            }
            Util.DoTransaction(_document, "PipeSegment adding to routing preferences", () =>
            {
                RoutingPreferenceRule newRule =
                    new RoutingPreferenceRule(pipeSegmentId, "");
                manager.AddRule(RoutingPreferenceRuleGroupType.Segments, newRule);
            });
        }

        /// <summary>
        /// Offers every size of the chosen segment in PipeCatalogForm, closest first, and stores
        /// the picked or typed diameter plus insulation in _wholeTubeDiameter. Returns false when
        /// the dialog is not confirmed.
        /// </summary>
        private bool SetTypeSettings()
        {
            List<RectObjectData> rectObjectDatas = new List<RectObjectData>();
            var pipeSegment = _settings.PipeSegment;
            var sizes = pipeSegment.GetSizes();
            foreach (var pipeSize in sizes)
            {
                var diameter = pipeSize.OuterDiameter;
                // Signed gap between a catalog size and the fitted pipe diameter. A positive value
                // means the catalog size is larger.
                var error = diameter - ActualPipeDiameter;
                RectObjectData rectObjectData = new RectObjectData
                {
                    Name = pipeSegment.Name,
                    Type = (pipeSegment, pipeSize),
                    Error = error,
                    Size = new PNT2D(diameter, -1)
                };
                rectObjectDatas.Add(rectObjectData);
            }
            // Sorting by absolute error puts the nearest size first. For a fitted 0.15, sizes 0.14
            // and 0.17 have errors -0.01 and 0.02, so 0.14 is listed first.
            rectObjectDatas = rectObjectDatas.OrderBy(v=>Math.Abs(v.Error)).ToList();
            var tubeCatalogFormInput = new TubeCatalogFormInput
            {
                RowsHaveName = true,
                Document = _document,
                RectObjectDatas = rectObjectDatas,
                FitProfileType = FitProfileType.Round,
                Category = BuiltInCategory.OST_PipeCurves,
                OriginalSize = new PNT2D(ActualPipeDiameter, -1),
            };

            using (PipeCatalogForm dlg = new PipeCatalogForm(tubeCatalogFormInput))
            {
                if (dlg.ShowDialog(UITool.GetRevitWindowHandle(_uiDocument)) != System.Windows.Forms.DialogResult.OK)
                {
                    return false;
                }
                double newDiameter;
                // A new type takes the diameter typed in the dialog. Otherwise the selected row's
                // Type tuple is unpacked to read its outer diameter.
                if (dlg.CreateNewType)
                {
                    newDiameter = dlg.ObjectDiameter;
                }
                else
                {
                    newDiameter = (((PipeSegment segment, MEPSize size))dlg.SelectedType).size.OuterDiameter;
                }
                // Adding the insulation back makes ActualPipeDiameter equal the chosen size
                // exactly.
                _wholeTubeDiameter = newDiameter + _settings.InsulationDiameterThickness;
            }

            return true;
        }
        
        
        /// <summary>
        /// Gathers every PipeSegment in the document along with the given lists for FitPipeForm. If
        /// the dialog is not confirmed, settings stays null and the method returns false.
        /// </summary>
        private bool GetSettings(List<Level> levels, List<PipeType> pipeTypes, List<PipingSystemType> pipingSystemTypes, 
            out FitPipeOutput settings)
        {
            settings = null;

            var pipeSegments =  new FilteredElementCollector(_document)
                .OfClass(typeof(PipeSegment))
                .Cast<PipeSegment>().ToList();

            var fitPipeInput = new FitPipeInput();
            fitPipeInput.Levels = levels;
            fitPipeInput.Document = _document;
            fitPipeInput.PipeTypes = pipeTypes;
            fitPipeInput.PipeSegments = pipeSegments;
            fitPipeInput.PipeSystemTypes = pipingSystemTypes;

            using (FitPipeForm dlg = new FitPipeForm(fitPipeInput))
            {
                if (dlg.ShowDialog(UITool.GetRevitWindowHandle(_uiDocument)) != System.Windows.Forms.DialogResult.OK)
                {
                    return false; //Dialog is cancelled by user
                }
                settings = dlg.FitPipeOutput;
            }

            return true;
        }

        /// <summary>
        /// When the document holds no pipe types, this shows a message and returns false, so
        /// Execute stops with Failed.
        /// </summary>
        private bool GetPipeTypes(out List<PipeType> pipeTypes)
        {
            pipeTypes = new FilteredElementCollector(_document).OfClass(typeof(PipeType)).Cast<PipeType>().ToList();
            if (pipeTypes.Any())
                return true;
            var errorMsg = UI.ResManager.GetString(Resources.NoPipeFamiliesImported);
            CrLog.MessageBox(UI.ResManager.GetString(Properties.Resources.Info), errorMsg);
            return false;
        }

        /// <summary>
        /// Same check for piping system types, with its own message.
        /// </summary>
        private bool GetSystemTypes(out List<PipingSystemType> pipeSystemTypes)
        {
            pipeSystemTypes = new FilteredElementCollector(_document).OfClass(typeof(PipingSystemType)).ToElements().Cast<PipingSystemType>().ToList();
            if (pipeSystemTypes.Any())
                return true;
            var systemTypesErrorMsg = UI.ResManager.GetString(Resources.NoPipeSystemType);
            CrLog.MessageBox(UI.ResManager.GetString(Properties.Resources.Info), systemTypesErrorMsg);
            return false;
        }
    }
}
