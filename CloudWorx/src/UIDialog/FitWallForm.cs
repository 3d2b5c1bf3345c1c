/*
 * A Windows Forms dialog that collects the options for fitting a wall: the RMS error limit, pick
 * type, base level, top constraint, height, base offset, location line, visible face, slant and
 * alignment. The constructor builds the designer controls first, then hands the level, constraint,
 * height and offset controls to a WallSettings object, and then calls the base InitForm. The
 * overrides fill in localized text, tooltips and combo box data for the BaseFittingForm base
 * class. Callers read FitWallOutput, which copies the current control state into a
 * FitWallFormOutput.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using CloudWorx.UI;
using CloudWorx.UIDialog.BaseForms;
using CloudWorx.UIDialog.Helpers;
using Form = System.Windows.Forms.Form;
using View = Autodesk.Revit.DB.View;

namespace CloudWorx.UIDialog
{
    /// <summary>
    /// Dialog for the wall fit; the base class supplies the document's units, the maximum RMS error
    /// value and the setup sequence.
    /// </summary>
    public class FitWallForm : BaseFittingForm
    {
        /// <summary>
        /// InitializeComponent must run before WallSettings is created, because WallSettings is
        /// given the control instances, and those fields are null until the designer code assigns
        /// them.
        /// </summary>
        public FitWallForm(FitWallFormInput data) : base(data.Document)
        {
            InitializeComponent();
            // WallSettings receives the document's levels, the level, top constraint, height and
            // offset inputs, the OK button and the shared error provider, so the state of those
            // inputs is held there rather than in this form.
            _wallSettings = new WallSettings(
                _units,
                data.Levels,
                LevelComboBox,
                TopConstraintComboBox,
                WallHeightTextBox,
                WallOffsetTextBox,
                ButtonOk,
                errorProvider1);

            // Runs last so the base sees fully built controls, and receives the same error
            // provider and the RMS error box.
            InitForm(errorProvider1, MaximumRMSErrorTextBox);
        }

        /// <summary>
        /// Builds a new snapshot on every read. The casts expect both combo boxes to have a
        /// selection, which InitControls sets. SelectedValue is a WallLocationLine because
        /// ValueMember is Item1 of the tuple list.
        /// </summary>
        public FitWallFormOutput FitWallOutput => new FitWallFormOutput(
            _wallSettings,
            (WallLocationLine)LocationLineComboBox.SelectedValue,
            ((Tuple<WallDirectionRelativeToView, string>)WallDirectionComboBox.SelectedItem).Item1,
            AllowSlantedWallCheckBox.Checked,
            PickTypeComboBox.Text,
            AlignWallCheckBox.Checked);

        /// <summary>
        /// Replaces the designer's English defaults with resource strings, including the window
        /// icon and title.
        /// </summary>
        protected override void Localize()
        {
            Icon = Properties.Resources.CloudWorx;
            Text = ResManager.GetString(Properties.Resources.FitWall);
            MaximumRmsErrorLabel.Text = ResManager.GetString(Properties.Resources.MaximumRMSError);
            SelectPickTypeLabel.Text = ResManager.GetString(Properties.Resources.SelectPickType);
            SelectLevelLabel.Text = ResManager.GetString(Properties.Resources.SelectLevel);
            TopConstraintLabel.Text = ResManager.GetString(Properties.Resources.TopConstraint);
            LocationLineLabel.Text = ResManager.GetString(Properties.Resources.LocationLine);
            WallFrontFaceVisibleLabel.Text = ResManager.GetString(Properties.Resources.WallFrontFaceVisible);
            AllowSlantedWallCheckBox.Text = ResManager.GetString(Properties.Resources.AllowSlantedWall);
            ButtonOk.Text = ResManager.GetString(Properties.Resources.BtnOK);
            ButtonCancel.Text = ResManager.GetString(Properties.Resources.BtnCancel);
            BaseOffsetLabel.Text = ResManager.GetString(Properties.Resources.BaseOffset);
            WallHeightLabel.Text = ResManager.GetString(Properties.Resources.WallHeight);
            AlignWallCheckBox.Text = ResManager.GetString(Properties.Resources.AlignWallCheckboxText);
        }

        /// <summary>
        /// Each label and its control get the same help text, so hovering over either one shows the
        /// hint.
        /// </summary>
        protected override void SetLocalizedToolTips()
        {
            HintToolTip.SetToolTip(LocationLineLabel, ResManager.GetString(Properties.Resources.HelpLocationLine));
            HintToolTip.SetToolTip(LocationLineComboBox, ResManager.GetString(Properties.Resources.HelpLocationLine));
            HintToolTip.SetToolTip(AllowSlantedWallCheckBox, ResManager.GetString(Properties.Resources.HelpSlantedWall));
            HintToolTip.SetToolTip(MaximumRmsErrorLabel, ResManager.GetString(Properties.Resources.HelpRMSError));
            HintToolTip.SetToolTip(MaximumRMSErrorTextBox, ResManager.GetString(Properties.Resources.HelpRMSError));
            HintToolTip.SetToolTip(AlignWallCheckBox, ResManager.GetString(Properties.Resources.HelpAlignWall));
        }

        /// <summary>
        /// Formats the RMS limit in the document's units and binds both combo boxes to the static
        /// tuple lists: Item1 is the value and Item2 is the shown text.
        /// </summary>
        protected override void InitControls()
        {
            MaximumRMSErrorTextBox.Text = RevitVerUtil.FormatLength(_units, MaximumRMSError, null);
            LocationLineComboBox.DataSource = LocationLineModes;
            LocationLineComboBox.ValueMember = "Item1";
            LocationLineComboBox.DisplayMember = "Item2";
            // Starts on the exterior finish face.
            LocationLineComboBox.SelectedValue = WallLocationLine.FinishFaceExterior;

            WallDirectionComboBox.DataSource = WallDirections;
            WallDirectionComboBox.ValueMember = "Item1";
            WallDirectionComboBox.DisplayMember = "Item2";
            // Index 0 is Exterior, because Exterior is listed first in WallDirections.
            WallDirectionComboBox.SelectedIndex = 0;

            // The pick type is kept as localized text, and FitWallOutput passes that text on, so
            // any consumer must compare it against the same resource strings.
            PickTypeComboBox.Items.AddRange(new object[] {
                ResManager.GetString(Properties.Resources.PickTypePickPoint),
                ResManager.GetString(Properties.Resources.PickTypeBox),
                ResManager.GetString(Properties.Resources.PickTypePolygon),
                ResManager.GetString(Properties.Resources.PickTypeCircle),
                ResManager.GetString(Properties.Resources.SelectTwoPoints)
            });

            // In DropDownList style, setting Text selects the matching item, which raises
            // SelectedIndexChanged and applies the enable state below.
            PickTypeComboBox.Text = ResManager.GetString(Properties.Resources.PickTypePickPoint);
        }

        /// <summary>
        /// The user input controls handed to the base class; the labels and the OK and Cancel
        /// buttons are not included.
        /// </summary>
        protected override IEnumerable<System.Windows.Forms.Control> GetControls()
        {
            return new List<System.Windows.Forms.Control>()
            {
                MaximumRMSErrorTextBox,
                PickTypeComboBox,
                LevelComboBox,
                TopConstraintComboBox,
                WallHeightTextBox,
                WallOffsetTextBox,
                LocationLineComboBox,
                WallDirectionComboBox,
                AllowSlantedWallCheckBox,
                AlignWallCheckBox,
            };
        }

        /// <summary>
        /// The flag is true for every pick type except the two-point one. Choosing two points
        /// therefore disables the location line and visible face inputs, and any other choice
        /// enables them again.
        /// </summary>
        private void PickTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var pickTwoPoints = PickTypeComboBox.Text != ResManager.GetString(Properties.Resources.SelectTwoPoints);
            LocationLineLabel.Enabled = pickTwoPoints;
            LocationLineComboBox.Enabled = pickTwoPoints;
            WallFrontFaceVisibleLabel.Enabled = pickTwoPoints;
            WallDirectionComboBox.Enabled = pickTwoPoints;
        }

        /// <summary>
        /// Releases the component container, which owns the error provider, before the base form
        /// disposes the controls.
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
        /// Designer layout. Cancel has CausesValidation off and is the form's CancelButton, so
        /// Escape or Cancel closes the dialog even while a field fails validation. OK is the
        /// AcceptButton and returns DialogResult.OK.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FitWallForm));
            MaximumRMSErrorTextBox = new System.Windows.Forms.TextBox();
            MaximumRmsErrorLabel = new System.Windows.Forms.Label();
            SelectPickTypeLabel = new System.Windows.Forms.Label();
            PickTypeComboBox = new System.Windows.Forms.ComboBox();
            errorProvider1 = new System.Windows.Forms.ErrorProvider(components);
            SelectLevelLabel = new System.Windows.Forms.Label();
            LevelComboBox = new System.Windows.Forms.ComboBox();
            TopConstraintLabel = new System.Windows.Forms.Label();
            TopConstraintComboBox = new System.Windows.Forms.ComboBox();
            LocationLineLabel = new System.Windows.Forms.Label();
            LocationLineComboBox = new System.Windows.Forms.ComboBox();
            AllowSlantedWallCheckBox = new System.Windows.Forms.CheckBox();
            ButtonOk = new System.Windows.Forms.Button();
            ButtonCancel = new System.Windows.Forms.Button();
            WallDirectionComboBox = new System.Windows.Forms.ComboBox();
            WallFrontFaceVisibleLabel = new System.Windows.Forms.Label();
            WallHeightLabel = new System.Windows.Forms.Label();
            WallHeightTextBox = new System.Windows.Forms.TextBox();
            BaseOffsetLabel = new System.Windows.Forms.Label();
            WallOffsetTextBox = new System.Windows.Forms.TextBox();
            AlignWallCheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(errorProvider1)).BeginInit();
            SuspendLayout();
            // 
            // MaximumRMSErrorTextBox
            // 
            MaximumRMSErrorTextBox.Location = new System.Drawing.Point(269, 14);
            MaximumRMSErrorTextBox.Margin = new System.Windows.Forms.Padding(4);
            MaximumRMSErrorTextBox.Name = "MaximumRMSErrorTextBox";
            MaximumRMSErrorTextBox.Size = new System.Drawing.Size(264, 22);
            MaximumRMSErrorTextBox.TabIndex = 1;
            // 
            // MaximumRmsErrorLabel
            // 
            MaximumRmsErrorLabel.AutoSize = true;
            MaximumRmsErrorLabel.Location = new System.Drawing.Point(16, 18);
            MaximumRmsErrorLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            MaximumRmsErrorLabel.Name = "MaximumRmsErrorLabel";
            MaximumRmsErrorLabel.Size = new System.Drawing.Size(136, 17);
            MaximumRmsErrorLabel.TabIndex = 0;
            MaximumRmsErrorLabel.Text = "Maximum RMS Error";
            // 
            // SelectPickTypeLabel
            // 
            SelectPickTypeLabel.AutoSize = true;
            SelectPickTypeLabel.Location = new System.Drawing.Point(16, 50);
            SelectPickTypeLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            SelectPickTypeLabel.Name = "SelectPickTypeLabel";
            SelectPickTypeLabel.Size = new System.Drawing.Size(109, 17);
            SelectPickTypeLabel.TabIndex = 2;
            SelectPickTypeLabel.Text = "Select PickType";
            // 
            // PickTypeComboBox
            // 
            PickTypeComboBox.AllowDrop = true;
            PickTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            PickTypeComboBox.FormattingEnabled = true;
            PickTypeComboBox.Location = new System.Drawing.Point(270, 46);
            PickTypeComboBox.Margin = new System.Windows.Forms.Padding(4);
            PickTypeComboBox.Name = "PickTypeComboBox";
            PickTypeComboBox.Size = new System.Drawing.Size(264, 24);
            PickTypeComboBox.TabIndex = 3;
            PickTypeComboBox.SelectedIndexChanged += new System.EventHandler(PickTypeComboBox_SelectedIndexChanged);
            // 
            // errorProvider1
            // 
            errorProvider1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            errorProvider1.ContainerControl = this;
            // 
            // SelectLevelLabel
            // 
            SelectLevelLabel.AutoSize = true;
            SelectLevelLabel.Location = new System.Drawing.Point(16, 84);
            SelectLevelLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            SelectLevelLabel.Name = "SelectLevelLabel";
            SelectLevelLabel.Size = new System.Drawing.Size(85, 17);
            SelectLevelLabel.TabIndex = 4;
            SelectLevelLabel.Text = "Select Level";
            // 
            // LevelComboBox
            // 
            LevelComboBox.AllowDrop = true;
            LevelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            LevelComboBox.FormattingEnabled = true;
            LevelComboBox.Location = new System.Drawing.Point(270, 80);
            LevelComboBox.Margin = new System.Windows.Forms.Padding(4);
            LevelComboBox.Name = "LevelComboBox";
            LevelComboBox.Size = new System.Drawing.Size(264, 24);
            LevelComboBox.TabIndex = 5;
            // 
            // TopConstraintLabel
            // 
            TopConstraintLabel.AutoSize = true;
            TopConstraintLabel.Location = new System.Drawing.Point(16, 117);
            TopConstraintLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            TopConstraintLabel.Name = "TopConstraintLabel";
            TopConstraintLabel.Size = new System.Drawing.Size(99, 17);
            TopConstraintLabel.TabIndex = 6;
            TopConstraintLabel.Text = "Top constraint";
            // 
            // TopConstraintComboBox
            // 
            TopConstraintComboBox.AllowDrop = true;
            TopConstraintComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            TopConstraintComboBox.FormattingEnabled = true;
            TopConstraintComboBox.Location = new System.Drawing.Point(270, 114);
            TopConstraintComboBox.Margin = new System.Windows.Forms.Padding(4);
            TopConstraintComboBox.Name = "TopConstraintComboBox";
            TopConstraintComboBox.Size = new System.Drawing.Size(264, 24);
            TopConstraintComboBox.TabIndex = 7;
            // 
            // LocationLineLabel
            // 
            LocationLineLabel.AutoSize = true;
            LocationLineLabel.Location = new System.Drawing.Point(16, 210);
            LocationLineLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            LocationLineLabel.Name = "LocationLineLabel";
            LocationLineLabel.Size = new System.Drawing.Size(88, 17);
            LocationLineLabel.TabIndex = 14;
            LocationLineLabel.Text = "Location line";
            // 
            // LocationLineComboBox
            // 
            LocationLineComboBox.AllowDrop = true;
            LocationLineComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            LocationLineComboBox.FormattingEnabled = true;
            LocationLineComboBox.Location = new System.Drawing.Point(270, 206);
            LocationLineComboBox.Margin = new System.Windows.Forms.Padding(4);
            LocationLineComboBox.Name = "LocationLineComboBox";
            LocationLineComboBox.Size = new System.Drawing.Size(264, 24);
            LocationLineComboBox.TabIndex = 15;
            // 
            // AllowSlantedWallCheckBox
            // 
            AllowSlantedWallCheckBox.AutoSize = true;
            AllowSlantedWallCheckBox.Location = new System.Drawing.Point(20, 275);
            AllowSlantedWallCheckBox.Margin = new System.Windows.Forms.Padding(4);
            AllowSlantedWallCheckBox.Name = "AllowSlantedWallCheckBox";
            AllowSlantedWallCheckBox.Size = new System.Drawing.Size(139, 21);
            AllowSlantedWallCheckBox.TabIndex = 18;
            AllowSlantedWallCheckBox.Text = "Allow slanted wall";
            AllowSlantedWallCheckBox.UseVisualStyleBackColor = true;
            // 
            // ButtonOk
            // 
            ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            ButtonOk.Location = new System.Drawing.Point(315, 310);
            ButtonOk.Margin = new System.Windows.Forms.Padding(4);
            ButtonOk.Name = "ButtonOk";
            ButtonOk.Size = new System.Drawing.Size(100, 28);
            ButtonOk.TabIndex = 20;
            ButtonOk.Text = "OK";
            ButtonOk.UseVisualStyleBackColor = true;
            // 
            // ButtonCancel
            // 
            ButtonCancel.CausesValidation = false;
            ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            ButtonCancel.Location = new System.Drawing.Point(422, 310);
            ButtonCancel.Margin = new System.Windows.Forms.Padding(4);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Size = new System.Drawing.Size(112, 28);
            ButtonCancel.TabIndex = 21;
            ButtonCancel.Text = "Cancel";
            ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // WallDirectionComboBox
            // 
            WallDirectionComboBox.AllowDrop = true;
            WallDirectionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            WallDirectionComboBox.FormattingEnabled = true;
            WallDirectionComboBox.Location = new System.Drawing.Point(270, 240);
            WallDirectionComboBox.Margin = new System.Windows.Forms.Padding(4);
            WallDirectionComboBox.Name = "WallDirectionComboBox";
            WallDirectionComboBox.Size = new System.Drawing.Size(264, 24);
            WallDirectionComboBox.TabIndex = 17;
            // 
            // WallFrontFaceVisibleLabel
            // 
            WallFrontFaceVisibleLabel.AutoSize = true;
            WallFrontFaceVisibleLabel.Location = new System.Drawing.Point(16, 242);
            WallFrontFaceVisibleLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            WallFrontFaceVisibleLabel.Name = "WallFrontFaceVisibleLabel";
            WallFrontFaceVisibleLabel.Size = new System.Drawing.Size(142, 17);
            WallFrontFaceVisibleLabel.TabIndex = 16;
            WallFrontFaceVisibleLabel.Text = "Wall front face visible";
            // 
            // WallHeightLabel
            // 
            WallHeightLabel.AutoSize = true;
            WallHeightLabel.Location = new System.Drawing.Point(16, 150);
            WallHeightLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            WallHeightLabel.Name = "WallHeightLabel";
            WallHeightLabel.Size = new System.Drawing.Size(80, 17);
            WallHeightLabel.TabIndex = 8;
            WallHeightLabel.Text = "Wall Height";
            // 
            // WallHeightTextBox
            // 
            WallHeightTextBox.Location = new System.Drawing.Point(270, 146);
            WallHeightTextBox.Margin = new System.Windows.Forms.Padding(4);
            WallHeightTextBox.Name = "WallHeightTextBox";
            WallHeightTextBox.Size = new System.Drawing.Size(264, 22);
            WallHeightTextBox.TabIndex = 9;
            // 
            // BaseOffsetLabel
            // 
            BaseOffsetLabel.AutoSize = true;
            BaseOffsetLabel.Location = new System.Drawing.Point(16, 180);
            BaseOffsetLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            BaseOffsetLabel.Name = "BaseOffsetLabel";
            BaseOffsetLabel.Size = new System.Drawing.Size(82, 17);
            BaseOffsetLabel.TabIndex = 10;
            BaseOffsetLabel.Text = "Base Offset";
            // 
            // WallOffsetTextBox
            // 
            WallOffsetTextBox.Location = new System.Drawing.Point(270, 176);
            WallOffsetTextBox.Margin = new System.Windows.Forms.Padding(4);
            WallOffsetTextBox.Name = "WallOffsetTextBox";
            WallOffsetTextBox.Size = new System.Drawing.Size(264, 22);
            WallOffsetTextBox.TabIndex = 11;
            // 
            // AlignWallCheckBox
            // 
            AlignWallCheckBox.AutoSize = true;
            AlignWallCheckBox.Location = new System.Drawing.Point(270, 275);
            AlignWallCheckBox.Margin = new System.Windows.Forms.Padding(4);
            AlignWallCheckBox.Name = "AlignWallCheckBox";
            AlignWallCheckBox.Size = new System.Drawing.Size(92, 21);
            AlignWallCheckBox.TabIndex = 19;
            AlignWallCheckBox.Text = "Align Wall";
            AlignWallCheckBox.UseVisualStyleBackColor = true;
            // 
            // FitWallForm
            // 
            AcceptButton = ButtonOk;
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = ButtonCancel;
            ClientSize = new System.Drawing.Size(576, 351);
            Controls.Add(AlignWallCheckBox);
            Controls.Add(BaseOffsetLabel);
            Controls.Add(WallOffsetTextBox);
            Controls.Add(WallHeightLabel);
            Controls.Add(WallHeightTextBox);
            Controls.Add(WallDirectionComboBox);
            Controls.Add(WallFrontFaceVisibleLabel);
            Controls.Add(AllowSlantedWallCheckBox);
            Controls.Add(LocationLineComboBox);
            Controls.Add(LocationLineLabel);
            Controls.Add(TopConstraintComboBox);
            Controls.Add(TopConstraintLabel);
            Controls.Add(LevelComboBox);
            Controls.Add(SelectLevelLabel);
            Controls.Add(ButtonCancel);
            Controls.Add(ButtonOk);
            Controls.Add(PickTypeComboBox);
            Controls.Add(SelectPickTypeLabel);
            Controls.Add(MaximumRmsErrorLabel);
            Controls.Add(MaximumRMSErrorTextBox);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            KeyPreview = true;
            Margin = new System.Windows.Forms.Padding(4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FitWallForm";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Fit Wall";
            ((System.ComponentModel.ISupportInitialize)(errorProvider1)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Built once when the class is first used, so its display strings are looked up from the
        /// resources at that point.
        /// </summary>
        private static readonly List<Tuple<WallLocationLine, string>> LocationLineModes = new List<Tuple<WallLocationLine, string>>()
        {
            Tuple.Create(WallLocationLine.WallCenterline, ResManager.GetString(Properties.Resources.WallCenterline)),
            Tuple.Create(WallLocationLine.CoreCenterline, ResManager.GetString(Properties.Resources.CoreCenterline)),
            Tuple.Create(WallLocationLine.FinishFaceExterior, ResManager.GetString(Properties.Resources.FinishFaceExterior)),
            Tuple.Create(WallLocationLine.FinishFaceInterior, ResManager.GetString(Properties.Resources.FinishFaceInterior)),
            Tuple.Create(WallLocationLine.CoreExterior, ResManager.GetString(Properties.Resources.CoreFaceExterior)),
            Tuple.Create(WallLocationLine.CoreInterior, ResManager.GetString(Properties.Resources.CoreFaceInterior)),
        };

        /// <summary>
        /// Which face of the wall faces the view, as chosen in the visible face combo box.
        /// </summary>
        public enum WallDirectionRelativeToView
        {
            Interior,
            Exterior,
        }

        /// <summary>
        /// The order matters: InitControls selects index 0, so Exterior is the default.
        /// </summary>
        private static readonly List<Tuple<WallDirectionRelativeToView, string>> WallDirections = new List<Tuple<WallDirectionRelativeToView, string>>()
        {
            Tuple.Create(WallDirectionRelativeToView.Exterior, ResManager.GetString(Properties.Resources.Exterior)),
            Tuple.Create(WallDirectionRelativeToView.Interior, ResManager.GetString(Properties.Resources.Interior)),
        };

        /// <summary>
        /// What the caller supplies: the document, passed to the base form for its units, and the
        /// levels offered for the base and top constraint.
        /// </summary>
        public class FitWallFormInput
        {
            public FitWallFormInput(Document document, List<Level> levels)
            {
                Document = document;
                Levels = levels;
            }

            public Document Document { get; }
            public List<Level> Levels { get; }
        }

        /// <summary>
        /// Read-only result of the dialog. PickType holds the selected localized text, not an
        /// index.
        /// </summary>
        public class FitWallFormOutput
        {
            public FitWallFormOutput(
                WallSettings wallSettings,
                WallLocationLine wallLocationLine, 
                WallDirectionRelativeToView wallDirectionRelativeToView, 
                bool allowSlantedWall,
                string pickType,
                bool alignWall)
            {
                WallSettings = wallSettings;
                WallLocationLine = wallLocationLine;
                WallDirection = wallDirectionRelativeToView;
                AllowSlantedWall = allowSlantedWall;
                PickType = pickType;
                AlignWall = alignWall;
            }

            public WallSettings WallSettings { get; }
            public WallLocationLine WallLocationLine { get; }
            public WallDirectionRelativeToView WallDirection { get; }
            public bool AllowSlantedWall { get; }
            public string PickType { get; }
            public bool AlignWall { get; }
        }

        /// <summary>
        /// Owns the level, constraint, height and offset inputs from the constructor onward, and is
        /// passed on unchanged in FitWallOutput.
        /// </summary>
        private readonly WallSettings _wallSettings;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox MaximumRMSErrorTextBox;
        private System.Windows.Forms.Label MaximumRmsErrorLabel;
        private System.Windows.Forms.Label SelectPickTypeLabel;
        private System.Windows.Forms.ComboBox PickTypeComboBox;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.ComboBox LevelComboBox;
        private System.Windows.Forms.Label SelectLevelLabel;
        private System.Windows.Forms.ComboBox TopConstraintComboBox;
        private System.Windows.Forms.Label TopConstraintLabel;
        private System.Windows.Forms.ComboBox LocationLineComboBox;
        private System.Windows.Forms.Label LocationLineLabel;
        private System.Windows.Forms.CheckBox AllowSlantedWallCheckBox;
        private System.Windows.Forms.Button ButtonOk;
        private System.Windows.Forms.Button ButtonCancel;
        private System.Windows.Forms.ComboBox WallDirectionComboBox;
        private System.Windows.Forms.Label WallFrontFaceVisibleLabel;
        private System.Windows.Forms.Label BaseOffsetLabel;
        private System.Windows.Forms.TextBox WallOffsetTextBox;
        private System.Windows.Forms.Label WallHeightLabel;
        private System.Windows.Forms.TextBox WallHeightTextBox;
        private System.Windows.Forms.CheckBox AlignWallCheckBox;
    }
}
