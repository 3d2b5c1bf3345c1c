/*
 * Places structural columns in a Revit model by fitting shapes to point-cloud picks. Execute first
 * makes sure a rectangular and a round default column family exist, then asks for levels, family
 * and offsets in a dialog. After that it loops: it tries a cylinder fit from one seed pick, or a
 * steel-section fit from two seeds. On success it picks or creates a matching family type through
 * a catalog dialog, then creates the instance along the fitted axis and, for rectangular columns,
 * rotates it in a second transaction. The loop ends when a pick or the catalog dialog is
 * cancelled.
 */
using System;
using System.Collections.Generic;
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
using SelviZa.CloudWorx;
using SelviZa.CloudWorx.Interface;
using SelviZa.LinearAlgebra;
using CwPNT2D = SelviZa.CloudWorx.PNT2D;
using FamilySymbol = Autodesk.Revit.DB.FamilySymbol;
using Line = Autodesk.Revit.DB.Line;

namespace CloudWorx
{
  /// <summary>
  /// Manual mode means Revit opens no transaction for the command, so every model change below is
  /// wrapped explicitly in SafeTransaction or Util.DoTransaction.
  /// </summary>
  [Transaction(TransactionMode.Manual)]
  public class FitColumn : CwExternalCommandModeling
  {
    /// <summary>
    /// These parameter names are used both to classify a family (GetColumnType) and to read or
    /// write a type's dimensions.
    /// </summary>
    private const string WidthParameterName = "Width";
    private const string DepthParameterName = "Depth";
    private const string DiameterParameterName = "Diameter";
    private const BuiltInCategory ColumnCategory = BuiltInCategory.OST_Columns;
    /// <summary>
    /// Both fields are set at the start of Execute; EnsureDefaultColumnsAreLoaded and the rest read
    /// _document, so they must be assigned first.
    /// </summary>
    private Document _document;
    private UIDocument _uiDocument;

    public override Result Execute(ExternalCommandData commandData)
    {
      var app = commandData.Application;
      _uiDocument = app.ActiveUIDocument;
      _document = _uiDocument.Document;
      List<Family> familyColumns;
      EnsureDefaultColumnsAreLoaded(out familyColumns);
      List<Level> levels;
      // Without levels nothing can be placed, so the command fails before showing any dialog.
      if (!Util.GetLevels(_document, out levels))
        return Result.Failed;

      Level level;
      Level topLevel;
      Family family;
      bool autoSetOffsets;
      double baseOffset;
      double topOffset;
      using (
        var form = new FitColumnForm(_document, levels, familyColumns))
      {
        if (form.ShowDialog(UITool.GetRevitWindowHandle(_uiDocument)) !=
            DialogResult.OK)
          return Result.Cancelled;
        level = form.SelectedLevel;
        topLevel = form.SelectedTopLevel;
        family = form.SelectedFamily;
        autoSetOffsets = form.AutoSetOffsets;
        baseOffset = form.BaseOffset;
        topOffset = form.TopOffset;
      }

      // These are written only by GrowSteel and are declared outside the loop, so a round fit
      // leaves whatever an earlier iteration, or the defaults, put there.
      double width = 0;
      double height = 0;
      double error = 0;
      double residual = 0;
      PNT3D axis = new PNT3D();
      FamilySymbol columnSymbol = null;
      // The size is replaced on each successful fit; for round fits the second component is -1,
      // matching the round form returned by GetSize, so distances compare like with like.
      CwPNT2D columnSize = new CwPNT2D(1, 1);

      // The type is decided once per command: Round runs only the cylinder fit, Rectangular only
      // the steel fit, and None tries the cylinder fit first, then the steel fit.
      ColumnType columnType = GetColumnType(_document, family);
      // Each iteration places at most one column; the loop exits only through a return.
      while (true)
      {
        var xyzPickFromPointCloud = PickTool.PickPointCloud(_uiDocument,
                                                            ResManager.GetString(
                                                              Properties.Resources
                                                                .PickColumn1stSeed), false);
        if (xyzPickFromPointCloud == null) return Result.Succeeded;

        var location = ConvertToDocumentBasis.FromXYZPoint(_uiDocument.Document, xyzPickFromPointCloud);
        XYZ topRoundColumnPoint = null;
        XYZ bottomRoundColumnPoint = null;
        bool elementsCreated = false;

        PNT3D[] pickPoints1 = new PNT3D[] { CrCvt.ToPNT3D(location) };

        LoggerWithTimer.WriteStartMessage(GetType());
        // A zero return from GrowCylinderA means success. A Rectangular family skips the call and
        // goes straight to the two-seed branch.
        if (columnType != ColumnType.Rectangular &&
            CwApi.GrowCylinderA(pickPoints1, pickPoints1.Length, FitParameters.RmsError, out var start, out var end, out double radius) == 0)
        {
          LoggerWithTimer.WriteFinishMessage(GetType());
          CrLog.WriteLine("Grow column(GrowCylinderA) successful.");
          CwDouble3D startPoint = new CwDouble3D(start.x, start.y, start.z);
          CwDouble3D endPoint = new CwDouble3D(end.x, end.y, end.z);

          ICwCylinder cylinder = FactoryCreator.ShapeFactory.CreateCylinder(startPoint, endPoint, radius);

          // The fitted ends are the cylinder origin and that origin moved by the cylinder height
          // along the pose's Z axis; which one is higher is sorted out later by Z.
          topRoundColumnPoint = ConvertToDocumentBasis.ToXYZPoint(_document, cylinder.Origin);
          XYZ dir = ConvertToDocumentBasis.ToXYZVector(_document, cylinder.Pose.Rotate(CwDouble3D.ZAxis));
          bottomRoundColumnPoint = topRoundColumnPoint + dir * cylinder.Height;
          // Diameter is twice the fitted radius; for example, radius 0.25 gives (0.5, -1).
          columnSize = new CwPNT2D(radius * 2, -1);

          elementsCreated = true;
        }
        else
        {
          LoggerWithTimer.WriteFinishMessage(GetType());
          CrLog.WriteLine("Failed call to GrowCylinderA to fit round column. Trying FitSteel");

          // A Round family that failed the cylinder fit still reaches this branch and is asked for
          // a second seed, but GrowSteel is skipped and only the failure message is shown.
          const int iterations = 3;
          var xyzPickFromPointCloud2 = PickTool.PickPointCloud(_uiDocument,
                                                               ResManager.GetString(
                                                                 Properties.Resources.
                                                                   PickColumn2ndSeed), false);
          if (xyzPickFromPointCloud2 == null) return Result.Succeeded;

          var location2 = ConvertToDocumentBasis.FromXYZPoint(_uiDocument.Document, xyzPickFromPointCloud2);

          CrLog.WriteLine("Fit column(pipe) from seeds [{0}, {1}]", location, location2);
          // Swapping puts the lower seed first, so the seed order passed to GrowSteel does not
          // depend on the order of the picks.
          if (location.Z > location2.Z)
          {
            CwDouble3D temp = location;
            location = location2;
            location2 = temp;
          }

          pickPoints1 = new PNT3D[] { CrCvt.ToPNT3D(location), CrCvt.ToPNT3D(location2) };

          LoggerWithTimer.WriteStartMessage(GetType());
          if (columnType != ColumnType.Round &&
              CwApi.GrowSteel(string.Empty, pickPoints1, pickPoints1.Length, FitParameters.RmsError, iterations, out start, out end, out axis,
                              out width, out height, out error, out residual) == 0)
          {
            LoggerWithTimer.WriteFinishMessage(GetType());
            // The message is only shown; execution continues and the column is still placed with
            // the small dimension.
            if (width < Tolerances.Length || height < Tolerances.Length)
            {
              CrLog.MessageBox(ResManager.GetString(Properties.Resources.Error),
                               ResManager.GetString(Properties.Resources.FailFitColumn));
            }
            CrLog.WriteLine("Grow column(FitSteel) successful.");

            // GrowSteel's start and end are stored the same way as the cylinder ends and are
            // reordered by Z before creation.
            topRoundColumnPoint = ConvertToDocumentBasis.ToXYZPoint(_document, start);
            bottomRoundColumnPoint = ConvertToDocumentBasis.ToXYZPoint(_document, end);
            columnSize = new CwPNT2D(width, height);

            elementsCreated = true;
          }
          else
          {
            LoggerWithTimer.WriteFinishMessage(GetType());
            // Nothing is created here; the loop returns to the first seed pick.
            CrLog.MessageBox(ResManager.GetString(Properties.Resources.Info), ResManager.GetString(Properties.Resources.FailFitColumn));
          }
        }

        if (elementsCreated)
        {
          var columnSymbols = Util.GetFamilySymbols(_document, family);

          // A None-type family has no readable size, so the first type is used without the catalog
          // dialog.
          if (columnType == ColumnType.None)
          {
            columnSymbol = columnSymbols.First();
          }
          else
          {
            // sizes and distances are parallel to columnSymbols by index, which the loop below
            // relies on to pair them.
            var sizes = columnSymbols.Select(f => GetSize(f, columnType)).ToList();
            var distances = Util.GetDistances(sizes, columnSize);

            List<RectObjectData> dataCollectionTemp = new List<RectObjectData>();
            for (int index = 0; index < columnSymbols.Count; index++)
            {
              RectObjectData rectObjectData = new RectObjectData();
              rectObjectData.Size = sizes[index];
              rectObjectData.Error = distances[index];
              rectObjectData.Type = columnSymbols[index];
              rectObjectData.Name = columnSymbols[index].Name;
              dataCollectionTemp.Add(rectObjectData);
            }

            // Sorting by absolute error puts the closest matching type first in the catalog.
            dataCollectionTemp = dataCollectionTemp.OrderBy(v => Math.Abs(v.Error)).ToList();

            // The cast passes columnType's underlying value straight to FitProfileType.
            using (var form = new ColumnCatalogForm(new TubeCatalogFormInput
            {
              Document = _document,
              FitProfileType = (FitProfileType)columnType,
              OriginalSize = columnSize,
              RectObjectDatas = dataCollectionTemp,
              RowsHaveName = true,
              Category = ColumnCategory
            }))
            {
              // Cancelling the catalog ends the whole command as Succeeded; columns placed in
              // earlier iterations remain.
              if (form.ShowDialog(UITool.GetRevitWindowHandle(_uiDocument)) !=
                  DialogResult.OK)
                return Result.Succeeded;
              var newTypeName = form.NewTypeName;
              var createNewType = form.CreateNewType;
              columnSymbol = (FamilySymbol)form.SelectedType;

              // A new type is duplicated from the family's first type, not the selected one, under
              // a name made unique in the category. Its size parameters are then overwritten from
              // the form.
              if (createNewType)
              {
                using (var t = new SafeTransaction(_document, "New type creation"))
                {
                  t.Start();
                  columnSymbol = columnSymbols.First();
                  string uniqueName = Util.CreateUniqueName(_document, ColumnCategory, newTypeName);
                  columnSymbol = columnSymbol.Duplicate(uniqueName) as FamilySymbol;

                  if (columnType == ColumnType.Rectangular)
                  {
                    columnSymbol.LookupParameter(WidthParameterName).Set(form.ObjectWidth);
                    columnSymbol.LookupParameter(DepthParameterName).Set(form.ObjectDepth);
                  }
                  else if (columnType == ColumnType.Round)
                  {
                    columnSymbol.LookupParameter(DiameterParameterName).Set(form.ObjectDiameter);
                  }
                  
                  t.Commit();
                }
              }
            }
          }

          FamilyInstance instance = null;
          // rightDirection comes from GrowSteel's axis and only affects the rectangular offset and
          // rotation.
          XYZ rightDirection = Util.ToXYZ(axis);
          // After this swap the variable named top holds the lower end, so the line runs upward.
          if (topRoundColumnPoint.Z > bottomRoundColumnPoint.Z)
          {
            var temp = topRoundColumnPoint;
            topRoundColumnPoint = bottomRoundColumnPoint;
            bottomRoundColumnPoint = temp;
          }

          Util.DoTransaction(_document, "Create column", () =>
          {
            // An inactive type must be activated before an instance of it can be created.
            if (!columnSymbol.IsActive)
            {
              columnSymbol.Activate();
            }

            if (columnType == ColumnType.Rectangular)
            {
              DoOffsetToCenter(width, height, ref topRoundColumnPoint, ref bottomRoundColumnPoint, rightDirection);
            }

            var line = Line.CreateBound(topRoundColumnPoint, bottomRoundColumnPoint);
            // The column is created from the line on the selected base level; the top level and,
            // when offsets are not automatic, both offsets are then overridden.
            instance = _document.Create.NewFamilyInstance(line, columnSymbol, level, StructuralType.Column);
            instance.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM).Set(topLevel.Id);
            if (!autoSetOffsets)
            {
              instance.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_OFFSET_PARAM).Set(baseOffset);
              instance.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_OFFSET_PARAM).Set(topOffset);
            }
          });

          // Rotation runs in its own transaction after creation, because it needs the instance's
          // FacingOrientation and location curve.
          if (columnType == ColumnType.Rectangular && instance.IsValidObject)
          {
            Util.DoTransaction(_document, "Rotate column",
                               () =>
                               {
                                 XYZ facingOrient = instance.FacingOrientation;
                                 var axis1 = (Line)((LocationCurve)instance.Location).Curve;
                                 double rotation;
                                 GetRotation(facingOrient, rightDirection, axis1, out rotation);
                                 ElementTransformUtils.RotateElement(_document, instance.Id, axis1, rotation);
                               });
          }
        }
      }
    }

    /// <summary>
    /// The angle is the acos of the normalized dot product between facing and rightDirection, plus
    /// π/2, and is negated when axis × facing points against rightDirection. For example, facing
    /// (1,0,0), right (0,1,0) and axis (0,0,1) give acos(0)+π/2 = π, and the cross product (0,1,0)
    /// has dot 1 with the right direction, so the angle stays π.
    /// </summary>
    public static void GetRotation(XYZ currentOrientation, XYZ rightDirection, Line axis, out double angle)
    {
      XYZ axisDirection = axis.GetEndPoint(1) - axis.GetEndPoint(0);
      double projection = axisDirection.CrossProduct(currentOrientation).DotProduct(rightDirection);

      angle = Math.Acos(currentOrientation.DotProduct(rightDirection) / (currentOrientation.GetLength() * rightDirection.GetLength()));
      angle = angle + Math.PI / 2;

      if (projection < 0)
      {
        angle = angle * -1;
      }
    }

    /// <summary>
    /// Both ends move by the same vector, half the width along rightDirection plus half the height
    /// along axis × right, so the axis direction is kept. For example, width 2, height 1, right
    /// (1,0,0) and a vertical axis give an offset of (1, 0.5, 0).
    /// </summary>
    public static void DoOffsetToCenter(double width, double height, ref XYZ startPoint, ref XYZ endPoint, XYZ rightDirection)
    {
      XYZ axisDirection = endPoint - startPoint;
      XYZ dirX = rightDirection.Normalize() * width * 0.5;
      XYZ dirY = axisDirection.CrossProduct(rightDirection).Normalize() * height * 0.5;
      XYZ offsetDir = dirX + dirY;
      startPoint = startPoint + offsetDir;
      endPoint = endPoint + offsetDir;
    }

    /// <summary>
    /// Each default family is loaded only when no family of that type exists yet. The list is then
    /// read again so that newly loaded families appear in the dialog.
    /// </summary>
    private void EnsureDefaultColumnsAreLoaded(out List<Family> columnFamilies)
    {
      columnFamilies = Util.GetCategoryFamilies(_document, ColumnCategory);

      // ensure that default rectangle column is loaded
      if (!columnFamilies.Any(fam => GetColumnType(_document, fam) == ColumnType.Rectangular))
        Util.LoadDefaultFamily(_document, ColumnCategory,
          (doc, fam) => GetColumnType(doc, fam) == ColumnType.Rectangular);

      // also ensure that default round column is loaded too
      if (!columnFamilies.Any(fam => GetColumnType(_document, fam) == ColumnType.Round))
        Util.LoadDefaultFamily(_document, ColumnCategory,
          (doc, fam) => GetColumnType(doc, fam) == ColumnType.Round);

      columnFamilies = Util.GetCategoryFamilies(_document, ColumnCategory);
    }

    /// <summary>
    /// Only the first type's parameters are checked: width and depth alone mean Rectangular,
    /// diameter alone means Round, and both or neither mean None. First() throws if the family has
    /// no types.
    /// </summary>
    public static ColumnType GetColumnType(Document document, Family family)
    {
      var columnElement = Util.GetFamilySymbols(document, family).First();
      var widthParameter = columnElement.LookupParameter(WidthParameterName);
      var depthParameter = columnElement.LookupParameter(DepthParameterName);
      bool rectValid = widthParameter != null && depthParameter != null;
      var diameterParameter = columnElement.LookupParameter(DiameterParameterName);
      bool roundValid = diameterParameter != null;
      if (roundValid && !rectValid)
        return ColumnType.Round;
      if (rectValid && !roundValid)
        return ColumnType.Rectangular;
      return ColumnType.None;
    }

    /// <summary>
    /// Returns (width, depth) or (diameter, -1). It is called only when the type is Rectangular or
    /// Round, so the throw covers None.
    /// </summary>
    private static CwPNT2D GetSize(FamilySymbol familySymbol, ColumnType columnType)
    {
      if (columnType == ColumnType.Rectangular)
      {
        double width = familySymbol.LookupParameter(WidthParameterName).AsDouble();
        double depth = familySymbol.LookupParameter(DepthParameterName).AsDouble();
        return new CwPNT2D(width, depth);
      }

      if (columnType == ColumnType.Round)
      {
        double diameter = familySymbol.LookupParameter(DiameterParameterName).AsDouble();
        return new CwPNT2D(diameter, -1);
      }
      throw new Exception($"Can't get size for column type = {columnType}");
    }
  }
}
