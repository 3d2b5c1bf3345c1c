/*
 * Reads a COE file through CoeImport and turns each entity into a Revit element wrapped in a model
 * object, chosen by the entity's _Type string. The constructor runs ReadData, which caches the
 * levels, families, pipe types and piping system types that every Import call in Execute relies
 * on. Execute needs SelectedFile set first, and when ShouldPromptCoordSys is false it also reads
 * UcsTransform. Each entity that imports cleanly is added to the list for its kind, while failures
 * are logged with the entity's index and counted through IncrItem. Update can be called later to
 * recompute the diameters of the pipes already imported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Garrolor.Coe.API;
using Garrolor.Coe.Models;
using Garrolor.Coe.Exceptions;

namespace Garrolor.Coe.Tools;
/// <summary>
/// Runs one COE import into the current document and holds the results for the UI, which reads the
/// public lists and view-model properties.
/// </summary>
public class ImportCoeController : RvtController
{

    /// <summary>
    /// Colour given as a line override to imported pipes, tees and elbows in the active view.
    /// </summary>
    protected static readonly Autodesk.Revit.DB.Color ModelPipeColor = new Color(0, 50, 185);
    /// <summary>
    /// Execute fills this list and the seven below it, and only adds models whose Error is empty.
    /// </summary>
    public List<PipeModel> Pipes { get; set; }
    public List<ElbowModel> Elbows { get; set; }
    public List<FlangeModel> Flanges { get; set; }
    public List<TeeModel> Tees { get; set; }
    public List<ReducerModel> Reducers { get; set; }
    public List<ReducingElbowModel> ReducingElbows { get; set; }
    public List<ValveModel> Valves { get; set; }
    public List<GeometryModel> OtherGeometries { get; set; }
    public string TreeViewDisplayMembers { get; set; }
    public string TreeViewGroupingMembers { get; set; }
    public UiImportCoeModel UiModel { get; set; }
    public string SelectedFile { get; set; }
    /// <summary>
    /// Starts as true. When true, Execute asks for the coordinate system through the importer's
    /// dialog; when false, it uses UcsTransform, or the identity UCS if that is null.
    /// </summary>
    public bool ShouldPromptCoordSys { get; set; }
    public Transformation UcsTransform { get; set; }
    /// <summary>
    /// The structural framing and pipe fitting family lists are passed by ref to the Import
    /// methods, so an import may replace the list and every later entity in the same run sees the
    /// replacement.
    /// </summary>
    private List<Element> _structFramFams;
    private List<Element> _pipeFittingFams;
    private List<PipeType> _pipeTypes;
    private List<PipingSystemType> _pipeSystemTypes;
    /// <summary>
    /// Level whose elevation is closest to zero, set by ReadData; it stays null if the model has no
    /// levels.
    /// </summary>
    private Level _defaultLevel;
    /// <summary>
    /// Taken from the regional settings and handed to the steel-shape imports.
    /// </summary>
    private string? _decimalSeparator;
    /// <summary>
    /// Collections are created before ReadData runs, so the controller is ready for Execute as soon
    /// as it is built.
    /// </summary>
    public ImportCoeController(UIApplication uiapp) : base(uiapp)
    {
        this.Pipes = new List<PipeModel>();
        this.Elbows = new List<ElbowModel>();
        this.Flanges = new List<FlangeModel>();
        this.Tees = new List<TeeModel>();
        this.Reducers = new List<ReducerModel>();
        this.ReducingElbows = new List<ReducingElbowModel>();
        this.Valves = new List<ValveModel>();
        this.OtherGeometries = new List<GeometryModel>();
        this.ShouldPromptCoordSys = true;
        ReadData();
    }

    public override void LoadSettings() { }
    public override void SaveSettings() { }

    /// <summary>
    /// Builds a single OverrideGraphicSettings and applies it to each id in the given view; an
    /// empty id collection changes nothing.
    /// </summary>
    public static void SetColorOverride(View view, ICollection<ElementId> ids, Color color, int transparent = 0)
    {
        var overrideGraphicSettings = new OverrideGraphicSettings();
        // The setters return the settings object, so each result is assigned back before the next
        // setter is chained.
        overrideGraphicSettings = overrideGraphicSettings.SetProjectionLineColor(color);
        overrideGraphicSettings = overrideGraphicSettings.SetCutLineColor(color);
        // A negative value leaves surface transparency as it is, while the default of 0 sets it to
        // fully opaque.
        if (transparent >= 0)
            overrideGraphicSettings = overrideGraphicSettings.SetSurfaceTransparency(transparent);
        foreach (var id in ids)
            view.SetElementOverrides(id, overrideGraphicSettings);
    }

    /// <summary>
    /// Reads every entity from SelectedFile in order, sends it to the model class for its type, and
    /// shows import statistics at the end. A cancel from the progress form stops the run and is
    /// rethrown. Any other failure outside the per-entity handler ends in a dialog instead.
    /// </summary>
    public override void Execute()
    {
        //Store any pre-existing default insulation type here, repeat query for each item would slow us down unnecessarily.
        var autoInsulation = Doc.GetByClass<PipeInsulationType>().FirstOrDefault();
        var filename = this.SelectedFile;
        try
        {
            // The progress form is a shared instance placed over the current process window; the
            // finally block below closes it on every path.
            ProgressForm pf = ProgressForm.Instance;
            pf.SetLocation(ProcessFocus.GetRectangle(ProcessFocus.GetCurrentProcessHandle().Handle));
            // The importer is disposed when the try block exits, including the early return when
            // the coordinate dialog is declined.
            using var import = new CoeImport(filename);
            if (ShouldPromptCoordSys)
            {
                var dialogResult = import.GetImportCoordSystem();

                // Any result other than 1 ends the import silently, before the progress form is
                // shown or statistics are reset.
                if (dialogResult != 1)
                {
                    return; //Skip import
                }
            }
            else
            {
                if (UcsTransform is not null)
                    import.SetUcsTransform(UcsTransform);
                else
                    import.InitIdentityUcs();
            }
            // The maximum is the entity count and Increment runs once per entity, so the bar
            // reaches its maximum at the last entity.
            pf.SetMax(import.Entities.Count());

            pf.Text = "Importing COE";
            pf.Show();
            // Counters are reset before the loop so the statistics cover only this run.
            InitStats();
            var i = 0;
            foreach (var entitiesWithPos in import.EntitiesWithPos)
            {
                // The cancel check sits outside the per-entity try, so the cancel exception is not
                // caught by the per-entity handler and instead ends the whole loop.
                pf.Increment();
                if (pf.IsCanceled)
                {
                    throw new OperationCanceledByUserException();
                }

                // The entity key is cast to int and used as the index in every log entry for this
                // entity.
                var index = (int)entitiesWithPos.Key;
                var obj = entitiesWithPos.Value;
                try
                {
                    // Type checks run in sequence and each matching branch ends with continue, so
                    // only the first matching branch handles an entity.
                    if (obj._Type.IsEqualTo("Cylinder"))
                    {
                        var pipe = new PipeModel(autoInsulation);
                        // First() throws when the document has no piping system type; that
                        // exception falls to the per-entity catch and is logged as an error for
                        // every cylinder.
                        pipe.Import(Doc, obj, _pipeSystemTypes.First(), _pipeTypes, _defaultLevel);
                        // IncrItem is called before the error check, so each recognized entity is
                        // counted under its type whether it imported or not.
                        IncrItem(pipe.Error, obj._Type);
                        if (!pipe.Error.IsEmpty())
                        {
                            Logs.Add(new LogModel(pipe.Error, LogLevel.Warning, index));
                            continue;
                        }

                        // Entity is the pipe, or the generic shape that stands in for it.
                        SetColorOverride(Doc.ActiveView, new[] { pipe.Entity.Id }, ModelPipeColor);

                        Pipes.Add(pipe);
                        continue;
                    }

                    // Plain geometry branches log failures as warnings, while the fitting branches
                    // further down (tee, reducer, reducing elbow, elbow, valve) and the sphere,
                    // ellipse and mesh branches log failures as errors.
                    if (obj._Type.IsEqualTo("RectangularBox"))
                    {
                        GeometryModel model = new RectangularBoxModel();
                        model.Import(Doc, obj);
                        IncrItem(model.Error, obj._Type);
                        if (!model.Error.IsEmpty())
                        {
                            Logs.Add(new LogModel(model.Error, LogLevel.Warning, index));
                            continue;
                        }

                        OtherGeometries.Add(model);
                        continue;
                    }

                    if (obj._Type.IsEqualTo("Cone"))
                    {
                        GeometryModel model = new ConeModel();
                        model.Import(Doc, obj);
                        // Cones are counted under the label "Round Column" rather than under their
                        // COE type name.
                        IncrItem(model.Error, "Round Column");
                        if (!model.Error.IsEmpty())
                        {
                            Logs.Add(new LogModel(model.Error, LogLevel.Warning, index));
                            continue;
                        }

                        OtherGeometries.Add(model);
                        continue;
                    }

                    // Both line type names are handled by the same model.
                    if (obj._Type.IsEqualTo("Line3d") || obj._Type.IsEqualTo("LineCurve3d"))
                    {
                        GeometryModel model = new Line3dModel();
                        model.Import(Doc, obj);
                        IncrItem(model.Error, obj._Type);
                        if (!model.Error.IsEmpty())
                        {
                            Logs.Add(new LogModel(model.Error, LogLevel.Warning, index));
                            continue;
                        }

                        OtherGeometries.Add(model);
                        continue;
                    }

                    if (obj._Type.IsEqualTo("Flange"))
                    {
                        var flange = new FlangeModel();
                        // The fitting family list is passed by ref so the flange import can update
                        // it for later fittings.
                        flange.Import(Doc, obj, _pipeTypes, ref _pipeFittingFams);
                        IncrItem(flange.Error, obj._Type);
                        if (!flange.Error.IsEmpty())
                        {
                            Logs.Add(new LogModel(flange.Error, LogLevel.Warning, index));
                            continue;
                        }

                        Flanges.Add(flange);
                        continue;
                    }

                    if (obj._Type.IsEqualTo("CircularArc3d"))
                    {
                        GeometryModel model = new Arc3dModel();
                        model.Import(Doc, obj);
                        IncrItem(model.Error, obj._Type);
                        if (!model.Error.IsEmpty())
                        {
                            Logs.Add(new LogModel(model.Error, LogLevel.Warning, index));
                            continue;
                        }

                        OtherGeometries.Add(model);
                        continue;
                    }

                    if (obj._Type.IsEqualTo("PlanarPatch"))
                    {
                        GeometryModel model = new PlanarPatchModel();
                        model.Import(Doc, obj);
                        IncrItem(model.Error, obj._Type);
                        if (!model.Error.IsEmpty())
                        {
                            Logs.Add(new LogModel(model.Error, LogLevel.Warning, index));
                            continue;
                        }

                        OtherGeometries.Add(model);
                        continue;
                    }

                    if (obj._Type.IsEqualTo("Polyline3d") || obj._Type.IsEqualTo("PolylineCurve3d"))
                    {
                        GeometryModel model = new Polyline3dModel();
                        model.Import(Doc, obj);
                        IncrItem(model.Error, obj._Type);
                        if (!model.Error.IsEmpty())
                        {
                            Logs.Add(new LogModel(model.Error, LogLevel.Warning, index));
                            continue;
                        }

                        OtherGeometries.Add(model);
                        continue;
                    }

                    if (obj._Type.IsEqualTo("PlanarPolylineExtrusion"))
                    {
                        GeometryModel model = new PlanarPolylineExtrusionModel();
                        model.Import(Doc, obj);
                        IncrItem(model.Error, obj._Type);
                        if (!model.Error.IsEmpty())
                        {
                            Logs.Add(new LogModel(model.Error, LogLevel.Warning, index));
                            continue;
                        }

                        OtherGeometries.Add(model);
                        continue;
                    }

                    if (obj._Type.IsEqualTo("Torus"))
                    {
                        GeometryModel model = new TorusModel();
                        model.Import(Doc, obj);
                        IncrItem(model.Error, obj._Type);
                        if (!model.Error.IsEmpty())
                        {
                            Logs.Add(new LogModel(model.Error, LogLevel.Warning, index));
                            continue;
                        }

                        OtherGeometries.Add(model);
                        continue;
                    }

                    // Tees and elbows get the pipe colour override on their fitting element once
                    // they import without errors.
                    if (obj._Type.IsEqualTo("Tee"))
                    {
                        var tee = new TeeModel();
                        tee.Import(Doc, obj, _pipeTypes, ref _pipeFittingFams);
                        IncrItem(tee.Error, obj._Type);
                        if (!tee.Error.IsEmpty())
                        {
                            Logs.Add(new LogModel(tee.Error, LogLevel.Error, index));
                            continue;
                        }

                        SetColorOverride(Doc.ActiveView, new[] { tee.Tee.Id }, ModelPipeColor);

                        Tees.Add(tee);
                        continue;
                    }

                    if (obj._Type.IsEqualTo("Reducer"))
                    {
                        var reducer = new ReducerModel();
                        reducer.Import(Doc, obj, _pipeTypes, ref _pipeFittingFams);
                        IncrItem(reducer.Error, obj._Type);
                        if (!reducer.Error.IsEmpty())
                        {
                            Logs.Add(new LogModel(reducer.Error, LogLevel.Error, index));
                            continue;
                        }

                        Reducers.Add(reducer);
                        continue;
                    }

                    if (obj._Type.IsEqualTo("ReducingElbow"))
                    {
                        var reducingElbow = new ReducingElbowModel();
                        reducingElbow.Import(Doc, obj, _pipeTypes, ref _pipeFittingFams);
                        IncrItem(reducingElbow.Error, obj._Type);
                        if (!reducingElbow.Error.IsEmpty())
                        {
                            Logs.Add(new LogModel(reducingElbow.Error, LogLevel.Error, index));
                            continue;
                        }

                        ReducingElbows.Add(reducingElbow);
                        continue;
                    }

                    // Any type name starting with "Steel" is treated like StdShapeExtrusion and
                    // imported into the Structural Framing category, using the cached framing
                    // families and the regional decimal separator.
                    if (obj._Type.IsEqualTo("StdShapeExtrusion") || obj._Type.StartsWith("Steel"))
                    {
                        var e = new StdShapeExtrusionModel();
                        var category = "Structural Framing";
                        e.Import(Doc, obj, category, _decimalSeparator,
                            ref _structFramFams, false);
                        IncrItem(e.Error, obj._Type);
                        if (!e.Error.IsEmpty())
                        {
                            Logs.Add(new LogModel(e.Error, LogLevel.Warning, index));
                            continue;
                        }

                        OtherGeometries.Add(e);
                        continue;
                    }

                    if (obj._Type.IsEqualTo("Elbow"))
                    {
                        var elbow = new ElbowModel();
                        elbow.Import(Doc, obj, _pipeTypes, ref _pipeFittingFams);
                        IncrItem(elbow.Error, obj._Type);
                        if (!elbow.Error.IsEmpty())
                        {
                            Logs.Add(new LogModel(elbow.Error, LogLevel.Error, index));
                            continue;
                        }

                        SetColorOverride(Doc.ActiveView, new[] { elbow.Elbow.Id }, ModelPipeColor);

                        Elbows.Add(elbow);
                        continue;
                    }

                    if (obj._Type.IsEqualTo("Valve"))
                    {
                        var elbow = new ValveModel();
                        elbow.Import(Doc, obj, _pipeTypes, ref _pipeFittingFams);
                        IncrItem(elbow.Error, obj._Type);
                        if (!elbow.Error.IsEmpty())
                        {
                            Logs.Add(new LogModel(elbow.Error, LogLevel.Error, index));
                            continue;
                        }

                        Valves.Add(elbow);
                        continue;
                    }

                    if (obj._Type.IsEqualTo("Sphere"))
                    {
                        GeometryModel geom = new SphereModel();
                        geom.Import(Doc, obj);
                        IncrItem(geom.Error, obj._Type);
                        if (!geom.Error.IsEmpty())
                        {
                            Logs.Add(new LogModel(geom.Error, LogLevel.Error, index));
                            continue;
                        }

                        OtherGeometries.Add(geom);
                        continue;
                    }


                    if (obj._Type.IsEqualTo("EllipticArc3d"))
                    {
                        GeometryModel e = new EllipseModel();
                        e.Import(Doc, obj);
                        IncrItem(e.Error, obj._Type);
                        if (!e.Error.IsEmpty())
                        {
                            Logs.Add(new LogModel(e.Error, LogLevel.Error, index));
                            continue;
                        }

                        OtherGeometries.Add(e);
                        continue;
                    }

                    if (obj._Type.IsEqualTo("TriMesh"))
                    {
                        GeometryModel e = new TriMeshModel();
                        e.Import(Doc, obj);
                        IncrItem(e.Error, obj._Type);
                        if (!e.Error.IsEmpty())
                        {
                            Logs.Add(new LogModel(e.Error, LogLevel.Error, index));
                            continue;
                        }

                        OtherGeometries.Add(e);
                        continue;
                    }

                    // Reached only when no branch above matched; the entity is logged as a warning
                    // and counted as unsupported under the "Error" key.
                    Logs.Add(new LogModel(string.Format("Type not implemented yet: {0}".Translate(), obj._Type), LogLevel.Warning, index));
                    IncrItem("Error", "Unsupported " + obj._Type);
                }
                catch (Exception ex)
                {
                    // An exception from one entity is logged with its message and counted, and the
                    // loop then moves on to the next entity.
                    Logs.Add(new LogModel(ex.Message, LogLevel.Error, index));
                    IncrItem("Error", "Exception " + obj._Type);
                }
                finally
                {
                    // Runs after every continue as well, so the counter advances once for each
                    // entity visited.
                    i++;
                }
            }
            // Reached only when the loop finishes; the statistics are then shown under the "Import
            // Statistics" heading.
            pf.Hide();
            ShowItem("Import Statistics");
        }
        catch (OperationCanceledByUserException _)
        {
            // This catch comes before the general handler, so a cancel is passed on to the caller
            // instead of being reported as a failed file.
            throw new OperationCanceledByUserException();
        }
        catch (Exception ex)
        {
            // Errors such as failing to open the file or set up coordinates end up here; the full
            // exception text is shown and the exception is not rethrown.
            TaskDialog.Show("Import COE", "Failed to open COE file. Reason may follow.\n\n" + ex.ToString());
        }
        finally
        {
            // Closes the progress form on every exit path, including a cancel and the early return
            // after the dialog.
            ProgressForm.Kill();
        }
    }
    /// <summary>
    /// Fills the caches used by Execute. It runs once from the constructor, so elements added to
    /// the document after that are not picked up.
    /// </summary>
    public override void ReadData()
    {
        _decimalSeparator = RegionalSettings.DecimalSeparator();
        var levels = Doc.GetFromModel(BuiltInCategory.OST_Levels);
        var distance = double.MaxValue;
        foreach (var level in levels)
        {
            var l = level as Level;
            // Keeps the level whose elevation is nearest zero, by absolute value. For elevations
            // -3, 2 and 5 the distances are 3, 2 and 5, so the level at 2 is chosen; on a tie the
            // strict comparison keeps the first one found.
            if (Math.Abs(l.Elevation) < distance)
            {
                distance = Math.Abs(l.Elevation);
                _defaultLevel = l;
            }
        }
        _structFramFams = Doc.GetFamilies(BuiltInCategory.OST_StructuralFraming);
        _pipeTypes = Doc.GetByClass<PipeType>();
        _pipeSystemTypes = Doc.GetByClass<PipingSystemType>();
        // The fitting list keeps only Family instances, because the fitting imports expect
        // families.
        var pipeFittingFams = Doc.GetFamilies(BuiltInCategory.OST_PipeFitting);
        _pipeFittingFams = new List<Element>();
        foreach (Element e in pipeFittingFams)
        {
            if (e is Family f)
                _pipeFittingFams.Add(f);
        }
    }
    /// <summary>
    /// Recomputes the diameter of each imported pipe. A failure on one pipe is logged as a warning
    /// with the full exception text and index -1, since no entity index is tracked here, and the
    /// remaining pipes are still processed.
    /// </summary>
    public void Update()
    {
        foreach (var pipe in Pipes)
        {
            try
            {
                pipe.UpdateDiameter();
            }
            catch (Exception ex)
            {
                Logs.Add(new LogModel(ex.ToString(), LogLevel.Warning, -1));
            }
        }
    }
}
