/*
 * Lets the user pick a patch, usually on a point cloud, and builds a Revit floor or roof that fits
 * it, repeating until the pick is cancelled. DoFitting reads the patch, makes its normal point
 * upward, derives the slope and the outline points, and records the lowest point and target Z in
 * shared fields. It then routes to CreateFloor or CreateRoof. CreateRoof calls TryGetBaseLine
 * first because that method can rotate and shift the outline points. Each model change runs in its
 * own transaction through Util.DoTransaction, and FitOverlapFailuresPreprocessor drops
 * inaccurate-line warnings during creation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Coe.CoePluginHelper.Revit;
using CoreGeometry;
using CloudWorx.Properties;
using CloudWorx.Tools.FitFloor;
using CloudWorx.Tools.FitOverlap;
using CloudWorx.UI;
using CloudWorx.UIDialog.Helpers;
using CloudWorx.Utils.Extensions;

namespace CloudWorx
{
  [Transaction(TransactionMode.Manual)]
  public class FitOverlapCommand : CwExternalCommand
  {
    private const double HorizontalFloorMaxSlope = Math.PI / 36;
    /// <summary>
    /// Upper limit in radians for the slope from DoFitting; patches steeper than this are rejected.
    /// </summary>
    private const double MaxSlope = 1.4835298641951802;
    /// <summary>
    /// One degree; TryGetBaseLine treats planes tilted less than this as flat and uses edge 0 as
    /// the slope edge.
    /// </summary>
    private const double RoofBaselineMinAngle = Math.PI / 180;

    private Document _document;
    private UIDocument _uiDocument;

    private FitOverlapSettings _settings;

    private FitWall.PickedPatchData _pickedPatchData;
    private double _slopeAngle;
    private XYZ _lowestPoint;
    private double _overlapZ;
    private List<XYZ> _projectedOnPatchPoints;
    private bool _structuralView;
    private List<RoofType> _roofTypes;

    public override Result Execute(ExternalCommandData commandData)
    {
      try
      {
        return ExecuteInternal(commandData);
      }
      catch (Exception e)
      {
        // Any exception is shown in an error box, and the command still reports Succeeded.
        CrLog.ErrorBox("Error occured during FitOverlapCommand", "" + e, e.StackTrace);
      }

      return Result.Succeeded;
    }

    private Result ExecuteInternal(ExternalCommandData commandData)
    {
      _uiDocument = commandData.Application.ActiveUIDocument;
      _document = _uiDocument.Document;

      _roofTypes = _document.GetElements<RoofType>();

      if (!Util.GetLevels(_document, out var levels))
      {
        return Result.Failed;
      }

      var formInput = new FitOverlapFormInput()
      {
        Levels = levels,
        Document = _document,
        FloorTypes = _document.GetElements<FloorType>(),
        RoofTypes = _roofTypes
      };

      using (var fitOverlapUiForm = new FitOverlapForm(formInput))
      {
        if (fitOverlapUiForm.ShowDialog(_uiDocument.GetRevitWindowHandle())
            != System.Windows.Forms.DialogResult.OK)
        {
          return Result.Cancelled;
        }

        _settings = fitOverlapUiForm.FitSettings;
      }

      // Only a cancelled pick ends the loop; a Failed fit lets the user pick another patch.
      while (DoFitting() != Result.Cancelled)
      {
      };

      return Result.Succeeded;
    }

    private Result DoFitting()
    {
      if (!FitWall.PickPatch(_settings.PickType, _uiDocument, out _pickedPatchData))
        return Result.Cancelled;

      _structuralView = _document.ActiveView.Discipline == ViewDiscipline.Structural;
      // Flipping a downward normal keeps the Acos below in the 0 to pi/2 range, so a slope never
      // exceeds a right angle.
      if (_pickedPatchData.normal.DotProduct(XYZ.BasisZ) < 0)
      {
        _pickedPatchData.normal *= -1.0;
      }

      _slopeAngle = Math.Acos(_pickedPatchData.normal.DotProduct(XYZ.BasisZ));

      if (_slopeAngle > MaxSlope)
      {
        CrLog.ErrorBox(ResManager.GetString(Resources.Failed), _settings.OverlapType == OverlapType.Floor ?
            ResManager.GetString(Resources.PleaseSelectPlaneForFloor) : ResManager.GetString(Resources.PleaseSelectPlaneForRoof));
        return Result.Failed;
      }

      // Polygon picks are projected onto the patch plane so that every outline vertex lies on the
      // fitted plane; other pick types already supply plane points.
      if (_settings.PickType == ResManager.GetString(Resources.PickTypePolygon))
      {
        //project points on plane
        _projectedOnPatchPoints = _pickedPatchData.pickedPoints
            .Select(v => WorkPlaneUtils.ProjectPointOnPlane(v, _pickedPatchData.origin, _pickedPatchData.normal)).ToList();
      }
      else
      {
        _projectedOnPatchPoints = new List<XYZ>(_pickedPatchData.points);
      }

      SetLowestPoint();

      if (_settings.OverlapType == OverlapType.Floor)
      {
        return CreateFloor();
      }

      if (_settings.OverlapType == OverlapType.Roof)
      {
        return CreateRoof();
      }

      // This exception reaches Execute's catch, which shows an error box.
      throw new Exception("Unrecognized OverlapType");
    }

    private void SetLowestPoint()
    {
      _lowestPoint = _projectedOnPatchPoints.GetMin(v => v.Z);
      // With AutoOffset the target Z is the absolute height of the lowest outline point; otherwise
      // it is the user's HeightOffset value.
      _overlapZ = _settings.AutoOffset ? _lowestPoint.Z : _settings.HeightOffset;
    }

    Result CreateRoof()
    {
      // This must run before the profile is built, because it may rotate the outline and move it
      // vertically.
      var baseLineDefined = TryGetBaseLine(out var baseLineIndex);

      var profile = new CurveArray();
      for (int i = 0; i < _projectedOnPatchPoints.Count; i++)
      {
        int nextIndex = (i + 1) % _projectedOnPatchPoints.Count;
        var p2 = _projectedOnPatchPoints[nextIndex];
        // Every vertex is flattened to the target Z, and the modulo index closes the loop from the
        // last point back to the first.
        var lp = new XYZ(_projectedOnPatchPoints[i].X, _projectedOnPatchPoints[i].Y, _overlapZ);
        var p = new XYZ(p2.X, p2.Y, _overlapZ);
        profile.AppendLineToProfile(_document, lp, p);
      }

      if (!baseLineDefined)
      {
        CrLog.ErrorBox(ResManager.GetString(Resources.Error), ResManager.GetString(Resources.FailFitPatch));
        return Result.Failed;
      }

      FootPrintRoof roof = null;
      var toRetult = Result.Succeeded;
      Util.DoTransaction(_document, "FootPrintRoof creating", t =>
      {
        var failureOptions = t.GetFailureHandlingOptions();
        failureOptions.SetFailuresPreprocessor(new FitOverlapFailuresPreprocessor());
        t.SetFailureHandlingOptions(failureOptions);

        try
        {
          var footPrintToModelCurveMapping = new ModelCurveArray();

          // Sloped Glazing types are not given a slope below, so the roof is created with the
          // first other type and switched to the selected one afterwards in SetRoofType.
          RoofType roofType = IsNecessaryToUpdateRoofType()
            ? _roofTypes.First(rt => !IsSlopedGlazingRoof(rt))
            : _settings.SelectedRoofType;

          roof = _document.Create.NewFootPrintRoof(profile, _settings.Level, roofType, out footPrintToModelCurveMapping);

          if (!IsSlopedGlazingRoof(roofType))
          {
            SetRoofSlope(footPrintToModelCurveMapping, roof, baseLineIndex);
          }
          
          // Gives the vertical depth of a slab cut at the slope angle; for example, a thickness of
          // 1 at 60 degrees gives 1 / 0.5 = 2.
          var thickness = GetThickness() / Math.Cos(_slopeAngle);

          // Under AutoOffset, _overlapZ is an absolute height, so the level elevation is
          // subtracted to make the offset relative to the level.
          var offset = _overlapZ - thickness - (_settings.AutoOffset ? _settings.Level.Elevation : 0.0);
          if (_settings.Orientation == OverlapOrientation.AlongBottoms)
          {
            offset += GetThickness();
          }

          roof.get_Parameter(BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM).Set(offset);
        }
        catch (Exception e)
        {
          CrLog.WriteLine2(e.ToString());
          toRetult = Result.Failed;
          CrLog.ErrorBox(ResManager.GetString(Resources.Error), ResManager.GetString(Resources.FailFitPatch));
        }
      });

      // The type switch runs only after the roof was created without error.
      if (toRetult == Result.Succeeded && IsNecessaryToUpdateRoofType())
      {
        return SetRoofType(roof);
      }

      return toRetult;
    }

    /// <summary>
    /// Picks the footprint edge that defines the roof slope: one of the two edges at the lowest
    /// point, whichever is closest in direction to the plane's horizontal line (Z cross normal).
    /// </summary>
    private bool TryGetBaseLine(out int baseLineIndex)
    {
      var normalAngle = Math.Acos(Math.Abs(_pickedPatchData.normal.DotProduct(XYZ.BasisZ)));
      if (normalAngle <= RoofBaselineMinAngle)
      {
        baseLineIndex = 0;
        return true;
      }

      baseLineIndex = -1;
      var baseLineFounded = false;
      var minAngle = double.MaxValue;
      // This computed centre is not read anywhere else in this method.
      var polygonCenter = _projectedOnPatchPoints.Aggregate((a, b) => a + b) / _projectedOnPatchPoints.Count;

      for (var i = 0; i < _projectedOnPatchPoints.Count; i++)
      {
        var pi = _projectedOnPatchPoints[i];

        var nextIndex = (i + 1) % _projectedOnPatchPoints.Count;
        var pj = _projectedOnPatchPoints[nextIndex];

        var v1 = pi - _lowestPoint;
        var v2 = pj - _lowestPoint;

        // Only edges that have the lowest point as one of their ends are considered.
        if (!v1.IsZeroLength() && !v2.IsZeroLength())
          continue;

        // The direction always points away from the lowest point, and the Abs on the next line
        // makes the sign irrelevant.
        var lineVector = v1.IsZeroLength() ? (pj - pi).Normalize() : (pi - pj).Normalize();
        var lineAngle = Math.Acos(Math.Abs(XYZ.BasisZ.CrossProduct(_pickedPatchData.normal).Normalize().DotProduct(lineVector)));
        if (!(lineAngle < minAngle))
          continue;

        minAngle = lineAngle;
        baseLineIndex = i;
        baseLineFounded = true;
      }

      // The outline is turned inside its plane about the lowest point by the smallest angle found.
      var transform = Transform.CreateRotation(_pickedPatchData.normal, minAngle);
      var rotationCenter = _lowestPoint;
      _projectedOnPatchPoints = _projectedOnPatchPoints.Select(v => transform.OfPoint(v - rotationCenter) + rotationCenter).ToList();

      var curLowestPoint = _projectedOnPatchPoints.GetMin(v => v.Z);
      var lowestZ = _settings.AutoOffset ? curLowestPoint.Z : _settings.HeightOffset;
      // The shift puts the new lowest point back at _overlapZ; for a manual offset lowestZ already
      // equals _overlapZ, so the shift is zero.
      var delta = new XYZ(0, 0, _overlapZ - lowestZ);
      _projectedOnPatchPoints = _projectedOnPatchPoints.Select(v => v + delta).ToList();

      return baseLineFounded;
    }

    bool IsNecessaryToUpdateRoofType()
    {
      return IsSlopedGlazingRoof(_settings.SelectedRoofType) 
         && _roofTypes.Count > 1;
    }

    bool IsSlopedGlazingRoof(RoofType roofType)
    {
      return string.Equals(roofType.FamilyName, "Sloped Glazing");
    }

    /// <summary>
    /// Marks only the curve at baseLineIndex as slope-defining, counted in the order of the
    /// footprint mapping.
    /// </summary>
    void SetRoofSlope(ModelCurveArray footPrintToModelCurveMapping, FootPrintRoof roof, int baseLineIndex)
    {
      ModelCurveArrayIterator iterator = footPrintToModelCurveMapping.ForwardIterator();
      iterator.Reset();
      var i = 0;

      while (iterator.MoveNext())
      {
        if (i++ == baseLineIndex)
        {
          var modelCurve = (ModelCurve)iterator.Current;
          roof.set_DefinesSlope(modelCurve, true);
          roof.set_SlopeAngle(modelCurve, _slopeAngle);
          break;
        }
      }

      // ROOF_SLOPE is given as rise over run, for example tan(45 degrees) = 1.0.
      roof.get_Parameter(BuiltInParameter.ROOF_SLOPE).Set(Math.Tan(_slopeAngle));
    }

    /// <summary>
    /// Runs in its own transaction after the roof exists; failures are logged and returned as
    /// Failed.
    /// </summary>
    Result SetRoofType(FootPrintRoof roof)
    {
      var result = Result.Succeeded;
      Util.DoTransaction(_document, "Setting roof type", t =>
      {
        try
        {
          roof.RoofType = _settings.SelectedRoofType;
        }
        catch (Exception e)
        {
          CrLog.WriteLine2(e.ToString());
          CrLog.ErrorBox(ResManager.GetString(Resources.Error), ResManager.GetString(Resources.FailSetRoofType));
          result = Result.Failed;
        }
      });
      return result;
    }

    Result CreateFloor()
    {
      // The normal's horizontal part is the direction of steepest slope; crossing the normal with
      // it gives a horizontal axis lying in the patch plane.
      var planeXProjectedNormal = new XYZ(_pickedPatchData.normal.X, _pickedPatchData.normal.Y, 0).Normalize();
      var planeLeftWardVector = _pickedPatchData.normal.CrossProduct(planeXProjectedNormal).Normalize();

      var pointsOnPatchPlane = _projectedOnPatchPoints;
      if (!_pickedPatchData.normal.IsAlmostEqualTo(XYZ.BasisZ))
      {
        if (_slopeAngle <= HorizontalFloorMaxSlope)
        {
          // Nearly flat patches (5 degrees or less) are rotated about that in-plane horizontal
          // axis through the lowest point, which lays them flat at the lowest point's height.
          var rotation = Transform.CreateRotationAtPoint(planeLeftWardVector, -_slopeAngle, _lowestPoint);
          pointsOnPatchPlane = pointsOnPatchPlane.Select(v => rotation.OfPoint(v)).ToList();
        }
        else
        {
          if (_settings.SelectedFloorType.IsFoundationSlab)
          {
            CrLog.ErrorBox(ResManager.GetString(Resources.Error), ResManager.GetString(Resources.SelectedFloorTypeOnlyHorizontal));
            return Result.Failed;
          }

          //Sloped floor only
          //move all points on building level plane
          var zLevelPosition = _settings.AutoOffset ? pointsOnPatchPlane.Min(v => v.Z) : _settings.Level.Elevation + _settings.HeightOffset;
          pointsOnPatchPlane = pointsOnPatchPlane.Select(v => new XYZ(v.X, v.Y, zLevelPosition)).ToList();
        }
      }

      var profile = new CurveArray();
      for (int i = 0; i < pointsOnPatchPlane.Count - 1; i++)
      {
        profile.AppendLineToProfile(_document, pointsOnPatchPlane[i], pointsOnPatchPlane[i + 1]);
      }

      // Closes the loop from the last point back to the first.
      profile.Append(Line.CreateBound(pointsOnPatchPlane[pointsOnPatchPlane.Count - 1], pointsOnPatchPlane[0]));

      if (_slopeAngle <= HorizontalFloorMaxSlope || _settings.SelectedFloorType.IsFoundationSlab)
      {
        return CreateHorizontalFloor(profile);
      }

      return CreateSlopedFloor(profile, _slopeAngle, planeXProjectedNormal);
    }

    Result CreateHorizontalFloor(CurveArray profile)
    {
      Floor floor = null;

      // Flattens the profile onto the plane given by the project transform's Z axis before the
      // floor is created.
      profile = profile.ProjectLineArrayOnPlane(_document, PointCloudInstanceMaintain.GetProjectTransform(_document).BasisZ);

      Util.DoTransaction(_document, "Horizontal floor creating", () =>
      {
        floor = CreateFloor(profile);
      });

      if (floor == null || !floor.IsValidObject)
      {
        return Result.Failed;
      }

      double offset;
      if (_settings.AutoOffset)
      {
        var levelZ = _settings.Level.Elevation;
        // Uses the average Z of the raw patch points, not the outline points; for example, points
        // at Z 10 and 12 over a level at 4 give an offset of 7.
        var avgPatchZ = _pickedPatchData.points.Sum(v => v.Z) / _pickedPatchData.points.Length;
        offset = avgPatchZ - levelZ;
      }
      else
      {
        offset = _settings.HeightOffset;
      }

      if (_settings.Orientation == OverlapOrientation.AlongBottoms)
      {
        offset += GetThickness();
      }

      SetFloorHeightOffset(floor, offset);

      return Result.Succeeded;
    }

    Result CreateSlopedFloor(CurveArray profile, double slopeAngle, XYZ projectedNormal)
    {
      Floor floor = null;

      // The preprocessor drops inaccurate-line warnings, so a profile with very short edges can
      // still commit.
      Util.DoTransaction(_document, "Sloped slab creating", t =>
      {
        var failureOptions = t.GetFailureHandlingOptions();
        failureOptions.SetFailuresPreprocessor(new FitOverlapFailuresPreprocessor());
        t.SetFailureHandlingOptions(failureOptions);

        floor = CreateFloor(profile);
      });

      if (floor == null || !floor.IsValidObject)
      {
        return Result.Failed;
      }

      if (_settings.Orientation == OverlapOrientation.AlongBottoms)
      {
        SetFloorHeightOffset(floor, GetThickness());
      }

      // The selected floor type is set in a separate transaction after the floor exists.
      Util.DoTransaction(_document, "Sloped floor type changing", () =>
      {
        floor.FloorType = _settings.SelectedFloorType;
      });

      return Result.Succeeded;
    }

    void SetFloorHeightOffset(Floor floor, double offset)
    {
      var txResult = Util.DoTransaction(_document, "Floor height offset setting", () =>
      {
        floor.get_Parameter(BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM).Set(offset);
      });
  
      // A rolled-back offset change would leave the floor at the wrong height, so the floor is
      // deleted instead.
      if (txResult == TransactionStatus.RolledBack)
      {
        Util.DoTransaction(_document, "Delete floor", () =>
        {
          _document.Delete(floor.Id);
        });
      }
    }

    double GetThickness()
    {
      // The type is chosen by OverlapType; a type with no compound structure counts as zero
      // thickness.
      var compundStructure = _settings.OverlapType == OverlapType.Roof
        ? _settings.SelectedRoofType.GetCompoundStructure()
        : _settings.SelectedFloorType.GetCompoundStructure();

      if (compundStructure == null)
      {
        return 0.0;
      }

      return compundStructure.GetWidth();
    }

    private Floor CreateFloor(CurveArray profile)
    {
      var floorCurveLoop = new CurveLoop();
      // CurveLoop requires each curve to start where the previous one ends, so the profile order
      // must be kept.
      foreach (Curve c in profile)
      {
        floorCurveLoop.Append(c);
      }

      return Floor.Create(_document, new List<CurveLoop> { floorCurveLoop }, _settings.SelectedFloorType.Id,
        _settings.Level.Id);
    }
  }

  public class FitOverlapFailuresPreprocessor : IFailuresPreprocessor
  {
    /// <summary>
    /// Deletes only the inaccurate sketch line and inaccurate line warnings; all other failures are
    /// left for Revit to handle.
    /// </summary>
    public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
    {
      var failures = failuresAccessor.GetFailureMessages();
      foreach (FailureMessageAccessor f in failures)
      {
        var id = f.GetFailureDefinitionId();
        if (id == BuiltInFailures.InaccurateFailures.InaccurateSketchLine ||
            id == BuiltInFailures.InaccurateFailures.InaccurateLine)
        {
          failuresAccessor.DeleteWarning(f);
        }
      }
      return FailureProcessingResult.Continue;
    }
  }
}
