/*
 * Shows the best-fit polyline dialog, which edits the fitting parameters and issues step commands
 * (sketch, undo, close, end, continue, cancel). The constructor builds the controls, loads values
 * from FitParameters into the form's properties and binds each text box to a ValidationHelper
 * whose setter delegate writes the parsed value back to the matching property. Each button handler
 * checks the inherited _Modal flag. In modal mode it records a PlineCommand, sets DialogResult and
 * closes, and only the OK path writes the values back to FitParameters and commits them. In
 * modeless mode it sends MakeRequest with a code from 0 to 6, and EnableCommands refreshes the
 * button states from CwApi.PlineGetStates.
 */
using System;
using CloudWorx.Utility;
using CloudWorx.UI;
using CloudWorx.Properties;
using Autodesk.Revit.DB;
using System.Windows.Forms;
using SelviZa.CloudWorx;

namespace CloudWorx.UIDialog
{
    public class FitPolylineForm : ModelessForm
    {
        /// <summary>
        /// Set only by the modal branches of the button handlers; the caller reads it through
        /// Command after the dialog closes.
        /// </summary>
        private PlineCommand _Command;
        private Units _units;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox cwCheckFixedShape;
        private System.Windows.Forms.CheckBox cwCheckAngularGrid;
        private System.Windows.Forms.TextBox cwEditAngularGrid;
        private System.Windows.Forms.CheckBox cwCheckSpatialGrid;
        private System.Windows.Forms.TextBox cwEditSpatialGrid;
        private System.Windows.Forms.Label cwLabelIntersectionTol;
        private System.Windows.Forms.TextBox cwEditIntersectionTol;
        private System.Windows.Forms.TextBox cwEditPerpendTol;
        private System.Windows.Forms.Label cwLabelPerpendTol;
        private System.Windows.Forms.TextBox cwEditCurveAccuracy;
        private System.Windows.Forms.Label cwLabelCurveAccuracy;
        private System.Windows.Forms.TextBox cwEditRmsError;
        private System.Windows.Forms.Label cwLabelRmsError;
        private System.Windows.Forms.Button cwBtnOK;
        private System.Windows.Forms.Button cwBtnCancel;
        private System.Windows.Forms.Label cwLabelNextSegment;
        private System.Windows.Forms.ComboBox cwComboSegmentType;
        private System.Windows.Forms.Button cwBtnSketchOnce;
        private System.Windows.Forms.Button cwBtnUndo;
        private System.Windows.Forms.Button cwBtnCloseCurve;
        private System.Windows.Forms.Button cwBtnEndCurve;
        private System.Windows.Forms.Label cwSeparator1;
        private System.Windows.Forms.ErrorProvider errorProvider1;

        /// <summary>
        /// InitializeComponent must run first because Localize, Init and the checkbox-backed
        /// properties all touch the controls; the theme is applied last so it reaches every control
        /// that has been created.
        /// </summary>
        public FitPolylineForm(Units unit, IntRequestHandler handler = null)
            : base(handler)
        {
            _units = unit;
            InitializeComponent();
            Localize();
            Init();
            Colors.ColorsManager.ChangeTheme(this);
        }

        /// <summary>
        /// Loads parameters before formatting the text boxes, so each box shows the loaded value
        /// converted to the project units.
        /// </summary>
        private void Init()
        {
            LoadParameters();

            // Set explicitly because CheckedChanged does not fire when the loaded value equals the
            // checkbox default, which would leave the edit box state unsynced.
            this.cwEditAngularGrid.Enabled = this.HasAngularGrid;
            this.cwEditSpatialGrid.Enabled = this.HasSpatialGrid;

            // The item order defines what each index means for SegmentType, which EnableCommands
            // sets directly from the native segtype, so reordering these items changes that
            // mapping.
            this.cwComboSegmentType.Items.Add(ResManager.GetString(Resources.OnePointLine));
            this.cwComboSegmentType.Items.Add(ResManager.GetString(Resources.TwoPointLine));
            this.cwComboSegmentType.Items.Add(ResManager.GetString(Resources.OnePointArc));
            this.cwComboSegmentType.Items.Add(ResManager.GetString(Resources.ThreePointArc));
            // Selecting an index raises SelectedIndexChanged, which ComboSegmentTypeChanged
            // handles because InitializeComponent has already wired it.
            this.cwComboSegmentType.SelectedIndex = 0;

            // Curve accuracy and intersection tolerance must parse as positive lengths; the setter
            // delegate stores the parsed value in the property rather than the raw text.
            new ValidationHelper<double>(cwEditCurveAccuracy, errorProvider1,
                   delegate(string text, out double value)
                   {
                       return WinFormUtil.TrySetPositive(text, _units, out value);
                   },
                   delegate(double curveAccuracy)
                   {
                       CurveAccuracy = curveAccuracy;
                   },
                   "Invalid input");
            cwEditCurveAccuracy.Text = RevitVerUtil.FormatLength(this._units, CurveAccuracy);

            new ValidationHelper<double>(cwEditIntersectionTol, errorProvider1,
                delegate(string text, out double value)
                {
                    return WinFormUtil.TrySetPositive(text, _units, out value);
                },
                delegate(double intersectionTolerance)
                {
                    IntersectionTolerance = intersectionTolerance;
                },
                "Invalid input");
            cwEditIntersectionTol.Text = RevitVerUtil.FormatLength(this._units, IntersectionTolerance);

            // Perpendicularity tolerance and angular grid are parsed as angles in the project
            // units, not as lengths.
            new ValidationHelper<double>(cwEditPerpendTol, errorProvider1,
                delegate(string text, out double value)
                {
                    return RevitVerUtil.TryParseAngle(_units, text, out value);
                },
                delegate(double perpednicularityTolerance)
                {
                    PerpendicularityTolerance = perpednicularityTolerance;
                },
                "Invalid input");
            cwEditPerpendTol.Text = RevitVerUtil.FormatAngle(this._units, PerpendicularityTolerance);

            // Spatial grid uses TrySetLength rather than the positive check used for the other
            // lengths.
            new ValidationHelper<double>(cwEditSpatialGrid, errorProvider1,
                 delegate(string text, out double value)
                 {
                     return WinFormUtil.TrySetLength(text, _units, out value);
                 },
                 delegate(double spatialGrid)
                 {
                     SpatialGrid = spatialGrid;
                 },
                 "Invalid input");
            cwEditSpatialGrid.Text = RevitVerUtil.FormatLength(this._units, SpatialGrid);

            new ValidationHelper<double>(cwEditAngularGrid, errorProvider1,
                   delegate(string text, out double value)
                   {
                       return RevitVerUtil.TryParseAngle(_units, text, out value);
                   },
                   delegate(double angularGrid)
                   {
                       AngularGrid = angularGrid;
                   },
                   "Invalid input");
            cwEditAngularGrid.Text = RevitVerUtil.FormatAngle(this._units, AngularGrid);

            // Unlike the other fields, the error text shown here is the valid range string built
            // from the same bounds used for parsing.
            new ValidationHelper<double>(cwEditRmsError, errorProvider1,
                   delegate(string text, out double value)
                   {
                       // The RMS error is limited to 1 mm to 1 m, passed in the same unit system
                       // as the other lengths.
                       return WinFormUtil.TrySetLenghtInRange(text, _units, ConstUtil.RmsErrorMin, ConstUtil.RmsErrorMax, out value, true, true);
                   },
                   delegate(double rmsError)
                   {
                       MaximumRMSError = rmsError;
                   },
                   WinFormUtil.GetValidLengthRangeString(ConstUtil.RmsErrorMin, ConstUtil.RmsErrorMax, _units));
            cwEditRmsError.Text = RevitVerUtil.FormatLength(this._units, MaximumRMSError);
        }

        /// <summary>
        /// Replaces the designer's default English texts with resource strings, including the
        /// window icon and caption.
        /// </summary>
        private void Localize()
        {
            Icon = Resources.CloudWorx;
            cwCheckFixedShape.Text = ResManager.GetString(Resources.FixedShape);
            cwCheckAngularGrid.Text = ResManager.GetString(Resources.HasAngularGrid);
            cwCheckSpatialGrid.Text = ResManager.GetString(Resources.HasSpatialGrid);
            cwLabelIntersectionTol.Text = ResManager.GetString(Resources.IntersectionTolerance);
            cwLabelPerpendTol.Text = ResManager.GetString(Resources.PerpendicTolerance);
            cwLabelCurveAccuracy.Text = ResManager.GetString(Resources.MaxPointDistance);
            cwLabelRmsError.Text = ResManager.GetString(Resources.PointAccuracy);
            cwBtnOK.Text = ResManager.GetString(Resources.BtnContinue);
            cwBtnCancel.Text = ResManager.GetString(Resources.BtnClose);
            cwLabelNextSegment.Text = ResManager.GetString(Resources.NextSegment);
            cwBtnSketchOnce.Text = ResManager.GetString(Resources.BtnSketch);
            cwBtnUndo.Text = ResManager.GetString(Resources.BtnUndo);
            cwBtnCloseCurve.Text = ResManager.GetString(Resources.BtnCloseCurve);
            cwBtnEndCurve.Text = ResManager.GetString(Resources.BtnEndCurve);

            Text = ResManager.GetString(Resources.BestFitPolyline);
        }

        /// <summary>
        /// InitFromProject runs first so the static FitParameters values reflect the current
        /// project before they are copied; the three flag properties write straight into the
        /// checkboxes.
        /// </summary>
        private void LoadParameters()
        {
            FitParameters.InitFromProject();

            MaximumRMSError = FitParameters.RmsError;
            CurveAccuracy = FitParameters.CurveAccuracy;
            IntersectionTolerance = FitParameters.IntersectionTol;
            PerpendicularityTolerance = FitParameters.PerpendicularityTol;
            AngularGrid = FitParameters.AngularGrid;
            SpatialGrid = FitParameters.SpatialGrid;
            HasAngularGrid = FitParameters.HasAngularGrid;
            HasSpatialGrid = FitParameters.HasSpatialGrid;
            FixedShape = FitParameters.FixedShape;
        }

        /// <summary>
        /// Copies every form value back into FitParameters, then commits once after all the fields
        /// are assigned.
        /// </summary>
        private void GetParameters()
        {
            FitParameters.RmsError = this.MaximumRMSError;
            FitParameters.CurveAccuracy = this.CurveAccuracy;
            FitParameters.IntersectionTol = this.IntersectionTolerance;
            FitParameters.FixedShape = this.FixedShape;
            FitParameters.PerpendicularityTol = this.PerpendicularityTolerance;
            FitParameters.AngularGrid = this.AngularGrid;
            FitParameters.SpatialGrid = this.SpatialGrid;
            FitParameters.HasAngularGrid = this.HasAngularGrid;
            FitParameters.HasSpatialGrid = this.HasSpatialGrid;

            FitParameters.CommitToProject();
        }

        /// <summary>
        /// Read-only to callers.
        /// </summary>
        public PlineCommand Command
        {
            get
            {
                return _Command;
            }
        }

        /// <summary>
        /// Maps directly to the combo's SelectedIndex: -1 when nothing is selected, 0 to 3 for the
        /// four items added in Init; WinForms rejects other values with an exception.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public int SegmentType
        {
            get
            {
                return this.cwComboSegmentType.SelectedIndex;
            }
            set
            {
                this.cwComboSegmentType.SelectedIndex = value;
            }
        }

        /// <summary>
        /// Write-only switches used by EnableCommands to mirror the native polyline state onto
        /// individual buttons.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public bool CanClose
        {
            set
            {
                this.cwBtnCloseCurve.Enabled = value;
            }
        }

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public bool CanUndo
        {
            set
            {
                this.cwBtnUndo.Enabled = value;
            }
        }

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public bool CanSketch
        {
            set
            {
                this.cwBtnSketchOnce.Enabled = value;
            }
        }

        /// <summary>
        /// These doubles have their own storage and are set from LoadParameters and from the
        /// validator setters, so they hold the last valid input, not whatever text is currently in
        /// the box.
        /// </summary>
        public double CurveAccuracy
        {
            get;
            private set;
        }

        /// <summary>
        /// The three flags have no separate storage; reading or writing them reads or writes the
        /// checkbox directly.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public bool FixedShape
        {
            get
            {
                return this.cwCheckFixedShape.Checked;
            }
            set
            {
                this.cwCheckFixedShape.Checked = value;
            }
        }
        
        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public bool HasAngularGrid
        {
            get
            {
                return this.cwCheckAngularGrid.Checked;
            }
            set
            {
                this.cwCheckAngularGrid.Checked = value;
            }
        }

        [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
        public bool HasSpatialGrid
        {
            get
            {
                return this.cwCheckSpatialGrid.Checked;
            }
            set
            {
                this.cwCheckSpatialGrid.Checked = value;
            }
        }

        public double IntersectionTolerance
        {
            get;
            private set;
        }

        public double PerpendicularityTolerance
        {
            get;
            private set;
        }
        
        public double SpatialGrid
        {
            get;
            private set;
        }

        public double AngularGrid
        {
            get;
            private set;
        }

        public double MaximumRMSError
        {
            get;
            private set;
        }

        /// <summary>
        /// Keeps each grid text box editable only while its checkbox is ticked.
        /// </summary>
        private void OnCheckAngularGrid(object sender, EventArgs e)
        {
            this.cwEditAngularGrid.Enabled = this.HasAngularGrid;
        }

        private void OnCheckSpatialGrid(object sender, EventArgs e)
        {
            this.cwEditSpatialGrid.Enabled = this.HasSpatialGrid;
        }

        /// <summary>
        /// Does nothing in modal mode. Otherwise it switches every top-level control, but on
        /// disable it keeps Cancel active so the user can still stop the command.
        /// </summary>
        protected override void EnableCommands(bool status)
        {
            if (_Modal)
                return;

            foreach (Control ctl in this.Controls)
                ctl.Enabled = status;

            if (!status)
                cwBtnCancel.Enabled = true;	// leave it enabled
            else												// we need to call PlineGetStates
            {
                int segtype;
                bool canStart, canSketch, canUndo, canClose;

                // After the blanket enable, the native state narrows it; for example canUndo false
                // disables Undo again. Setting SegmentType raises SelectedIndexChanged only if the
                // index actually changes, and in modeless mode that sends request 6.
                CwApi.PlineGetStates(out segtype, out canStart, out canSketch, out canUndo, out canClose);

                CanSketch = canSketch;
                CanUndo = canUndo;
                CanClose = canClose;

                SegmentType = segtype;
            }
        }

        /// <summary>
        /// Request codes used by these handlers: 0 cancel, 1 continue, 2 sketch once, 3 undo, 4
        /// close curve, 5 end curve, 6 segment type changed.
        /// </summary>
        private void BtnOK_Click(object sender, EventArgs e)
        {
            if (_Modal)	// pass control back to caller
            {
                DialogResult = DialogResult.OK;
                _Command = PlineCommand.Input;
                Close();

                // Runs after Close, and only on this path, so Cancel, Sketch, Undo, Close Curve
                // and End Curve never persist edited parameters in modal mode.
                GetParameters();
            }
            else		// send a request to do next step
                MakeRequest(1);
        }

        /// <summary>
        /// Because the Cancel button has CausesValidation false, a text box holding invalid input
        /// does not block cancelling.
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            if (_Modal)	// pass control back to caller
            {
                DialogResult = DialogResult.Cancel;
                _Command = PlineCommand.Cancel;
                Close();
            }
            else		// send a request to do next step
                MakeRequest(0);
        }

        /// <summary>
        /// Like the other step buttons, this closes with DialogResult.OK; the caller tells them
        /// apart only through Command.
        /// </summary>
        private void BtnSketchOnce_Click(object sender, EventArgs e)
        {
            if (_Modal)	// pass control back to caller
            {
                DialogResult = DialogResult.OK;
                _Command = PlineCommand.SketchOnce;
                Close();
            }
            else		// send a request to do next step
                MakeRequest(2);
        }

        private void BtnUndo_Click(object sender, EventArgs e)
        {
            if (_Modal)	// pass control back to caller
            {
                DialogResult = DialogResult.OK;
                _Command = PlineCommand.Undo;
                Close();
            }
            else		// send a request to do next step
                MakeRequest(3);
        }

        private void BtnCloseCurve_Click(object sender, EventArgs e)
        {
            if (_Modal)	// pass control back to caller
            {
                DialogResult = DialogResult.OK;
                _Command = PlineCommand.CloseCurve;
                Close();
            }
            else		// send a request to do next step
                MakeRequest(4);
        }

        private void BtnEndCurve_Click(object sender, EventArgs e)
        {
            if (_Modal)	// pass control back to caller
            {
                DialogResult = DialogResult.OK;
                _Command = PlineCommand.EndCurve;
                Close();
            }
            else		// send a request to do next step
                MakeRequest(5);
        }

        /// <summary>
        /// In modal mode no request is sent; the caller reads the choice later through SegmentType.
        /// </summary>
        private void ComboSegmentTypeChanged(object sender, EventArgs e)
        {
            if (!_Modal)
                MakeRequest(6);
        }

        /// <summary>
        /// components owns errorProvider1, so disposing it also releases the error provider.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout in pixel coordinates with font-based autoscaling. The step buttons sit
        /// above the separator and the parameter fields below it. The tab order runs through
        /// Continue and Cancel first, then the combo and the step buttons, then the parameter
        /// fields. It also wires the click, CheckedChanged and SelectedIndexChanged handlers and
        /// attaches the error provider to this form.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.cwCheckFixedShape = new System.Windows.Forms.CheckBox();
            this.cwCheckAngularGrid = new System.Windows.Forms.CheckBox();
            this.cwEditAngularGrid = new System.Windows.Forms.TextBox();
            this.cwCheckSpatialGrid = new System.Windows.Forms.CheckBox();
            this.cwEditSpatialGrid = new System.Windows.Forms.TextBox();
            this.cwLabelIntersectionTol = new System.Windows.Forms.Label();
            this.cwEditIntersectionTol = new System.Windows.Forms.TextBox();
            this.cwEditPerpendTol = new System.Windows.Forms.TextBox();
            this.cwLabelPerpendTol = new System.Windows.Forms.Label();
            this.cwEditCurveAccuracy = new System.Windows.Forms.TextBox();
            this.cwLabelCurveAccuracy = new System.Windows.Forms.Label();
            this.cwEditRmsError = new System.Windows.Forms.TextBox();
            this.cwLabelRmsError = new System.Windows.Forms.Label();
            this.cwBtnOK = new System.Windows.Forms.Button();
            this.cwBtnCancel = new System.Windows.Forms.Button();
            this.cwLabelNextSegment = new System.Windows.Forms.Label();
            this.cwComboSegmentType = new System.Windows.Forms.ComboBox();
            this.cwBtnSketchOnce = new System.Windows.Forms.Button();
            this.cwBtnUndo = new System.Windows.Forms.Button();
            this.cwBtnCloseCurve = new System.Windows.Forms.Button();
            this.cwBtnEndCurve = new System.Windows.Forms.Button();
            this.cwSeparator1 = new System.Windows.Forms.Label();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // cwCheckFixedShape
            // 
            this.cwCheckFixedShape.AutoSize = true;
            this.cwCheckFixedShape.Location = new System.Drawing.Point(12, 153);
            this.cwCheckFixedShape.Name = "cwCheckFixedShape";
            this.cwCheckFixedShape.Size = new System.Drawing.Size(85, 17);
            this.cwCheckFixedShape.TabIndex = 7;
            this.cwCheckFixedShape.Text = "Fixed Shape";
            this.cwCheckFixedShape.UseVisualStyleBackColor = true;
            // 
            // cwCheckAngularGrid
            // 
            this.cwCheckAngularGrid.AutoSize = true;
            this.cwCheckAngularGrid.Location = new System.Drawing.Point(12, 179);
            this.cwCheckAngularGrid.Name = "cwCheckAngularGrid";
            this.cwCheckAngularGrid.Size = new System.Drawing.Size(106, 17);
            this.cwCheckAngularGrid.TabIndex = 8;
            this.cwCheckAngularGrid.Text = "Has Angular Grid";
            this.cwCheckAngularGrid.UseVisualStyleBackColor = true;
            this.cwCheckAngularGrid.CheckedChanged += new System.EventHandler(this.OnCheckAngularGrid);
            // 
            // cwEditAngularGrid
            // 
            this.cwEditAngularGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cwEditAngularGrid.Location = new System.Drawing.Point(188, 176);
            this.cwEditAngularGrid.Name = "cwEditAngularGrid";
            this.cwEditAngularGrid.Size = new System.Drawing.Size(100, 20);
            this.cwEditAngularGrid.TabIndex = 9;
            // 
            // cwCheckSpatialGrid
            // 
            this.cwCheckSpatialGrid.AutoSize = true;
            this.cwCheckSpatialGrid.Location = new System.Drawing.Point(12, 205);
            this.cwCheckSpatialGrid.Name = "cwCheckSpatialGrid";
            this.cwCheckSpatialGrid.Size = new System.Drawing.Size(102, 17);
            this.cwCheckSpatialGrid.TabIndex = 10;
            this.cwCheckSpatialGrid.Text = "Has Spatial Grid";
            this.cwCheckSpatialGrid.UseVisualStyleBackColor = true;
            this.cwCheckSpatialGrid.CheckedChanged += new System.EventHandler(this.OnCheckSpatialGrid);
            // 
            // cwEditSpatialGrid
            // 
            this.cwEditSpatialGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cwEditSpatialGrid.Location = new System.Drawing.Point(188, 203);
            this.cwEditSpatialGrid.Name = "cwEditSpatialGrid";
            this.cwEditSpatialGrid.Size = new System.Drawing.Size(100, 20);
            this.cwEditSpatialGrid.TabIndex = 11;
            // 
            // cwLabelIntersectionTol
            // 
            this.cwLabelIntersectionTol.AutoSize = true;
            this.cwLabelIntersectionTol.Location = new System.Drawing.Point(8, 233);
            this.cwLabelIntersectionTol.Name = "cwLabelIntersectionTol";
            this.cwLabelIntersectionTol.Size = new System.Drawing.Size(113, 13);
            this.cwLabelIntersectionTol.TabIndex = 20;
            this.cwLabelIntersectionTol.Text = "Intersection Tolerance";
            // 
            // cwEditIntersectionTol
            // 
            this.cwEditIntersectionTol.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cwEditIntersectionTol.Location = new System.Drawing.Point(188, 230);
            this.cwEditIntersectionTol.Name = "cwEditIntersectionTol";
            this.cwEditIntersectionTol.Size = new System.Drawing.Size(100, 20);
            this.cwEditIntersectionTol.TabIndex = 12;
            // 
            // cwEditPerpendTol
            // 
            this.cwEditPerpendTol.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cwEditPerpendTol.Location = new System.Drawing.Point(188, 256);
            this.cwEditPerpendTol.Name = "cwEditPerpendTol";
            this.cwEditPerpendTol.Size = new System.Drawing.Size(100, 20);
            this.cwEditPerpendTol.TabIndex = 13;
            // 
            // cwLabelPerpendTol
            // 
            this.cwLabelPerpendTol.AutoSize = true;
            this.cwLabelPerpendTol.Location = new System.Drawing.Point(8, 259);
            this.cwLabelPerpendTol.Name = "cwLabelPerpendTol";
            this.cwLabelPerpendTol.Size = new System.Drawing.Size(109, 13);
            this.cwLabelPerpendTol.TabIndex = 21;
            this.cwLabelPerpendTol.Text = "Perpendic. Tolerance";
            // 
            // cwEditCurveAccuracy
            // 
            this.cwEditCurveAccuracy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cwEditCurveAccuracy.Location = new System.Drawing.Point(188, 283);
            this.cwEditCurveAccuracy.Name = "cwEditCurveAccuracy";
            this.cwEditCurveAccuracy.Size = new System.Drawing.Size(100, 20);
            this.cwEditCurveAccuracy.TabIndex = 14;
            // 
            // cwLabelCurveAccuracy
            // 
            this.cwLabelCurveAccuracy.AutoSize = true;
            this.cwLabelCurveAccuracy.Location = new System.Drawing.Point(8, 286);
            this.cwLabelCurveAccuracy.Name = "cwLabelCurveAccuracy";
            this.cwLabelCurveAccuracy.Size = new System.Drawing.Size(102, 13);
            this.cwLabelCurveAccuracy.TabIndex = 0;
            this.cwLabelCurveAccuracy.Text = "Max. Point Distance";
            // 
            // cwEditRmsError
            // 
            this.cwEditRmsError.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cwEditRmsError.Location = new System.Drawing.Point(188, 310);
            this.cwEditRmsError.Name = "cwEditRmsError";
            this.cwEditRmsError.Size = new System.Drawing.Size(100, 20);
            this.cwEditRmsError.TabIndex = 15;
            // 
            // cwLabelRmsError
            // 
            this.cwLabelRmsError.AutoSize = true;
            this.cwLabelRmsError.Location = new System.Drawing.Point(8, 313);
            this.cwLabelRmsError.Name = "cwLabelRmsError";
            this.cwLabelRmsError.Size = new System.Drawing.Size(79, 13);
            this.cwLabelRmsError.TabIndex = 3;
            this.cwLabelRmsError.Text = "Point Accuracy";
            // 
            // cwBtnOK
            // 
            this.cwBtnOK.Location = new System.Drawing.Point(29, 111);
            this.cwBtnOK.Name = "cwBtnOK";
            this.cwBtnOK.Size = new System.Drawing.Size(103, 23);
            this.cwBtnOK.TabIndex = 0;
            this.cwBtnOK.Text = "Continue >>";
            this.cwBtnOK.UseVisualStyleBackColor = true;
            this.cwBtnOK.Click += new System.EventHandler(this.BtnOK_Click);
            // 
            // cwBtnCancel
            // 
            this.cwBtnCancel.CausesValidation = false;
            this.cwBtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cwBtnCancel.Location = new System.Drawing.Point(165, 111);
            this.cwBtnCancel.Name = "cwBtnCancel";
            this.cwBtnCancel.Size = new System.Drawing.Size(105, 23);
            this.cwBtnCancel.TabIndex = 1;
            this.cwBtnCancel.Text = "Cancel";
            this.cwBtnCancel.UseVisualStyleBackColor = true;
            this.cwBtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // cwLabelNextSegment
            // 
            this.cwLabelNextSegment.AutoSize = true;
            this.cwLabelNextSegment.Location = new System.Drawing.Point(11, 16);
            this.cwLabelNextSegment.Name = "cwLabelNextSegment";
            this.cwLabelNextSegment.Size = new System.Drawing.Size(74, 13);
            this.cwLabelNextSegment.TabIndex = 17;
            this.cwLabelNextSegment.Text = "Next Segment";
            // 
            // cwComboSegmentType
            // 
            this.cwComboSegmentType.FormattingEnabled = true;
            this.cwComboSegmentType.Location = new System.Drawing.Point(150, 13);
            this.cwComboSegmentType.Name = "cwComboSegmentType";
            this.cwComboSegmentType.Size = new System.Drawing.Size(138, 21);
            this.cwComboSegmentType.TabIndex = 2;
            this.cwComboSegmentType.SelectedIndexChanged += new System.EventHandler(this.ComboSegmentTypeChanged);
            // 
            // cwBtnSketchOnce
            // 
            this.cwBtnSketchOnce.Location = new System.Drawing.Point(29, 47);
            this.cwBtnSketchOnce.Name = "cwBtnSketchOnce";
            this.cwBtnSketchOnce.Size = new System.Drawing.Size(103, 23);
            this.cwBtnSketchOnce.TabIndex = 3;
            this.cwBtnSketchOnce.Text = "Sketch";
            this.cwBtnSketchOnce.UseVisualStyleBackColor = true;
            this.cwBtnSketchOnce.Click += new System.EventHandler(this.BtnSketchOnce_Click);
            // 
            // cwBtnUndo
            // 
            this.cwBtnUndo.Location = new System.Drawing.Point(165, 47);
            this.cwBtnUndo.Name = "cwBtnUndo";
            this.cwBtnUndo.Size = new System.Drawing.Size(105, 23);
            this.cwBtnUndo.TabIndex = 4;
            this.cwBtnUndo.Text = "Undo";
            this.cwBtnUndo.UseVisualStyleBackColor = true;
            this.cwBtnUndo.Click += new System.EventHandler(this.BtnUndo_Click);
            // 
            // cwBtnCloseCurve
            // 
            this.cwBtnCloseCurve.Location = new System.Drawing.Point(29, 79);
            this.cwBtnCloseCurve.Name = "cwBtnCloseCurve";
            this.cwBtnCloseCurve.Size = new System.Drawing.Size(103, 23);
            this.cwBtnCloseCurve.TabIndex = 5;
            this.cwBtnCloseCurve.Text = "Close Curve";
            this.cwBtnCloseCurve.UseVisualStyleBackColor = true;
            this.cwBtnCloseCurve.Click += new System.EventHandler(this.BtnCloseCurve_Click);
            // 
            // cwBtnEndCurve
            // 
            this.cwBtnEndCurve.Location = new System.Drawing.Point(165, 79);
            this.cwBtnEndCurve.Name = "cwBtnEndCurve";
            this.cwBtnEndCurve.Size = new System.Drawing.Size(105, 23);
            this.cwBtnEndCurve.TabIndex = 6;
            this.cwBtnEndCurve.Text = "End Curve";
            this.cwBtnEndCurve.UseVisualStyleBackColor = true;
            this.cwBtnEndCurve.Click += new System.EventHandler(this.BtnEndCurve_Click);
            // 
            // cwSeparator1
            // 
            this.cwSeparator1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.cwSeparator1.Location = new System.Drawing.Point(11, 144);
            this.cwSeparator1.Name = "cwSeparator1";
            this.cwSeparator1.Size = new System.Drawing.Size(274, 3);
            this.cwSeparator1.TabIndex = 5;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // FitPolylineForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(298, 338);
            this.Controls.Add(this.cwSeparator1);
            this.Controls.Add(this.cwComboSegmentType);
            this.Controls.Add(this.cwLabelNextSegment);
            this.Controls.Add(this.cwBtnCancel);
            this.Controls.Add(this.cwBtnUndo);
            this.Controls.Add(this.cwBtnEndCurve);
            this.Controls.Add(this.cwBtnCloseCurve);
            this.Controls.Add(this.cwBtnSketchOnce);
            this.Controls.Add(this.cwBtnOK);
            this.Controls.Add(this.cwLabelRmsError);
            this.Controls.Add(this.cwEditRmsError);
            this.Controls.Add(this.cwLabelCurveAccuracy);
            this.Controls.Add(this.cwEditCurveAccuracy);
            this.Controls.Add(this.cwLabelPerpendTol);
            this.Controls.Add(this.cwEditPerpendTol);
            this.Controls.Add(this.cwLabelIntersectionTol);
            this.Controls.Add(this.cwEditIntersectionTol);
            this.Controls.Add(this.cwEditSpatialGrid);
            this.Controls.Add(this.cwEditAngularGrid);
            this.Controls.Add(this.cwCheckSpatialGrid);
            this.Controls.Add(this.cwCheckAngularGrid);
            this.Controls.Add(this.cwCheckFixedShape);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FitPolylineForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Best Fit Polyline";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
