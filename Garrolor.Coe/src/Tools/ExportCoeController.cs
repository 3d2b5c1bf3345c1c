/*
 * Exports elements of the active Revit document to a COE file that the user picks. The constructor
 * restores UiModel from saved settings and caches the detail level names and the framing, column
 * and pipe fitting families. Execute walks the elements and turns each one into a geometry model
 * using the first rule that matches. It records statistics and logs along the way, then writes the
 * models through CoeExport after a save dialog. The cached family lists decide which family
 * instances qualify for the fitting, column and beam rules, and UiModel supplies the detail level
 * and the native export flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Garrolor.Coe.API;
using Garrolor.Coe.Exceptions;
using Garrolor.Coe.Models;
using Garrolor.Coe.Properties;
using Garrolor.Coe.Tools.Models;
using Family = Autodesk.Revit.DB.Family;
using Settings = Garrolor.Coe.Properties.Settings;

namespace Garrolor.Coe.Tools;

public class ExportCoeController : RvtController
{
    /// <summary>
    /// Filled by ReadData. A family instance takes the beam or column branch only when its family
    /// name matches an entry here by IsEqualTo.
    /// </summary>
    private List<Element> _structFramFams;
    private List<Element> _structColumnFams;
    /// <summary>
    /// Shared by the elbow, flange, tee and reducer checks. Each entry is a pipe fitting family
    /// cast to Family.
    /// </summary>
    private List<Element> _pipingFittings;
    /// <summary>
    /// Filter string from the caller, used unchanged by the save dialog.
    /// </summary>
    private readonly string _coeFilter;

    public List<ExportCoeModel> ModelElements { get; set; }

    public UiExportCoeModel UiModel { get; set; }

    public List<string> DetailLevels { get; set; }

    public string FileName { get; set; }

    /// <summary>
    /// LoadSettings runs before ReadData, so UiModel already holds the saved options; the first
    /// new() is replaced by whatever LoadJson returns.
    /// </summary>
    public ExportCoeController(UIApplication uiapp, string coeFilter)
        : base(uiapp)
    {
        ModelElements = [];
        UiModel = new();
        LoadSettings();
        ReadData();
        _coeFilter = coeFilter;
    }

    public override void LoadSettings()
    {
        // The settings hold UiModel as JSON, and SaveSettings writes the same property back, so
        // both sides must use the same format.
        string modelJson = Settings.Default.UiExportCoeModel;
        UiModel = UiExportCoeModel.LoadJson(modelJson);
    }

    public override void SaveSettings()
    {
        string modelJson = UiModel.GetJson();
        Settings.Default.UiExportCoeModel = modelJson;
        // Save persists the change; without it the new JSON stays only in memory.
        Settings.Default.Save();
    }

    /// <summary>
    /// Throws OperationCanceledByUserException when the progress form is cancelled and
    /// NothingToExportException when no element produced a model. Failures in single elements are
    /// logged instead, and the loop goes on.
    /// </summary>
    public override void Execute()
    {
        // Collected once and passed to every PipeModel, rather than queried per pipe.
        IEnumerable<PipeInsulation> insulations = Doc.GetByClass<PipeInsulation>();
        bool onlySelected = false;
        List<GeometryModel> models = [];
        List<Element> viewElements = RvtSelection.GetElements(Doc);
        // When the first query returns nothing, the fallback set is used and onlySelected is set,
        // which later suppresses unsupported-geometry warnings.
        if (viewElements.Count == 0)
        {
            viewElements = Selection.FilterModelElements(Doc);
            onlySelected = true;
        }

        ViewDetailLevel detailLevel = GetDetailLevel();
        try
        {
            ProgressForm form = ProgressForm.Instance;
            form.SetLocation(ProcessFocus.GetRectangle(ProcessFocus.GetCurrentProcessHandle().Handle));
            form.SetMax(viewElements.Count);
            form.Text = "Exporting COE";
            form.Show();
            InitStats();
            foreach (Element entity in viewElements)
            {
                form.Increment();
                // The cancel check sits outside the inner try, so the exception leaves the loop
                // instead of being logged as an element error. The outer finally still closes the
                // form.
                if (form.IsCanceled)
                {
                    throw new OperationCanceledByUserException();
                }

                try
                {
                    // Rules are tried in order and each success ends with continue, so the first
                    // rule that matches decides the model type.
                    if (entity is ModelCurve { GeometryCurve: Line })
                    {
                        Line3dModel model = new();
                        model.SetEntity(entity);
                        models.Add(model);
                        IncrItem(0, "Line");
                        continue;
                    }

                    if (entity is ModelCurve { GeometryCurve: Arc })
                    {
                        Arc3dModel model = new();
                        model.SetEntity(entity);
                        models.Add(model);
                        IncrItem(0, "Arc");
                        continue;
                    }

                    if (entity is Pipe pipe)
                    {
                        PipeModel model = new(insulations);
                        model.SetEntity(pipe);
                        models.Add(model);
                        IncrItem(0, "Pipe");
                        continue;
                    }

                    // If none of the family rules claims the instance, it falls through to the
                    // wall, floor, stairs and generic checks below.
                    if (entity is FamilyInstance { Symbol.Family: not null } fi)
                    {
                        Family family = fi.Symbol.Family;
                        if (family.IsElbow())
                        {
                            // A reducing elbow is recognised by its family name alone (COE_ plus
                            // the ReducingElbow member name) and does not need to be in the
                            // fitting list.
                            if (family.Name.IsEqualTo($"COE_{nameof(PipeTypeModel.ReducingElbow)}"))
                            {
                                ReducingElbowModel model = new();
                                model.SetEntity(fi, detailLevel, UiModel.ExportNativePiping);
                                models.Add(model);
                                IncrItem(0, "Elbow");
                                continue;
                            }

                            // Other elbows must belong to a cached fitting family; one that is not
                            // listed moves on to the flange, tee and reducer checks.
                            if (_pipingFittings.FirstOrDefault(eb => eb.Name.IsEqualTo(fi.Symbol.Family.Name)) != null)
                            {
                                ElbowModel model = new();
                                model.SetEntity(fi, detailLevel, UiModel.ExportNativePiping);
                                models.Add(model);
                                IncrItem(0, "Elbow");
                                continue;
                            }
                        }

                        if (family.IsFlange() && _pipingFittings.FirstOrDefault(eb => eb.Name.IsEqualTo(fi.Symbol.Family.Name)) != null)
                        {
                            FlangeModel model = new();
                            model.SetEntity(fi, detailLevel, UiModel.ExportNativePiping);
                            models.Add(model);
                            IncrItem(0, "Flange");
                            continue;
                        }

                        if (family.IsTee() && _pipingFittings.FirstOrDefault(eb => eb.Name.IsEqualTo(fi.Symbol.Family.Name)) != null)
                        {
                            TeeModel model = new();
                            model.SetEntity(fi, detailLevel, UiModel.ExportNativePiping);
                            models.Add(model);
                            IncrItem(0, "Tee");
                            continue;
                        }

                        if (family.IsReducer() && _pipingFittings.FirstOrDefault(eb => eb.Name.IsEqualTo(fi.Symbol.Family.Name)) != null)
                        {
                            ReducerModel model = new();
                            model.SetEntity(fi, detailLevel, UiModel.ExportNativePiping);
                            models.Add(model);
                            IncrItem(0, "Reducer");
                            continue;
                        }

                        // RectangularBoxModel is tried first, then RoundColumnModel. If the round
                        // model also fails, SetFaces is called on it, so a matching column is
                        // always added and counted.
                        if (family.IsColumn() && _structColumnFams.FirstOrDefault(cf => cf.Name.IsEqualTo(fi.Symbol.Family.Name)) != null)
                        {
                            RectangularBoxModel model = new();
                            RoundColumnModel round = new();
                            if (model.SetEntity(fi, detailLevel))
                            {
                                models.Add(model);
                            }
                            else
                            {
                                if (!round.SetEntity(fi, detailLevel))
                                {
                                    round.SetFaces(detailLevel);
                                }

                                models.Add(round);
                            }

                            IncrItem(0, "Column");
                            continue;
                        }

                        // A beam whose SetEntity fails is skipped with continue, so it is neither
                        // exported nor counted as unsupported. Walls, floors and stairs below
                        // behave the same way.
                        if (family.IsBeam() && _structFramFams.FirstOrDefault(sf => sf.Name.IsEqualTo(fi.Symbol.Family.Name)) != null)
                        {
                            StdShapeExtrusionModel model = new();
                            if (model.SetEntity(fi, detailLevel, UiModel.ExportNativeStructural))
                            {
                                models.Add(model);
                                IncrItem(0, "Beam");
                            }

                            continue;
                        }
                    }

                    if (entity is Wall wall)
                    {
                        WallModel model = new();
                        if (model.SetEntity(wall, detailLevel, UiModel.ExportNativeArchitectural))
                        {
                            models.Add(model);
                            IncrItem(0, "Wall");
                        }

                        continue;
                    }

                    if (entity is Floor floor)
                    {
                        FloorModel model = new();
                        if (model.SetEntity(floor, detailLevel, UiModel.ExportNativeArchitectural))
                        {
                            models.Add(model);
                            IncrItem(0, "Floor");
                        }

                        continue;
                    }

                    if (entity is Autodesk.Revit.DB.Architecture.Stairs stairs)
                    {
                        StairsModel model = new();
                        if (model.SetEntity(stairs, detailLevel))
                        {
                            models.Add(model);
                            IncrItem(0, "Stairs");
                        }

                        continue;
                    }

                    // The patch model is only a container: each of its Patches is added with Level
                    // 0 and counted once under the container's model name.
                    PlanarPatchModel patches = new();
                    if (patches.SetEntity(entity, detailLevel))
                    {
                        foreach (PlanarPatchModel p in patches.Patches)
                        {
                            IncrItem(0, patches.GetModelName());
                            p.Level = 0;

                            models.Add(p);
                        }

                        continue;
                    }

                    // Generic shapes are tried in a fixed order (box, sphere, torus, cone,
                    // cylinder, valve, ellipse), and AddModel keeps the first one that accepts the
                    // element.
                    if (AddModel(models, new RectangularBoxModel(), entity, detailLevel))
                    {
                        continue;
                    }

                    if (AddModel(models, new SphereModel(), entity, detailLevel))
                    {
                        continue;
                    }

                    if (AddModel(models, new TorusModel(), entity, detailLevel))
                    {
                        continue;
                    }

                    if (AddModel(models, new ConeModel(), entity, detailLevel))
                    {
                        continue;
                    }

                    if (AddModel(models, new CylinderModel(), entity, detailLevel))
                    {
                        continue;
                    }

                    if (AddModel(models, new ValveModel(), entity, detailLevel))
                    {
                        continue;
                    }

                    if (AddModel(models, new EllipseModel(), entity, detailLevel))
                    {
                        continue;
                    }

                    if (!onlySelected)
                    {
                        // The text depends only on the element type, so the log gets one warning
                        // per type while every element is still counted. For example, three
                        // unsupported walls give one log entry and a count of three.
                        string msg = string.Format(Extensions.Translate("Geometry not supported: {0}"), entity.GetType().Name);
                        if (Logs.FirstOrDefault(l => l.Message.IsEqualTo(msg)) == null)
                        {
                            Logs.Add(new LogModel(msg, LogLevel.Warning));
                        }

                        IncrItem(1, "Unsupported " + entity.GetType().Name);
                    }
                }
                catch (Exception ex)
                {
                    // IncrItem's first argument is 0 for exported elements, 1 for unsupported ones
                    // and 2 for exceptions.
                    Logs.Add(new LogModel(ex.Message, LogLevel.Error));
                    IncrItem(2, "Exception " + entity.GetType().Name);
                }
            }

            form.Hide();
            // An empty result throws before any dialog is shown.
            if (models.Count == 0)
            {
                throw new NothingToExportException();
            }

            SaveFileDialog saveFileDialog = new()
            {
                OverwritePrompt = true,
                Filter = _coeFilter,
            };

            // The dialog is owned by the Revit window. On any result other than OK, nothing is
            // written and no statistics are shown.
            DialogResult result = saveFileDialog.ShowDialog(UITool.GetRevitWindowHandle(UiDoc));
            if (result == DialogResult.OK)
            {
                // The using declaration disposes CoeExport when this block ends, which is after
                // every model has been added.
                ShowItem("Export Statistics");
                FileName = saveFileDialog.FileName;
                using CoeExport export = new(FileName);
                foreach (GeometryModel model in models)
                {
                    export.AddEntity(model);
                }
            }
        }
        finally
        {
            // Runs on every exit path, including cancellation, an empty export and errors in the
            // dialog or the export.
            ProgressForm.Kill();
        }
    }

    /// <summary>
    /// Returns true and records the model when SetEntity accepts the element. Otherwise the new
    /// model is dropped and the caller tries the next kind.
    /// </summary>
    private bool AddModel(IList<GeometryModel> models, GeometryModel model, Element entity, ViewDetailLevel detailLevel)
    {
        if (model.SetEntity(entity, detailLevel))
        {
            IncrItem(0, model.GetModelName());
            models.Add(model);
            return true;
        }

        return false;
    }

    public override void ReadData()
    {
        // The order Coarse, Medium, Fine matches indices 0, 1 and 2 in GetDetailLevel, so a list
        // position can serve as DetailLevelIndex.
        DetailLevels =
        [
            ViewDetailLevel.Coarse.ToDescription(),
            ViewDetailLevel.Medium.ToDescription(),
            ViewDetailLevel.Fine.ToDescription(),
        ];
        _structFramFams = Extensions.GetFamilies(Doc, BuiltInCategory.OST_StructuralFraming);
        // Both the architectural and the structural column categories count as columns.
        _structColumnFams = Extensions.GetFamilies(Doc, [BuiltInCategory.OST_Columns, BuiltInCategory.OST_StructuralColumns]);
        List<Element> pipingFamilies = Extensions.GetFamilies(Doc, BuiltInCategory.OST_PipeFitting);
        _pipingFittings = [];
        foreach (Element pipingFamily in pipingFamilies)
        {
            // Kept as Family; Execute compares its Name with each instance's family name.
            Family ft = pipingFamily as Family;
            _pipingFittings.Add(ft);
        }
    }

    public ViewDetailLevel GetDetailLevel()
    {
        // For example, index 1 gives Medium, and any value outside 0 to 2 falls back to Coarse.
        switch (UiModel.DetailLevelIndex)
        {
            case 0:
                return ViewDetailLevel.Coarse;
            case 1:
                return ViewDetailLevel.Medium;
            case 2:
                return ViewDetailLevel.Fine;
            default:
                return ViewDetailLevel.Coarse;
        }
    }
}
