using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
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
    /// <summary>
    /// Runs a loop of pick, fit, size choice and creation until the user cancels a pick or the size
    /// dialog; round duct types are fitted as cylinders, all others as rectangles.
    /// </summary>
    [TransactionAttribute(TransactionMode.Manual)]
    public class FitDuct : CwExternalCommand
    {
        public override Result Execute(ExternalCommandData commandData)
        {
            _app = commandData.Application;
            _uiDocument = _app.ActiveUIDocument;
            _document = _uiDocument.Document;

            if (!Util.GetLevels(_document, out _levels))
            {
                return Result.Failed;
            }

            var systemTypes = new FilteredElementCollector(_document).OfClass(typeof(MechanicalSystemType)).ToElements().Cast<MEPSystemType>().ToList();
            if (!systemTypes.Any())
            {
                CrLog.MessageBox(ResManager.GetString(Resources.Info), ResManager.GetString(Resources.NoHvacSystemType));
                return Result.Failed;
            }

            if (!GetSettings(systemTypes, out _settings))
            {
                return Result.Cancelled;
            }

            // Each pass places one duct; leaving the loop by cancelling still returns Succeeded so
            // ducts already placed count as a completed command.
            while (true)
            {
                if (!DoFitDuct())
                {
                    return Result.Succeeded;
                }

                if (!GetTypeSettings())
                {
                    return Result.Succeeded;
                }

                var duct = CreateDuct();

                // A rectangular duct is turned so its width lies along the fitted right direction.
                if (!IsRound && duct != null)
                {
                    RotateDuct(duct);
                }
            }
        }

        private bool IsRound => _settings.FitDuctType == ConnectorProfileType.Round;

        private Duct CreateDuct()
        {
            Duct duct = null;

            Util.DoTransaction(_document, "Duct creating", () =>
            {
                if (!IsRound)
                {
                    // The fitted line runs along a corner of the section; the duct's location line
                    // is its centre line.
                    FitColumn.DoOffsetToCenter(_width, _height, ref _start, ref _end, _rightDirection);
                }

                duct = Duct.Create(_document, _settings.MepSystemType.Id, _settings.DuctType.Id, _settings.Level.Id, _start, _end);

                if (IsRound)
                {
                    duct.get_Parameter(BuiltInParameter.RBS_CURVE_DIAMETER_PARAM).Set(_diameter);
                }
                else
                {
                    duct.get_Parameter(BuiltInParameter.RBS_CURVE_WIDTH_PARAM).Set(_width);
                    duct.get_Parameter(BuiltInParameter.RBS_CURVE_HEIGHT_PARAM).Set(_height);
                }
            });

            return duct;
        }

        /// <summary>
        /// Turns the duct about its own axis by the fitted angle, the same way the cable tray
        /// fitter turns a tray.
        /// </summary>
        private void RotateDuct(Duct duct)
        {
            Util.DoTransaction(_document, "Duct rotation", () =>
            {
                var line = (Line)((LocationCurve)duct.Location).Curve;
                var defaultFace = FitDuctUtil.GetFaceDirectionFromMEPCurve(duct);

                FitColumn.GetRotation(defaultFace, _rightDirection, line, out var angle);

                var firstRotateLine = Line.CreateBound(line.Direction.CrossProduct(defaultFace) +
                                                       line.GetCenterPoint(), line.GetCenterPoint());

                var firstRotateAngle = MathUtilities.DegreesToRadians(-90.0);
                ElementTransformUtils.RotateElement(_document, duct.Id, firstRotateLine, firstRotateAngle);
                ElementTransformUtils.RotateElement(_document, duct.Id, line, angle);
                ElementTransformUtils.RotateElement(_document, duct.Id, firstRotateLine, -firstRotateAngle);
            });
        }

        /// <summary>
        /// Lists the document's duct sizes ranked by distance from the fitted size and lets the
        /// user pick one or enter a new size; returns false only when the dialog is not confirmed.
        /// </summary>
        private bool GetTypeSettings()
        {
            var result = new List<RectObjectData>();
            var ductSizeSettings = DuctSizeSettings.GetDuctSizeSettings(_document);
            PNT2D originalSize;

            if (IsRound)
            {
                // The second coordinate is -1 for both sizes, so the error is the diameter
                // difference alone.
                originalSize = new PNT2D(_diameter, -1);

                foreach (var size in ductSizeSettings[DuctShape.Round])
                {
                    var itemSize = new PNT2D(size.NominalDiameter, -1);
                    result.Add(new RectObjectData { Size = itemSize, Type = size, Error = (originalSize - itemSize).Length });
                }
            }
            else
            {
                originalSize = new PNT2D(_width, _height);

                // Every width is paired with every height of the rectangular size table.
                foreach (var settingWidth in ductSizeSettings[DuctShape.Rectangular])
                {
                    foreach (var settingHeight in ductSizeSettings[DuctShape.Rectangular])
                    {
                        var itemSize = new PNT2D(settingWidth.NominalDiameter, settingHeight.NominalDiameter);
                        result.Add(new RectObjectData
                        {
                            Size = itemSize,
                            Type = (settingWidth, settingHeight),
                            Error = (originalSize - itemSize).Length
                        });
                    }
                }
            }

            var formInput = new TubeCatalogFormInput
            {
                Title = ResManager.GetString(Resources.ChooseDuctSize),
                RowsHaveName = false,
                Document = _document,
                OriginalSize = originalSize,
                FitProfileType = IsRound ? FitProfileType.Round : FitProfileType.Rectangular,
                RectObjectDatas = result.OrderBy(v => Math.Abs(v.Error)).ToList()
            };

            using var form = new DuctCatalogForm(formInput);
            if (form.ShowDialog(UITool.GetRevitWindowHandle(_uiDocument)) != System.Windows.Forms.DialogResult.OK)
            {
                return false;
            }

            // A new size is added to the document's size table unless it is there already.
            if (form.CreateNewType)
            {
                Util.DoTransaction(_document, "Duct sizes adding", () =>
                {
                    if (IsRound)
                    {
                        _diameter = form.ObjectDiameter;
                        AddSize(ductSizeSettings, DuctShape.Round, _diameter);
                    }
                    else
                    {
                        _width = form.ObjectWidth;
                        _height = form.ObjectDepth;
                        AddSize(ductSizeSettings, DuctShape.Rectangular, _width);
                        AddSize(ductSizeSettings, DuctShape.Rectangular, _height);
                    }
                });

                return true;
            }

            if (IsRound)
            {
                _diameter = ((MEPSize)form.SelectedType).NominalDiameter;
            }
            else
            {
                var (itemWidth, itemHeight) = ((MEPSize w, MEPSize h))form.SelectedType;
                _width = itemWidth.NominalDiameter;
                _height = itemHeight.NominalDiameter;
            }

            return true;
        }

        private void AddSize(DuctSizeSettings settings, DuctShape shape, double value)
        {
            if (settings[shape].Any(v => Math.Abs(v.NominalDiameter - value) < double.Epsilon))
            {
                return;
            }

            settings.AddSize(shape, new MEPSize(value, value, value, true, true));
        }

        /// <summary>
        /// Repeats picking until a fit succeeds; returns false as soon as any pick is cancelled,
        /// and a failed fit shows a message and asks for a new first point.
        /// </summary>
        private bool DoFitDuct()
        {
            var rmsError = FitParameters.RmsError;

            while (true)
            {
                var startPoint = PickTool.PickPointCloud(_uiDocument, ResManager.GetString(Resources.Duct1stPoint), false);

                if (startPoint == null)
                {
                    return false;
                }

                int code;
                if (IsRound)
                {
                    var input = new[] { Util.ToPNT3D(startPoint) };

                    LoggerWithTimer.WriteStartMessage(GetType());
                    code = CwApi.GrowCylinderA(input, input.Length, rmsError, out var start, out var end,
                        out var radius);
                    LoggerWithTimer.WriteFinishMessage(GetType());

                    if (code == 0)
                    {
                        // The fit reports a radius; the duct parameter takes a diameter.
                        _diameter = 2 * radius;
                        _start = Util.ToXYZ(start);
                        _end = Util.ToXYZ(end);

                        return true;
                    }
                }
                else
                {
                    var endPoint = PickTool.PickPointCloud(_uiDocument, ResManager.GetString(Resources.Duct2ndPoint), false);

                    if (endPoint == null)
                    {
                        return false;
                    }

                    var input = new[] { Util.ToPNT3D(startPoint), Util.ToPNT3D(endPoint) };

                    LoggerWithTimer.WriteStartMessage(GetType());
                    code = CwApi.GrowSteel(string.Empty, input, input.Length, rmsError, SectionType,
                        out var start, out var end, out var defaultDirection, out _width, out _height,
                        out _, out _);
                    LoggerWithTimer.WriteFinishMessage(GetType());

                    if (code == 0)
                    {
                        _rightDirection = Util.ToXYZ(defaultDirection);
                        _start = Util.ToXYZ(start);
                        _end = Util.ToXYZ(end);

                        return true;
                    }
                }

                CrLog.MessageBox(ResManager.GetString(Resources.Info), ResManager.GetString(Resources.FailFitDuct));
            }
        }

        private bool GetSettings(List<MEPSystemType> systemTypes, out FitDuctOutput settings)
        {
            settings = null;

            var input = new FitDuctInput
            {
                Document = _document,
                Levels = _levels,
                MepSystemTypes = systemTypes,
                DuctTypes = new FilteredElementCollector(_document).OfClass(typeof(DuctType)).Cast<DuctType>().ToList()
            };

            using var form = new FitDuctForm(input);
            if (form.ShowDialog(UITool.GetRevitWindowHandle(_uiDocument)) != System.Windows.Forms.DialogResult.OK)
            {
                return false;
            }

            settings = form.FitDuctOutput;
            return true;
        }

        // Section type of a rectangle for the steel fit.
        private const int SectionType = 3;
        private UIApplication _app;
        private UIDocument _uiDocument;
        private Document _document;
        private List<Level> _levels;
        private FitDuctOutput _settings;

        private double _width;
        private double _height;
        private double _diameter;
        private XYZ _start;
        private XYZ _end;
        private XYZ _rightDirection;
    }
}
