/*
 * Fits conduits or cable trays to picked point-cloud points and creates the matching Revit
 * element, repeating until the user stops picking or cancels the size catalog. Execute loads the
 * levels and the settings dialog once. Each round then runs DoFitCabelHolder to pick points and
 * call the CwApi fitting routine, GetTypeSettings to choose or add a catalog size, and a create
 * method, with optional rotation and axis alignment afterwards. The steps pass data only through
 * instance fields: the fit writes _start, _end, the sizes and _rightDirection, the catalog step
 * may replace the sizes, and creation reads them, so the order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using CloudWorx.UI;
using CloudWorx.UIDialog;
using CloudWorx.UIDialog.Helpers;
using CloudWorx.Utils;
using CloudWorx.Utils.Extensions;
using SelviZa.CloudWorx;
using SelviZa.LinearAlgebra;
using CloudWorx.Properties;


namespace CloudWorx
{
    [TransactionAttribute(TransactionMode.Manual)]
    public class FitCableHolder : CwExternalCommand
    {
        /// <summary>
        /// A level lookup failure returns Failed and a cancelled settings dialog returns Cancelled.
        /// After that, every exit from the loop returns Succeeded, and elements created in earlier
        /// rounds stay in the document.
        /// </summary>
        public override Result Execute(ExternalCommandData commandData)
        {
            _app = commandData.Application;
            _uiDocument = _app.ActiveUIDocument;
            _document = _uiDocument.Document;

            if (!Util.GetLevels(_document, out _levels))
            {
                return Result.Failed;
            }

            if (!GetSettings(out _settings))
            {
                return Result.Cancelled;
            }

            // Each round creates at most one element; a cancelled pick or a cancelled catalog ends
            // the command.
            while (true)
            {
                if (!DoFitCabelHolder())
                {
                    return Result.Succeeded;
                }

                if (!GetTypeSettings())
                {
                    return Result.Succeeded;
                }

                CableTrayConduitBase element = null;

                // A null element skips the later rotation and alignment steps.
                switch (_settings.FitProfileType)
                {
                    case FitProfileType.Round: element = CreateConduit(); break;
                    case FitProfileType.Rectangular: element = CreateCableTray(); break;
                }

                // Only cable trays are rotated: their rectangular profile must match the fitted
                // _rightDirection, while a round conduit looks the same at any roll angle.
                if (_settings.FitProfileType == FitProfileType.Rectangular && element != null)
                {
                    RotateCableTray(element);
                }

                if (_settings.AlignCableHolder)
                {
                    if (element != null)
                    {
                        // Alignment runs after the creation and rotation transactions, so it acts
                        // on the element's final orientation.
                        var toolUtility = new Utils.AlignElementToAxisUtility(element, _document);
                        toolUtility.AlignElementToCoordAxis();
                    }
                }
            }
        }

        /// <summary>
        /// _diameter holds either the fitted value or the catalog size chosen in GetTypeSettings by
        /// the time this runs.
        /// </summary>
        private Conduit CreateConduit()
        {
            Conduit conduit = null;

            Util.DoTransaction(_document, "Conduit creating", () =>
            {
                conduit = Conduit.Create(_document, _settings.MEPCurveType.Id, _start, _end,
                    _settings.Level.Id);

                // Conduit.Create takes no diameter, so the size is set afterwards through the
                // built-in parameter inside the same transaction.
                conduit.get_Parameter(BuiltInParameter.RBS_CONDUIT_DIAMETER_PARAM).Set(_diameter);
            });

            return conduit;
        }

        private CableTray CreateCableTray()
        {
            CableTray cableTray = null;

            Util.DoTransaction(_document, "Cable tray creating", () =>
            {
                // _start and _end are passed by ref, so the shared fields can be changed in place,
                // and the tray is created along whatever they hold afterwards.
                FitColumn.DoOffsetToCenter(_width, _height, ref _start, ref _end, _rightDirection);

                cableTray = CableTray.Create(_document, _settings.MEPCurveType.Id, _start, _end, _settings.Level.Id);
                cableTray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM).Set(_width);
                cableTray.get_Parameter(BuiltInParameter.RBS_CABLETRAY_HEIGHT_PARAM).Set(_height);
            });

            return cableTray;
        }

        /// <summary>
        /// Rolls the tray about its own axis by the angle FitColumn.GetRotation derives from the
        /// tray's default face direction and _rightDirection. It does this in three rotations: -90
        /// degrees about a line through the tray center perpendicular to both the axis and the face
        /// direction, then the computed angle about the axis, then +90 degrees back about the same
        /// perpendicular line.
        /// </summary>
        private void RotateCableTray(CableTrayConduitBase cableTrayConduitBase)
        {
            Util.DoTransaction(_document, "Cable tray rotation", () =>
            {
                // The location must be a LocationCurve holding a Line, otherwise these casts
                // throw. line is read before any rotation, so every rotation below uses the
                // original axis.
                var line = (Line)((LocationCurve)cableTrayConduitBase.Location).Curve;
                var defaultFace = FitDuctUtil.GetFaceDirectionFromMEPCurve(cableTrayConduitBase);

                FitColumn.GetRotation(defaultFace, _rightDirection, line, out var angle);

                // The line runs from center plus (axis × face) to center, so it is perpendicular
                // to both vectors; for example, axis X and face Z give X × Z = -Y, so the line
                // points along +Y.
                var firstRotateLine = Line.CreateBound(line.Direction.CrossProduct(defaultFace) +
                                                       line.GetCenterPoint(), line.GetCenterPoint());

                // About -1.5708 radians; the third rotation applies the negated value to undo the
                // first.
                var firstRotateAngle = MathUtilities.DegreesToRadians(-90.0);
                ElementTransformUtils.RotateElement(_document, cableTrayConduitBase.Id, firstRotateLine,
                    firstRotateAngle);
                ElementTransformUtils.RotateElement(_document, cableTrayConduitBase.Id, line, angle);
                ElementTransformUtils.RotateElement(_document, cableTrayConduitBase.Id, firstRotateLine,
                    -firstRotateAngle);
            });
        }

        /// <summary>
        /// Builds catalog candidates ranked by their distance from the fitted size and shows them
        /// in CableHolderCatalogForm. The chosen size is written back into _diameter, or into
        /// _width and _height. Returns false only when the form is not closed with OK.
        /// </summary>
        private bool GetTypeSettings()
        {
            var result = new List<RectObjectData>();

            ConduitSizes conduitSizes = null;
            ConduitSizeSettings conduitSizeSettings = null;
            string conduitStandard = null;
            CableTraySizes cableTraySizes = null;
            PNT2D originalSize;

            if (_settings.FitProfileType == FitProfileType.Round)
            {
                // The second coordinate is -1 for both the original and every candidate, so the
                // round error reduces to the diameter difference; for example, a fitted 0.10
                // against a nominal 0.08 gives 0.02.
                originalSize = new PNT2D(_diameter, -1);
                conduitSizeSettings = ConduitSizeSettings.GetConduitSizeSettings(_document);

                // Only the size group whose key equals the conduit type's standard value string is
                // used, and the loop stops at the first match. With no match, conduitSizes stays
                // null and the candidate list is empty.
                foreach (var conduitSizesKvp in conduitSizeSettings)
                {
                    var conduitStandardParameter = _settings.MEPCurveType.get_Parameter(BuiltInParameter.RBS_CONDUIT_STANDARD_TYPE_PARAM);
                    conduitStandard = conduitStandardParameter.AsValueString();

                    if (conduitSizesKvp.Key == conduitStandard)
                    {
                        conduitSizes = conduitSizesKvp.Value;

                        foreach (var conduitSize in conduitSizes)
                        {
                            var itemSize = new PNT2D(conduitSize.NominalDiameter, -1);
                            var error = (originalSize - itemSize).Length;

                            var data = new RectObjectData
                            {
                                Size = itemSize,
                                Type = conduitSize,
                                Error = error
                            };

                            result.Add(data);
                        }

                        break;
                    }
                }
            }
            else
            {
                originalSize = new PNT2D(_width, _height);
                cableTraySizes = CableTraySizes.GetCableTraySizes(_document);

                // Every pair of tray sizes is offered as width × height, so n sizes give n²
                // candidates. Error is the Euclidean distance; for example, a fitted 0.5 × 0.3
                // against 0.4 × 0.3 gives 0.1.
                foreach (var settingWidth in cableTraySizes)
                {
                    foreach (var settingHeight in cableTraySizes)
                    {
                        var itemSize = new PNT2D(settingWidth.NominalDiameter, settingHeight.NominalDiameter);
                        var error = (originalSize - itemSize).Length;

                        var data = new RectObjectData
                        {
                            Size = itemSize,
                            Error = error,
                            Type = (settingWidth, settingHeight)
                        };

                        result.Add(data);
                    }
                }
            }

            // OrderBy is stable, so candidates with equal error keep their build order.
            var formInput = new TubeCatalogFormInput
            {
                RowsHaveName = false,
                Document = _document,
                OriginalSize = originalSize,
                FitProfileType = _settings.FitProfileType,
                RectObjectDatas = result.OrderBy(v => Math.Abs(v.Error)).ToList()
            };

            using var form = new CableHolderCatalogForm(formInput);
            // Any result other than OK ends the command and leaves the fitted values unused.
            if (form.ShowDialog(UITool.GetRevitWindowHandle(_uiDocument)) != System.Windows.Forms.DialogResult.OK)
            {
                return false;
            }

            // On the new-type path the sizes typed into the form are used and added to the
            // project's size settings when missing; SelectedType is not read.
            if (form.CreateNewType)
            {
                Util.DoTransaction(_document, "Cable holder sizes adding", () =>
                {
                    if (_settings.FitProfileType == FitProfileType.Round)
                    {
                        _diameter = form.ObjectDiameter;

                        // A conduit size is added only if no size in the matched group has exactly
                        // this nominal diameter. The value serves as nominal, inner and outer
                        // diameter, with half of it as the minimum bend radius.
                        if (conduitSizes == null || conduitSizes.All(v => Math.Abs(v.NominalDiameter - _diameter) > double.Epsilon))
                        {
                            conduitSizeSettings.AddSize(conduitStandard, new ConduitSize(_diameter, _diameter,
                                _diameter, _diameter / 2.0, true, true));
                        }
                    }
                    else
                    {
                        _width = form.ObjectWidth;
                        _height = form.ObjectDepth;

                        // Width and height go into the same tray size list, each only if absent,
                        // so both become available for either dimension.
                        AddSize(cableTraySizes, _width);
                        AddSize(cableTraySizes, _height);
                    }
                });

                return true;
            }

            switch (_settings.FitProfileType)
            {
                case FitProfileType.Round:
                    var conduitSize = (ConduitSize)form.SelectedType;
                    _diameter = conduitSize.NominalDiameter;
                    break;
                default:
                    // For rectangular profiles SelectedType carries the (width, height) tuple
                    // stored as Type above.
                    var (itemWidth, itemHeight) = ((MEPSize w, MEPSize h))form.SelectedType;
                    _width = itemWidth.NominalDiameter;
                    _height = itemHeight.NominalDiameter;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Skips values already present by exact match. A new size uses the value as nominal, inner
        /// and outer diameter.
        /// </summary>
        private void AddSize(CableTraySizes settings, double value)
        {
            if (settings.Any(v => Math.Abs(v.NominalDiameter - value) < double.Epsilon))
            {
                return;
            }

            var size = new MEPSize(value, value, value, true, true);
            settings.AddSize(size);
        }

        /// <summary>
        /// Repeats picking until a fit succeeds, returning true with the geometry fields set, or
        /// until a pick is cancelled, returning false. A failed fit shows a message and restarts
        /// from the start point. A round fit needs one seed point and a rectangular fit needs a
        /// start and an end point.
        /// </summary>
        private bool DoFitCabelHolder()
        {
            var rmsError = FitParameters.RmsError;

            while (true)
            {
                var startPoint = PickTool.PickPointCloud(_uiDocument, ResManager.GetString(Resources.PickStartPoint), false);

                if (startPoint == null)
                {
                    return false;
                }

                switch (_settings.FitProfileType)
                {
                    case FitProfileType.Round:
                    {
                        var input = new[] { Util.ToPNT3D(startPoint) };

                        LoggerWithTimer.WriteStartMessage(GetType());
                        // A non-zero code means failure. The returned value is doubled before
                        // storing, so it is treated as a radius; for example, 0.05 becomes a 0.10
                        // diameter.
                        var code = CwApi.GrowCylinderA(input, input.Length, rmsError, out var start, out var end,
                            out var diameter);
                        LoggerWithTimer.WriteFinishMessage(GetType());

                        if (code == 0)
                        {
                            _diameter = 2 * diameter;
                            _start = Util.ToXYZ(start);
                            _end = Util.ToXYZ(end);

                            return true;
                        }
                        
                        CrLog.MessageBox(ResManager.GetString(Resources.Info),
                            ResManager.GetString(Resources.FailFitConduit));

                        break;
                    }
                    case FitProfileType.Rectangular:
                    {
                        var endPoint = PickTool.PickPointCloud(_uiDocument, ResManager.GetString(Resources.PickEndPoint), false);

                        if (endPoint == null)
                        {
                            return false;
                        }

                        var input = new[]
                        {
                            Util.ToPNT3D(startPoint),
                            Util.ToPNT3D(endPoint)
                        };

                        LoggerWithTimer.WriteStartMessage(GetType());
                        // _width and _height are written directly as out arguments, so they change
                        // even when the fit fails and new points are then requested; the last two
                        // outputs are discarded.
                        var code = CwApi.GrowSteel(string.Empty, input, input.Length, rmsError, 3,
                            out var start, out var end, out var defaultDirection, out _width, out _height,
                            out _, out _);
                        LoggerWithTimer.WriteFinishMessage(GetType());

                        
                        if (code == 0)
                        {
                            // CreateCableTray and RotateCableTray read _rightDirection later.
                            _rightDirection = Util.ToXYZ(defaultDirection);
                            _start = Util.ToXYZ(start);
                            _end = Util.ToXYZ(end);

                            return true;
                        }
                        
                        CrLog.MessageBox(ResManager.GetString(Resources.Info),
                            ResManager.GetString(Resources.FailFitCableTray));

                        break;
                    }
                    default:
                        // Other profile types throw here, so the creation switch in Execute only
                        // ever sees Round or Rectangular.
                        throw new Exception();
                }
            }
        }

        /// <summary>
        /// Offers all conduit types followed by all cable tray types, together with the levels.
        /// settings stays null unless the form closes with OK.
        /// </summary>
        private bool GetSettings(out FitCableHolderOutput settings)
        {
            settings = null;

            var conduitTypes = new FilteredElementCollector(_document).OfClass(typeof(ConduitType)).ToElements().Cast<MEPCurveType>().ToList();
            var cableTrayTypes = new FilteredElementCollector(_document).OfClass(typeof(CableTrayType)).ToElements().Cast<MEPCurveType>().ToList();
            var mepCurveTypes = conduitTypes.Concat(cableTrayTypes).ToList();

            var input = new FitCableHolderInput
            {
                Document = _document,
                Levels = _levels,
                MepCurveTypes = mepCurveTypes,
            };

            using var form = new FitCableHolderForm(input);
            if (form.ShowDialog(UITool.GetRevitWindowHandle(_uiDocument)) != System.Windows.Forms.DialogResult.OK)
            {
                return false;
            }

            settings = form.FitCableHolderOutput;
            return true;
        }

        private const int SectionType = 3;
        private UIApplication _app;
        private UIDocument _uiDocument;
        private Document _document;
        /// <summary>
        /// Filled by Util.GetLevels in Execute and passed to the settings form.
        /// </summary>
        private List<Level> _levels;
        private FitCableHolderOutput _settings;

        /// <summary>
        /// Written by the fit, possibly replaced in GetTypeSettings, and read when the element is
        /// created.
        /// </summary>
        private double _width;
        private double _height;
        private double _diameter;
        /// <summary>
        /// Ends of the fitted axis; for trays, CreateCableTray may shift them through
        /// DoOffsetToCenter before creation.
        /// </summary>
        private XYZ _start;
        private XYZ _end;
        private XYZ _rightDirection;
    }
}
