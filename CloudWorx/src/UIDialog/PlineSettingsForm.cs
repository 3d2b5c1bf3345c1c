/*
 * A dialog that edits the polyline fitting settings held in the inherited FitParameters for a
 * Revit document. InitDefaultValues copies the settings into the form's properties, and
 * InitControls formats those properties into the text boxes using the document units. Validators
 * parse the edited text back into the same properties, and SaveParameters writes them back to
 * FitParameters. The three check-box properties have no storage of their own and read and write
 * the check boxes directly. The numeric values live in auto-properties that only InitDefaultValues
 * and the validators set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CloudWorx.UIDialog.BaseForms;
using CloudWorx.UIDialog.Controls;

namespace CloudWorx.UIDialog
{
    /// <summary>
    /// PlineSettingsForm - Form which allows to edit fitting settings for polylines
    /// </summary>
    public class PlineSettingsForm : BaseFittingForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.CheckBox cwCheckFixedShape;
        private System.Windows.Forms.CheckBox cwCheckAngularGrid;
        private System.Windows.Forms.TextBox cwEditAngularGrid;
        private System.Windows.Forms.CheckBox cwCheckSpatialGrid;
        private System.Windows.Forms.TextBox cwEditSpatialGrid;
        private System.Windows.Forms.Label cwLabelIntersectionTol;
        private System.Windows.Forms.TextBox cwEditIntersectionTool;
        private System.Windows.Forms.TextBox cwEditPerpendTol;
        private System.Windows.Forms.Label cwLabelPerpendTol;
        private System.Windows.Forms.TextBox cwEditCurveAccuracy;
        private System.Windows.Forms.Label cwLabelCurveAccuracy;
        private System.Windows.Forms.TextBox cwEditRmsError;
        private System.Windows.Forms.Label cwLabelRmsError;
        private System.Windows.Forms.Button cwBtnOK;
        private System.Windows.Forms.Button cwBtnCancel;
        /// <summary>
        /// One error provider is shared by every validator in this class and is also handed to the
        /// base class through InitForm.
        /// </summary>
        private ErrorProvider errorProvider1;

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="document">Revit document</param>
        public PlineSettingsForm(Autodesk.Revit.DB.Document document)
            : base(document)
        {
            InitializeComponent();
            // This must follow InitializeComponent, because before that call the error provider
            // and text box are still null. This class never installs a validator on the RMS error
            // box itself; InitControls fills that box from the inherited MaximumRMSError.
            InitForm(errorProvider1, cwEditRmsError);
        }

        #endregion

        #region Public Methods

        /// <summary>Getter for CurveAccuracy</summary>
        public double CurveAccuracy { get; private set; }

        /// <summary>FixedShape property</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool FixedShape
        {
            // The value goes straight through to the check box, so it is usable only after
            // InitializeComponent has created the control.
            get { return cwCheckFixedShape.Checked; }
            set { cwCheckFixedShape.Checked = value; }
        }

        /// <summary>HasAngularGrid property</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool HasAngularGrid
        {
            get { return cwCheckAngularGrid.Checked; }
            // Assigning a different value raises CheckedChanged, which runs OnCheckAngularGrid and
            // toggles the angular grid box.
            set { cwCheckAngularGrid.Checked = value; }
        }

        /// <summary>HasSpatialGrid property</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool HasSpatialGrid
        {
            get { return cwCheckSpatialGrid.Checked; }
            set { cwCheckSpatialGrid.Checked = value; }
        }

        /// <summary>Getter for IntersectionTolerance</summary>
        public double IntersectionTolerance { get; private set; }

        /// <summary>Getter for PerpendicularityTolerance</summary>
        public double PerpendicularityTolerance { get; private set; }

        /// <summary>Getter for SpatialGrid</summary>
        public double SpatialGrid { get; private set; }

        /// <summary>Getter for AngularGrid</summary>
        public double AngularGrid { get; private set; }

        #endregion

        #region Protected methods

        /// <summary>Called on form creation to localize texts</summary>
        protected override void Localize()
        {
            // The texts set in the designer are overwritten here with localized strings from the
            // resource manager.
            Icon = Properties.Resources.CloudWorx;
            Text = UI.ResManager.GetString(Properties.Resources.BestFitPolylineSettings);

            cwCheckFixedShape.Text = UI.ResManager.GetString(Properties.Resources.FixedShape);
            cwCheckAngularGrid.Text = UI.ResManager.GetString(Properties.Resources.HasAngularGrid);
            cwCheckSpatialGrid.Text = UI.ResManager.GetString(Properties.Resources.HasSpatialGrid);
            cwLabelIntersectionTol.Text = UI.ResManager.GetString(Properties.Resources.IntersectionTolerance);
            cwLabelPerpendTol.Text = UI.ResManager.GetString(Properties.Resources.PerpendicTolerance);
            cwLabelCurveAccuracy.Text = UI.ResManager.GetString(Properties.Resources.MaxPointDistance);
            cwLabelRmsError.Text = UI.ResManager.GetString(Properties.Resources.PointAccuracy);

            cwBtnOK.Text = UI.ResManager.GetString(Properties.Resources.BtnOK);
            cwBtnCancel.Text = UI.ResManager.GetString(Properties.Resources.BtnCancel);
        }

        /// <summary>Installs validators for form controls</summary>
        protected override void InitValidators()
        {
            // The base call runs first, so any validators the base class installs are kept
            // alongside the ones added below.
            base.InitValidators();

            // Each helper links a text box, the shared error provider, a parser and a setter. When
            // parsing succeeds, the setter writes the parsed value into the matching property,
            // which is where SaveParameters later reads it. The two angle fields use TryParseAngle
            // with the document units and an unlocalized message.
            new ValidationHelper<double>(cwEditAngularGrid, errorProvider1,
                delegate(string text, out double value) { return RevitVerUtil.TryParseAngle(_units, text, out value); },
                delegate(double angularGrid) { AngularGrid = angularGrid; },
                "Invalid input");

            // Length fields use TrySetPositive with the document units and the localized
            // positive-value message.
            new ValidationHelper<double>(cwEditSpatialGrid, errorProvider1,
                delegate(string text, out double value) { return WinFormUtil.TrySetPositive(text, _units, out value); },
                delegate(double spatialGrid) { SpatialGrid = spatialGrid; },
                UI.ResManager.GetString(Properties.Resources.Validation_PositiveValueMessage));

            new ValidationHelper<double>(cwEditIntersectionTool, errorProvider1,
                delegate(string text, out double value) { return WinFormUtil.TrySetPositive(text, _units, out value); },
                delegate(double intersectionTolerance) { IntersectionTolerance = intersectionTolerance; },
                UI.ResManager.GetString(Properties.Resources.Validation_PositiveValueMessage));

            new ValidationHelper<double>(cwEditPerpendTol, errorProvider1,
                delegate(string text, out double value) { return RevitVerUtil.TryParseAngle(_units, text, out value); },
                delegate(double perpendicTolerance) { PerpendicularityTolerance = perpendicTolerance; },
                "Invalid input");

            new ValidationHelper<double>(cwEditCurveAccuracy, errorProvider1,
                delegate(string text, out double value) { return WinFormUtil.TrySetPositive(text, _units, out value); },
                delegate(double curveAccuracy) { CurveAccuracy = curveAccuracy; },
                UI.ResManager.GetString(Properties.Resources.Validation_PositiveValueMessage));
        }

        /// <summary>Initializes controls' values on form's creation</summary>
        protected override void InitControls()
        {
            // Angles are formatted with FormatAngle and lengths with FormatLength, both in the
            // document units. This reads the properties, so the boxes show the stored settings
            // only if InitDefaultValues has already run.
            cwEditAngularGrid.Text = RevitVerUtil.FormatAngle(_units, AngularGrid, null);
            cwEditSpatialGrid.Text = RevitVerUtil.FormatLength(_units, SpatialGrid, null);
            cwEditIntersectionTool.Text = RevitVerUtil.FormatLength(_units, IntersectionTolerance, null);
            cwEditPerpendTol.Text = RevitVerUtil.FormatAngle(_units, PerpendicularityTolerance, null);
            cwEditCurveAccuracy.Text = RevitVerUtil.FormatLength(_units, CurveAccuracy, null);
            cwEditRmsError.Text = RevitVerUtil.FormatLength(_units, MaximumRMSError, null);

            // This is needed because CheckedChanged fires only when the value changes. If
            // HasAngularGrid is false and the box was never checked, no event fires, and this line
            // is what disables the edit box.
            cwEditAngularGrid.Enabled = HasAngularGrid;
            cwEditSpatialGrid.Enabled = HasSpatialGrid;
        }

        /// <summary>Allows to retrieve all controls</summary>
        protected override IEnumerable<Control> GetControls()
        {
            // Only the check boxes and edit boxes listed here are returned; labels and buttons are
            // not included.
            return new List<Control> { 
                cwCheckFixedShape, cwCheckAngularGrid, cwCheckSpatialGrid,
                cwEditAngularGrid, cwEditIntersectionTool, cwEditPerpendTol, cwEditCurveAccuracy, cwEditRmsError,
            };
        }

        /// <summary>Initializes form's map from fitting parameters</summary>
        protected override void InitDefaultValues()
        {
            // The base call runs first so that the base class can load its own values before the
            // polyline-specific ones are copied.
            base.InitDefaultValues();
            CurveAccuracy = FitParameters.CurveAccuracy;
            IntersectionTolerance = FitParameters.IntersectionTol;
            PerpendicularityTolerance = FitParameters.PerpendicularityTol;
            AngularGrid = FitParameters.AngularGrid;
            SpatialGrid = FitParameters.SpatialGrid;

            // Setting these check boxes can raise CheckedChanged, which updates the Enabled and
            // CausesValidation state of the grid edit boxes.
            HasAngularGrid = FitParameters.HasAngularGrid;
            HasSpatialGrid = FitParameters.HasSpatialGrid;
            FixedShape = FitParameters.FixedShape;
        }

        /// <summary>Saves form data to fitting settings</summary>
        protected override void SaveParameters()
        {
            // Each numeric property holds the last value that its validator parsed successfully,
            // or the loaded default if that field was never validated.
            FitParameters.CurveAccuracy = CurveAccuracy;
            FitParameters.IntersectionTol = IntersectionTolerance;
            FitParameters.FixedShape = FixedShape;
            FitParameters.PerpendicularityTol = PerpendicularityTolerance;
            FitParameters.AngularGrid = AngularGrid;
            FitParameters.SpatialGrid = SpatialGrid;

            FitParameters.HasAngularGrid = HasAngularGrid;
            FitParameters.HasSpatialGrid = HasSpatialGrid;
            // The base call runs last, after the polyline-specific fields have been written to
            // FitParameters.
            base.SaveParameters();
        }
        #endregion

        #region Private Methods and Handlers

        private void OnCheckAngularGrid(object sender, EventArgs e)
        {
            // Validation on the angular grid box is switched off while the grid is unused, so its
            // text is not checked when focus moves.
            cwEditAngularGrid.Enabled = HasAngularGrid;
            cwEditAngularGrid.CausesValidation = HasAngularGrid;
        }

        private void OnCheckSpatialGrid(object sender, EventArgs e)
        {
            // Same handling as the angular grid: Enabled and CausesValidation both follow the
            // spatial grid check box.
            cwEditSpatialGrid.Enabled = HasSpatialGrid;
            cwEditSpatialGrid.CausesValidation = HasSpatialGrid;
        }

        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container owns the error provider, so disposing it releases the
            // provider as well.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both grid check boxes and Cancel have CausesValidation turned off, so clicking them does
        /// not trigger validation of the box being edited. OK and Cancel close the dialog through
        /// their DialogResult values and also serve as the Accept and Cancel buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PlineSettingsForm));
            this.cwCheckFixedShape = new System.Windows.Forms.CheckBox();
            this.cwCheckAngularGrid = new System.Windows.Forms.CheckBox();
            this.cwEditAngularGrid = new System.Windows.Forms.TextBox();
            this.cwCheckSpatialGrid = new System.Windows.Forms.CheckBox();
            this.cwEditSpatialGrid = new System.Windows.Forms.TextBox();
            this.cwLabelIntersectionTol = new System.Windows.Forms.Label();
            this.cwEditIntersectionTool = new System.Windows.Forms.TextBox();
            this.cwEditPerpendTol = new System.Windows.Forms.TextBox();
            this.cwLabelPerpendTol = new System.Windows.Forms.Label();
            this.cwEditCurveAccuracy = new System.Windows.Forms.TextBox();
            this.cwLabelCurveAccuracy = new System.Windows.Forms.Label();
            this.cwEditRmsError = new System.Windows.Forms.TextBox();
            this.cwLabelRmsError = new System.Windows.Forms.Label();
            this.cwBtnOK = new System.Windows.Forms.Button();
            this.cwBtnCancel = new System.Windows.Forms.Button();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // cwCheckFixedShape
            // 
            this.cwCheckFixedShape.AutoSize = true;
            this.cwCheckFixedShape.Location = new System.Drawing.Point(13, 13);
            this.cwCheckFixedShape.Name = "cwCheckFixedShape";
            this.cwCheckFixedShape.Size = new System.Drawing.Size(85, 17);
            this.cwCheckFixedShape.TabIndex = 1;
            this.cwCheckFixedShape.Text = "Fixed Shape";
            this.cwCheckFixedShape.UseVisualStyleBackColor = true;
            // 
            // cwCheckAngularGrid
            // 
            this.cwCheckAngularGrid.AutoSize = true;
            this.cwCheckAngularGrid.CausesValidation = false;
            this.cwCheckAngularGrid.Location = new System.Drawing.Point(13, 41);
            this.cwCheckAngularGrid.Name = "cwCheckAngularGrid";
            this.cwCheckAngularGrid.Size = new System.Drawing.Size(106, 17);
            this.cwCheckAngularGrid.TabIndex = 2;
            this.cwCheckAngularGrid.Text = "Has Angular Grid";
            this.cwCheckAngularGrid.UseVisualStyleBackColor = true;
            this.cwCheckAngularGrid.CheckedChanged += new System.EventHandler(this.OnCheckAngularGrid);
            // 
            // cwEditAngularGrid
            // 
            this.cwEditAngularGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cwEditAngularGrid.Location = new System.Drawing.Point(205, 39);
            this.cwEditAngularGrid.Name = "cwEditAngularGrid";
            this.cwEditAngularGrid.Size = new System.Drawing.Size(100, 20);
            this.cwEditAngularGrid.TabIndex = 3;
            // 
            // cwCheckSpatialGrid
            // 
            this.cwCheckSpatialGrid.AutoSize = true;
            this.cwCheckSpatialGrid.CausesValidation = false;
            this.cwCheckSpatialGrid.Location = new System.Drawing.Point(13, 69);
            this.cwCheckSpatialGrid.Name = "cwCheckSpatialGrid";
            this.cwCheckSpatialGrid.Size = new System.Drawing.Size(102, 17);
            this.cwCheckSpatialGrid.TabIndex = 4;
            this.cwCheckSpatialGrid.Text = "Has Spatial Grid";
            this.cwCheckSpatialGrid.UseVisualStyleBackColor = true;
            this.cwCheckSpatialGrid.CheckedChanged += new System.EventHandler(this.OnCheckSpatialGrid);
            // 
            // cwEditSpatialGrid
            // 
            this.cwEditSpatialGrid.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cwEditSpatialGrid.Location = new System.Drawing.Point(205, 67);
            this.cwEditSpatialGrid.Name = "cwEditSpatialGrid";
            this.cwEditSpatialGrid.Size = new System.Drawing.Size(100, 20);
            this.cwEditSpatialGrid.TabIndex = 5;
            // 
            // cwLabelIntersectionTol
            // 
            this.cwLabelIntersectionTol.AutoSize = true;
            this.cwLabelIntersectionTol.Location = new System.Drawing.Point(10, 101);
            this.cwLabelIntersectionTol.Name = "cwLabelIntersectionTol";
            this.cwLabelIntersectionTol.Size = new System.Drawing.Size(113, 13);
            this.cwLabelIntersectionTol.TabIndex = 11;
            this.cwLabelIntersectionTol.Text = "Intersection Tolerance";
            // 
            // cwEditIntersectionTool
            // 
            this.cwEditIntersectionTool.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cwEditIntersectionTool.Location = new System.Drawing.Point(205, 98);
            this.cwEditIntersectionTool.Name = "cwEditIntersectionTool";
            this.cwEditIntersectionTool.Size = new System.Drawing.Size(100, 20);
            this.cwEditIntersectionTool.TabIndex = 6;
            // 
            // cwEditPerpendTol
            // 
            this.cwEditPerpendTol.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cwEditPerpendTol.Location = new System.Drawing.Point(205, 130);
            this.cwEditPerpendTol.Name = "cwEditPerpendTol";
            this.cwEditPerpendTol.Size = new System.Drawing.Size(100, 20);
            this.cwEditPerpendTol.TabIndex = 7;
            // 
            // cwLabelPerpendTol
            // 
            this.cwLabelPerpendTol.AutoSize = true;
            this.cwLabelPerpendTol.Location = new System.Drawing.Point(10, 133);
            this.cwLabelPerpendTol.Name = "cwLabelPerpendTol";
            this.cwLabelPerpendTol.Size = new System.Drawing.Size(109, 13);
            this.cwLabelPerpendTol.TabIndex = 12;
            this.cwLabelPerpendTol.Text = "Perpendic. Tolerance";
            // 
            // cwEditCurveAccuracy
            // 
            this.cwEditCurveAccuracy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cwEditCurveAccuracy.Location = new System.Drawing.Point(205, 161);
            this.cwEditCurveAccuracy.Name = "cwEditCurveAccuracy";
            this.cwEditCurveAccuracy.Size = new System.Drawing.Size(100, 20);
            this.cwEditCurveAccuracy.TabIndex = 8;
            // 
            // cwLabelCurveAccuracy
            // 
            this.cwLabelCurveAccuracy.AutoSize = true;
            this.cwLabelCurveAccuracy.Location = new System.Drawing.Point(10, 164);
            this.cwLabelCurveAccuracy.Name = "cwLabelCurveAccuracy";
            this.cwLabelCurveAccuracy.Size = new System.Drawing.Size(102, 13);
            this.cwLabelCurveAccuracy.TabIndex = 13;
            this.cwLabelCurveAccuracy.Text = "Max. Point Distance";
            // 
            // cwEditRmsError
            // 
            this.cwEditRmsError.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cwEditRmsError.Location = new System.Drawing.Point(205, 193);
            this.cwEditRmsError.Name = "cwEditRmsError";
            this.cwEditRmsError.Size = new System.Drawing.Size(100, 20);
            this.cwEditRmsError.TabIndex = 9;
            // 
            // cwLabelRmsError
            // 
            this.cwLabelRmsError.AutoSize = true;
            this.cwLabelRmsError.Location = new System.Drawing.Point(10, 196);
            this.cwLabelRmsError.Name = "cwLabelRmsError";
            this.cwLabelRmsError.Size = new System.Drawing.Size(79, 13);
            this.cwLabelRmsError.TabIndex = 14;
            this.cwLabelRmsError.Text = "Point Accuracy";
            // 
            // cwBtnOK
            // 
            this.cwBtnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cwBtnOK.Location = new System.Drawing.Point(139, 219);
            this.cwBtnOK.Name = "cwBtnOK";
            this.cwBtnOK.Size = new System.Drawing.Size(80, 23);
            this.cwBtnOK.TabIndex = 10;
            this.cwBtnOK.Text = "OK";
            this.cwBtnOK.UseVisualStyleBackColor = true;
            // 
            // cwBtnCancel
            // 
            this.cwBtnCancel.CausesValidation = false;
            this.cwBtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cwBtnCancel.Location = new System.Drawing.Point(225, 219);
            this.cwBtnCancel.Name = "cwBtnCancel";
            this.cwBtnCancel.Size = new System.Drawing.Size(80, 23);
            this.cwBtnCancel.TabIndex = 11;
            this.cwBtnCancel.Text = "Cancel";
            this.cwBtnCancel.UseVisualStyleBackColor = true;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // PlineSettingsForm
            // 
            this.AcceptButton = this.cwBtnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cwBtnCancel;
            this.ClientSize = new System.Drawing.Size(331, 252);
            this.Controls.Add(this.cwBtnCancel);
            this.Controls.Add(this.cwBtnOK);
            this.Controls.Add(this.cwLabelRmsError);
            this.Controls.Add(this.cwEditRmsError);
            this.Controls.Add(this.cwLabelCurveAccuracy);
            this.Controls.Add(this.cwEditCurveAccuracy);
            this.Controls.Add(this.cwLabelPerpendTol);
            this.Controls.Add(this.cwEditPerpendTol);
            this.Controls.Add(this.cwLabelIntersectionTol);
            this.Controls.Add(this.cwEditIntersectionTool);
            this.Controls.Add(this.cwEditSpatialGrid);
            this.Controls.Add(this.cwEditAngularGrid);
            this.Controls.Add(this.cwCheckSpatialGrid);
            this.Controls.Add(this.cwCheckAngularGrid);
            this.Controls.Add(this.cwCheckFixedShape);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PlineSettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Best Fit Polyline Settings";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
