/*
 * Places a rectangular family instance of the subclass's category into a user-picked wall, sized
 * and positioned from a rectangle fitted to the point cloud. Execute reads the active document,
 * shows the settings dialog once, then loops: pick a host wall, hide it, fit a rectangle by the
 * pick method, take two opposite corners onto the wall plane, let the user choose or create a
 * family type near the fitted size, and place the instance in a transaction. The loop repeats
 * while each round succeeds and stops on a cancelled pick, a non-wall pick, a cancelled dialog or
 * a failed fit. State passes between the steps through the protected fields: dialog settings, the
 * current host wall, the open direction and hinge side from the fit, and the last placed instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CloudWorx.UI;
using CloudWorx.Utils;
using CloudWorx.IFitting;
using CloudWorx.Properties;
using CloudWorx.UIDialog;
using SelviZa.CloudWorx;
using SelviZa.CloudWorx.Interface;
using System.Windows.Forms;
using CloudWorx.Utils.Extensions;

namespace CloudWorx
{
    /// <summary>
    /// Subclasses supply the message strings, the category and the two dialog factories; the rest
    /// is shared. The fields are filled in ExecuteInternal and SetFittingSettings before any
    /// fitting runs, and the fitting methods rely on them being set.
    /// </summary>
    public abstract class BaseRectangleFitter : CwExternalCommandModeling
    {
        /// <summary>
        /// Family chosen in the settings dialog; its symbols are the candidate types offered after
        /// each fit.
        /// </summary>
        protected Family _family;
        /// <summary>
        /// Dispatch key for ExecuteFitting; SetFittingSettings assigns Fence.
        /// </summary>
        protected PickType _pickType;
        protected Document _document;
        /// <summary>
        /// Host wall of the current round, replaced by each PickWall call; its plane, level and
        /// orientation drive projection, placement and flipping.
        /// </summary>
        protected Wall _wallToInsertIn;
        protected UIDocument _uiDocument;
        protected UIApplication _uiApplication;

        /// <summary>
        /// When true, _manualSillHeight replaces the fitted bottom offset as the instance sill
        /// height.
        /// </summary>
        protected bool _doManualSillHeight;
        protected double _manualSillHeight;
        protected FamilyInstance _familyInstance;
        /// <summary>
        /// Cast to CYWINDOWFITPARAM.ToolType for the fence auto-detect fit; the point auto-detect
        /// always uses the Window tool type.
        /// </summary>
        protected ElemType _type;
        /// <summary>
        /// Recess depth handed to the auto-detect fit parameters; the plain fence patch fit does
        /// not use it.
        /// </summary>
        protected double _recessDepth;
        /// <summary>
        /// Selects between the auto-detect window fit and the plain planar-patch fence fit.
        /// </summary>
        protected bool _useAutoDetect;
        /// <summary>
        /// Written only by the auto-detect fits and read by SetFamilyInstanceDirections to decide
        /// the facing and hand flips.
        /// </summary>
        protected CYWINDOWINFO.OpenDirectionType _openDirection;
        protected CYWINDOWINFO.HingeSideType _hingeSide;

        #region resource strings
        /// <summary>
        /// Prompt for the first pick; also the prompt for the single point pick.
        /// </summary>
        protected abstract string PickSeed { get; }
        protected abstract string Pick2ndSeed { get; }
        protected abstract string FailedToFit { get; }
        protected abstract string FailedDuringProcess { get; }
        protected abstract string NoFamilies { get; }
        #endregion resource strings

        /// <summary>
        /// Category used to list and load families, to make unique type names and to configure the
        /// type dialog.
        /// </summary>
        protected abstract BuiltInCategory Category { get; }

        /// <summary>
        /// Factory for the settings dialog; SetFittingSettings disposes the returned form after it
        /// closes.
        /// </summary>
        protected abstract IRectangleFitSettings SettingsForm(
            RectangleFitterContainer data);

        /// <summary>
        /// Factory for the type-choice dialog shown after each fit; GetFamilySymbol disposes it.
        /// </summary>
        protected abstract IChooseFamilySymbolForm FamilySymbolForm(
            ChooseTypeFormContainer data);
        
        /// <summary>
        /// Any exception from the whole command is shown in an error box with its type and full
        /// text, and the command then reports Succeeded to Revit.
        /// </summary>
        public override Autodesk.Revit.UI.Result Execute(
            ExternalCommandData commandData)
        {
            try 
            {
                return ExecuteInternal(commandData);
            }
            catch (Exception ex) 
            {
                CrLog.ErrorBox(FailedDuringProcess, ex.GetType().ToString(), ex.ToString());
                return Autodesk.Revit.UI.Result.Succeeded;
            }
        }

        private Result ExecuteInternal(ExternalCommandData commandData)
        {
            // Every later step reads these fields, so they must be set before the settings dialog
            // and the picking loop.
            _uiApplication = commandData.Application;
            _uiDocument = _uiApplication.ActiveUIDocument;
            _document = _uiDocument.Document;

            // Cancelling the dialog, a document without levels or no selected family ends the
            // command as Cancelled before any pick.
            if (!SetFittingSettings())
                return Autodesk.Revit.UI.Result.Cancelled;

            // Each pass handles one wall; the loop ends at the first pass returning false, such as
            // a cancelled wall pick, a non-wall pick, a cancelled type dialog or a failed fit.
            while (CheckWallAndExecuteFitting()) { }

            return Autodesk.Revit.UI.Result.Succeeded;
        }

        private bool CheckWallAndExecuteFitting()
        {
            _wallToInsertIn = PickWall();
            if (null == _wallToInsertIn)
                return false;

            try
            {
                // The wall is hidden in the active view during the fitting and unhidden in
                // finally, so it reappears whether the fitting returns or throws.
                Util.HideElement(_document.ActiveView, _document, _wallToInsertIn.Id);

                return ExecuteFittingAndWallRefresh();
            }
            catch
            {
                throw;
            }
            finally
            {
                Util.UnhideElement(_document.ActiveView, _document, _wallToInsertIn.Id);
            }
        }

        private bool ExecuteFittingAndWallRefresh()
        {
            // false from the fitting means cancel or failure and ends the loop.
            if (!ExecuteFitting())
                return false;
            
            // if fitting was done (not "cancel" is clicked) try update wall properties
            // (only if something was fitted - not for manual method)
            if (_familyInstance == null || !_familyInstance.IsValidObject)
                return true;

            // Sets the sill height 0.001 higher and back to the old value in one transaction; for
            // example 3.0 goes to 3.001 and back to 3.0, so the stored value ends unchanged.
            Util.DoTransaction(_document, "Wall refreshing", () =>
            {
                Parameter recessDepth = _familyInstance.get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM);
                double oldDepth = recessDepth.AsDouble();
                double newDepth = oldDepth + 0.001;
            
                recessDepth.Set(newDepth);
                recessDepth.Set(oldDepth);
            });

            return true;
        }

        private bool ExecuteFitting()
        {
            // SetFittingSettings assigns Fence, so that is the branch taken after the dialog.
            switch (_pickType)
            {
                case PickType.Point:
                    return FitByPoint();

                case PickType.Fence:
                    return FitByFence();

                case PickType.TwoPoints:
                    return FitByTwoPoints();

                default:
                    // An undefined enum value lands here; the exception reaches Execute's error
                    // box.
                    throw new Exception("Unrecognized picktype: " + _pickType);
            }
        }

        private Wall PickWall()
        {
            Reference reference = PickTool.PickObject(_uiDocument, ObjectType.Element,
                ResManager.GetString(Resources.ChooseHostWallToInsertIn));
            Wall hostWall = null;

            if (null != reference)
                hostWall = _document.GetElement(reference.ElementId) as Wall;

            // No element or a non-wall element gives null; the warning shows only when
            // PickTool.Cancelled is false, so a user cancel ends the loop silently.
            if (null == hostWall)
            {
                if (!PickTool.Cancelled)
                    CrLog.MessageBox(ResManager.GetString(Resources.Warning),
                        ResManager.GetString(Resources.NotWallChosen));
                return null;
            }

            return hostWall;
        }

        /// <summary>
        /// Execute manual or auto-detect fitting
        /// </summary>
        /// <param name="obj">For auto-detect is XYZ; for manual is int[]</param>
        private XYZ[] GetPointsFromFitting(object obj)
        {
            // Camera of the active view: its view direction orients the auto-detect fit and its
            // view id ties the fence screen coordinates to that view.
            RevitViewCamera viewCamera = CloudWorxProj.GetCameraParameters(_uiDocument);
            
            // The branch follows _useAutoDetect, not the runtime type of obj, so callers must pass
            // the type that matches the setting.
            if (_useAutoDetect == true)
            {
                // auto detection
                XYZ pickedPoint = (XYZ)obj;
                CYWINDOWFITPARAM fwp = new CYWINDOWFITPARAM(_recessDepth, CYWINDOWFITPARAM.ToolType.Window);
                PNT3D viewDir = -Util.ToPnt3D(viewCamera._ViewCamera.ViewDir);

                CYWINDOWINFO wInfo;
                
                // One seed point; the count argument is seed.Length, which is 1.
                PNT3D[] seed = { Util.ToPNT3D(pickedPoint) };

                // A non-zero return means the fit failed; wInfo is read only after a zero return.
                int iSuccess = CwApi.FitWindowPick(seed, seed.Length, ref fwp, ref viewDir, out wInfo);

                LoggerWithTimer.WriteFinishMessage(GetType());

                // The empty array is the failure signal returned to the callers.
                if (iSuccess != 0)
                {
                    CrLog.ErrorBox(ResManager.GetString(Resources.Error), FailedToFit, "");
                    return new XYZ[0];
                }

                // Stored for SetFamilyInstanceDirections, which runs when the instance is placed.
                _openDirection = wInfo.OpenDirection;
                _hingeSide = wInfo.HingeSide;

                // Corner order is left-up, right-up, right-down, left-down, so indices 0 and 2 are
                // diagonally opposite.
                return new XYZ[]
                {
                    Util.ToXYZ(wInfo.LeftUpPoint),
                    Util.ToXYZ(wInfo.RightUpPoint),
                    Util.ToXYZ(wInfo.RightDownPoint),
                    Util.ToXYZ(wInfo.LeftDownPoint)
                };
            }

            // Screen fence as flat x,y pairs, so the point count passed is Length / 2.
            int[] rectFence = (int[])obj;

            int iResult;
            IntPtr planarOutPtr;
            PNT3D _ptrNormal, _ptrBase;
            double dRMSE;
            // The return value is treated as an error code: zero means success, and iResult then
            // gives the number of points behind planarOutPtr.
            int nIters = CwApi.FitFencePatch(viewCamera._ViewId, rectFence.Length / 2, rectFence,
                FitParameters.RmsError, 1,
                out iResult, out planarOutPtr, out _ptrNormal, out _ptrBase, out dRMSE);

            LoggerWithTimer.WriteFinishMessage(GetType());

            if (nIters != 0)
            {
                CrLog.ErrorBox(ResManager.GetString(Resources.Error), FailedToFit, "");
                return new XYZ[0];
            }

            // Reads iResult points from the native buffer and converts each to a Revit XYZ.
            PNT3D[] pPts = Util.GetPNT3Ds(planarOutPtr, iResult);
            return pPts.Select(v => { return new XYZ(v.x, v.y, v.z); }).ToArray();
        }

        private bool FitByTwoPoints()
        {
            SelviZa.LinearAlgebra.Point2D first;
            // Cancelling either pick ends the round and the wall loop.
            if (!PickTool.PickViewScreenPoint(_uiDocument, PickSeed, out first))
                return false;

            SelviZa.LinearAlgebra.Point2D second;
            if (!PickTool.PickViewScreenPoint(_uiDocument, Pick2ndSeed, out second))
                return false;

            // Axis-aligned screen rectangle from two opposite corners as four x,y pairs: first
            // (100,50) and second (300,200) give 100,50, 300,50, 300,200, 100,200. Coordinates are
            // truncated to int.
            int[] circumscribedFence =
            {
                (int)first.X, (int)first.Y,
                (int)second.X, (int)first.Y,
                (int)second.X, (int)second.Y,
                (int)first.X, (int)second.Y
            };

            LoggerWithTimer.WriteStartMessage(GetType());

            XYZ[] rect = GetPointsFromFitting(circumscribedFence);
            if (rect.Length == 0)
            {
                CrLog.ErrorBox(ResManager.GetString(Resources.Error), FailedToFit, "");
                return false;
            }

            Line baseLine;
            XYZ normal;
            // Derives the wall base line and normal from the fitted corners; the corners are then
            // projected onto the plane through the base line origin with that normal.
            if(!GetWallParameters(rect, out baseLine, out normal))
                return false;

            XYZ wallBasePoint = baseLine.Origin;
            
            // use only left and right points
            XYZ p1 = rect[0];
            // Index 2 is diagonal to index 0, so the pair spans both width and height.
            XYZ p2 = rect[2];
            XYZ projP1 = WorkPlaneUtils.ProjectPointOnPlane(p1, wallBasePoint, normal);
            XYZ projP2 = WorkPlaneUtils.ProjectPointOnPlane(p2, wallBasePoint, normal);
            
            return CreateObjectInWall(projP1, projP2);
        }

        private bool FitByPoint()
        {
            // Picks a point on the cloud; null means cancelled.
            XYZ pickedPoint = PickTool.PickPointCloud(_uiDocument, PickSeed, false);
            if (null == pickedPoint)
                return false;

            LoggerWithTimer.WriteStartMessage(GetType());
            
            // circumscribed rectangle; left upper, right upper, right down, left down corners
            XYZ[] rect = GetPointsFromFitting(pickedPoint);

            Line baseLine;
            XYZ normal;
            if (!GetWallParameters(rect, out baseLine, out normal))
                return false;

            XYZ wallBasePoint = baseLine.Origin;

            // use only left and right points
            XYZ p1 = rect[0];
            XYZ p2 = rect[2];
            XYZ projP1 = WorkPlaneUtils.ProjectPointOnPlane(p1, wallBasePoint, normal);
            XYZ projP2 = WorkPlaneUtils.ProjectPointOnPlane(p2, wallBasePoint, normal);

            return CreateObjectInWall(projP1, projP2);
        }

        private bool FitByFence()
        {
            // Rectangle fence drawn in screen space, returned as x,y pairs like the two-point
            // fence.
            FenceTool ft = new FenceTool(_uiDocument);
            FenceToolState state = FenceToolState.Rectangle;
            ICwPlanarPatch cpp;
            int[] fencePoints;

            if (!ft.CreateFence(state, out fencePoints))
                return false;

            RevitViewCamera viewCamera = CloudWorxProj.GetCameraParameters(_uiDocument);

            CrLog.WriteLine("Fit patch from fence points");

            LoggerWithTimer.WriteStartMessage(GetType());

            XYZ[] rect;
            if (_useAutoDetect == true)
            {
                // Unlike the point path, the tool type comes from the dialog's _type.
                CYWINDOWFITPARAM fwp = new CYWINDOWFITPARAM(_recessDepth, (CYWINDOWFITPARAM.ToolType)_type);
                PNT3D viewDir = -Util.ToPnt3D(viewCamera._ViewCamera.ViewDir);
                
                CYWINDOWINFO wInfo;

                int iSuccess = CwApi.FitWindowFence(viewCamera._ViewId, fencePoints.Length / 2,
                    fencePoints, ref fwp, ref viewDir, out wInfo);

                LoggerWithTimer.WriteFinishMessage(GetType());

                if (iSuccess != 0)
                {
                    CrLog.ErrorBox("Error", FailedToFit, "");
                    return false;
                }

                _openDirection = wInfo.OpenDirection;
                _hingeSide = wInfo.HingeSide;

                // Fitted corners in left-up, right-up, right-down, left-down order, converted to
                // the patch point type.
                CwDouble3D[] points = new CwDouble3D[]
                {
                    ConvertPoint.XYZToCwDouble3D(Util.ToXYZ(wInfo.LeftUpPoint)),
                    ConvertPoint.XYZToCwDouble3D(Util.ToXYZ(wInfo.RightUpPoint)),
                    ConvertPoint.XYZToCwDouble3D(Util.ToXYZ(wInfo.RightDownPoint)),
                    ConvertPoint.XYZToCwDouble3D(Util.ToXYZ(wInfo.LeftDownPoint))
                };

                cpp = FactoryCreator.ShapeFactory.CreatePatch(points.Length, points);
            }
            else
            {
                int iResult;
                IntPtr planarOutPtr;
                PNT3D _ptrNormal, _ptrBase;
                double dRMSE;
                int nIters = CwApi.FitFencePatch(viewCamera._ViewId, fencePoints.Length / 2,
                    fencePoints, FitParameters.RmsError, 1,
                    out iResult, out planarOutPtr, out _ptrNormal, out _ptrBase, out dRMSE);

                LoggerWithTimer.WriteFinishMessage(GetType());

                if (nIters != 0)
                {
                    CrLog.ErrorBox("Error", FailedToFit, "");
                    return false;
                }
                // A fit is accepted only when its RMS deviation is below FitParameters.RmsError;
                // otherwise the round ends with a log line and no dialog.
                if (dRMSE < FitParameters.RmsError)
                {
                    CwDouble3D[] points = Util.GetCwDouble3Ds(planarOutPtr, iResult);
                    cpp = FactoryCreator.ShapeFactory.CreatePatch(iResult, points);
                    CrLog.WriteLine("Fit was successful with deviation = {0}", dRMSE);
                }
                else
                {
                    CrLog.WriteLine("Fit was successful but the quality is bad: deviation = {0}", dRMSE);
                    return false;
                }
            }

            // A null patch is reported as an info message rather than an error.
            if (null == cpp)
            {
                CrLog.MessageBox(ResManager.GetString(Resources.Info), FailedToFit);
                return false;
            }

            FittingResultInRevit frp = new FittingResultInRevit(_uiDocument);
            // Vertices are read back from the patch and corners 0 and 2 used as opposite corners;
            // unlike the other paths they go to CreateObjectInWall without the GetWallParameters
            // projection.
            rect = frp.GetVerticesFromPatch(cpp);

            return CreateObjectInWall(rect[0], rect[2]);
        }

        /// <summary>
        /// Turns two opposite corners into a size and insertion point on the host wall, asks for a
        /// matching type and places the instance; returns false only when the type dialog is
        /// cancelled.
        /// </summary>
        private bool CreateObjectInWall(XYZ p1, XYZ p2)
        {
            // project both points on wall's plane.
            XYZ orientation = _wallToInsertIn.Orientation;

            // The cast requires the wall location to be a straight line; the projection plane
            // passes through its start point with the wall orientation as normal.
            Line curve = (Line)((LocationCurve)_wallToInsertIn.Location).Curve;
            XYZ wallStart = curve.GetEndPoint(0);

            XYZ prP1 = WorkPlaneUtils.ProjectPointOnPlane(p1, wallStart, orientation);
            XYZ prP2 = WorkPlaneUtils.ProjectPointOnPlane(p2, wallStart, orientation);

            // Width is the horizontal distance between the projected points (prP2 dropped to
            // prP1's height) and height is the vertical difference: prP1 (0,0,3) and prP2 (4,0,0)
            // give width 4 and height 3.
            double fitObjWidth = (new XYZ(prP2.X, prP2.Y, prP1.Z) - prP1).GetLength();
            double fitObjHeight = Math.Abs(prP1.Z - prP2.Z);

            // The lower point sets the bottom; in the example prP2 at Z 0 is chosen, so downOffset
            // is 0 minus the wall start Z.
            XYZ bt = prP2.Z < prP1.Z ? prP2 : prP1;
            // absolute distance from wall's start point which is elevation on itself.
            double downOffset = bt.Z - wallStart.Z;

            // Insertion point is centred horizontally at the lower Z; for the example it is
            // (2,0,0).
            XYZ midPoint = new XYZ((prP1.X + prP2.X) / 2d, (prP1.Y + prP2.Y) / 2d, Math.Min(prP1.Z, prP2.Z));

            PNT2D fitObjectSize = new PNT2D(fitObjWidth, fitObjHeight);

            // null means the type dialog was cancelled, which ends the round and the loop.
            FamilySymbol familySymbol = GetFamilySymbol(fitObjectSize);
            if (null == familySymbol)
                return false;

            CreateInsideWallInternal(midPoint, downOffset, familySymbol);

            return true;
        }

        private bool SetFittingSettings()
        {
            // A family counts only if IsFamilyUsable finds a symbol whose size can be set or read.
            List<Family> familyList = Util.GetCategoryFamilies(_document, Category).Where(IsFamilyUsable).ToList();

            if (familyList.Count == 0)
            {
                // With no usable family the category's default family is loaded and the list
                // rebuilt; the list may still be empty when handed to the dialog.
                Util.LoadDefaultFamily(_document, Category);
                familyList = Util.GetCategoryFamilies(_document, Category).Where(IsFamilyUsable).ToList();
            }

            List<Level> levels;
            // A document without levels cancels the command before the dialog opens.
            if (!Util.GetLevels(_document, out levels))
                return false;

            using (var form = SettingsForm(new RectangleFitterContainer
            {
                Levels = levels,
                Families = familyList,
                Document = _document,
                Units = _document.GetUnits()
            }))
            {
                if (form.ShowDialog(UIDialog.Helpers.UITool.GetRevitWindowHandle(_uiDocument)) != DialogResult.OK)
                    return false;

                // Pick type is Fence after the dialog, whatever the form shows.
                _pickType = PickType.Fence;
                _family = form.SelectedFamily;
                _doManualSillHeight = form.DoManualSillHeight;
                _manualSillHeight = form.ManualSillHeight;
                _type = form.Type;
                _recessDepth = form.RecessDepth;
                _useAutoDetect = form.UseAutoDetect;

                if (null == _family)
                {
                    CrLog.ErrorBox(ResManager.GetString(Resources.Error), "Family symbol picking failed.", "");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Scores every symbol of the chosen family against the fitted size and lets the user pick
        /// one or create a new type; returns null on cancel.
        /// </summary>
        private FamilySymbol GetFamilySymbol(PNT2D fitObjectSize)
        {
            List<FamilySymbol> symbols = Util.GetFamilySymbols(_document, _family);
            List<PNT2D> sizes = symbols.Select(GetSize).ToList();
            // Each symbol's Error is its distance from the fitted size as computed by
            // Util.GetDistances, in the same order as symbols.
            List<double> distances = Util.GetDistances(sizes, fitObjectSize);

            List<RectObjectData> dataList = new List<RectObjectData>();
            for (int i = 0; i < symbols.Count; i++)
            {
                RectObjectData rdata = new RectObjectData
                {
                    Size = sizes[i],
                    Error = distances[i],
                    Type = symbols[i],
                    Name = symbols[i].Name,
                };
                dataList.Add(rdata);
            }

            // Usable tells the dialog whether any symbol has editable width and height, which
            // creating a new type relies on.
            ChooseTypeFormContainer denseData = new ChooseTypeFormContainer
            {
                Category = Category,
                Document = _document,
                OriginalSize = fitObjectSize,
                RectObjectDatas = dataList,
                Usable = symbols.Find(IsFamilySymbolUsable) != null,
            };

            using (var wallTypeForm = FamilySymbolForm(denseData))
            {
                if (wallTypeForm.ShowDialog(UIDialog.Helpers.UITool.GetRevitWindowHandle(_uiDocument)) != DialogResult.OK)
                    return null;

                String fsName = wallTypeForm.NewTypeName;
                Boolean createFamilySymbol = wallTypeForm.CreateNewFamilySymbol;

                FamilySymbol resultSymbol = wallTypeForm.SelectedFamilySymbol;

                // A new type is a copy of the first usable symbol, not of the selected one; it
                // takes the dialog's name or that symbol's name, made unique in the category, plus
                // the dialog's width and height.
                if (createFamilySymbol)
                {
                    // Duplicate and the parameter sets need an open transaction, committed before
                    // the symbol is returned for placement.
                    using (SafeTransaction transSymbolType = new SafeTransaction(_document))
                    {
                        transSymbolType.Start("New type creation");

                        resultSymbol = symbols.Find(IsFamilySymbolUsable);
                        string preName = string.IsNullOrWhiteSpace(fsName) ? resultSymbol.Name : fsName;
                        string newName = Util.CreateUniqueName(_document, Category, preName);
                        resultSymbol = resultSymbol.Duplicate(newName) as FamilySymbol;
                        resultSymbol.get_Parameter(BuiltInParameter.WINDOW_WIDTH).Set(wallTypeForm.ObjectWidth);
                        resultSymbol.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).Set(wallTypeForm.ObjectHeight);

                        transSymbolType.Commit();
                    }
                }

                return resultSymbol;
            }
        }

        /// <summary>
        /// A family is usable as soon as one symbol passes any one test: editable width and height
        /// with values, both GetSize values non-zero, or a name with at least two digit groups such
        /// as 900 x 1200.
        /// </summary>
        private bool IsFamilyUsable(Family family)
        {
            foreach (FamilySymbol fs in Util.GetFamilySymbols(_document, family))
            {
                // Splitting on runs of non-digits leaves the digit groups plus empty strings at
                // the ends, which the count below ignores.
                string[] trKeys = Regex.Split(fs.Name, @"\D+");
                PNT2D fsSize = GetSize(fs);

                if (!IsFamilySymbolUsable(fs) 
                    && (fsSize.x == 0 || fsSize.y == 0) 
                    && ! (trKeys != null && trKeys.Count(x => x != String.Empty) >= 2))
                        continue;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Both built-in width and height parameters must be writable and hold a value; such a
        /// symbol can be resized when a new type is created.
        /// </summary>
        private bool IsFamilySymbolUsable(FamilySymbol symbol)
        {
            Parameter width = symbol.get_Parameter(BuiltInParameter.WINDOW_WIDTH);
            Parameter height = symbol.get_Parameter(BuiltInParameter.WINDOW_HEIGHT);

            return !width.IsReadOnly && !height.IsReadOnly &&
                   width.HasValue && height.HasValue;
        }

        /// <summary>
        /// Returns the family symbol size determined by its name.
        /// </summary>
        /// <param name="familySymbol">Family symbol.</param>
        private static PNT2D GetSize(FamilySymbol familySymbol)
        {
            // Digit groups of the name in order; the first two are taken as width and height.
            var matches = Regex.Split(familySymbol.Name, @"\D+").Where(x => x != String.Empty).ToList();
            // Unit markers: two apostrophes mean inches, one means feet, a lowercase m with no mm
            // means metres, anything else millimetres. Inches are tested first because a name with
            // two apostrophes also contains one.
            bool isInches = familySymbol.Name.Contains("''");
            bool isFeets = familySymbol.Name.Contains('\'');
            bool isMeters = familySymbol.Name.Contains('m') && !familySymbol.Name.Contains("mm");

            double width = familySymbol.get_Parameter(BuiltInParameter.WINDOW_WIDTH).AsDouble();
            double height = familySymbol.get_Parameter(BuiltInParameter.WINDOW_HEIGHT).AsDouble();

            // Name parsing is a fallback used only when either stored parameter is zero; with
            // fewer than two digit groups the parameter values are returned as they are.
            if (width == 0 || height == 0)
            {
                if (matches != null && matches.Count >= 2)
                {
                    // For example 36'' x 48'' gives 36 and 48 read as inches and converted to
                    // feet; 900 x 1200 has no marker and is read as millimetres.
                    double w = Double.Parse(matches[0]);
                    double h = Double.Parse(matches[1]);

                    if (isInches)
                    {
                        width = w.ConvertInchesToFeets();
                        height = h.ConvertInchesToFeets();
                    }
                    else if (isFeets)
                    {
                        width = w;
                        height = h;
                    }
                    else if (isMeters)
                    {
                        width = w.ConvertMetersToFeets();
                        height = h.ConvertMetersToFeets();
                    }
                    else
                    {
                        width = w.ConvertMillimetersToFeets();
                        height = h.ConvertMillimetersToFeets();
                    }
                }
            }

            return new PNT2D(width, height);
        }

        /// <summary>
        /// Places the instance in the host wall at the wall's level in one transaction, sets its
        /// sill height and orientation, and keeps it in _familyInstance for the refresh step.
        /// </summary>
        private void CreateInsideWallInternal(XYZ position, double downOffset,
            FamilySymbol familySymbol)
        {
            using (Transaction trans = new Transaction(_document, "Family instance creation"))
            {
                trans.Start();

                // Revit requires the symbol to be active before an instance of it is created.
                familySymbol.Activate();

                Level level = (Level)_document.GetElement(_wallToInsertIn.LevelId);

                _familyInstance = _document.Create.NewFamilyInstance(
                    position, familySymbol, _wallToInsertIn, level, StructuralType.NonStructural);

                Parameter sillHeight = _familyInstance.get_Parameter(BuiltInParameter.INSTANCE_SILL_HEIGHT_PARAM);
                
                // if true - use manual sill height else use auto detected height
                // user can set a new value in UI even in 'auto detect' mode
                if (_doManualSillHeight)
                    sillHeight.Set(_manualSillHeight);
                else
                    sillHeight.Set(downOffset);

                // Runs inside the same transaction, so the flips commit together with the
                // instance.
                SetFamilyInstanceDirections();

                trans.Commit();
            }
        }

        /// <summary>
        /// Retrieves wall parameters from the fitted vertices.
        /// </summary>
        /// <param name="vertices">Vertices of cloud wall side.</param>
        /// <param name="baseLine">If succeeded - Wall base line location;<br/>
        /// If failed or isn't set to retrieve is <code>null</code>.</param>
        /// <param name="normal">Wall normal oriented in view camera.</param>
        private bool GetWallParameters(XYZ[] vertices, out Line baseLine, out XYZ normal)
        {
            // Outputs start null so a failed or throwing call leaves them null; normal is passed
            // by ref and starts unset.
            normal = null;
            baseLine = null;

            Line sideLine;
            try
            {
                // Any exception from the static helper is swallowed and reported as false without
                // a message.
                FittingResultInRevit.GetWallParameters(vertices, out baseLine, ref normal, out sideLine, false);
            }
            catch
            {
                return false;
            }

            // A null base line is the one failure case that shows an error box.
            if (null == baseLine)
            {
                CrLog.ErrorBox(ResManager.GetString(Resources.Error), FailedToFit);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Flips the new instance so its facing and hand match the fitted open direction and hinge
        /// side, depending on whether the view looks against the wall orientation.
        /// </summary>
        private void SetFamilyInstanceDirections()
        {
            try
            {
                PNT3D viewDir = Util.ToPnt3D(CloudWorxProj.GetCameraParameters(_uiDocument)._ViewCamera.ViewDir);
                PNT3D wallOrientation = Util.ToPNT3D(_wallToInsertIn.Orientation);

                // if angle value is less that 0 then othorhonal vectors are opposite. Otherwise they are codirected

                // check OpenDirection relatively with wall line direction
                bool isViewReduntant = viewDir.Dot(wallOrientation) < 0; //revit wall direction is opposite

                // Facing flips for Out when the view is against the wall orientation or for In
                // when it is not; hand flips the same way for Right and Left hinges. Other enum
                // values cause no flip.
                if ((_openDirection == CYWINDOWINFO.OpenDirectionType.Out & isViewReduntant) ||
                   (_openDirection == CYWINDOWINFO.OpenDirectionType.In & !isViewReduntant))
                    _familyInstance.flipFacing();
                if ((_hingeSide == CYWINDOWINFO.HingeSideType.Right & isViewReduntant) ||
                   (_hingeSide == CYWINDOWINFO.HingeSideType.Left & !isViewReduntant))
                    _familyInstance.flipHand();
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the surrounding placement transaction still commits.
                CrLog.WriteLine("Error while setting family instance directions", ex.ToString());
            }
        }
    }
}
