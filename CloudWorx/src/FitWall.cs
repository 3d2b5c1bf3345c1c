/*
 * Fits Revit walls to picked surface points. Execute reads the levels and the fit options once,
 * then loops: PickPatch grows a planar patch from a picked point or a fence, the patch vertices
 * give a base line and a normal, GetWallThickness measures the thickness, and the catalog dialog
 * picks or creates a wall type. FixWallNormal orients the normal before GetShiftedBaseLine moves
 * the line by a fraction of the thickness. CreateWall and the parameter setters then run in
 * separate transactions. The steps share state through instance fields that are rewritten on every
 * pass, and a remembered wall type persists across runs in a static field.
 */
namespace CloudWorx
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Autodesk.Revit.Attributes;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;
    using Autodesk.Revit.UI;
    using CloudWorx.UI;
    using CloudWorx.UIDialog;
    using CloudWorx.UIDialog.Helpers;
    using CloudWorx.Utils;
    using CloudWorx.Utils.WallUtils;
    using SelviZa.CloudWorx;
    using SelviZa.CloudWorx.Interface;
    using SelviZa.LinearAlgebra;
    using Properties;
    using Transform = Autodesk.Revit.DB.Transform;

    /// <summary>
    /// The framework calls this class to create patch. Based on the Patch creates Wall
    /// New Wall will be Patch.Normal with slope and will be aligned with the horizontal patch direction.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    public class FitWall : CwExternalCommandModeling
    {
        /// <summary>
        /// Default Revit minimal wall thickness.
        /// </summary>
        public const double MinWallThickness = 1 / 12.0;

        /// <summary>
        /// Upper bound for the automatically measured thickness. In PickPatch, a picked-to-opposite
        /// distance above 3.001 leaves oppositePointSucceeded false, so no thickness is fitted.
        /// </summary>
        private const double WallThicknessMax = 3.001;

        /// <summary>
        /// Lower bound for the same check; a distance below 0.083 is rejected in the same way.
        /// </summary>
        private const double WallThicknessMin = 0.083;

        /// <summary>
        /// Used by WallPatchValidator: (90 - 85) degrees is 5 degrees, whose cosine is about 0.996.
        /// A patch is therefore refused only when its normal is within about 5 degrees of vertical.
        /// </summary>
        private const double VerticalWallDegreesLimit = 85.0;
        private const double VerticalWallSlopeLimit = 1.4835298641951802;

        /// <summary>
        /// Static, so it outlives one Execute call and lets the wall type dialog preselect the last
        /// remembered type on the next run. GetWallType writes it, and sets it back to null when
        /// remembering is turned off.
        /// </summary>
        private static ElementId RememberedWallTypeId;

        /// <summary>
        /// The revit ui document.
        /// </summary>
        private UIDocument _uiDoc;

        /// <summary>
        /// The revit document.
        /// </summary>
        private Document _document;

        /// <summary>
        /// The object to help wall creation tasks.
        /// </summary>
        private WallCreatorUtil _wallCreatorUtil = null;

        /// <summary>
        /// The wall made by the current loop pass. The parameter setters and slope methods read it,
        /// and the next pass replaces it.
        /// </summary>
        private Element wall;

        /// <summary>
        ///  The line what represent a wall.
        /// </summary>
        private Line _baseLine;

        /// <summary>
        /// The type of wall to create.
        /// </summary>
        private WallType _wallType;

        /// <summary>
        /// The list of Revit levels.
        /// </summary>
        private List<Level> _levels;

        /// <summary>
        /// Set from the patch normal on each first pick. Slanted also requires that the user
        /// allowed slanted walls, so a tilted patch still gives a straight wall when that option is
        /// off.
        /// </summary>
        private bool _slantedByPatch;
        private bool Slanted { get { return _slantedByPatch && _wallSettings.allowSlantedWall; } }

        /// <summary>
        /// Output of GetWallThickness. It is false when nothing was measured, and then the fitted
        /// thickness stays NaN; both values go to the wall type dialog.
        /// </summary>
        private bool _thicknessFitted;

        private double _fittedWallThickness;

        /// <summary>
        /// The first pick. FixWallNormal may flip its normal and GetShiftedBaseLine moves its
        /// points, so later steps see the adjusted values.
        /// </summary>
        private PickedPatchData _side1Data;

        /// <summary>
        /// Read once before the loop and reused for every wall made in this run.
        /// </summary>
        private WallSettings _wallSettings = null;

        /// <summary>
        /// Chosen anew for each wall; it supplies the thickness and type used for the shift and for
        /// creation.
        /// </summary>
        private WallTypeSettings _wallTypeSettings = null;

        /// <summary>Options for smart pick</summary>
        public enum SmartPickMode { Closest = 0, Highest, Lowest, Ground };

        /// <summary>
        /// Executes the wall fitting command with next steps:
        /// 1. Get Levels from the current Revit document.
        /// Fail the command if Revit doesn't hold any levels.
        /// 2. Ask the wall settings (levels, pick type, direction) from a user
        /// 3. Ask about a patch
        /// 4. Ask a wall type or create one with specific thickness (only thickness if it's allowed by the method of fitting)
        /// 5. Create wall with determine thickness at specific level, build as slanting or not (depends on the wall normal direction)
        /// 6. Align wall if option is selected.
        /// </summary>
        /// <param name="commandData">The information about the execution of the command.</param>
        /// <returns>A result that occurred during execution.</returns>
        public override Result Execute(ExternalCommandData commandData)
        {
            this._uiDoc = commandData.Application.ActiveUIDocument;
            this._document = this._uiDoc.Document;
            this._wallCreatorUtil = new WallCreatorUtil(this._document);

            // Without levels there is no base level to give Wall.Create, so the command fails at
            // once.
            if (!Util.GetLevels(this._document, out this._levels))
            {
                return Result.Failed;
            }

            if (!this.GetWallSettings(out this._wallSettings))
            {
                return Result.Cancelled;
            }

            // Each pass creates at most one wall. The loop ends only when a pick or dialog is
            // cancelled, which returns Succeeded, so walls already made stay in the document.
            while (true)
            {
                // In two-point mode the first pick is the exterior face and GetWallThickness later
                // asks for the interior one; the other modes ask for a seed.
                string pickPatchPrompt = this._wallSettings.picktype == ResManager.GetString(Resources.SelectTwoPoints)
                    ? ResManager.GetString(Resources.TwoPointsPickPromptExterior)
                    : ResManager.GetString(Resources.PickWallSeed);

                // WallPatchValidator is passed in so that PickPatch keeps asking until it finds a
                // patch that is not near horizontal.
                if (!PickPatch(this._wallSettings.picktype, this._uiDoc, out this._side1Data, pickPatchPrompt, WallPatchValidator))
                {
                    return Result.Succeeded; // user didn't pick any points
                }

                try
                {
                    XYZ normal = this._side1Data.normal;

                    Line line0;
                    // The base line is derived from the patch vertices. A null line or an
                    // exception sends the user back to pick again instead of ending the command.
                    FittingResultInRevit.GetWallParameters(this._side1Data.points, out this._baseLine, ref normal, out line0, false);
                    if (this._baseLine == null)
                    {
                        CrLog.MessageBox(ResManager.GetString(Resources.Info), ResManager.GetString(Resources.FailFitPatch));
                        continue;
                    }
                }
                catch (Exception)
                {
                    CrLog.MessageBox(ResManager.GetString(Resources.Info), ResManager.GetString(Resources.FailFitPatch));
                    continue;
                }


                // The cosine of about 85 (the constant is in radians) is near 0.087, so a normal
                // more than roughly 5 degrees above horizontal is treated as slanted. A tilt either
                // way counts, because the dot product is taken as an absolute value.
                this._slantedByPatch = Math.Abs(this._side1Data.normal.DotProduct(XYZ.BasisZ)) >= Math.Cos(VerticalWallSlopeLimit);

                // Must follow the first pick, because automatic thickness uses the opposite point
                // found there.
                XYZ side2Point;
                if (!this.GetWallThickness(out this._thicknessFitted, out this._fittedWallThickness, out side2Point))
                {
                    return Result.Succeeded;
                }

                // The type dialog comes after thickness so it can show the measured value, and
                // before the shift because GetShiftedBaseLine multiplies by the chosen thickness.
                if (!this.GetWallTypeSettings(out this._wallTypeSettings))
                {
                    return Result.Succeeded;
                }

                // The normal is settled first because both the shift direction and the base line
                // orientation are taken from it.
                this.FixWallNormal(side2Point);

                this._baseLine = this.GetShiftedBaseLine(this._baseLine);

                this._wallType = this.GetWallType();

                // A null wall means a transaction rolled back; the loop then goes on to the next
                // pick without setting parameters.
                this.wall = this.CreateWall();

                if (this.wall != null)
                {
                    this.SetWallParameters();

                    if (this._wallSettings.AlignWall)
                    {
                        AlignElementToAxisUtility alignTool = new AlignElementToAxisUtility(this.wall, this._document);
                        alignTool.AlignElementToCoordAxis();
                    }
                }
            }
        }

        
        /// <summary>
        /// Orients the first patch normal. With two picks the normal ends up pointing toward the
        /// second pick: if that point lies 0.4 behind the face along the normal, the dot product is
        /// -0.4 and the normal is flipped. In the other modes it is compared with the active view
        /// direction instead.
        /// </summary>
        private void FixWallNormal(XYZ side2Point)
        {
            if (this._wallSettings.picktype == ResManager.GetString(Resources.SelectTwoPoints))
            {
                XYZ wall2ptDirection = side2Point - this._side1Data.points[0];
                if (this._side1Data.normal.DotProduct(wall2ptDirection) < 0)
                {
                    this._side1Data.normal *= -1;
                }
            }
            else
            {
                XYZ viewDirection = this._document.ActiveView.ViewDirection;
                bool wallToTheUser = viewDirection.DotProduct(this._side1Data.normal) < 0;
                // For a straight wall, any normal with a negative dot product against the view
                // direction is flipped, so it always ends with a non-negative one.
                bool wallOnSitePointUser = !this.Slanted && wallToTheUser;
                // Since == binds tighter than ^, this is wallToTheUser XOR (choice is Interior).
                // For a slanted wall with Exterior chosen, the flip matches the straight case;
                // with Interior chosen it is reversed.
                bool wallDirectionMatchesUserChoice = wallToTheUser ^ this._wallSettings.WallDirection == FitWallForm.WallDirectionRelativeToView.Interior;
                bool slantedWallOnSitePointExterior = this.Slanted && wallDirectionMatchesUserChoice;
                if (wallOnSitePointUser || slantedWallOnSitePointExterior)
                {
                    this._side1Data.normal *= -1;
                }
            }
        }

        /// <summary>
        /// Through WallCreatorUtil, either creates a type of the given thickness and name or
        /// returns the chosen existing type.
        /// </summary>
        private WallType GetWallType()
        {
            WallType type = this._wallCreatorUtil.GetWallType(
                this._wallTypeSettings.CreateNewType,
                this._wallTypeSettings.WallType,
                this._wallTypeSettings.Thickness,
                this._wallTypeSettings.NewTypeName);
            FitWall.RememberedWallTypeId = this._wallTypeSettings.RememberType ? type.Id : null;
            return type;
        }

        /// <summary>
        /// Moves the patch line along the normal to where the wall's location line must lie, and
        /// reverses the line when needed. It returns a new line and also moves the stored patch
        /// points.
        /// </summary>
        private Line GetShiftedBaseLine(Line baseLine)
        {
            
            // ignoring get direction and wallLocationLine when we pick two points, it had to be center wall by default.
            bool mirrorCurve = this._wallSettings.WallDirection == FitWallForm.WallDirectionRelativeToView.Exterior;

            // With two picks the line goes half a thickness in, to the middle between the faces;
            // otherwise the fraction comes from the chosen location line and wall type.
            double multiplyValue = this._wallSettings.picktype == ResManager.GetString(Resources.SelectTwoPoints)
                ? 0.5
                : this._wallCreatorUtil.GetShiftValue(this._wallSettings.locationLine, this._wallTypeSettings.WallType);
            // Example: two picks, thickness 0.5 and a unit normal give a shift of 0.25 along the
            // normal, toward the second pick. In the other modes Interior makes the fraction
            // negative, so the shift runs against the normal.
            multiplyValue *= (mirrorCurve || this._wallSettings.picktype == ResManager.GetString(Resources.SelectTwoPoints)) ? 1 : -1;

            XYZ shiftVector = this._wallTypeSettings.Thickness * this._side1Data.normal * multiplyValue;

            // moving the base curve of wall
            this._side1Data.points = this._side1Data.points.Select(v => v += shiftVector).ToArray();

            Transform transform = Transform.CreateTranslation(shiftVector);
            baseLine = (Line)baseLine.CreateTransformed(transform);

            XYZ curveNormal = this._side1Data.normal;
            // The sign of (view up × normal) · direction tells which way the line runs relative to
            // the view. The XOR inverts that test when Exterior is chosen outside two-point mode,
            // and a reversed line is rebuilt from its swapped endpoints.
            if ((this._document.ActiveView.UpDirection.CrossProduct(curveNormal).DotProduct(baseLine.Direction) < 0) ^
                (mirrorCurve && this._wallSettings.picktype != ResManager.GetString(Resources.SelectTwoPoints)))
            {
                baseLine = Line.CreateBound(baseLine.GetEndPoint(1), baseLine.GetEndPoint(0));
            }

            return baseLine;
        }

        /// <summary>
        /// For slanted walls, the analytical model is turned off and the slope is set before
        /// height, offset and top constraint. The location line is written last.
        /// </summary>
        private void SetWallParameters()
        {
            if (this.Slanted)
            {
                this.DisableAnalyticalModel();
                this.SetWallSlopeAngle();
            }

            this.SetWallHeight(this.wall);

            this.SetWallOffset(this.wall);

            this.SetWallTopConstraint(this.wall);

            this.SetWallLocationLine(this.wall);
        }

        /// <summary>
        /// Creates the wall on the base level from the shifted line, then assigns the type in a
        /// later transaction. In the straight case it returns null when either transaction rolls
        /// back.
        /// </summary>
        private Element CreateWall()
        {
            Element wall = null;
            // Views of structural discipline create structural walls.
            bool structural = this._document.ActiveView.Discipline == ViewDiscipline.Structural;
            if (this.Slanted)
            {
                Util.DoTransaction(this._document, "Slanted wall creation", () => wall = Wall.Create(this._document, this._baseLine, this._wallSettings.baseLevel.Id, structural));
                if (wall != null)
                {
                    Util.DoTransaction(this._document, "Setting wall type", () => (wall as Wall).WallType = this._wallType);
                }
            }
            else
            {
                if (Util.DoTransaction(
                    this._document, 
                    "Straight wall creation",
                    () => wall = Wall.Create(this._document, this._baseLine, this._wallSettings.baseLevel.Id, structural)) == TransactionStatus.RolledBack)
                {
                    return null;
                }

                // The type is set in a second transaction, after the wall exists. Slanted walls
                // get their type the same way in their own branch.
                if (Util.DoTransaction(this._document, "Setting wall type", () => (wall as Wall).WallType = this._wallType) == TransactionStatus.RolledBack)
                {
                    return null;
                }
            }

            return wall;
        }

        /// <summary>
        /// Returns false only when the second pick of two-point mode is cancelled. In pick-point
        /// mode the thickness is the distance from the picked point to the opposite point PickPatch
        /// found; in two-point mode it comes from the two patches; otherwise thicknessDefined is
        /// false and thickness stays NaN.
        /// </summary>
        private bool GetWallThickness(out bool thicknessDefined, out double thickness, out XYZ side2Point)
        {
            thicknessDefined = true;
            thickness = Double.NaN;
            side2Point = null;

            // If the opposite point was not found or fell outside the allowed range, the
            // pick-point case falls through to the undefined case and side2Point stays null.
            if (this._wallSettings.AutofitThicknessMode && this._side1Data.oppositePointSucceeded)
            {
                thickness = (this._side1Data.pickedPoint - this._side1Data.oppositePoint).GetLength();
                side2Point = this._side1Data.oppositePoint;
            }
            else if (this._wallSettings.ManualThicknessModel)
            {
                PickedPatchData patch2Data;
                if (!FitWall.PickPatch(this._wallSettings.picktype, this._uiDoc, out patch2Data, ResManager.GetString(Resources.TwoPointsPickPromptInterior), WallPatchValidator))
                {
                    return false;  // user didn't pick any points
                }

                thickness = Util.GetWallThickness(this._side1Data.points, patch2Data.points);
                // This point later decides which way FixWallNormal turns the normal.
                side2Point = patch2Data.points[0];
            }
            else
            {
                thicknessDefined = false;
            }

            return true;
        }

        /// <summary>
        /// Lists every wall type in the document, shows the catalog dialog with the measured
        /// thickness, and fills the settings from the user's choice. It returns false when the
        /// dialog is not confirmed.
        /// </summary>
        private bool GetWallTypeSettings(out WallTypeSettings wallTypeSettings)
        {
            wallTypeSettings = null;

            List<WallType> allWallTypes = new FilteredElementCollector(this._document)
                .OfClass(typeof(WallType))
                .ToElements()
                .Cast<WallType>().ToList();

            // When the wall will be slanted, only types accepted for face walls are offered.
            if (this.Slanted)
            {
                // Filter only types which can be used for slanted walls
                allWallTypes = allWallTypes.Where(v => FaceWall.IsWallTypeValidForFaceWall(this._document, v.Id)).ToList();
            }

            // show UI to ask for the wall type
            using (WallCatalogForm fr = new WallCatalogForm(new WallCatalogForm.DataContainer()
            {
                RememberedWallTypeId = RememberedWallTypeId,
                Document = this._document,
                HasWallThickness = this._thicknessFitted,
                WallThickness = this._fittedWallThickness,
                WallTypes = allWallTypes,
            }))
            {
                if (fr.ShowDialog(UITool.GetRevitWindowHandle(this._uiDoc)) != DialogResult.OK)
                {
                    return false;
                }

                // An existing type keeps its own width as the thickness, so the later shift uses
                // the real width of that type.
                wallTypeSettings = new WallTypeSettings
                {
                    CreateNewType = fr.CreateNewType,
                    WallType = fr.SelectedWallType,
                    NewTypeName = fr.WallTypeName,
                    Thickness = fr.CreateNewType ? fr.Thickness : fr.SelectedWallType.Width,
                    RememberType = fr.RememberWallType,
                };
            }

            return true;
        }

        /// <summary>
        /// Shows the fit options dialog once per run; a cancel returns false, and Execute then ends
        /// with Cancelled.
        /// </summary>
        private bool GetWallSettings(out WallSettings settings)
        {
            settings = null;

            // show UI
            using (FitWallForm fr = new FitWallForm(new FitWallForm.FitWallFormInput(this._document, this._levels)))
            {
                if (fr.ShowDialog(UITool.GetRevitWindowHandle(this._uiDoc)) != DialogResult.OK)
                {
                    return false; // user canceled dialog
                }

                settings = new WallSettings(fr.FitWallOutput);
            }

            return true;
        }


        /// <summary>
        /// Shows an error and rejects nearly horizontal patches, whose normal lies within about 5
        /// degrees of vertical; PickPatch then asks again.
        /// </summary>
        private bool WallPatchValidator(PickedPatchData data)
        {
            if (Math.Abs(data.normal.DotProduct(XYZ.BasisZ)) >= Math.Cos((90 - VerticalWallDegreesLimit) * Math.PI / 180))
            {
                CrLog.MessageBox(ResManager.GetString(Resources.Error), ResManager.GetString(Resources.SelectVerticalPlane));
                return false;
            }

            return true;
        }

        private void SetWallLocationLine(Element wall)
        {
            // The location line enum is stored as an integer parameter value.
            Util.DoTransaction(this._document, "Setting wall location line", () =>
                wall.get_Parameter(BuiltInParameter.WALL_KEY_REF_PARAM).Set((int)this._wallSettings.locationLine));
        }

        /// <summary>
        /// Writes the user height only when no top constraint level is chosen; a missing height
        /// parameter is skipped.
        /// </summary>
        private void SetWallHeight(Element wall)
        {
            if (this._wallSettings.IsTopConstraintLevelPresent)
            {
                return;
            }

            Util.DoTransaction(this._document, "Setting wall height parameter", () =>
            {
                Parameter heightParameter = wall.get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM); // final Height Wall
                if (heightParameter != null)
                {
                    heightParameter.Set(this._wallSettings.WallHeight);
                }
            });
        }

        private void SetWallOffset(Element wall)
        {
            // We should not set offset value when top constraint level have chosen
            if (this._wallSettings.IsTopConstraintLevelPresent)
            {
                return;
            }

            Util.DoTransaction(this._document, "Setting wall offset parameter", () =>
            {
                Parameter offsetParameter = wall.get_Parameter(BuiltInParameter.WALL_TOP_OFFSET); // final Offset Wall
                if (offsetParameter != null)
                {
                    offsetParameter.Set(this._wallSettings.WallOffset);
                }
            });
        }

        /// <summary>
        /// Called for every wall, with a top level that may be null; how that is handled is left to
        /// WallCreatorUtil.
        /// </summary>
        private void SetWallTopConstraint(Element wall)
        {
            Util.DoTransaction(this._document, "Setting wall top constraint parameter", () =>
            {
                this._wallCreatorUtil.SetWallTopConstraint(wall, this._wallSettings.topConstraintLevel);
            });
        }

        /// <summary>
        /// Reads the analytical model flag and opens a transaction only when it is 1, so a wall
        /// where it is already off is not changed.
        /// </summary>
        private void DisableAnalyticalModel()
        {
            const int disabledState = 0;
            Parameter isAnalyticalModelEnabled = this.wall.get_Parameter(BuiltInParameter.STRUCTURAL_ANALYTICAL_MODEL);
            if (isAnalyticalModelEnabled.AsInteger() == 1)
            {
                Util.DoTransaction(this._document, "Disable \"Enable Analytical model\" property for the slanted wall", () => isAnalyticalModelEnabled.Set(disabledState));
            }
        }

        /// <summary>
        /// Uses two transactions: the first switches the cross section to single slanted, and the
        /// second sets the angle from vertical.
        /// </summary>
        private void SetWallSlopeAngle()
        {
            Util.DoTransaction(
                this._document,
                "Making straight wall slanted",
                () =>
                {
                    this.wall.get_Parameter(BuiltInParameter.WALL_CROSS_SECTION).Set((int)WallCrossSection.SingleSlanted);
                }
                );

            Util.DoTransaction(
                this._document,
                "Setting slope angle for slanted wall",
                () =>
                {
                    XYZ wallDirection = ((Line)((LocationCurve)this.wall.Location).Curve).Direction;
                    // The angle is 90 degrees minus the angle between the normal and Z, in
                    // radians. Example: a normal with a Z part of 0.5 is 60 degrees from Z, giving
                    // 30 degrees from vertical; a horizontal normal gives 0.
                    double angle = MathUtilities.DegreesToRadians(90) - Math.Acos(XYZ.BasisZ.DotProduct(this._side1Data.normal));

                    // Fix the geometry but making the line of wall to slope to face the Normal
                    //     /
                    //    /
                    // -----  
                    Parameter slantParam = this.wall.get_Parameter(BuiltInParameter.WALL_SINGLE_SLANT_ANGLE_FROM_VERTICAL);

                    // The sign depends on whether the wall line runs along or against normal × Z,
                    // so the lean follows the wall direction relative to the normal.
                    if (wallDirection.DotProduct(this._side1Data.normal.CrossProduct(XYZ.BasisZ)) < 0)
                    {
                        angle *= -1;
                    }

                    slantParam.Set(angle);
                });
        }
        /// <summary>
        /// Construct an instance of the Fit Wall command class.
        /// </summary>
        public FitWall()
        {
        }

        /// <summary>
        /// Represents a data for wall settings, given by user from UI dialog.
        /// </summary>
        public class WallTypeSettings
        {
            /// <summary>
            /// Gets or sets a value indicating whether wall type will be remembered for next fitting.
            /// </summary>
            public bool RememberType { get; set; }

            /// <summary>
            /// Gets or sets a value indicating whether new wall type should be created.
            /// </summary>
            public bool CreateNewType { get; set; }

            /// <summary>
            /// Gets or sets the wall type for a new wall.
            /// </summary>
            public WallType WallType { get; set; }

            /// <summary>
            /// Gets or sets the new wall type name in Revit.
            /// </summary>
            public string NewTypeName { get; set; }

            /// <summary>
            /// Gets or sets the wall thickness in feet.
            /// </summary>
            public double Thickness { get; set; }
        }

        /// <summary>
        /// Read-only copy of the fit dialog output, taken once per run.
        /// </summary>
        public class WallSettings
        {
            public WallSettings(FitWallForm.FitWallFormOutput fitWallFormOutput)
            {
                this.baseLevel = fitWallFormOutput.WallSettings.SelectedLevel;
                this.allowSlantedWall = fitWallFormOutput.AllowSlantedWall;
                this.topConstraintLevel = fitWallFormOutput.WallSettings.TopConstraintLevel;
                this.locationLine = fitWallFormOutput.WallLocationLine;
                this.WallDirection = fitWallFormOutput.WallDirection;
                this.picktype = fitWallFormOutput.PickType;
                this.WallHeight = fitWallFormOutput.WallSettings.WallHeight;
                this.WallOffset = fitWallFormOutput.WallSettings.WallOffset;
                this.AlignWall = fitWallFormOutput.AlignWall;
            }

            public string picktype { get; }
            public Level baseLevel { get; }

            public Level topConstraintLevel { get; }

            public WallLocationLine locationLine { get; }

            public FitWallForm.WallDirectionRelativeToView WallDirection { get; }
            public bool allowSlantedWall { get; }

            public double WallHeight { get; }

            public double WallOffset { get; }

            /// <summary>
            /// The modes are chosen by comparing the pick type with localized resource strings, so
            /// picktype must hold exactly the string the dialog offered. Any other value is handled
            /// as a fence pick, and no thickness is measured.
            /// </summary>
            public bool AutofitThicknessMode => this.picktype == ResManager.GetString(Resources.PickTypePickPoint);
            public bool ManualThicknessModel => this.picktype == ResManager.GetString(Resources.SelectTwoPoints);

            public bool IsTopConstraintLevelPresent => this.topConstraintLevel != null;


            public bool AlignWall { get; }
        }

        /// <summary>
        /// Result of one patch pick, filled step by step by PickPatch and adjusted later by the
        /// helpers of Execute.
        /// </summary>
        public class PickedPatchData
        {
            public ICwPlanarPatch patch;
            /// <summary>
            /// Patch vertices in Revit coordinates, set after the pick loop.
            /// </summary>
            public XYZ[] points;
            public XYZ origin; 
            public XYZ normal;
            /// <summary>
            /// Set only for the two point-based pick types; the opposite-point search runs only
            /// when it is non-null.
            /// </summary>
            public XYZ pickedPoint;
            /// <summary>
            /// Fence vertices, stored only when the fence had any.
            /// </summary>
            public List<XYZ> pickedPoints;
            public XYZ oppositePoint;
            /// <summary>
            /// True only when an opposite point was found and its distance from the picked point
            /// lies between WallThicknessMin and WallThicknessMax.
            /// </summary>
            public bool oppositePointSucceeded;
        }

        /// <summary>
        /// Repeats picking until a patch is fitted and accepted by the validator, then fills the
        /// vertices and, for point picks, looks for the opposite face. It returns false when the
        /// user cancels a pick or fence, and true otherwise.
        /// </summary>
        public static bool PickPatch(
            string picktype,
            UIDocument uiDocument,
            out PickedPatchData data,
            string pickPatchPrompt = null,
            Func<PickedPatchData, bool> validator = null)
        {
            Document document = uiDocument.Document;

            do
            {
                // A new data object is made on each attempt, so nothing from a failed attempt
                // carries over.
                data = new PickedPatchData();
                PNT3D[] snappedPoints = null;
                bool successfulPointPicked = true;

                if (picktype == ResManager.GetString(Resources.PickTypePickPoint) || picktype == ResManager.GetString(Resources.SelectTwoPoints))
                {
                    // Assuming user wants to pick a surface - pick a point
                    data.pickedPoint = PickTool.PickPointCloud(uiDocument, pickPatchPrompt, false);
                    if (data.pickedPoint == null)
                    {
                        //Canceled operation or error
                        return false;
                    }

                    // The point is converted to the document basis before it is used as the single
                    // seed for growing.
                    CwDouble3D pp = ConvertToDocumentBasis.FromXYZPoint(document, data.pickedPoint);
                    CrLog.WriteLine("Fit patch from seed [{0}]", pp);
                    snappedPoints = new[] { CrCvt.ToPNT3D(pp) };
                }
                else
                {
                    // Assuming user wants to pick a group of points - pick a fence
                    FenceTool fence = new FenceTool(uiDocument) { PickPointCloud = true };
                    // The other pick types are fence shapes.
                    FenceToolState fencetoolState = Util.GetFenceType(picktype);
                    int[] fenceData;

                    if (!fence.CreateFence(fencetoolState, out fenceData))
                    {
                        return false; // user canceled fence tool
                    }

                    // A fence with vertices uses their average as one seed for growing; an empty
                    // vertex list falls back to fitting directly from the fence data.
                    successfulPointPicked = fence._Vertices.Count != 0;
                    if (successfulPointPicked)
                    {
                        data.pickedPoints = new List<XYZ>(fence._Vertices);
                        // Example: vertices (0,0,0), (2,0,0) and (1,3,0) sum to (3,3,0), giving a
                        // seed at (1,1,0).
                        XYZ midpoint = fence._Vertices.Aggregate((p1, p2) => p1 + p2);
                        midpoint /= fence._Vertices.Count;
                        snappedPoints = new PNT3D[] { Util.ToPNT3D(midpoint) };
                    }
                    else
                    {
                        snappedPoints = new PNT3D[0];

                        CrLog.WriteLine("Fit patch from fence points.");

                        // obtain view parameters
                        RevitViewCamera camera = CloudWorxProj.GetCameraParameters(uiDocument);

                        LoggerWithTimer.WriteStartMessage("FitFencePatch");
                        int resultCode = CwApi.FitFencePatch(
                            camera._ViewId,
                            fenceData.Length / 2,
                            fenceData,
                            FitParameters.RmsError,
                            1,
                            out int ptsCount,
                            out IntPtr ptrPts,
                            out PNT3D smartSeed,
                            out PNT3D extraPoint, out double dev);
                        LoggerWithTimer.WriteFinishMessage("FitFencePatch");

                        if (resultCode == 0)
                        {
                            // A fence fit is kept only when its deviation is below the RMS limit.
                            // Its normal then comes from extraPoint, and the patch is built from
                            // the returned points.
                            if (dev < FitParameters.RmsError)
                            {
                                data.normal = Util.ToXYZ(extraPoint);

                                CwDouble3D[] pts = Util.GetPoints(ptsCount, ref ptrPts);
                                // GetPoints copies the native buffer, which is then released; the
                                // grow path does the same.
                                CwUtil.FreeMem(ref ptrPts);

                                data.patch = FactoryCreator.ShapeFactory.CreatePatch(ptsCount, pts);
                                CrLog.WriteLine("Fit was successful with deviation = {0}", dev);
                            }
                            else
                            {
                                CrLog.WriteLine("Fit was successful but the quality is bad: deviation = {0}", dev);
                            }
                        }
                        else
                        {
                            CrLog.WriteLine("Failed call to FitFencePatch.");
                        }
                    }
                }

                PNT3D vec = default(PNT3D);

                LoggerWithTimer.WriteStartMessage("GrowPatchA");
                int k;
                IntPtr ptrPts2;
                PNT3D firstPt;
                // Growing is skipped when the fence had no vertices, so a patch from FitFencePatch
                // is kept as is; otherwise the grow result sets the normal, patch and origin.
                if ((successfulPointPicked)
                    && (CwApi.GrowPatchA(
                        snappedPoints,
                        snappedPoints.Length,
                        FitParameters.RmsError,
                        1,
                        out k,
                        out ptrPts2,
                        out firstPt,
                        out vec)
                    == 0))
                {
                    LoggerWithTimer.WriteFinishMessage("GrowPatchA");
                    data.normal = Util.ToXYZ(vec);
                    CwDouble3D[] pts = Util.GetPoints(k, ref ptrPts2);
                    CwUtil.FreeMem(ref ptrPts2);

                    data.patch = FactoryCreator.ShapeFactory.CreatePatch(k, pts);
                    data.origin = Util.ToXYZ(firstPt);
                }
                else
                {
                    LoggerWithTimer.WriteFinishMessage("GrowPatchA");
                    CrLog.WriteLine("Failed call to CwApi_GrowPatchA.");
                }

                // A failed fit shows a message and repeats the attempt. A validator rejection
                // clears the patch without this message, since the validator reports its own.
                if (data.patch == null)
                {
                    CrLog.MessageBox(ResManager.GetString(Resources.Info), ResManager.GetString(Resources.FailFitPatch));
                }
                else
                {
                    CrLog.WriteLine("Found patch origin = [{0}] normal = [{1}]", data.patch.Origin, data.patch.Pose.Rotate(CwDouble3D.ZAxis));

                    if ((validator != null) && (!validator(data)))
                    {
                        data.patch = null;
                    }
                }
            }
            while (data.patch == null);

            FittingResultInRevit fittingResultInRevit = new FittingResultInRevit(uiDocument);
            XYZ[] points = fittingResultInRevit.GetVerticesFromPatch(data.patch);
            // Vertices are taken from the accepted patch through FittingResultInRevit and passed
            // through VerifyFirstPointUnique before they are stored.
            data.points = Util.VerifyFirstPointUnique(points);

            // For point picks, searches along the patch normal from the picked point for points on
            // the far face, which give the automatic thickness.
            if (data.pickedPoint != null)
            {
                PNT3D smartSeed = Util.ToPNT3D(data.pickedPoint);
                string mode = SmartPickMode.Closest.ToString();
                double distBaseline = 0.01;
                int resultPtsCount = 100;
                // Fixed-size buffers of 100 receive the results; ptsCount tells how many were
                // filled.
                PNT3D[] resultPts = new PNT3D[resultPtsCount];
                double[] resultDistances = new double[resultPtsCount];
                PNT3D viewDirection = Util.ToPNT3D(data.normal.Normalize());
                int ptsCount = CwApi.SmartPickPoints(ref smartSeed, ref viewDirection, mode, distBaseline, resultPtsCount, resultPts, resultDistances);
                // The distances from the seed and the points are both sorted ascending by the same
                // distance, so index i in each list refers to the same distance.
                List<double> distances = resultPts.Select(point => (Util.ToXYZ(point) - Util.ToXYZ(smartSeed)).GetLength()).OrderBy(v => v).ToList();
                List<PNT3D> orderedPoints = resultPts.OrderBy(point => (Util.ToXYZ(point) - Util.ToXYZ(smartSeed)).GetLength()).ToList();

                for (int i = 0; i < ptsCount - 1; i++)
                {
                    // The first jump larger than distBaseline between neighbouring distances marks
                    // the far face. Example: sorted distances 0.000, 0.004, 0.009 and 0.52 give a
                    // jump of 0.511 after the third, so the point at 0.52 becomes the opposite
                    // point.
                    if ((distances[i + 1] - distances[i]) > distBaseline)
                    {
                        data.oppositePoint = Util.ToXYZ(orderedPoints[i + 1]);
                        data.oppositePointSucceeded = true;
                        break;
                    }
                }

                // With no such jump, the closest point is used, provided any points were returned.
                if (!data.oppositePointSucceeded)
                {
                    data.oppositePointSucceeded = ptsCount > 0;
                    data.oppositePoint = Util.ToXYZ(orderedPoints[0]);
                }

                if (data.oppositePointSucceeded)
                {
                    double dist = (data.pickedPoint - data.oppositePoint).GetLength();

                    // Example: a distance of 0.52 is kept, while 0.05 or 3.2 clears the flag and
                    // leaves the thickness unmeasured.
                    if (dist > WallThicknessMax || dist < WallThicknessMin)
                    {
                        data.oppositePointSucceeded = false;
                    }
                }
            }

            return true;
        }
    }
    

}
