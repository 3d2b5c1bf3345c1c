/*
 * A Windows Forms dialog that collects settings for fitting a column: a column family, a base
 * level and a top level, a maximum RMS error, and base and top offsets. The constructor stores the
 * level and family lists, builds the controls, then passes the error provider and RMS text box to
 * the base form's InitForm. The overridden hooks fill the combo boxes, attach length validators
 * and set localized text. Callers read the chosen values through the public properties. Checking
 * the auto-set box disables the offsets group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.UIDialog.BaseForms;

namespace CloudWorx.UIDialog
{
    public class FitColumnForm : BaseFittingForm
    {
        /// <summary>
        /// Bound directly to the base level combo box; the top level combo box gets its own copy.
        /// </summary>
        private readonly List<Level> _levels;
        private readonly List<Family> _columnFamilies;
        private System.ComponentModel.IContainer components;
        private Button ButtonOk;
        private Button ButtonCancel;
        private ErrorProvider errorProvider1;
        private ComboBox LevelComboBox;
        private Label SelectLevelLabel;
        private Label SelectFamilyLabel;
        private ComboBox FamilyTypeComboBox;
        private TextBox MaxRmsErrorTextBox;
        private Label MaxRmsErrorLabel;
        private PictureBox SelectedTypePictureBox;
        private ComboBox TopLevelComboBox;
        private Label TopLevelLabel;
        private GroupBox SettingsGroupBox;
        private GroupBox OffsetsGroupBox;
        private CheckBox AutosetOffsetCheckBox;
        private TextBox TopOffsetTextBox;
        private Label TopOffsetLabel;
        private TextBox BaseOffsetTextBox;
        private Label BaseOffsetLabel;

        public FitColumnForm(Document document, List<Level> levels, List<Family> columnFamilies) : base(document)
        {
            _levels = levels;
            _columnFamilies = columnFamilies;
            // Must run before InitForm, because errorProvider1 and MaxRmsErrorTextBox are still
            // null until the designer code creates them.
            InitializeComponent();
            InitForm(errorProvider1, MaxRmsErrorTextBox);
        }

        public Level SelectedLevel
        {
            // The cast yields null when nothing is selected, for example when the level list is
            // empty.
            get { return (Level)LevelComboBox.SelectedItem; }
        }

        public Level SelectedTopLevel
        {
            get { return (Level)TopLevelComboBox.SelectedItem; }
        }

        public Family SelectedFamily
        {
            get { return (Family)FamilyTypeComboBox.SelectedItem; }
        }

        public bool AutoSetOffsets
        {
            get { return AutosetOffsetCheckBox.Checked; }
        }

        /// <summary>
        /// Only the validator setters write BaseOffset and TopOffset, so each stays 0 until its
        /// text box parses successfully.
        /// </summary>
        public double BaseOffset { get; private set; }
        public double TopOffset { get; private set; }

        protected override void Localize()
        {
            Icon = Resources.CloudWorx;
            Text = ResManager.GetString(Resources.FitColumn);
            SettingsGroupBox.Text = ResManager.GetString(Resources.Settings);
            MaxRmsErrorLabel.Text = ResManager.GetString(Resources.MaximumRMSError);
            SelectFamilyLabel.Text = ResManager.GetString(Resources.SelectFamily);
            SelectLevelLabel.Text = ResManager.GetString(Resources.FitColumnBaseLevel);
            TopLevelLabel.Text = ResManager.GetString(Resources.FitColumnTopLevel);
            AutosetOffsetCheckBox.Text = ResManager.GetString(Resources.AutoSetOffsets);
            OffsetsGroupBox.Text = ResManager.GetString(Resources.OffsetsParameters);
            BaseOffsetLabel.Text = ResManager.GetString(Resources.FitColumnBaseOffset);
            TopOffsetLabel.Text = ResManager.GetString(Resources.FitColumnTopOffset);
            ButtonOk.Text = ResManager.GetString(Resources.BtnOK);
            ButtonCancel.Text = ResManager.GetString(Resources.BtnCancel);
        }

        protected override void SetLocalizedToolTips()
        {
            HintToolTip.SetToolTip(AutosetOffsetCheckBox,ResManager.GetString(Resources.HelpColumnOffset));
            HintToolTip.SetToolTip(MaxRmsErrorLabel, ResManager.GetString(Resources.HelpRMSError));
            HintToolTip.SetToolTip(MaxRmsErrorTextBox, ResManager.GetString(Resources.HelpRMSError));
        }

        protected override void InitValidators()
        {
            base.InitValidators();
            // Each helper gets its text box, the shared error provider, the parser and a setter
            // that stores the parsed length in BaseOffset or TopOffset.
            new ValidationHelper<double>(BaseOffsetTextBox, errorProvider1,
                TrySetValue, offset => BaseOffset = offset, "Invalid input");
            new ValidationHelper<double>(TopOffsetTextBox, errorProvider1,
                TrySetValue, offset => TopOffset = offset, "Invalid input");

            // Captures _units so that offsets are read in the document's length units.
            bool TrySetValue(string text, out double value)
            {   
                return WinFormUtil.TrySetLength(text, _units, out value);
            }
        }

        protected override void InitControls()
        {
            // Both boxes start at zero, which matches the default value of the offset properties.
            BaseOffsetTextBox.Text = RevitVerUtil.FormatLength(_units, 0);
            TopOffsetTextBox.Text = RevitVerUtil.FormatLength(_units, 0);
            LevelComboBox.DataSource = _levels;
            LevelComboBox.DisplayMember = "Name";
            // A separate list stops the two combo boxes from sharing one binding position; with a
            // shared list, changing one selection would move the other.
            TopLevelComboBox.DataSource = new List<Level>(_levels);
            TopLevelComboBox.DisplayMember = "Name";
            // With two or more levels, the top level defaults to the second one while the base
            // level stays on the first. With a single level, both combo boxes show that one level.
            if (_levels.Count > 1)
            {
                TopLevelComboBox.SelectedItem = _levels[1];
            }
            // Binding a non-empty list selects its first item, which raises SelectedIndexChanged
            // and loads a preview straight away.
            FamilyTypeComboBox.DataSource = _columnFamilies;
            FamilyTypeComboBox.DisplayMember = "Name";
            MaxRmsErrorTextBox.Text = RevitVerUtil.FormatLength(_units, MaximumRMSError);
        }

        protected override IEnumerable<Control> GetControls()
        {
            return new List<Control> { MaxRmsErrorTextBox, FamilyTypeComboBox, LevelComboBox, TopLevelComboBox, AutosetOffsetCheckBox, BaseOffsetTextBox, TopOffsetTextBox };
        }

        private void FamilyTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var family = SelectedFamily;
            // The preview always uses the first type id that the family returns.
            var typeId = family.GetFamilySymbolIds().First();
            var familySymbol = (FamilySymbol)_document.GetElement(typeId);

            // The image is requested at the picture box's size, which the designer sets to 120 by
            // 120.
            var typeImage = ((ElementType)familySymbol).GetPreviewImage(SelectedTypePictureBox.Size);
            SelectedTypePictureBox.Image = typeImage;
        }
        
        private void AutosetOffsetCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Disabling the group keeps its boxes from being edited, but BaseOffset and TopOffset
            // keep their last validated values.
            OffsetsGroupBox.Enabled = !AutosetOffsetCheckBox.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            // components owns errorProvider1, so disposing it also releases the error provider.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region GENERATED SECTION
        /// <summary>
        /// ButtonCancel has CausesValidation set to false, so the dialog can be cancelled even
        /// while a text box holds invalid input.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FitColumnForm));
            ButtonOk = new Button();
            ButtonCancel = new Button();
            errorProvider1 = new ErrorProvider(components);
            SelectLevelLabel = new Label();
            LevelComboBox = new ComboBox();
            FamilyTypeComboBox = new ComboBox();
            SelectFamilyLabel = new Label();
            MaxRmsErrorTextBox = new TextBox();
            MaxRmsErrorLabel = new Label();
            SelectedTypePictureBox = new PictureBox();
            TopLevelComboBox = new ComboBox();
            TopLevelLabel = new Label();
            SettingsGroupBox = new GroupBox();
            OffsetsGroupBox = new GroupBox();
            AutosetOffsetCheckBox = new CheckBox();
            BaseOffsetTextBox = new TextBox();
            BaseOffsetLabel = new Label();
            TopOffsetTextBox = new TextBox();
            TopOffsetLabel = new Label();
            ((System.ComponentModel.ISupportInitialize)(errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(SelectedTypePictureBox)).BeginInit();
            SettingsGroupBox.SuspendLayout();
            OffsetsGroupBox.SuspendLayout();
            SuspendLayout();
            // 
            // ButtonOk
            // 
            ButtonOk.DialogResult = DialogResult.OK;
            ButtonOk.Location = new System.Drawing.Point(331, 258);
            ButtonOk.Name = "ButtonOk";
            ButtonOk.Size = new System.Drawing.Size(75, 23);
            ButtonOk.TabIndex = 15;
            ButtonOk.Text = "OK";
            ButtonOk.UseVisualStyleBackColor = true;
            // 
            // ButtonCancel
            // 
            ButtonCancel.CausesValidation = false;
            ButtonCancel.DialogResult = DialogResult.Cancel;
            ButtonCancel.Location = new System.Drawing.Point(412, 258);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Size = new System.Drawing.Size(84, 23);
            ButtonCancel.TabIndex = 16;
            ButtonCancel.Text = "Cancel";
            ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // errorProvider1
            // 
            errorProvider1.ContainerControl = this;
            // 
            // SelectLevelLabel
            // 
            SelectLevelLabel.AutoSize = true;
            SelectLevelLabel.Location = new System.Drawing.Point(6, 75);
            SelectLevelLabel.Name = "SelectLevelLabel";
            SelectLevelLabel.Size = new System.Drawing.Size(66, 13);
            SelectLevelLabel.TabIndex = 5;
            SelectLevelLabel.Text = "Select Level";
            // 
            // LevelComboBox
            // 
            LevelComboBox.AllowDrop = true;
            LevelComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            LevelComboBox.FormattingEnabled = true;
            LevelComboBox.Location = new System.Drawing.Point(191, 72);
            LevelComboBox.Name = "LevelComboBox";
            LevelComboBox.Size = new System.Drawing.Size(262, 21);
            LevelComboBox.TabIndex = 6;
            // 
            // FamilyTypeComboBox
            // 
            FamilyTypeComboBox.AllowDrop = true;
            FamilyTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            FamilyTypeComboBox.FormattingEnabled = true;
            FamilyTypeComboBox.Location = new System.Drawing.Point(191, 45);
            FamilyTypeComboBox.Name = "FamilyTypeComboBox";
            FamilyTypeComboBox.Size = new System.Drawing.Size(262, 21);
            FamilyTypeComboBox.TabIndex = 4;
            FamilyTypeComboBox.SelectedIndexChanged += FamilyTypeComboBox_SelectedIndexChanged;
            // 
            // SelectFamilyLabel
            // 
            SelectFamilyLabel.AutoSize = true;
            SelectFamilyLabel.Location = new System.Drawing.Point(6, 48);
            SelectFamilyLabel.Name = "SelectFamilyLabel";
            SelectFamilyLabel.Size = new System.Drawing.Size(69, 13);
            SelectFamilyLabel.TabIndex = 3;
            SelectFamilyLabel.Text = "Select Family";
            // 
            // MaxRmsErrorTextBox
            // 
            MaxRmsErrorTextBox.Location = new System.Drawing.Point(191, 19);
            MaxRmsErrorTextBox.Name = "MaxRmsErrorTextBox";
            MaxRmsErrorTextBox.Size = new System.Drawing.Size(262, 20);
            MaxRmsErrorTextBox.TabIndex = 2;
            // 
            // MaxRmsErrorLabel
            // 
            MaxRmsErrorLabel.AutoSize = true;
            MaxRmsErrorLabel.Location = new System.Drawing.Point(6, 22);
            MaxRmsErrorLabel.Name = "MaxRmsErrorLabel";
            MaxRmsErrorLabel.Size = new System.Drawing.Size(103, 13);
            MaxRmsErrorLabel.TabIndex = 1;
            MaxRmsErrorLabel.Text = "Maximum RMS Error";
            // 
            // SelectedTypePictureBox
            // 
            SelectedTypePictureBox.Location = new System.Drawing.Point(502, 27);
            SelectedTypePictureBox.Name = "SelectedTypePictureBox";
            SelectedTypePictureBox.Size = new System.Drawing.Size(120, 120);
            SelectedTypePictureBox.TabIndex = 13;
            SelectedTypePictureBox.TabStop = false;
            // 
            // TopLevelComboBox
            // 
            TopLevelComboBox.AllowDrop = true;
            TopLevelComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            TopLevelComboBox.FormattingEnabled = true;
            TopLevelComboBox.Location = new System.Drawing.Point(191, 99);
            TopLevelComboBox.Name = "TopLevelComboBox";
            TopLevelComboBox.Size = new System.Drawing.Size(262, 21);
            TopLevelComboBox.TabIndex = 8;
            // 
            // TopLevelLabel
            // 
            TopLevelLabel.AutoSize = true;
            TopLevelLabel.Location = new System.Drawing.Point(6, 102);
            TopLevelLabel.Name = "TopLevelLabel";
            TopLevelLabel.Size = new System.Drawing.Size(55, 13);
            TopLevelLabel.TabIndex = 7;
            TopLevelLabel.Text = "Top Level";
            // 
            // SettingsGroupBox
            // 
            SettingsGroupBox.Controls.Add(MaxRmsErrorTextBox);
            SettingsGroupBox.Controls.Add(SelectLevelLabel);
            SettingsGroupBox.Controls.Add(TopLevelComboBox);
            SettingsGroupBox.Controls.Add(LevelComboBox);
            SettingsGroupBox.Controls.Add(TopLevelLabel);
            SettingsGroupBox.Controls.Add(FamilyTypeComboBox);
            SettingsGroupBox.Controls.Add(SelectFamilyLabel);
            SettingsGroupBox.Controls.Add(MaxRmsErrorLabel);
            SettingsGroupBox.Location = new System.Drawing.Point(12, 12);
            SettingsGroupBox.Name = "SettingsGroupBox";
            SettingsGroupBox.Size = new System.Drawing.Size(484, 132);
            SettingsGroupBox.TabIndex = 0;
            SettingsGroupBox.TabStop = false;
            SettingsGroupBox.Text = "Settings";
            // 
            // OffsetsGroupBox
            // 
            OffsetsGroupBox.Controls.Add(TopOffsetTextBox);
            OffsetsGroupBox.Controls.Add(TopOffsetLabel);
            OffsetsGroupBox.Controls.Add(BaseOffsetTextBox);
            OffsetsGroupBox.Controls.Add(BaseOffsetLabel);
            OffsetsGroupBox.Location = new System.Drawing.Point(12, 173);
            OffsetsGroupBox.Name = "OffsetsGroupBox";
            OffsetsGroupBox.Size = new System.Drawing.Size(484, 79);
            OffsetsGroupBox.TabIndex = 10;
            OffsetsGroupBox.TabStop = false;
            OffsetsGroupBox.Text = "Offsets parameters";
            // 
            // AutosetOffsetCheckBox
            // 
            AutosetOffsetCheckBox.AutoSize = true;
            AutosetOffsetCheckBox.Location = new System.Drawing.Point(12, 150);
            AutosetOffsetCheckBox.Name = "AutosetOffsetCheckBox";
            AutosetOffsetCheckBox.Size = new System.Drawing.Size(99, 17);
            AutosetOffsetCheckBox.TabIndex = 9;
            AutosetOffsetCheckBox.Text = "Auto-set offsets";
            AutosetOffsetCheckBox.UseVisualStyleBackColor = true;
            AutosetOffsetCheckBox.CheckedChanged += AutosetOffsetCheckBox_CheckedChanged;
            // 
            // BaseOffsetTextBox
            // 
            BaseOffsetTextBox.Location = new System.Drawing.Point(191, 19);
            BaseOffsetTextBox.Name = "BaseOffsetTextBox";
            BaseOffsetTextBox.Size = new System.Drawing.Size(262, 20);
            BaseOffsetTextBox.TabIndex = 12;
            // 
            // BaseOffsetLabel
            // 
            BaseOffsetLabel.AutoSize = true;
            BaseOffsetLabel.Location = new System.Drawing.Point(6, 22);
            BaseOffsetLabel.Name = "BaseOffsetLabel";
            BaseOffsetLabel.Size = new System.Drawing.Size(60, 13);
            BaseOffsetLabel.TabIndex = 11;
            BaseOffsetLabel.Text = "Base offset";
            // 
            // TopOffsetTextBox
            // 
            TopOffsetTextBox.Location = new System.Drawing.Point(191, 45);
            TopOffsetTextBox.Name = "TopOffsetTextBox";
            TopOffsetTextBox.Size = new System.Drawing.Size(262, 20);
            TopOffsetTextBox.TabIndex = 14;
            // 
            // TopOffsetLabel
            // 
            TopOffsetLabel.AutoSize = true;
            TopOffsetLabel.Location = new System.Drawing.Point(6, 48);
            TopOffsetLabel.Name = "TopOffsetLabel";
            TopOffsetLabel.Size = new System.Drawing.Size(55, 13);
            TopOffsetLabel.TabIndex = 13;
            TopOffsetLabel.Text = "Top offset";
            // 
            // FitColumnForm
            // 
            AcceptButton = ButtonOk;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = ButtonCancel;
            ClientSize = new System.Drawing.Size(632, 290);
            Controls.Add(AutosetOffsetCheckBox);
            Controls.Add(OffsetsGroupBox);
            Controls.Add(SettingsGroupBox);
            Controls.Add(SelectedTypePictureBox);
            Controls.Add(ButtonCancel);
            Controls.Add(ButtonOk);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FitColumnForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Fit Column";
            ((System.ComponentModel.ISupportInitialize)(errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(SelectedTypePictureBox)).EndInit();
            SettingsGroupBox.ResumeLayout(false);
            SettingsGroupBox.PerformLayout();
            OffsetsGroupBox.ResumeLayout(false);
            OffsetsGroupBox.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
