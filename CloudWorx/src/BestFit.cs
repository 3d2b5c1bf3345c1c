/*
 * Provides Revit commands that sketch lines, arcs and polylines fitted to or grown from point
 * cloud data through CwApi, and turn the results into model curves or walls. FitPolylineTool
 * drives one CwApi polyline session: its public constructor begins the session, each picked point
 * is appended to the session, and UpdatePolyline then reads the vertices back and rebuilds green
 * preview curves held in _ModelLines. The modal Execute loop alternates point picking with a
 * dialog, while the modeless path shows one static form whose PlineRequestHandler runs the same
 * commands later. Ending or closing the curve calls CreatePolyline, which builds a separate set of
 * curves and tries to make walls from them. Dispose deletes the preview and ends the session with
 * PlineEnd.
 */
using Autodesk.Revit.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using View = Autodesk.Revit.DB.View;
using Autodesk.Revit.UI;
using SelviZa.CloudWorx;
using CloudWorx.UI;
using CloudWorx.UI.Pick;
using CloudWorx.UIDialog;
using CloudWorx.UIDialog.Helpers;
using CloudWorx.Properties;

namespace CloudWorx
{
    /// <summary>
    /// A supportive class for the BestFit commands.
    /// </summary>
    public class FitPolylineTool : IDisposable
    {
        /// <summary>
        /// Defines polyline command event handler.
        /// </summary>
        public class PlineRequestHandler : IntRequestHandler
        {
            #region Member variables

            /// <summary>
            /// Parent tool whose session this handler drives; Close disposes it and sets this field
            /// to null.
            /// </summary>
            private          FitPolylineTool _tool;
            /// <summary>
            /// Copied from the parent at construction so point picks run against the same UI
            /// document as the tool.
            /// </summary>
            private readonly UIDocument      _uiDoc;

            #endregion

            #region Class constructors
            /// <summary>
            /// Initializes the <see cref="FitPolylineTool.PlineRequestHandler"/> class.
            /// 	<para>Initializes new instance of the class.</para>
            /// </summary>
            /// <param name="tool">Pointer to the parent class instance.</param>
            public PlineRequestHandler(FitPolylineTool tool)
            {
                // The tool must be stored first because the UI document is read from its private
                // field, which a nested class may access.
                _tool = tool;
                _uiDoc = _tool._uiDoc;
            }
            #endregion

            #region Public interfaces

            /// <summary>
            /// Gets the name of the event.
            /// </summary>
            /// <returns>The event name.</returns>
            public override string GetName()
            {
                // Fixed identifier returned as this handler's name.
                return @"PlineFormEventHandler";
            }

            /// <summary>
            /// Command main execution routine.
            /// </summary>
            public override void Execute(UIApplication uiapp)
            {
                // The pending request is stored as an int and cast to PlineCommand; None returns
                // at once, so the dialog is not woken, while any value no case matches falls
                // through to the wake-up.
                switch ((PlineCommand)Request.Take())
                {
                    case PlineCommand.None:
                        return;

                    case PlineCommand.Cancel:
                        OnButtonCancel();
                        break;

                    case PlineCommand.Input:
                        OnButtonContinue();
                        break;

                    case PlineCommand.SketchOnce:
                        OnButtonSketchOnce();
                        break;

                    case PlineCommand.Undo:
                        OnButtonUndo();
                        break;

                    case PlineCommand.CloseCurve:
                        OnButtonCloseCurve();
                        break;

                    case PlineCommand.EndCurve:
                        OnButtonEndCurve();
                        break;
                }
                // The null-conditional skips the wake-up when no dialog is attached to the
                // handler.
                Dialog?.WakeUp();
            }
            #endregion

            #region Class private methods

            /// <summary>
            /// <para><see cref="FitPolylineTool.PlineRequestHandler.Execute(UIApplication)"/> helper.
            /// Closes the Fit Polyline modeless dialog window.</para>
            /// </summary>
            private void Close()
            {
                // The static form is closed, disposed and cleared, so the next ExecuteModeless
                // call builds a new one; disposing the tool then deletes its preview curves and
                // ends the CwApi session.
                FitPolylineTool._modelessForm.Close();
                FitPolylineTool._modelessForm.Dispose();
                FitPolylineTool._modelessForm = null;
                _tool.Dispose();
                _tool = null;
            }

            /// <summary>
            /// Deletes the preview curves before closing, so nothing is left in the document and no
            /// walls are made.
            /// </summary>
            private void OnButtonCancel()
            {
                _tool.DeletePolyline();
                Close();
            }

            /// <summary>
            /// Same picking loop as the modal Execute: it repeats until a pick does not return
            /// Succeeded, appending each point and rebuilding the preview.
            /// </summary>
            private void OnButtonContinue()
            {
                while (true)
                {
                    // The prompt is fetched again on every pass instead of once before the loop.
                    string prompt = CwApi.PlineGetPrompt();
                    if (SketchUtils.PickPoint(_uiDoc, prompt, out PNT3D point) != Result.Succeeded)
                    {
                        break;
                    }
                    // The vertex must reach the session before UpdatePolyline, because that method
                    // reads the vertices back from CwApi rather than taking the point.
                    CwApi.PlineAppendVertex(ref point);
                    _tool.UpdatePolyline();
                }
            }

            private void OnButtonSketchOnce()
            {
                // Unlike the modal path, which drops back into point input afterwards, the
                // modeless handler only forwards the request and does not rebuild the preview.
                CwApi.PlineSketchOnce();
            }

            private void OnButtonUndo()
            {
                // After the session drops a segment, the preview is rebuilt from the vertices that
                // remain.
                CwApi.PlineUndoSegment();
                _tool.UpdatePolyline();
            }

            private void OnButtonCloseCurve()
            {
                // The session is closed before CreatePolyline, so the closing segment is among the
                // vertices read back.
                CwApi.PlineClose();
                _tool.CreatePolyline();
                Close();
            }

            private void OnButtonEndCurve()
            {
                // Creates the result from the current open vertices without closing the curve.
                _tool.CreatePolyline();
                Close();
            }
            #endregion
        }

        #region Member variables

        private readonly Document _document;
        private readonly UIDocument _uiDoc;
        /// <summary>
        /// Preview curves, filled when UpdatePolyline gets no list; DeletePolyline with no argument
        /// deletes them and empties this list.
        /// </summary>
        private readonly List<ModelCurve> _ModelLines = new List<ModelCurve>();
        /// <summary>
        /// Result of PolylineBegin; when false, Execute returns Failed without picking, and the
        /// private constructor always leaves it false.
        /// </summary>
        private readonly bool isStartedSuccessfully;
        /// <summary>
        /// Static, so at most one modeless form exists across all tool instances; ExecuteModeless
        /// creates it lazily and the handler's Close clears it.
        /// </summary>
        private static FitPolylineForm _modelessForm;
        /// <summary>
        /// Set on the first Dispose call so that later calls neither delete curves nor end the
        /// session again.
        /// </summary>
        private bool _Disposed;
        #endregion

        /// <summary>
        /// Creates object and extracts Document and UIDocument objects.
        /// <para>Executes <see cref="FitPolylineTool.PolylineBegin(bool)"/> for initialization.</para>
        /// </summary>
        /// <param name="uiDoc">The Revit document.</param>
        /// <param name="bGrow">Grow flag. Grow == true, BestFit == false.</param>
        public FitPolylineTool(UIDocument uiDoc, bool bGrow)
        {
            _uiDoc = uiDoc;
            _document = _uiDoc.Document;
            // Runs last because PolylineBegin needs both the UI document and the document assigned
            // above.
            this.isStartedSuccessfully = this.PolylineBegin(bGrow);
        }

        #region Public interfaces
        /// <summary>
        /// Executes BestFit modal command.
        /// </summary>
        /// <returns>The command execution result.</returns>
        public Result Execute()
        {
            // The constructor has already shown an error box if the session could not begin.
            if (!isStartedSuccessfully)
            {
                return Result.Failed;
            }
            // Starting with Input makes the first pass collect points before the dialog opens.
            PlineCommand command = PlineCommand.Input;
            while (true)
            {
                if (command == PlineCommand.Input)
                {
                    while (true)
                    {
                        var prompt = CwApi.PlineGetPrompt();
                        if (SketchUtils.PickPoint(_uiDoc, prompt, out PNT3D point) != Result.Succeeded)
                        {
                            break;
                        }
                        CwApi.PlineAppendVertex(ref point);
                        this.UpdatePolyline();
                    }
                }
                // States are read after picking so the dialog's buttons match the current
                // vertices; the second output is discarded.
                CwApi.PlineGetStates(out int segType, out _, out bool canSketch, out bool canUndo, out bool canClose);
                // A null request handler gives a modal form that reports its choice through
                // Command instead of raising requests.
                using (var form = new FitPolylineForm(this._document.GetUnits(), null)
                {
                    CanSketch = canSketch,
                    CanUndo = canUndo,
                    CanClose = canClose,
                    SegmentType = segType
                })
                {
                    // Cancel leaves without creating anything; the caller's using block disposes
                    // the tool, which deletes the preview and ends the session.
                    DialogResult dr = form.ShowDialog(new CwMainWindowHandle(_uiDoc));
                    if (dr == DialogResult.Cancel)
                    {
                        return Result.Cancelled;
                    }

                    // For any result other than OK or Cancel, command keeps its value from the
                    // previous pass.
                    if (dr == DialogResult.OK)
                    {
                        command = form.Command;
                    }
                    // The segment type is read back and sent to the session after every non-cancel
                    // close, even when no command was chosen.
                    segType = form.SegmentType;
                    CwApi.PlineSetSegmentType(segType);
                }
                // SketchOnce switches back to Input so the next pass resumes picking, whereas Undo
                // leaves command as Undo, so the next pass skips picking and shows the dialog
                // again.
                if (command == PlineCommand.SketchOnce)
                {
                    CwApi.PlineSketchOnce();
                    command = PlineCommand.Input;
                }
                else if (command == PlineCommand.Undo)
                {
                    CwApi.PlineUndoSegment();
                    this.UpdatePolyline();
                }
                else if (command == PlineCommand.CloseCurve)
                {
                    // Closing happens here, but the caller creates the result after Succeeded is
                    // returned.
                    CwApi.PlineClose();
                    break;
                }
                else if (command == PlineCommand.EndCurve)
                {
                    break;
                }
            }

            // Reached only through CloseCurve or EndCurve; BestFitPolyline and BestGrowPolyline
            // then call CreatePolyline.
            return Result.Succeeded;
        }

        /// <summary>
        /// Executes BestFit modeless command.
        /// <para>Initializes modeless dialog window object.</para>
        /// </summary>
        public void ExecuteModeless()
        {
            // Show does not block, so the chosen command runs later in PlineRequestHandler.Execute
            // instead of in this method.
            CwApi.PlineGetStates(out int segType, out _, out bool canSketch, out bool canUndo, out bool canClose);

            if (null == _modelessForm)
            {
                // The handler is bound to the tool that first creates the form; while the form
                // exists, later calls only refresh its flags and show it again.
                _modelessForm = new FitPolylineForm(this._document.GetUnits(), new PlineRequestHandler(this));
            }
            _modelessForm.CanSketch = canSketch;
            _modelessForm.CanUndo = canUndo;
            _modelessForm.CanClose = canClose;
            _modelessForm.SegmentType = segType;
            _modelessForm.Show(new CwMainWindowHandle(_uiDoc));
        }

        /// <summary>
        /// Creates polyline curve.
        /// </summary>
        public void CreatePolyline()
        {
            // A separate list keeps the final curves out of _ModelLines; UpdatePolyline still
            // deletes the preview before it builds them.
            List<ModelCurve> curves = new List<ModelCurve>();
            this.UpdatePolyline(curves);
            if (curves.Count > 0)
            {
                WallFromModelCurves wallFromModelCurves = new WallFromModelCurves(_uiDoc, curves);
                // CreateWalls runs only if PrepareForWalls succeeded, and the curves are deleted
                // only when both succeed; otherwise they stay in the document as model curves.
                if (wallFromModelCurves.PrepareForWalls() == Result.Succeeded && wallFromModelCurves.CreateWalls(false) == Result.Succeeded)
                {
                    CrLog.WriteLine("Walls created from the model lines.");
                    this.DeletePolyline(curves);
                }
            }
        }

        /// <summary>
        /// Used only for external data: no CwApi session is begun and isStartedSuccessfully stays
        /// false, although Dispose still calls PlineEnd.
        /// </summary>
        private FitPolylineTool(UIDocument uiDoc)
        {
            _uiDoc = uiDoc;
            _document = _uiDoc.Document;
            this.isStartedSuccessfully = false;
        }

        /// <summary>
        /// Same flow as CreatePolyline, but the vertices and their types come from the caller
        /// instead of the session.
        /// </summary>
        private void CreatePolylineFromExternalData(PNT3D[] vtx, int[] vtypes)
        {
            List<ModelCurve> curves = new List<ModelCurve>();
            this.UpdatePolyline(vtx, vtypes, curves);
            if (curves.Count > 0)
            {
                WallFromModelCurves wallFromModelCurves = new WallFromModelCurves(_uiDoc, curves);
                if (wallFromModelCurves.PrepareForWalls() == Result.Succeeded && wallFromModelCurves.CreateWalls(false) == Result.Succeeded)
                {
                    CrLog.WriteLine("Walls created from the model lines.");
                    this.DeletePolyline(curves);
                }
            }
        }

        /// <summary>
        /// The double slot at index holds a pointer's bit pattern; it is reread as an IntPtr and
        /// npt ints are copied from that address, e.g. npt 3 copies values[0] to values[2].
        /// </summary>
        private static unsafe int[] IntArrayFromBuffer(int npt, ref DCB_Data cbData, int index)
        {
            fixed (double* ptr = &cbData.dlist[index])
            {
                int* values = (int*)(*(IntPtr*)ptr);
                int[] result = new int[npt];
                for (int i = 0; i < npt; i++)
                {
                    result[i] = values[i];
                }
                return result;
            }
        }

        /// <summary>
        /// The pointer in the slot addresses packed x, y, z triples, so point i uses coords[3i] to
        /// coords[3i+2]; for i = 2 that is coords[6], coords[7] and coords[8].
        /// </summary>
        private static unsafe PNT3D[] PointArrayFromBuffer(int npt, ref DCB_Data cbData, int index)
        {
            fixed (double* ptr = &cbData.dlist[index])
            {
                double* coords = (double*)(*(IntPtr*)ptr);
                PNT3D[] result = new PNT3D[npt];
                for (int i = 0; i < npt; i++)
                {
                    result[i] = new PNT3D(coords[i * 3], coords[i * 3 + 1], coords[i * 3 + 2]);
                }
                return result;
            }
        }

        /// <summary>
        /// Buffer layout: dlist[0] is the mode, dlist[1] the vertex count, dlist[2] a pointer to
        /// coordinates and dlist[3] a pointer to vertex types; only modes 0 and 1 create anything,
        /// and 0 is returned in every case.
        /// </summary>
        public static int CreateFPFromPolyline(UIDocument _uidoc, ref DCB_Data cbData)
        {
            int mode = (int)cbData.dlist[0];
            int vertexCount = (int)cbData.dlist[1];
            PNT3D[] vtx = PointArrayFromBuffer(vertexCount, ref cbData, 2);
            int[] vtypes = IntArrayFromBuffer(vertexCount, ref cbData, 3);
            if (mode == 0 || mode == 1)
            {
                // The switcher is told whether any vertex type is 2, the arc marker UpdatePolyline
                // uses, and stays in scope until the curves and walls are made.
                using (new QuickSliceWorkplaneSwitcher(_uidoc, vtypes.Contains(2)))
                {
                    using (FitPolylineTool fitPolylineTool = new FitPolylineTool(_uidoc))
                    {
                        fitPolylineTool.CreatePolylineFromExternalData(vtx, vtypes);
                    }
                }
            }

            return 0;
        }
        #endregion

        #region Internal implementation

        /// <summary>
        /// PlineBegin returns 0 on success; if the first attempt fails, a quick slice is set from
        /// the active view and the begin is retried once before an error box is shown.
        /// </summary>
        private bool PolylineBegin(bool bGrow)
        {
            if (0 == CwApi.PlineBegin(bGrow))
            {
                return true;
            }
            View activeView = CloudWorxProj.GetActiveView(_uiDoc);
            // The first vector is the reversed view direction and the second the view's right
            // direction, both converted into the document basis.
            PNT3D left = CrCvt.ToPNT3D(ConvertToDocumentBasis.FromXYZVector(_document, -activeView.ViewDirection));
            PNT3D up = CrCvt.ToPNT3D(ConvertToDocumentBasis.FromXYZVector(_document, activeView.RightDirection));
            CwApi.QuickSliceFromSlice(left, up);
            if (0 == CwApi.PlineBegin(bGrow))
            {
                return true;
            }
            CrLog.ErrorBox(null, ResManager.GetString(Resources.NoQuickSliceSet));
            return false;
        }

        /// <summary>
        /// Creates Revit model curve objects from polyline vertices.
        /// </summary>
        private void UpdatePolyline(List<ModelCurve> curves = null)
        {
            // Reads the session's current vertices and their types and passes them on.
            CwApi.PlineGetVertices(out int[] vtypes, out PNT3D[] vertices);
            this.UpdatePolyline(vertices, vtypes, curves);
        }

        /// <summary>
        /// Builds curves from vertex types: type 1 at j makes a line from j-1 to j, and type 2 at j
        /// makes an arc from j-1 through j to j+1 and then skips j+1; other types add nothing. For
        /// types [0,1,2,0], j=1 makes a line from 0 to 1, and j=2 makes an arc from 1 through 2 to
        /// 3, after which j moves past 3.
        /// </summary>
        private void UpdatePolyline(PNT3D[] vertices, int[] vtypes, List<ModelCurve> curves)
        {
            // The preview is deleted on every call, even when curves go to a caller's list, so no
            // stale preview remains.
            this.DeletePolyline();
            int vertexCount = vtypes.Length;
            // A single vertex or none cannot form a segment, so the preview stays empty.
            if (vertexCount < 2)
            {
                return;
            }
            Document document = _uiDoc.Document;
            var points = new XYZ[vertexCount];
            // Vertices are moved into project coordinates before any curve is built.
            Transform projectTransform = PointCloudInstanceMaintain.GetProjectTransform(_document);
            for (int i = 0; i < vertexCount; i++)
            {
                points[i] = projectTransform.OfPoint(Util.ToXYZ(vertices[i]));
            }
            using (SafeTransaction safeTransaction = new SafeTransaction(document, "Create polyline"))
            {
                safeTransaction.Start();
                for (int j = 1; j < vertexCount; j++)
                {
                    if (vtypes[j] == 2)
                    {
                        XYZ arcStart = points[j - 1];
                        XYZ arcEnd = points[j + 1];
                        XYZ arcMid = points[j];
                        // An arc whose start and end are not farther apart than the short-curve
                        // tolerance is skipped, and j++ also skips its end vertex.
                        if (!this.IsMoreThanMinLineTolerance(arcStart, arcEnd))
                        {
                            j++;
                            continue;
                        }
                        Arc curve = Arc.Create(arcStart, arcEnd, arcMid);
                        ModelArc modelArc = document.Create.NewModelCurve(curve, SketchUtils.GetSketchPlane(document, curve)) as ModelArc;
                        CreateUtils.SetColor(document, modelArc, new Color(0, 255, 127));
                        StringEntityData.SetEntityName(modelArc, "CwCenterline");
                        if (curves == null)
                        {
                            this._ModelLines.Add(modelArc);
                        }
                        else
                        {
                            curves.Add(modelArc);
                        }
                        j++;
                    }
                    else if (vtypes[j] == 1)
                    {
                        // Both line ends are set to the mean Z of the two vertices, e.g. Z 0 and 2
                        // both become 1, so the line is level; arcs keep their own heights.
                        double z = (points[j - 1].Z + points[j].Z) / 2.0;
                        XYZ ptA = new XYZ(points[j - 1].X, points[j - 1].Y, z);
                        XYZ ptB = new XYZ(points[j].X, points[j].Y, z);
                        if (!this.IsMoreThanMinLineTolerance(ptA, ptB))
                        {
                            continue;
                        }
                        // The plane normal is perpendicular to the line and the plane passes
                        // through ptA, so the line lies in its sketch plane.
                        XYZ planeNormal = CompareUtils.PerpendicularVector((ptB - ptA).Normalize());
                        var plane = RevitVerUtil.CreatePlane(document, planeNormal, ptA);
                        SketchPlane sketchPlane = SketchPlane.Create(document, plane);
                        var line = RevitVerUtil.NewLine(ptA, ptB, true);
                        ModelLine modelLine = document.Create.NewModelCurve(line, sketchPlane) as ModelLine;
                        CreateUtils.SetColor(document, modelLine, new Color(0, 255, 127));
                        StringEntityData.SetEntityName(modelLine, "CwCenterline");
                        // Preview curves go to the tool's own list; final curves go to the
                        // caller's list.
                        if (curves == null)
                        {
                            this._ModelLines.Add(modelLine);
                            continue;
                        }
                        curves.Add(modelLine);
                    }
                }
                // Every curve from one call is created in this single transaction.
                safeTransaction.Commit();
            }
        }

        private bool IsMoreThanMinLineTolerance(XYZ firstEndPoint, XYZ secondEndPoint)
        {
            // The distance must be strictly greater than Revit's short-curve tolerance; a distance
            // equal to it fails.
            return firstEndPoint.DistanceTo(secondEndPoint) > _document.Application.ShortCurveTolerance;
        }

        /// <summary>
        /// With no argument it deletes the preview curves; the list is cleared afterwards so
        /// deleted elements are not deleted a second time.
        /// </summary>
        private void DeletePolyline(List<ModelCurve> modelLines = null)
        {
            if (modelLines == null)
            {
                modelLines = this._ModelLines;
            }
            Util.DeletePolyline(_uiDoc.Document, modelLines);
            modelLines.Clear();
        }
        #endregion

        /// <summary>
        /// IDisposable interface implementation.
        /// <para>Executes <see cref="FitPolylineTool.Dispose(bool)"/>.</para>
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool isDisposing)
        {
            // The flag is set before cleanup, so a repeat call returns here.
            if (this._Disposed)
            {
                return;
            }
            this._Disposed = true;
            if (isDisposing)
            {
                // Cleanup runs only on the isDisposing path: preview curves are deleted, then the
                // CwApi session ends.
                DeletePolyline();
                CwApi.PlineEnd();
            }
        }
    }

    /// <summary>
    /// Launches the floor planner.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class FloorPlanner : CwExternalCommandModeling
    {
        /// <summary>
        /// Launches the floor planner only when a quick slice is set; otherwise it shows an error
        /// and fails.
        /// </summary>
        public override Result Execute(ExternalCommandData commandData)
        {
            if (!SketchUtils.HasQuickSlice())
            {
                CrLog.ErrorBox(null, ResManager.GetString(Resources.NoQuickSliceSet));
                return Result.Failed;
            }
            CwApi.LaunchFloorPlanner();
            return Result.Succeeded;
        }
    }

    /// <summary>
    /// Creates model curves using BestFit method.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class BestFitPolyline : CwExternalCommandModeling
    {
        /// <summary>
        /// Begins a session with grow set to false, runs the modal loop and creates the result only
        /// when the curve is ended or closed; the using block disposes the tool on every path.
        /// </summary>
        public override Result Execute(ExternalCommandData commandData)
        {
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            if (!SketchUtils.HasQuickSlice())
            {
                CrLog.ErrorBox(null, ResManager.GetString(Resources.NoQuickSliceSet));
                return Result.Failed;
            }
            using (FitPolylineTool fitPolylineTool = new FitPolylineTool(uiDoc, false))
            {
                if (fitPolylineTool.Execute() == Result.Succeeded)
                {
                    fitPolylineTool.CreatePolyline();
                    return Result.Succeeded;
                }
            }
            return Result.Failed;
        }
    }

    /// <summary>
    /// Creates model curves using BestGrow method.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class BestGrowPolyline : CwExternalCommandModeling
    {
        /// <summary>
        /// Same as BestFitPolyline, except the session begins with grow set to true.
        /// </summary>
        public override Result Execute(ExternalCommandData commandData)
        {
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            if (!SketchUtils.HasQuickSlice())
            {
                CrLog.ErrorBox(null, ResManager.GetString(Resources.NoQuickSliceSet));
                return Result.Failed;
            }
            using (FitPolylineTool fitPolylineTool = new FitPolylineTool(uiDoc, true))
            {
                if (fitPolylineTool.Execute() == Result.Succeeded)
                {
                    fitPolylineTool.CreatePolyline();
                    return Result.Succeeded;
                }
            }
            return Result.Failed;
        }
    }

    /// <summary>
    /// Creates model line using BestFit method.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class BestFitLine : CwExternalCommandModeling
    {
        /// <summary>
        /// Repeats the two picks after each failed fit until a fit succeeds or a pick is cancelled.
        /// </summary>
        public override Result Execute(ExternalCommandData commandData)
        {
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Document document = uiDoc.Document;
            if (!SketchUtils.HasQuickSlice())
            {
                CrLog.ErrorBox(null, ResManager.GetString(Resources.NoQuickSliceSet));
                return Result.Failed;
            }
            while (true)
            {
                if (!SketchUtils.PickCloudPoint(uiDoc, CwUtil.RscGetString(IDS.Line2PStart), out PNT3D a))
                {
                    return Result.Cancelled;
                }
                if (!SketchUtils.PickCloudPoint(uiDoc, CwUtil.RscGetString(IDS.Line2PEnd), out PNT3D b))
                {
                    return Result.Cancelled;
                }
                // Both points go by ref, and their values after the call become the line's
                // endpoints.
                if (CwApi.SketchFitLine(ref a, ref b) == 0)
                {
                    XYZ start = ConvertToDocumentBasis.ToXYZPoint(document, a);
                    XYZ end = ConvertToDocumentBasis.ToXYZPoint(document, b);
                    SketchUtils.CreateLine(document, start, end);
                    return Result.Succeeded;
                }
                CrLog.ErrorBox(null, CwUtil.RscGetString(IDS.FitLineFail));
            }
        }
    }

    /// <summary>
    /// Creates model line using BestGrow method.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class BestGrowLine : CwExternalCommandModeling
    {
        /// <summary>
        /// Grows a line from one picked seed, repeating the pick after each failure until success
        /// or cancel.
        /// </summary>
        public override Result Execute(ExternalCommandData commandData)
        {
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Document document = uiDoc.Document;
            if (!SketchUtils.HasQuickSlice())
            {
                CrLog.ErrorBox(null, ResManager.GetString(Resources.NoQuickSliceSet));
                return Result.Failed;
            }
            while (true)
            {
                var seeds = new PNT3D[1];
                if (!SketchUtils.PickCloudPoint(uiDoc, ResManager.GetString(Resources.PickPoint), out seeds[0]))
                {
                    return Result.Cancelled;
                }
                // The array holds one seed, matching the count of 1 passed with it.
                if (CwApi.SketchGrowLine(seeds, 1, out PNT3D a, out PNT3D b) == 0)
                {
                    XYZ start = ConvertToDocumentBasis.ToXYZPoint(document, a);
                    XYZ end = ConvertToDocumentBasis.ToXYZPoint(document, b);
                    SketchUtils.CreateLine(document, start, end);
                    return Result.Succeeded;
                }
                CrLog.ErrorBox(null, CwUtil.RscGetString(IDS.GrowLineFail));
            }
        }
    }

    /// <summary>
    /// Creates model arc using BestFit method.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class BestFitArc : CwExternalCommandModeling
    {
        /// <summary>
        /// The three picks are passed to SketchFitArc, and their values after the call become the
        /// arc's start, middle and end.
        /// </summary>
        public override Result Execute(ExternalCommandData commandData)
        {
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Document document = uiDoc.Document;
            if (!SketchUtils.HasQuickSlice())
            {
                CrLog.ErrorBox(null, ResManager.GetString(Resources.NoQuickSliceSet));
                return Result.Failed;
            }
            while (true)
            {
                PNT3D[] picks = new PNT3D[3];
                if (!SketchUtils.PickCloudPoint(uiDoc, CwUtil.RscGetString(IDS.Arc3PStart), out picks[0]))
                {
                    return Result.Cancelled;
                }
                if (!SketchUtils.PickCloudPoint(uiDoc, CwUtil.RscGetString(IDS.Arc3PSecond), out picks[1]))
                {
                    return Result.Cancelled;
                }
                if (!SketchUtils.PickCloudPoint(uiDoc, CwUtil.RscGetString(IDS.Arc3PEnd), out picks[2]))
                {
                    return Result.Cancelled;
                }
                // A return of 0 means the fit succeeded; the second output is discarded.
                if (CwApi.SketchFitArc(picks, out _) == 0)
                {
                    XYZ start = ConvertToDocumentBasis.ToXYZPoint(document, picks[0]);
                    XYZ middle = ConvertToDocumentBasis.ToXYZPoint(document, picks[1]);
                    XYZ end = ConvertToDocumentBasis.ToXYZPoint(document, picks[2]);
                    SketchUtils.CreateArc3P(document, start, middle, end);
                    return Result.Succeeded;
                }
                CrLog.ErrorBox(null, CwUtil.RscGetString(IDS.FitArcFail));
            }
        }
    }

    /// <summary>
    /// Creates model arc using BestGrow method.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class BestGrowArc : CwExternalCommandModeling
    {
        /// <summary>
        /// Grows an arc from one picked seed, repeating the pick after each failure until success
        /// or cancel.
        /// </summary>
        public override Result Execute(ExternalCommandData commandData)
        {
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Document document = uiDoc.Document;
            if (!SketchUtils.HasQuickSlice())
            {
                CrLog.ErrorBox(null, ResManager.GetString(Resources.NoQuickSliceSet));
                return Result.Failed;
            }
            while (true)
            {
                var seeds = new PNT3D[1];
                if (!SketchUtils.PickCloudPoint(uiDoc, ResManager.GetString(Resources.PickPoint), out seeds[0]))
                {
                    return Result.Cancelled;
                }
                PNT3D[] arcPoints = new PNT3D[3];
                // arcPoints receives the start, a middle point and the end of the grown arc.
                if (CwApi.SketchGrowArc(seeds, 1, arcPoints, out _) == 0)
                {
                    XYZ start = ConvertToDocumentBasis.ToXYZPoint(document, arcPoints[0]);
                    XYZ middle = ConvertToDocumentBasis.ToXYZPoint(document, arcPoints[1]);
                    XYZ end = ConvertToDocumentBasis.ToXYZPoint(document, arcPoints[2]);
                    SketchUtils.CreateArc3P(document, start, middle, end);
                    return Result.Succeeded;
                }
                CrLog.ErrorBox(null, CwUtil.RscGetString(IDS.GrowArcFail));
            }
        }
    }

    /// <summary>
    /// Shows the polyline settings dialog.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ConfigureBestFitLines : CwExternalCommandModeling
    {
        /// <summary>
        /// Returns Succeeded only when the settings dialog closes with OK; any other result counts
        /// as Failed.
        /// </summary>
        public override Result Execute(ExternalCommandData commandData)
        {
            UIDocument doc = commandData.Application.ActiveUIDocument;
            using (PlineSettingsForm plineSettingsForm = new PlineSettingsForm(doc.Document))
            {
                if (plineSettingsForm.ShowDialog(UITool.GetRevitWindowHandle(doc)) == DialogResult.OK)
                {
                    return Result.Succeeded;
                }
            }
            return Result.Failed;
        }
    }

    /// <summary>
    /// Creates wall objects from the polyline curves.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class LinesToWallsTool : CwExternalCommand
    {
        /// <summary>
        /// PrepareForWalls runs before picking, so the user is not asked to select curves when
        /// setup fails.
        /// </summary>
        public override Result Execute(ExternalCommandData commandData)
        {
            var uiDoc = commandData.Application.ActiveUIDocument;
            WallFromModelCurves wallFromModelCurves = new WallFromModelCurves(uiDoc);
            if (wallFromModelCurves.PrepareForWalls() != Result.Succeeded)
            {
                return Result.Failed;
            }
            var modelCurves = PickTool.PickCurves(uiDoc, ResManager.GetString(Resources.SelectLinePromtMessage), true);
            // An empty selection is treated as a cancel, not a failure.
            if (modelCurves.Count == 0)
            {
                return Result.Cancelled;
            }
            wallFromModelCurves.InitCurves(modelCurves);
            if (wallFromModelCurves.CreateWalls(true) == Result.Succeeded)
            {
                CrLog.WriteLine("Walls created from the model lines.");
                return Result.Succeeded;
            }
            return Result.Failed;
        }
    }
}
