/*
 * Runs an interactive command that fits flanges to the point cloud and draws them, one per pass,
 * until a step fails. Execute gathers the document's levels and the blind and necked flange
 * families into FitFlangeFormInput and shows FitFlangeForm. It reads the flange type, standard,
 * catalog flag and level from the form once. Each loop pass then builds a fresh FittingToolFlange
 * from those choices, asks for as many seed points as the chosen method needs, fits and draws. The
 * loop ends only when a call inside it throws, and the catch turns that into a successful result.
 */
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using CloudWorx.UIDialog;
using CloudWorx.UIDialog.Helpers;
using SelviZa.RevitModeling;
using MessageBox = System.Windows.Forms.MessageBox;
using Autodesk.Revit.UI.Selection;
using System.Collections.Generic;
using System.Windows.Forms;
using SelviZa.CloudWorx;
using SelviZa.CloudWorx.Interface;
using CloudWorx.UI;

namespace CloudWorx
{
    /// <summary>
    /// In manual mode Revit opens no transaction for the command, so model changes have to be made
    /// inside transactions opened by the called code.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class FitFlange : CwExternalCommandModeling
    {
        /// <summary>
        /// Set at the start of Execute and used for every lookup after that. It is the document of
        /// the view that was active when the command started.
        /// </summary>
        private Document _document;
        public override Result Execute(ExternalCommandData commandData)
        {
            var app = commandData.Application;
            var revitDocument = app.ActiveUIDocument;
            _document = revitDocument.Document;

            List<Level> allLevels;
            // A false result stops the command with Failed before any dialog is shown.
            if (!Util.GetLevels(_document, out allLevels))
            {
                return Result.Failed;
            }
            // Each entry pairs the family found for a flange type with that type, so the form can
            // offer both kinds. Both lookups run on every execution.
            var families = new List<Tuple<Family, FlangeType>>
            {
                Tuple.Create(FittingToolFlange.GetFamily(_document, FlangeType.FlangeBlind), FlangeType.FlangeBlind),
                Tuple.Create(FittingToolFlange.GetFamily(_document, FlangeType.FlangeNecked), FlangeType.FlangeNecked),
            };
            var fitFlangeFormInput = new FitFlangeFormInput();
            fitFlangeFormInput.Levels = allLevels;
            fitFlangeFormInput.Families = families;
            fitFlangeFormInput.Document = _document;
            using (FitFlangeForm dlg = new FitFlangeForm(fitFlangeFormInput))
            {
                // Parenting the dialog to the Revit main window keeps it modal over Revit. Any
                // result other than OK ends the command.
                if (dlg.ShowDialog(UITool.GetRevitWindowHandle(revitDocument)) != System.Windows.Forms.DialogResult.OK)
                {
                    return Result.Cancelled; //Dialog is cancelled by user
                }

                // These choices are read once, before the loop, so every flange placed in this run
                // uses the same type, standard, catalog setting and level.
                var flangeType = dlg.FlangeType;
                var standard = dlg.Standard;
                var useCatalog = dlg.UseCatalog;
                var level = dlg.Level;
                // No condition ends this loop. Each pass places one flange, and control leaves
                // only through the return in the catch.
                while (true)
                {
                    try
                    {
                        // A new tool is made on each pass, so no fit state carries over from the
                        // previous flange.
                        var fitFlange = new FittingToolFlange(revitDocument, _document, FitParameters.RmsError, flangeType,
                            standard, useCatalog,level);
                        
                        // The method is matched by comparing the dialog's text to localized
                        // resource strings, so the form must report exactly the text ResManager
                        // returns here. The neighbor method takes one point with a pipe prompt and
                        // calls FitNeighborPipe instead of FitFlange1P.
                        if (dlg.FlangeMethod == ResManager.GetString(Properties.Resources.FlangeMethodNeighbor))
                        {
                            CwDouble3D seed = Util.GetSeed(_document, revitDocument, ResManager.GetString(Properties.Resources.FlangeNeighborPipe));
                            fitFlange.FitNeighborPipe(seed);
                            fitFlange.DrawFlange();
                        }
                        else if (dlg.FlangeMethod == ResManager.GetString(Properties.Resources.FlangeMethodEast))
                        {
                            // This branch and the four after it use the same seed prompt and
                            // differ only in the FlangeMethodType value passed to FitFlange1P.
                            CwDouble3D seed = Util.GetSeed(_document, revitDocument, ResManager.GetString(Properties.Resources.FlangeSeedPoint));
                            fitFlange.FitFlange1P(seed, FlangeMethodType.East);
                            fitFlange.DrawFlange();
                        }
                        else if (dlg.FlangeMethod == ResManager.GetString(Properties.Resources.FlangeMethodNorth))
                        {
                            CwDouble3D seed = Util.GetSeed(_document, revitDocument, ResManager.GetString(Properties.Resources.FlangeSeedPoint));
                            fitFlange.FitFlange1P(seed, FlangeMethodType.North);
                            fitFlange.DrawFlange();
                        }
                        else if (dlg.FlangeMethod == ResManager.GetString(Properties.Resources.FlangeMethodUp))
                        {
                            CwDouble3D seed = Util.GetSeed(_document, revitDocument, ResManager.GetString(Properties.Resources.FlangeSeedPoint));
                            fitFlange.FitFlange1P(seed, FlangeMethodType.Up);
                            fitFlange.DrawFlange();
                        }
                        else if (dlg.FlangeMethod == ResManager.GetString(Properties.Resources.FlangeMethodViewX))
                        {
                            CwDouble3D seed = Util.GetSeed(_document, revitDocument, ResManager.GetString(Properties.Resources.FlangeSeedPoint));
                            fitFlange.FitFlange1P(seed, FlangeMethodType.ViewX);
                            fitFlange.DrawFlange();
                        }
                        else if (dlg.FlangeMethod == ResManager.GetString(Properties.Resources.FlangeMethodViewY))
                        {
                            CwDouble3D seed = Util.GetSeed(_document, revitDocument, ResManager.GetString(Properties.Resources.FlangeSeedPoint));
                            fitFlange.FitFlange1P(seed, FlangeMethodType.ViewY);
                            fitFlange.DrawFlange();
                        }
                        else if (dlg.FlangeMethod == ResManager.GetString(Properties.Resources.FlangeMethod2point))
                        {
                            // The count 2 matches the two prompts in the array, one prompt per
                            // point.
                            CwDouble3D[] seeds = Util.GetSeeds(_document, revitDocument, 2,
                                new []
                                {
                                    ResManager.GetString(Properties.Resources.Flange1stSeedPoint),
                                    ResManager.GetString(Properties.Resources.Flange2ndSeedPoint)

                                });
                            fitFlange.FitFlange2P(seeds);
                            fitFlange.DrawFlange();
                        }
                        else if (dlg.FlangeMethod == ResManager.GetString(Properties.Resources.FlangeMethod3point))
                        {
                            // Three points, each with its own prompt. FitFlange3P receives the
                            // array exactly as GetSeeds returns it.
                            CwDouble3D[] seeds = Util.GetSeeds(_document, revitDocument, 3,
                                new[]
                                {
                                    ResManager.GetString(Properties.Resources.Flange1stSeedPoint),
                                    ResManager.GetString(Properties.Resources.Flange2ndSeedPoint),
                                    ResManager.GetString(Properties.Resources.Flange3rdSeedPoint)

                                });
                            fitFlange.FitFlange3P(seeds);
                            fitFlange.DrawFlange();
                        }
                    }
                    catch (Exception)
                    {
                        // An exception from picking, fitting or drawing lands here. The catalog
                        // standard is set with -1 and an empty name before the command reports
                        // Succeeded.
                        CwApi.CatalogSetStandard(-1,"");
                        return Result.Succeeded;
                    }
                }
            }
        }
    }

}
