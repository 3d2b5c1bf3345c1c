/*
 * Fits steel members to point-cloud data and places them in a Revit document. FitParameters holds
 * static fitting settings that are loaded from and saved to CwPrefs, and FitSteelSection.Execute
 * reads SecType and RmsError from it. CatalogUtils wraps the CwApi catalog queries. The
 * FitSteelSection command first loads one steel framing family per section type and shows a
 * settings dialog. It then repeatedly takes two picked points, grows a section between them with
 * CwApi.GrowSteel, and builds either a family instance or a direct shape, optionally setting its
 * reference level and aligning it to an axis.
 */
using Garrolor.Coe.API;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CloudWorx.Core;
using CloudWorx.Core.File;
using Garrolor.Coe.Core.Structural;
using SelviZa.CloudWorx;
using SelviZa.CloudWorx.Interface;
using SelviZa.LinearAlgebra;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CloudWorx.UI;
using CloudWorx.UIDialog.WindowsData;
using CloudWorx.Utils;
using CloudWorx.UIDialog.Helpers;
using CloudWorx.UIDialog;
using CloudWorx.Utils.Extensions;
using Autodesk.Revit.UI.Selection;
using FamilyInstance = Autodesk.Revit.DB.FamilyInstance;

namespace CloudWorx
{
    /// <summary>
    /// Static settings shared by every command in the process; they keep their last assigned value
    /// until InitFromProject overwrites them from CwPrefs.
    /// </summary>
    public static class FitParameters
    {
        #region Revit Params

        private static double _InsulationThickness = 0.016404199475065617;
        private static double _RMSError = 0.01968503937007874;
        private static double _CurveAccuracy = 0.16404199475065617;
        private static double _IntersectionTol = 0.0032808398950131233;
        /// <summary>
        /// Held in degrees in memory; CwPrefs stores this value in radians, as the conversions in
        /// InitFromProject and CommitToProject show.
        /// </summary>
        private static double _PerpendicularityTol = 0.0;
        private static double _AngularGrid = 0;
        private static double _SpatialGrid = 0;
        private static bool _HasAngularGrid = false;
        private static bool _HasSpatialGrid = false;
        private static bool _FixedShape = false;
        private static int _PatchType = 0;
        private static int _SecType = 0;
        /// <summary>
        /// Five catalog slots indexed by section type 0 to 4, the same range LoadSteelFamilies
        /// iterates; every slot is null until InitFromProject or SetSecCatalog fills it.
        /// </summary>
        private static string[] _SecCatalogs = new string[5];

        #endregion

        #region Revit Params
        public static double InsulationThickness
        {
            get { return FitParameters._InsulationThickness; }
            set { FitParameters._InsulationThickness = value; }
        }

        public static double RmsError
        {
            get { return FitParameters._RMSError; }
            set { FitParameters._RMSError = value; }
        }

        public static double CurveAccuracy
        {
            get { return FitParameters._CurveAccuracy; }
            set { FitParameters._CurveAccuracy = value; }
        }

        public static double IntersectionTol
        {
            get { return FitParameters._IntersectionTol; }
            set { FitParameters._IntersectionTol = value; }
        }

        public static double PerpendicularityTol
        {
            get { return FitParameters._PerpendicularityTol; }
            set { FitParameters._PerpendicularityTol = value; }
        }

        public static double AngularGrid
        {
            get { return FitParameters._AngularGrid; }
            set { FitParameters._AngularGrid = value; }
        }

        public static double SpatialGrid
        {
            get { return FitParameters._SpatialGrid; }
            set { FitParameters._SpatialGrid = value; }
        }

        public static bool HasAngularGrid
        {
            get { return FitParameters._HasAngularGrid; }
            set { FitParameters._HasAngularGrid = value; }
        }

        public static bool HasSpatialGrid
        {
            get { return FitParameters._HasSpatialGrid; }
            set { FitParameters._HasSpatialGrid = value; }
        }

        public static bool FixedShape
        {
            get { return FitParameters._FixedShape; }
            set { FitParameters._FixedShape = value; }
        }

        public static int PatchType
        {
            get { return FitParameters._PatchType; }
            set { FitParameters._PatchType = value; }
        }

        public static int SecType
        {
            get { return FitParameters._SecType; }
            set { FitParameters._SecType = value; }
        }

        /// <summary>
        /// Uses no bounds check, so a section type outside 0 to 4 throws IndexOutOfRangeException;
        /// an unfilled slot returns null.
        /// </summary>
        public static string GetSecCatalog(int secType)
        {
            return _SecCatalogs[secType];
        }
        public static void SetSecCatalog(int secType, string catalog)
        {
            _SecCatalogs[secType] = catalog;
        }
        #endregion
        #region CloudWorx Params
        /// <summary>
        /// Copies each stored preference into the static properties; the key strings must match
        /// those CommitToProject writes or the round trip loses the value. AngularGrid, SpatialGrid
        /// and InsulationThickness are not read here and keep their in-memory values.
        /// </summary>
        public static void InitFromProject()
        {
            PatchType = CwPrefs.GetValueAsInt("patchType");
            FixedShape = CwPrefs.GetValueAsBool("bSectionLock");
            HasSpatialGrid = CwPrefs.GetValueAsBool("bSpatialGrid");
            HasAngularGrid = CwPrefs.GetValueAsBool("bAxisGrid");
            CurveAccuracy = CwPrefs.GetValueAsDouble("curveAccuracy", unConvert: false);
            IntersectionTol = CwPrefs.GetValueAsDouble("intersectTol", unConvert: false);
            // Converts stored radians to degrees, e.g. a stored 0.0174533 becomes 0.0174533 * 180
            // / π ≈ 1.0 degree.
            PerpendicularityTol = CwPrefs.GetValueAsDouble("perpendicularTol", unConvert: true) * 180.0 / Math.PI;
            RmsError = CwPrefs.GetValueAsDouble("scannerError", unConvert: false);
            SecType = CwPrefs.GetValueAsInt("sectionType");
            _SecCatalogs[0] = CwPrefs.GetValueAsString("secCatalog0");
            _SecCatalogs[1] = CwPrefs.GetValueAsString("secCatalog1");
            _SecCatalogs[2] = CwPrefs.GetValueAsString("secCatalog2");
            _SecCatalogs[3] = CwPrefs.GetValueAsString("secCatalog3");
            _SecCatalogs[4] = CwPrefs.GetValueAsString("secCatalog4");
        }

        /// <summary>
        /// Writes the same keys InitFromProject reads, so a commit followed by an init returns the
        /// same values up to floating-point rounding.
        /// </summary>
        public static void CommitToProject()
        {
            CwPrefs.SetValueAsInt("patchType", PatchType);
            CwPrefs.SetValueAsBool("bSectionLock", FixedShape);
            CwPrefs.SetValueAsBool("bSpatialGrid", HasSpatialGrid);
            CwPrefs.SetValueAsBool("bAxisGrid", HasAngularGrid);
            CwPrefs.SetValueAsDouble("curveAccuracy", CurveAccuracy, unConvert: false);
            CwPrefs.SetValueAsDouble("intersectTol", IntersectionTol, unConvert: false);
            // Inverse of the read conversion: 1 degree is stored as π / 180 ≈ 0.0174533.
            CwPrefs.SetValueAsDouble("perpendicularTol", PerpendicularityTol * Math.PI / 180.0, unConvert: true);
            CwPrefs.SetValueAsDouble("scannerError", RmsError, unConvert: false);
            CwPrefs.SetValueAsInt("sectionType", SecType);
            CwPrefs.SetValueAsString("secCatalog0", _SecCatalogs[0]);
            CwPrefs.SetValueAsString("secCatalog1", _SecCatalogs[1]);
            CwPrefs.SetValueAsString("secCatalog2", _SecCatalogs[2]);
            CwPrefs.SetValueAsString("secCatalog3", _SecCatalogs[3]);
            CwPrefs.SetValueAsString("secCatalog4", _SecCatalogs[4]);
        }
        #endregion
    }

    public static class CatalogUtils
    {
        /// <summary>
        /// Clears the list before the query, so a non-zero status leaves the caller with an empty
        /// list rather than stale entries; status 0 means success.
        /// </summary>
        public static void GetCatalogStandards(int catType, List<string> rStandards)
        {
            rStandards.Clear();
            string[] standards;
            int ok = CwApi.CatalogGetStandards(catType, out standards);
            if (ok == 0)
            {
                rStandards.AddRange(standards);
            }
        }

        /// <summary>
        /// Returns "standard:item" when both are present, only the item when the standard is empty,
        /// and "none" when the item is empty; e.g. standard "STD" with item "W1" gives "STD:W1".
        /// The status of LastCatalogSpec is not checked.
        /// </summary>
        public static string GetLastCatalogItem(double keyParam)
        {
            string item, standard;
            CwApi.LastCatalogSpec(keyParam, out item, out standard);
            if (item.Length > 0)
            {
                return (standard.Length > 0) ? standard + ":" + item : item;
            }
            return "none";
        }

        /// <summary>
        /// Passes the raw item and standard for keyParam straight through, without joining them or
        /// checking the call's status.
        /// </summary>
        public static void GetLastCatalogItem(double keyParam, out string standard, out string item, int capacity = 40)
        {
            CwApi.LastCatalogSpec(keyParam, out item, out standard);
        }
    }

    /// <summary>
    /// Manual transaction mode means the command opens its own transactions, as the family loading
    /// and level assignment below do.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class FitSteelSection : CwExternalCommandModeling
    {
        /// <summary>
        /// Assigned at the start of Execute; LoadSteelFamily's collector and transaction read it,
        /// so families can only be loaded after this assignment.
        /// </summary>
        private Document _document;

        public override Result Execute(ExternalCommandData commandData)
        {
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            _document = uiDoc.Document;

            // With no levels the command fails before any dialog is shown.
            if (!Util.GetLevels(_document, out List<Level> levels))
            {
                return Result.Failed;
            }

            // Loading runs before the dialog and may add families in its own transaction, so the
            // document can change even if the user then cancels.
            var families = LoadSteelFamilies();

            FitSteelFormInput steelFormInput = new FitSteelFormInput
            {
                Levels = levels,
                Families = families,
                Document = _document
            };

            using (FitSteelForm form = new FitSteelForm(steelFormInput))
            {
                DialogResult formResult = form.ShowDialog(UITool.GetRevitWindowHandle(uiDoc));

                if (formResult != DialogResult.OK)
                {
                    return Result.Cancelled;
                }

                // The dialog settings are captured once, so every member fitted in the loop below
                // uses the same section type, catalog choice, level, camber and vertical settings.
                // The section type comes from the shared FitParameters, not from the form.
                int secType = FitParameters.SecType;
                bool bCatalog = form.UseCatalog;
                // With the catalog off, an empty standard is passed to GrowSteel.
                string standard = form.UseCatalog ? form.Standard : "";

                Level level = form.SelectedLevel;
                bool alignSteelElement = form.AlignSteelElement;

                double camberDistance = form.CamberDistance;
                bool camberDirection = form.CamberDirection;

                var verticalSteelSettings = form.VerticalSteelSettings;

                try
                {
                    // Each pass fits one member from a fresh pair of picks; cancelling either
                    // pick, which yields null, ends the command with Succeeded.
                    while (true)
                    {
                        XYZ startPickPoint = PickTool.PickPointCloud(uiDoc, ResManager.GetString(Properties.Resources.Steel1stPoint), false);
                        if (startPickPoint is null)
                        {
                            return Result.Succeeded;
                        }

                        XYZ endPickPoint = PickTool.PickPointCloud(uiDoc, ResManager.GetString(Properties.Resources.Steel2ndPoint), false);
                        if (endPickPoint is null)
                        {
                            return Result.Succeeded;
                        }

                        // Picks are converted into the document basis before CwApi sees them, and
                        // GrowSteel's results are converted back with ToXYZPoint and ToXYZVector.
                        CwDouble3D startPoint = ConvertToDocumentBasis.FromXYZPoint(_document, startPickPoint);
                        CwDouble3D endPoint = ConvertToDocumentBasis.FromXYZPoint(_document, endPickPoint);

                        PNT3D[] bounds =
                        {
                            CrCvt.ToPNT3D(startPoint),
                            CrCvt.ToPNT3D(endPoint)
                        };

                        LoggerWithTimer.WriteStartMessage(GetType());
                        // The call passes two bounds (the picked points). start and end are the
                        // fitted end points, refX the base direction, and width and height the
                        // section dimensions that are checked against Tolerances.Length.
                        int ok = CwApi.GrowSteel(standard, bounds, 2, FitParameters.RmsError, secType, out var start, out var end, out var refX, out var width, out var height, out var flangeThickness, out var webThickness);
                        LoggerWithTimer.WriteFinishMessage(GetType());

                        // Status 0 builds an element. Status 100 loops back silently, and any
                        // other status shows FailFindSteel before looping back for another pair of
                        // picks.
                        if (ok == 0)
                        {
                            // A fitted section narrower or shallower than Tolerances.Length is
                            // rejected with a message, and the loop asks for new picks.
                            if (width < Tolerances.Length || height < Tolerances.Length)
                            {
                                CrLog.MessageBox(ResManager.GetString(Properties.Resources.Error), ResManager.GetString(Properties.Resources.FailGetSteelSection));
                                continue;
                            }

                            string item = string.Empty;

                            // The catalog lookup is keyed by the fitted width. If it fails, item
                            // stays empty and the direct-shape branch runs; with the catalog off,
                            // ":Custom" always sends the member to the family branch. For example,
                            // an empty catStandard with itemName "W1" yields "W1".
                            if (bCatalog)
                            {
                                if (CwApi.LastCatalogSpec(width, out string itemName, out string catStandard) == 0)
                                {
                                    if (catStandard.Length > 0)
                                    {
                                        item = string.Format("{0}:{1}", catStandard, itemName);
                                    }
                                    else
                                    {
                                        item = itemName;
                                    }
                                }
                            }
                            else
                            {
                                item = ":Custom";
                            }

                            Element revitSteelElement = null;

                            // A non-empty item places a family instance carrying the catalog or
                            // custom item; an empty item falls back to a direct shape built only
                            // from the fitted dimensions.
                            if (item.Length > 0)
                            {
                                CrLog.WriteLine("Grow steel successful. Catalog item: {0}", item);
                                FitFamilyShapes fitFamilyShapes = new FitFamilyShapes(uiDoc);

                                XYZ sectionStartPoint = ConvertToDocumentBasis.ToXYZPoint(_document, start);
                                XYZ sectionEndPoint = ConvertToDocumentBasis.ToXYZPoint(_document, end);
                                XYZ baseDirection = ConvertToDocumentBasis.ToXYZVector(_document, refX);

                                // The vertical override runs after conversion back to Revit
                                // coordinates, so the elevations from the dialog replace Z values
                                // in document coordinates.
                                ModifyVerticalSteelEndPoints(ref sectionStartPoint, ref sectionEndPoint, verticalSteelSettings);

                                revitSteelElement = fitFamilyShapes.CreateSteelInRevit(sectionStartPoint, sectionEndPoint, baseDirection, secType, item, width, height, flangeThickness, webThickness, camberDistance, camberDirection);
                            }
                            else
                            {
                                CrLog.WriteLine("Grow steel successful. Catalog item: --");

                                FitDirectShapes fitDirectShapes = new FitDirectShapes(uiDoc);

                                XYZ sectionStartPoint = ConvertToDocumentBasis.ToXYZPoint(_document, start);
                                XYZ sectionEndPoint = ConvertToDocumentBasis.ToXYZPoint(_document, end);
                                XYZ baseDirection = ConvertToDocumentBasis.ToXYZVector(_document, refX);

                                ModifyVerticalSteelEndPoints(ref sectionStartPoint, ref sectionEndPoint, verticalSteelSettings);

                                revitSteelElement = fitDirectShapes.CreateSteelInRevit(sectionStartPoint, sectionEndPoint, baseDirection, secType, width, height, flangeThickness, webThickness, camberDistance, camberDirection);
                            }

                            // The level is set in its own transaction, and only when a level was
                            // chosen, an element was created and that element exposes the
                            // reference-level parameter; otherwise the element keeps its default
                            // level.
                            if (level is not null && revitSteelElement is not null)
                            {
                                using (Transaction transaction = new Transaction(_document, "Level assigning to beam"))
                                {
                                    transaction.Start();
                                    if (revitSteelElement.get_Parameter(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM) is Autodesk.Revit.DB.Parameter parameter)
                                    {
                                        parameter.Set(level.Id);
                                    }
                                    transaction.Commit();
                                }
                            }

                            // Alignment runs after the level assignment and only on request from
                            // the dialog.
                            if (revitSteelElement is not null && alignSteelElement)
                            {
                                AlignElementToAxisUtility axisUtility = new AlignElementToAxisUtility(revitSteelElement, _document);
                                axisUtility.AlignElementToCoordAxis();
                            }
                        }
                        else if (ok != 100)
                        {
                            CrLog.MessageBox(ResManager.GetString(Properties.Resources.Info), ResManager.GetString(Properties.Resources.FailFindSteel));
                        }
                    }
                }
                catch (Exception exc)
                {
                    // An exception from any step leaves the picking loop, and the command then
                    // falls through to return Succeeded.
                    exc.ToString();
                }
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Pairs each section type 0 to 4 with its loaded symbol; an entry's symbol can be null if
        /// no matching family is found after loading.
        /// </summary>
        public List<(FamilySymbol, int)> LoadSteelFamilies()
        {
            List<(FamilySymbol, int)> families = new List<(FamilySymbol, int)>();
            for (int i = 0; i < 5; i++)
            {
                families.Add((LoadSteelFamily(i), i));
            }
            return families;
        }

        /// <summary>
        /// Looks for a structural framing symbol whose family name matches "COE_" plus the section
        /// type name. If none is found, it loads COE_&lt;type&gt;.rfa from the "Structural Framing"
        /// folder under the application path, then searches again and returns the match or null.
        /// </summary>
        public FamilySymbol LoadSteelFamily(int sectionType)
        {
            var secType = FitFamilyShapes.GetSectionType(sectionType);
            var path = Path.Combine(Garrolor.Coe.API.File.GetApplicationPath(), "Structural Framing");
            string familyName = "COE_" + secType;

            // The local function reruns the collector on each call, so the second call sees a
            // family added by the loading transaction.
            FamilySymbol GetFamilySymbol() => new FilteredElementCollector(_document).OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_StructuralFraming).ToElements().Cast<FamilySymbol>().FirstOrDefault(f => f.FamilyName.IsEqualTo(familyName));

            if (GetFamilySymbol() is null)
            {
                var fileName = $"COE_{secType}.rfa";
                var filePath = Path.Combine(path, fileName);
                var loadOptions = new OverwriteParameterLoadOptions(true, true);

                Util.DoTransaction(_document, "SteelFamilyLoading", () => _document.LoadFamily(filePath, loadOptions, out var family));
            }

            return GetFamilySymbol();
        }

        /// <summary>
        /// Applies only when the dialog enables it and the segment is parallel to Z within the
        /// tolerance argument 1. X and Y are kept, the higher end gets TopElevation and the lower
        /// end BottomElevation, so the member's direction is preserved; e.g. start Z=10 and end Z=2
        /// become start at TopElevation and end at BottomElevation.
        /// </summary>
        private void ModifyVerticalSteelEndPoints(ref XYZ startPoint, ref XYZ endPoint, CloudWorx.UIDialog.WindowsData.FitSteelWindow.VerticalSteelSettings verticalSteelSettings)
        {
            if (!verticalSteelSettings.ModifyVerticalSteel)
                return;

            if (!startPoint.IsParallelToAxis(endPoint, XYZ.BasisZ, 1d))
                return;

            if (startPoint.Z > endPoint.Z)
            {
                startPoint = new XYZ(startPoint.X, startPoint.Y, verticalSteelSettings.TopElevation);
                endPoint = new XYZ(endPoint.X, endPoint.Y, verticalSteelSettings.BottomElevation);
            }
            else
            {
                startPoint = new XYZ(startPoint.X, startPoint.Y, verticalSteelSettings.BottomElevation);
                endPoint = new XYZ(endPoint.X, endPoint.Y, verticalSteelSettings.TopElevation);
            }
        }
    }
}
