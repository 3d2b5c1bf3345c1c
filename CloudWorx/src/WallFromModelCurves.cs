/*
 * Builds walls along a list of geometry curves, using settings kept in fields. The constructor
 * fills defaults from the document and reads a reference vector from the slice plane, and
 * PrepareForWalls lets the user change the settings in a dialog. InitCurves supplies the curves,
 * and CreateWalls offsets each one by the chosen location line and creates one wall per curve
 * inside a transaction group. CreateWalls reads whatever the fields hold when it runs, so
 * PrepareForWalls must run first for the user's choices to take effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx.UI;
using CloudWorx.UIDialog;
using CloudWorx.UIDialog.Helpers;
using CloudWorx.Utils;
using CloudWorx.Utils.WallUtils;
using SelviZa.CloudWorx;

namespace CloudWorx;

public class WallFromModelCurves
{
    private Level _wallLevel;
    private Level _wallTopConstraintLevel;
    private WallType _wallType;
    private double _wallThickness;
    private double _wallHeight;
    private double _wallOffset;
    private WallLocation _wallLocation;
    /// <summary>
    /// Second output of SketchUtils.GetSlicePlane, passed to CreateOffset as the reference vector
    /// that decides which side a curve is shifted to.
    /// </summary>
    private readonly XYZ _wallReference;
    private bool _createNewType;

    /// <summary>
    /// Accumulates across InitCurves calls and is never cleared.
    /// </summary>
    private readonly List<Curve> _curves = new List<Curve>();


    private readonly UIDocument _uiDocument;
    private readonly Document _document;
    private readonly List<Level> _levels;
    private readonly List<WallType> _wallTypes;

    private readonly WallCreatorUtil _wallCreatorUtil;

    public WallFromModelCurves(UIDocument uiDocument)
    {
        _uiDocument = uiDocument;
        _document = _uiDocument.Document;
        _wallCreatorUtil = new WallCreatorUtil(_document);
        Document doc = _uiDocument.Document;

        // The first level is the default base level; none is set when the document has no levels,
        // which PrepareForWalls checks.
        Util.GetLevels(_document, out _levels);
        if (_levels.Count > 0)
        {
            _wallLevel = _levels[0];
        }

        _wallTypes = Util.GetElements<WallType>(_document);
        // The default type is the one named "Wall 1", or null when no type has that name.
        _wallType = _wallTypes.FirstOrDefault(q => q.Name == "Wall 1");
        _wallThickness = 1.0;
        _wallHeight = 4.0 * CwApi.GetLengthScale();
        _wallOffset = 0.0;
        _wallLocation = WallLocation.Right;

        // Give the wallline shift a reference
        SketchUtils.GetSlicePlane(doc, out _, out _wallReference);
    }

    public WallFromModelCurves(UIDocument uiDocument,
        List<ModelCurve> modelCurves) : this(uiDocument)
    {
        InitCurves(modelCurves);
    }

    public Result PrepareForWalls()
    {
        // Missing levels fail without a message, while missing wall types are reported before
        // failing.
        if (_levels.Count == 0)
        {
            return Result.Failed;
        }

        if (_wallTypes.Count == 0)
        {
            CrLog.MessageBox(ResManager.GetString(Properties.Resources.Info),
                ResManager.GetString(Properties.Resources.LoadWallTypesFirst));
            return Result.Failed;
        }

        using (PolylineToWallForm polylineToWallForm = new PolylineToWallForm(_document.GetUnits(),
                   _levels, _wallTypes))
        {
            // The dialog is seeded from the current fields, so reopening it shows the previous
            // choices.
            polylineToWallForm.WallSettings.SelectedLevel = _wallLevel;
            polylineToWallForm.WallSettings.TopConstraintLevel = _wallTopConstraintLevel;
            polylineToWallForm.SelectedWallType = _wallType;
            polylineToWallForm.WallLocation = (int)_wallLocation;
            polylineToWallForm.SetWallThickness(_wallThickness);
            polylineToWallForm.WallSettings.SetWallHeight(_wallHeight);
            polylineToWallForm.WallSettings.SetWallOffset(_wallOffset);

            if (polylineToWallForm.ShowDialog(UITool.GetRevitWindowHandle(_uiDocument)) != DialogResult.OK)
            {
                return Result.Cancelled;
            }

            _wallLevel = polylineToWallForm.WallSettings.SelectedLevel;
            _wallTopConstraintLevel = polylineToWallForm.WallSettings.TopConstraintLevel;
            _wallType = polylineToWallForm.SelectedWallType;
            // Apply the selected wall location.
            if (Enum.IsDefined(typeof(WallLocation),
                    polylineToWallForm.WallLocation))
            {
                // An index outside the enum leaves the previous wall location unchanged.
                _wallLocation = (WallLocation)polylineToWallForm.WallLocation;
            }

            _wallThickness = polylineToWallForm.WallThickness;
            _wallHeight = polylineToWallForm.WallSettings.WallHeight;
            _wallOffset = polylineToWallForm.WallSettings.WallOffset;
            _createNewType = polylineToWallForm.CreateNewType;

            return Result.Succeeded;
        }
    }

    public void InitCurves(List<ModelCurve> modelCurves)
    {
        foreach (ModelCurve modelCurve in modelCurves)
        {
            _curves.Add(modelCurve.GeometryCurve);
        }
    }

    public Result CreateWalls(bool checkIfLinesValid = false)
    {
        // The log reads _wallLevel.Name and _wallType.Name, so both must be set by the defaults or
        // by PrepareForWalls before this call.
        CrLog.WriteLine(
            "Create wall(s) on level [{0}] with wall type [{1}], thickness [{2}]",
            _wallLevel.Name, _wallType.Name, _wallThickness);

        ElementId levelElementId = _wallLevel.Id;
        // The type returned by GetWallType, given the new-type flag, thickness and known types,
        // replaces _wallType and supplies the id and width used below.
        _wallType = _wallCreatorUtil.GetWallType(_createNewType, _wallType, _wallThickness, _wallTypes);
        ElementId wallTypeId = _wallType.Id;

        // Left maps to the exterior finish face, Right to the interior finish face, and Centerline
        // keeps the wall centerline.
        WallLocationLine wallLoc = WallLocationLine.WallCenterline;
        if (_wallLocation == WallLocation.Left)
        {
            wallLoc = WallLocationLine.FinishFaceExterior;
        }
        else if (_wallLocation == WallLocation.Right)
        {
            wallLoc = WallLocationLine.FinishFaceInterior;
        }

        // The shift is a factor of the type's width: a factor of 0.5 on a type 0.3 wide moves each
        // curve 0.15, and a factor of 0 leaves curves unmoved.
        double wallLocationOffset = _wallCreatorUtil.GetShiftValue(wallLoc, _wallType);
        int n = 0;
        // The group gathers the wall transaction and the later projection-curve cleanup into one
        // undo step through Assimilate.
        using (TransactionGroup trans = new TransactionGroup(_document, "_cwFitWalls"))
        {
            trans.Start();
            IEnumerable<ModelCurve> projectionCurves = null;
            using (SafeTransaction st = new SafeTransaction(_document, "define wall"))
            {
                st.Start();
                try
                {
                    if (checkIfLinesValid)
                    {
                        // With checkIfLinesValid, walls follow temporary projection curves made by
                        // ModelCurveCreator on _wallLevel instead of the stored curves; those are
                        // deleted after the transaction.
                        projectionCurves = GetProjectionCurves();
                    }

                    IEnumerable<Curve> wallCurves = !checkIfLinesValid ? _curves : projectionCurves.Select(c => c.GeometryCurve);
                    foreach (Curve crv in wallCurves)
                    {
                        // A top constraint level overrides height and offset: a base at 0.0 and a
                        // top at 3.0 give a height of 3.0 and an offset of 0.
                        if (_wallTopConstraintLevel != null)
                        {
                            _wallHeight = _wallTopConstraintLevel.Elevation - _wallLevel.Elevation;
                            _wallOffset = 0;
                        }

                        Curve offset = wallLocationOffset == 0.0 ? crv :
                            crv.CreateOffset(wallLocationOffset * _wallType.Width, _wallReference);

                        // The wall is created unflipped, and as structural only when the active
                        // view's discipline is Structural.
                        Wall wall = Wall.Create(_document, offset, wallTypeId,
                            levelElementId, _wallHeight, _wallOffset, false,
                            _document.ActiveView.Discipline == ViewDiscipline.Structural);
                        // The location line is the face lying on the curve: the body was shifted
                        // off it, so it is the face on the side away from the body.
                        WallLocationLine keyRef = wallLocationOffset == 0.0 ? WallLocationLine.WallCenterline
                            : (offset.Evaluate(0.5, true) - crv.Evaluate(0.5, true)).DotProduct(wall.Orientation) > 0
                                ? WallLocationLine.FinishFaceInterior : WallLocationLine.FinishFaceExterior;
                        // For example, if the offset midpoint moved along the wall's Orientation,
                        // the dot product is positive and FinishFaceInterior is written to
                        // WALL_KEY_REF_PARAM.
                        wall.get_Parameter(BuiltInParameter
                                .WALL_KEY_REF_PARAM)
                            .Set((int)keyRef);

                        _wallCreatorUtil.SetWallTopConstraint(wall, _wallTopConstraintLevel);
                        // n counts the walls actually created, so a later failure still leaves the
                        // count of earlier successes.
                        n++;
                    }
                }
                catch (Exception e)
                {
                    // An exception ends the loop, but the transaction is still committed, keeping
                    // the walls created before the failure.
                    CrLog.ErrorBox(ResManager.GetString(Properties.Resources.Exception), e.Message,
                        e.StackTrace);
                }

                st.Commit();
            }

            if (checkIfLinesValid)
            {
                Util.DeletePolyline(_document, projectionCurves);
            }

            trans.Assimilate();
        }

        // Failed is returned when no wall was created, including when the curve list is empty.
        if (n <= 0)
        {
            return Result.Failed;
        }

        return Result.Succeeded;
    }

    private IEnumerable<ModelCurve> GetProjectionCurves()
    {
        ModelCurveCreator converter = new ModelCurveCreator(_uiDocument.Document, _curves, _wallLevel);
        return converter.GetProjectionCurves();
    }

    /// <summary>
    /// The values are exchanged as integers with the form's WallLocation, so the member order
    /// Centerline, Left, Right fixes the index of each choice.
    /// </summary>
    private enum WallLocation
    {
        Centerline,
        Left,
        Right
    }
}
