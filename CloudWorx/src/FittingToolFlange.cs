/*
 * Fits a pipe flange to point-cloud data around one or more seed points, shows the result in the
 * Revit document, and lets the user slide it along its axis before it is kept. The FitFlange1P,
 * FitFlange2P, FitFlange3P and FitNeighborPipe entry points each derive an axis direction and pass
 * it to FitFlangeWithSeedAndDir. That method runs the flange fit, records the geometry in the
 * shared _FlangeState and draws a temporary reference pipe. DrawFlange only acts after such a fit
 * has succeeded: it shows the flange as a catalog family instance or as a plain circle,
 * repositions it from user picks, and then removes the reference pipe. The catalog region builds
 * the family, type and parameter values for the family-instance form.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using CloudWorx.Commands;
using CloudWorx.UIDialog;
using CloudWorx.Utils;
using CloudWorx.UI;
using Garrolor.Coe.Assets.Piping.Models;
using Garrolor.Coe.API;
using Garrolor.Coe.Models;
using SelviZa.CloudWorx;
using SelviZa.CloudWorx.CoClass;
using SelviZa.CloudWorx.Interface;
using SelviZa.LinearAlgebra;
using SelviZa.RuntimeClass.CloudWorx;
using SelviZa.RuntimeTypes.CloudWorx;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Controls;
using Garrolor.Coe.Exceptions;
using Autodesk.Revit.Attributes;
using Window = System.Windows.Window;

namespace CloudWorx
{
    public class FittingToolFlange
    {
        /// <summary>
        /// Holds the fitted geometry and the applicability flag shared by the fit methods,
        /// DrawFlange and the catalog helpers; DrawFlange does nothing unless a fit has set
        /// _Appliable to FlangeApplicable.
        /// </summary>
        FitFlangeState _FlangeState;

        readonly Autodesk.Revit.UI.UIDocument _UiDoc;
        readonly Autodesk.Revit.DB.Document _document;
        /// <summary>
        /// Temporary reference pipe graphics: two end circles here and the centerline in _PipeAxis,
        /// created by CreateFlangeRefPipe and removed by DeleteFlangeRefPipe, which treats a
        /// non-null _PipeAxis as the sign that they exist.
        /// </summary>
        private List<Autodesk.Revit.DB.Element> _PipeArcs;
        /// <summary>
        /// Preview of the flange while DrawFlange runs: _FlangeArc is set when no catalog is used
        /// and _Flange when one is, with the other left null.
        /// </summary>
        private Autodesk.Revit.DB.Element _FlangeArc;
        private Autodesk.Revit.DB.FamilyInstance _Flange;
        private ModelLine _PipeAxis;
        private readonly FlangeType _flangeType;
        private readonly string _standard;
        private readonly bool _useCatalog;
        private readonly Level _level;

        /// <summary>
        /// Serves both as the distance below which two successive picks count as the same point and
        /// as the threshold below which the pipe radius is treated as not yet fitted.
        /// </summary>
        const double lastPickTolerance = 0.00001; // 0.01 millimeter, about 0.00003281 Foot

        const BuiltInCategory Category = BuiltInCategory.OST_PipeFitting;

        /// <summary>
        /// Fit tolerance handed to the point-cloud fitting calls; the constructor always replaces
        /// this default.
        /// </summary>
        private readonly double _RmsError = 0.006d;

        public FittingToolFlange(Autodesk.Revit.UI.UIDocument uidoc, Document document, double rmsError, FlangeType flangeType, string standard, bool useCatalog, Level level)
        {
            _UiDoc = uidoc;
            _document = document;
            _RmsError = rmsError;
            _flangeType = flangeType;
            _standard = standard;
            _useCatalog = useCatalog;
            _level = level;

            // The default axis is the cloud's Y axis in document coordinates; radii start at zero
            // so FitFlangeWithSeedAndDir can tell that no neighbor pipe has been fitted yet.
            Autodesk.Revit.DB.XYZ yAxis = ConvertToDocumentBasis.ToXYZVector(uidoc.Document, CwDouble3D.YAxis);

            _FlangeState._PipeRadius = _FlangeState._FlangeRadius = 0.0;
            _FlangeState._Axis = new CwDouble3D(yAxis.X, yAxis.Y, yAxis.Z);
            // Whatever the prior value, the state ends as not applicable, so DrawFlange does
            // nothing until a fit succeeds.
            if (_FlangeState._Appliable != (int)ApplicableState.FlangeNotApplicable) 
            {
                _FlangeState._Appliable = (int)ApplicableState.FlangeNotApplicable;
            }
        }

        public void DrawFlange()
        {
            if (_FlangeState._Appliable == (int)ApplicableState.FlangeApplicable)
            {
                XYZ FlangeAxis = ConvertToDocumentBasis.ToXYZVector(_UiDoc.Document, _FlangeState._Axis);
                FittingResultInRevit FittingResult = new FittingResultInRevit(_UiDoc);

                // Exactly one preview is created: a family instance from the catalog, or a circle
                // of the fitted flange radius centered on the flange and normal to its axis.
                _Flange = _useCatalog ? CreateCustomFlange(_flangeType) : null;

                _FlangeArc = _useCatalog
                    ? null
                    : FittingResult.Circle(_FlangeState._CenterPoint, FlangeAxis, _FlangeState._FlangeRadius);

                XYZ lastPick = null;

                // Each pick moves the flange; picking the same spot twice in a row, within
                // lastPickTolerance, confirms the position and leaves the loop.
                while (true)
                {

                    XYZ pick = PickTool.PickPointCloud(_UiDoc, ResManager.GetString(Properties.Resources.FlangeAxialPos), false);

                    // A null pick ends the method; the preview is deleted only when PickTool
                    // reports a cancel, while the reference pipe is removed in both cases.
                    if (pick == null)
                    {
                        if (PickTool.Cancelled)
                        {
                            DeleteFlange();
                        }
                        DeleteFlangeRefPipe();
                        return;
                    }

                    // Only the pick's offset along the axis is kept, so the flange slides along
                    // the pipe: with center (0,0,0), axis (1,0,0) and a pick at (2,3,4), the dot
                    // product is 2, the offset is (2,0,0) and the center becomes (2,0,0).
                    // newCenter is this offset, not a position, which is why it is also what
                    // Location.Move receives.
                    XYZ newCenter = (pick - _FlangeState._CenterPoint).DotProduct(FlangeAxis) * FlangeAxis;
                    _FlangeState._CenterPoint += newCenter;

                    if (_Flange != null)
                    {
                        using (SafeTransaction transaction = new SafeTransaction(_document, "move flange"))
                        {
                            transaction.Start();
                            _Flange.Location.Move(newCenter);
                            transaction.Commit();
                        }
                    }

                    // The circle preview is replaced rather than moved: it is deleted in its own
                    // transaction and redrawn at the updated center.
                    if (_FlangeArc != null)
                    {
                        using (SafeTransaction transaction = new SafeTransaction(_UiDoc.Document, "delete arc"))
                        {
                            transaction.Start();
                            _UiDoc.Document.Delete(_FlangeArc.Id);
                            transaction.Commit();
                        }

                        _FlangeArc = FittingResult.Circle(_FlangeState._CenterPoint, FlangeAxis,
                            _FlangeState._FlangeRadius);
                    }

                    // The tolerance check comes after the move, so the confirming pick still
                    // applies its near-zero offset before the loop ends.
                    if (lastPick != null)
                    {
                        // check if there is a too small movement
                        CwDouble3D distance = ConvertPoint.XYZToPoint3D(pick) - ConvertPoint.XYZToPoint3D(lastPick);
                        if (distance.Length < lastPickTolerance)
                        {
                            break;
                        }
                    }

                    lastPick = pick;
                }

                // The centerline runs from the flange center along the axis for half the flange
                // radius; a flange radius of 4 puts its end 2 units from the center.
                if (_FlangeArc != null)   // only create centerline for circle flange 
                {
                    XYZ halfPoint = _FlangeState._CenterPoint + 0.5 * _FlangeState._FlangeRadius * FlangeAxis;
                    FittingResult.Centerline(_FlangeState._CenterPoint, halfPoint);
                }

                // Clearing these references keeps the kept flange out of reach of a later
                // DeleteFlange call, which deletes only what they point to.
                _FlangeArc = null;
                _Flange = null;

                DeleteFlangeRefPipe();
            }
        }

        /// <summary>
        /// Removes whichever preview exists in one transaction and forgets both references, so a
        /// second call deletes nothing.
        /// </summary>
        private void DeleteFlange()
        {
            using (SafeTransaction transaction = new SafeTransaction(_UiDoc.Document, "delete flange"))
            {
                transaction.Start();

                if (_FlangeArc != null)
                {
                    _UiDoc.Document.Delete(_FlangeArc.Id);
                }

                if (_Flange != null)
                {
                    _UiDoc.Document.Delete(_Flange.Id);
                }

                transaction.Commit();
            }

            _FlangeArc = null;
            _Flange = null;
        }


        public void FitFlangeWithSeedAndDir(CwDouble3D seed, CwDouble3D normal)
        {
            // GrowFlangeA receives a single seed; the count argument 1 matches the array length.
            PNT3D[] Seeds = new PNT3D[1] { CrCvt.ToPNT3D(seed) };

            PNT3D Normal = CrCvt.ToPNT3D(normal);
            // Any reference pipe from an earlier fit is removed before fitting and is rebuilt from
            // the new result only on success.
            DeleteFlangeRefPipe();

            // With a catalog, the fit is tied to the selected flange type and standard; otherwise
            // the standard is cleared with -1 and an empty name.
            if (_useCatalog)
                CwApi.CatalogSetStandard((int)_flangeType, _standard);
            else
                CwApi.CatalogSetStandard(-1, "");

            LoggerWithTimer.WriteStartMessage("GrowFlangeA");
            PNT3D PosOut, TipOut;
            double TubRadiusOut, FlangeRadiusOut, FlangeThicknessOut;
            int err = CwApi.GrowFlangeA(Seeds, 1, ref Normal, _RmsError, out PosOut, out TipOut, out TubRadiusOut, out FlangeRadiusOut, out FlangeThicknessOut);
            LoggerWithTimer.WriteFinishMessage("GrowFlangeA");

            if (0 == err)
            {
                CwDouble3D PosOut3D = new CwDouble3D(PosOut.x, PosOut.y, PosOut.z);
                CwDouble3D TipOut3D = new CwDouble3D(TipOut.x, TipOut.y, TipOut.z);

                // The hub length is the distance between the two returned points, but at least a
                // tenth of the tube radius: points 0.01 apart with a radius of 0.5 give a length
                // of 0.05.
                double generatreLen = Math.Max((PosOut3D - TipOut3D).Length, TubRadiusOut * 0.1);

                // The hub center is the midpoint of the two points, while the stored axis is the
                // requested normal rather than the fitted direction between them.
                Vector3D axisVector = CwConvert.ToVector3D(((TipOut3D - PosOut3D).UnitVector()));
                Point3D posPoint = CwConvert.ToPoint3D(0.5 * (PosOut3D + TipOut3D));

                _FlangeState._Axis = normal;

                _FlangeState._CenterPoint = ConvertToDocumentBasis.ToXYZ(_UiDoc.Document, posPoint);
                // A near-zero pipe radius means FitNeighborPipe has not supplied a pipe, so the
                // reference pipe is taken from the fitted hub, centered on its midpoint and
                // spanning the hub length; an already-fitted neighbor pipe is kept.
                if (_FlangeState._PipeRadius < lastPickTolerance)
                {
                    _FlangeState._PipeStart = ConvertToDocumentBasis.ToXYZ(_UiDoc.Document, posPoint - generatreLen * 0.5 * axisVector);
                    _FlangeState._PipeEnd = ConvertToDocumentBasis.ToXYZ(_UiDoc.Document, posPoint + generatreLen * 0.5 * axisVector);
                    _FlangeState._PipeRadius = TubRadiusOut;
                }

                _FlangeState._HubRadius = TubRadiusOut;
                _FlangeState._HubLength = generatreLen;
                _FlangeState._FlangeRadius = FlangeRadiusOut;
                _FlangeState._FlangeThickness = FlangeThicknessOut;
                _FlangeState._Appliable = (int)ApplicableState.FlangeApplicable;

                CreateFlangeRefPipe();

                // Logs the catalog entry matching the fitted flange diameter.
                if (_useCatalog)
                {
                    CrLog.WriteLine("Flange catalog item: {0}\n", CatalogUtils.GetLastCatalogItem(FlangeRadiusOut * 2.0));
                }
            }
            else
            {
                // Error 100 skips the message box, but every nonzero result still throws, so
                // callers see all failures as exceptions.
                if (100 != err)
                {
                    CrLog.MessageBox(ResManager.GetString(Properties.Resources.Info), ResManager.GetString(Properties.Resources.FailGetFlange));
                }
                throw new Exception(ResManager.GetString(Properties.Resources.FailGetFlange));
            }

            CwApi.CatalogSetStandard(-1, "");
        }

        /// <summary>
        /// Fits the adjoining pipe as a cylinder, shows it as the reference pipe, then asks for a
        /// flange seed and fits the flange along the cylinder axis. A failed cylinder fit only
        /// shows a message and returns; a cancelled pick removes the reference pipe and throws
        /// OperationCanceledException.
        /// </summary>
        public void FitNeighborPipe(CwDouble3D seed)
        {
            PNT3D[] Seeds = new PNT3D[1] { CrCvt.ToPNT3D(seed) };

            LoggerWithTimer.WriteStartMessage("GrowCylinderA");
            PNT3D begin, end;
            double OutEstRadius;
            int err = CwApi.GrowCylinderA(Seeds, 1, _RmsError, out begin, out end, out OutEstRadius);
            LoggerWithTimer.WriteFinishMessage("GrowCylinderA");

            if (0 != err)
            {
                CrLog.MessageBox(ResManager.GetString(Properties.Resources.Info), ResManager.GetString(Properties.Resources.FailGetRefCylinder));
                return;
            }

            //Generatrix
            CwDouble3D begin3D = new CwDouble3D(begin.x, begin.y, begin.z);
            CwDouble3D end3D = new CwDouble3D(end.x, end.y, end.z);
            CwDouble3D normal = (end3D - begin3D).UnitVector();

            _FlangeState._PipeStart = ConvertToDocumentBasis.ToXYZ(_UiDoc.Document, CwConvert.ToPoint3D(end3D));
            _FlangeState._PipeEnd = ConvertToDocumentBasis.ToXYZ(_UiDoc.Document, CwConvert.ToPoint3D(begin3D));
            _FlangeState._Axis = (end3D - begin3D).UnitVector();
            // A nonzero pipe radius here stops FitFlangeWithSeedAndDir from replacing this pipe
            // with the hub geometry.
            _FlangeState._PipeRadius = OutEstRadius;
            _FlangeState._Appliable = (int)ApplicableState.FlangeApplicable;
            CreateFlangeRefPipe();

            XYZ pick = PickTool.PickPointCloud(_UiDoc, ResManager.GetString(Properties.Resources.FlangeSeedPoint), false);
            if (pick == null)
            {
                DeleteFlangeRefPipe();
                throw new OperationCanceledException();
            }

            // The incoming seed is replaced by the new pick, converted from document to cloud
            // coordinates.
            seed = ConvertToDocumentBasis.FromXYZPoint(_UiDoc.Document, pick);
            FitFlangeWithSeedAndDir(seed, normal);
        }

        /// <summary>
        /// Fits a flange at one seed with a fixed axis: world X, Y or Z, or the active view's right
        /// or up direction, each converted into cloud coordinates; any other method value uses
        /// (1,0,0) as given, without conversion.
        /// </summary>
        public void FitFlange1P(CwDouble3D seed, FlangeMethodType fitmedthod)
        {
            CwDouble3D normal;
            switch (fitmedthod)
            {

                case FlangeMethodType.East:
                    normal = ConvertToDocumentBasis.FromXYZVector(_UiDoc.Document, new XYZ(1, 0, 0));
                    break;
                case FlangeMethodType.North:
                    normal = ConvertToDocumentBasis.FromXYZVector(_UiDoc.Document, new XYZ(0, 1, 0));
                    break;
                case FlangeMethodType.Up:
                    normal = ConvertToDocumentBasis.FromXYZVector(_UiDoc.Document, new XYZ(0, 0, 1));
                    break;
                case FlangeMethodType.ViewX:
                    normal = ConvertToDocumentBasis.FromXYZVector(_UiDoc.Document, _UiDoc.ActiveView.RightDirection);
                    break;
                case FlangeMethodType.ViewY:
                    normal = ConvertToDocumentBasis.FromXYZVector(_UiDoc.Document, _UiDoc.ActiveView.UpDirection);
                    break;
                default:
                    normal = new CwDouble3D(1, 0, 0);
                    break;
            }
            FitFlangeWithSeedAndDir(seed, normal);
        }

        public void FitFlange2P(CwDouble3D[] seeds)
        {
            // The axis runs from the first seed toward the second; seeds must hold at least two
            // points, and the fit grows from the first.
            CwDouble3D normal = (seeds[1] - seeds[0]).UnitVector();
            FitFlangeWithSeedAndDir(seeds[0], normal);
        }

        public void FitFlange3P(CwDouble3D[] seeds)
        {
            // The axis comes from CompareUtils.GetPerpendicular applied to the first and second
            // edges of the three seeds; the fit starts from the first seed.
            CwDouble3D vector1 = seeds[1] - seeds[0];
            CwDouble3D vector2 = seeds[2] - seeds[1];
            CwDouble3D normal = CompareUtils.GetPerpendicular(vector1, vector2);

            FitFlangeWithSeedAndDir(seeds[0], normal);
        }


        /// <summary>
        /// Draws the reference pipe as a centerline between the stored pipe ends plus a circle of
        /// the pipe radius at each end, normal to the axis; any earlier set is deleted first so
        /// only one exists.
        /// </summary>
        private void CreateFlangeRefPipe()
        {
            if (_FlangeState._Appliable == (int)ApplicableState.FlangeApplicable)
            {
                DeleteFlangeRefPipe();

                using (SafeTransaction trans = new SafeTransaction(_UiDoc.Document, "create flange refpipe"))
                {
                    FittingResultInRevit FittingResult = new FittingResultInRevit(_UiDoc);
                    XYZ PipeDir = ConvertToDocumentBasis.ToXYZVector(_UiDoc.Document, _FlangeState._Axis);

                    _PipeAxis = FittingResult.Centerline(_FlangeState._PipeStart, _FlangeState._PipeEnd);

                    _PipeArcs = new List<Autodesk.Revit.DB.Element>();
                    _PipeArcs.Add(FittingResult.Circle(_FlangeState._PipeStart, PipeDir, _FlangeState._PipeRadius));
                    _PipeArcs.Add(FittingResult.Circle(_FlangeState._PipeEnd, PipeDir, _FlangeState._PipeRadius));
                }
            }
        }

        /// <summary>
        /// Deletes the reference pipe in one transaction when a centerline exists, then resets the
        /// references; without a centerline it does nothing, so repeated calls are allowed.
        /// </summary>
        private void DeleteFlangeRefPipe()
        {
            if (_PipeAxis != null)
            {
                using (SafeTransaction transaction = new SafeTransaction(_UiDoc.Document, "delete flange refpipe"))
                {
                    transaction.Start();

                    if (_PipeArcs != null)
                    {
                        for (int i = 0; i < _PipeArcs.Count; ++i)
                        {
                            if (_PipeArcs[i] != null)
                                _UiDoc.Document.Delete(_PipeArcs[i].Id);
                        }
                    }

                    if (_PipeAxis != null)
                        _UiDoc.Document.Delete(_PipeAxis.Id);

                    transaction.Commit();
                }

                _PipeArcs.Clear();
                _PipeAxis = null;
            }
        }
        #region Catalog
        /// <summary>
        /// Places the catalog or custom flange as a pipe-fitting family instance at the flange
        /// center on the chosen level, then rotates its X direction onto the flange axis.
        /// </summary>
        private FamilyInstance CreateCustomFlange(FlangeType flangeType)
        {
            string typeName;
            SteelSectionModel section = GetSection(_standard, flangeType, out typeName);

            Family family = GetFamily(_document, flangeType, section);
            EnsureFamilySymbolSetup(typeName, family, out FamilySymbol symbol, section);

            FamilyInstance newInstance = null;

            using (Transaction transaction = new Transaction(_document, "Flange creation"))
            {
                transaction.Start();

                XYZ point = _FlangeState._CenterPoint;
                // The center's Z is reduced by the level elevation before the instance is placed
                // on that level.
                XYZ startPoint = point - new XYZ(0, 0, _level.Elevation);

                newInstance = _document.Create.NewFamilyInstance(startPoint, symbol, null, _level, StructuralType.NonStructural);

                // set right rotate of FamilyInstance
                XYZ xAxis = XYZ.BasisX;
                XYZ upAxis = Util.ToXYZ(_FlangeState._Axis).Normalize();
                // Rotating about X cross axis by the angle between them turns X onto the axis: for
                // axis (0,0,1) the rotation axis is (0,-1,0) and the angle is 90 degrees, which
                // carries X to +Z.
                XYZ axis = xAxis.CrossProduct(upAxis).Normalize();
                if (axis.IsAlmostEqualTo(XYZ.Zero) && upAxis.DotProduct(xAxis) < 0)
                {
                    axis = XYZ.BasisZ;
                }

                // If the flange axis points along +X, the cross product is zero and no rotation
                // is needed. Along -X, it is turned half a turn about Z.
                if (!axis.IsAlmostEqualTo(XYZ.Zero))
                {
                    Line rotationAxis = Line.CreateBound(point, point + axis);
                    double angle = xAxis.AngleTo(upAxis);
                    ElementTransformUtils.RotateElement(_document, newInstance.Id, rotationAxis, angle);
                }
                transaction.Commit();
            }

            return newInstance;
        }
        /// <summary>
        /// Builds the parameter set for the flange type. From the catalog, the entry for the fitted
        /// diameter is loaded from the type's catalog file, and exactly one type must match its
        /// size or Single throws. Without a catalog, a uniquely named custom type takes its values
        /// from the fitted state.
        /// </summary>
        private SteelSectionModel GetSection(string standard, FlangeType flangeType, out string typeName)
        {
            SteelSectionModel section;

            if (_useCatalog)
            {
                CatalogUtils.GetLastCatalogItem(2.0 * _FlangeState._FlangeRadius, out _, out var size, 40);
                typeName = $"{standard} Size {size}";

                var lib = new SteelLibModel(Util.GetFlangeCatalogFilePath(flangeType, _standard), typeName);
                lib.LoadData();
                section = lib.Types.Single(v => v.Name == size);
            }
            else
            {
                typeName = Util.CreateUniqueName(_document, BuiltInCategory.OST_PipeFitting, $"Custom {_flangeType}");

                section = new SteelSectionModel();
                // The value is the fitted radius times 2 times 10, written with invariant culture
                // so the decimal point does not depend on the user's locale: a radius of 0.5 gives
                // "10".
                var propertiesModel = new SteelPropertiesModel("Flange Diameter", (_FlangeState._FlangeRadius * 2.0 * 10.0).ToString(CultureInfo.InvariantCulture), "in");
                section.Properties.Add(propertiesModel);

                var thicknessModel = new SteelPropertiesModel("Flange Thickness", _FlangeState._FlangeThickness.ToString(CultureInfo.InvariantCulture), "in");
                section.Properties.Add(thicknessModel);

                if (flangeType == FlangeType.FlangeNecked)
                {
                    // Only necked flanges get a raised face, sized at a quarter of the thickness:
                    // a thickness of 0.8 gives 0.2.
                    var raisedFaceSize = _FlangeState._FlangeThickness / 4.0;
                    var raisedFaceModel = new SteelPropertiesModel("Raised Face", raisedFaceSize.ToString(CultureInfo.InvariantCulture), "in");
                    section.Properties.Add(raisedFaceModel);
                }
            }
            // These three values are added only when the section lacks them, so catalog data wins
            // over fitted values; Length is the thickness plus the hub length.
            var lengthModel = new SteelPropertiesModel("Length", (_FlangeState._FlangeThickness + _FlangeState._HubLength).ToString(CultureInfo.InvariantCulture), "in");
            section.AddPropertyIfLacks(lengthModel);

            var hubOdModel = new SteelPropertiesModel("Hub Base OD", (_FlangeState._HubRadius * 2.0).ToString(CultureInfo.InvariantCulture), "in");
            section.AddPropertyIfLacks(hubOdModel);

            var radiusModel = new SteelPropertiesModel("Radius", _FlangeState._PipeRadius.ToString(CultureInfo.InvariantCulture), "in");
            section.AddPropertyIfLacks(radiusModel);

            return section;
        }

        /// <summary>
        /// Reuses the family type named typeName if one exists, and SingleOrDefault throws if two
        /// share the name. Otherwise the family's first type is duplicated under that name, and
        /// each section property is copied into the parameter of the same name; properties the
        /// family does not define are skipped.
        /// </summary>
        private void EnsureFamilySymbolSetup(string typeName, Family family, out FamilySymbol symbol, SteelSectionModel section)
        {
            var symbols = family.GetFamilySymbols();
            symbol = symbols.SingleOrDefault(s => s.Name == typeName);
            if (symbol != null) return;

            using (Transaction transaction = new Transaction(_document, "FamilySymbol creation"))
            {
                transaction.Start();
                symbol = (FamilySymbol)symbols.First().Duplicate(typeName);

                // Values are written using the regional decimal separator.
                var decimalSeparator = RegionalSettings.DecimalSeparator();
                foreach (var propertyModel in section.Properties)
                {
                    Parameter p = symbol.LookupParameter(propertyModel.Name);
                    double value = propertyModel.GetValue();

                    if (p == null) continue;
                    p.SetParameterValue(value, decimalSeparator);
                }
                
                transaction.Commit();
            }
        }

        /// <summary>
        /// Loads the .rfa named for the flange type and section from the Piping folder beside the
        /// assembly that defines FlangeType, and makes sure it is imported into the document as a
        /// pipe fitting family.
        /// </summary>
        public static Family GetFamily(Document document, FlangeType flangeType, SteelSectionModel section = null)
        {
            var familyName = Util.GetFamilyName(flangeType, section);
            var rfaName = $"{familyName}.rfa";
            string folderName = Path.GetDirectoryName(flangeType.GetType().Assembly.Location);
            var rfaPath = Path.Combine(folderName, $@"Piping\{rfaName}");

            Util.EnsureFamilyImported(document, familyName, rfaPath, out var family, Category);

            return family;
        }

        #endregion
    }
}
