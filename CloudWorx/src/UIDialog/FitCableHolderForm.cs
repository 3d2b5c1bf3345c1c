/*
 * Dialog that collects the settings for fitting a cable holder: a maximum RMS error, a level, a
 * cable holder family and type, and an align option. The constructor builds the controls and hands
 * the error provider and the RMS text box to the base form. The overrides give the base form
 * localized text, tool tips, initial data and the list of controls. Choosing a family refilters
 * the type list, and choosing a type redraws the preview image; FitCableHolderOutput packs the
 * current selections into one result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Point = System.Drawing.Point;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.UIDialog.BaseForms;
using Autodesk.Revit.DB.Electrical;
namespace CloudWorx.UIDialog
{
    public class FitCableHolderForm : BaseFittingForm
    {
        /// <summary>
        /// Input from the caller; its MepCurveTypes feed both the family list and the type list,
        /// and its Levels feed the level list.
        /// </summary>
        private readonly FitCableHolderInput _data;

        private IContainer components;
        private GroupBox SettingsGroupBox;
        private ComboBox TypeComboBox;
        private Label SelectTypeLabel;
        private PictureBox FamilyPictureBox;
        private ComboBox SelectLevelComboBox;
        private TextBox MaximumRmsErrorTextBox;
        private Label MaximumRmsErrorLabel;
        private ComboBox FamilyComboBox;
        private Label SelectFamilyLabel;
        private Label SelectLevelLabel;
        private Button ButtonCancel;
        private Button ButtonOk;
        private ErrorProvider errorProvider1;
        private CheckBox AlignCableHolderCheckBox;
        
        public FitCableHolderForm(FitCableHolderInput data)
            : base(data.Document)
        {
            _data = data;
            InitializeComponent();
            // Must come after InitializeComponent, since the error provider and the text box are
            // created there.
            InitForm(errorProvider1, MaximumRmsErrorTextBox);
        }

        public MEPCurveType SelectedMepCurveType => (MEPCurveType)TypeComboBox.SelectedItem;

        public FitProfileType SelectedFitProfileType
        {
            get
            {
                // Conduit types map to a round profile; any other type, including a null
                // selection, maps to rectangular.
                return SelectedMepCurveType is ConduitType ? FitProfileType.Round : FitProfileType.Rectangular;
            }
        }

        /// <summary>
        /// Builds a new output object on each read from the controls' current state; Level is null
        /// if the selected item is not a Level.
        /// </summary>
        public FitCableHolderOutput FitCableHolderOutput => new FitCableHolderOutput
        {
            Level = SelectLevelComboBox.SelectedItem as Level,
            FitProfileType = SelectedFitProfileType,
            MEPCurveType = SelectedMepCurveType,
            AlignCableHolder = AlignCableHolderCheckBox.Checked
        };

        protected override void Localize()
        {
            Icon = Resources.CloudWorx;
            Text = ResManager.GetString(Resources.FitCableHolder);
            SettingsGroupBox.Text = ResManager.GetString(Resources.Settings);
            MaximumRmsErrorLabel.Text = ResManager.GetString(Resources.MaximumRMSError);
            SelectLevelLabel.Text = ResManager.GetString(Resources.SelectLevel);
            SelectFamilyLabel.Text = ResManager.GetString(Resources.SelectFamily);
            SelectTypeLabel.Text = ResManager.GetString(Resources.SelectCableHolderType);
            ButtonOk.Text = ResManager.GetString(Resources.BtnOK);
            ButtonCancel.Text = ResManager.GetString(Resources.BtnCancel);
            AlignCableHolderCheckBox.Text = ResManager.GetString(Resources.UI_FitCableHolderAutoAlign);
        }

        protected override void SetLocalizedToolTips()
        {
            HintToolTip.SetToolTip(MaximumRmsErrorTextBox, ResManager.GetString(Resources.HelpRMSError));
            HintToolTip.SetToolTip(MaximumRmsErrorLabel, ResManager.GetString(Resources.HelpRMSError));
            HintToolTip.SetToolTip(AlignCableHolderCheckBox, ResManager.GetString(Resources.HelpAlignCable));
        }

        protected override void InitControls()
        {
            var familyNames = new HashSet<string>();
            // The set drops duplicate family names, so five types drawn from two families give two
            // entries.
            _data.MepCurveTypes.ForEach(v => { familyNames.Add(v.FamilyName); });
            FamilyComboBox.DataSource = familyNames.ToList();

            SelectLevelComboBox.DataSource = _data.Levels;
            SelectLevelComboBox.DisplayMember = "Name";
            // Shows the base form's MaximumRMSError, formatted as a length in the base form's
            // units.
            MaximumRmsErrorTextBox.Text = RevitVerUtil.FormatLength(_units, MaximumRMSError, null);
        }

        protected override IEnumerable<Control> GetControls()
        {
            return new List<Control>
            {
                MaximumRmsErrorTextBox,
                SelectLevelComboBox,
                FamilyComboBox,
                TypeComboBox,
                AlignCableHolderCheckBox
            };
        }

        protected override void LoadParameters()
        {
            base.LoadParameters();
            // Called directly, in this order, so the type list is filtered by the current family
            // before the preview reads the selected type.
            ProfileTypeComboBox_SelectedIndexChanged(this, EventArgs.Empty);
            FamilyComboBox_SelectedIndexChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Wired to FamilyComboBox despite its name: keeps only the MepCurveTypes of the selected
        /// family and rebinds TypeComboBox to them.
        /// </summary>
        private void ProfileTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedFamilyName = FamilyComboBox.SelectedItem.ToString();
            var mepCurveTypes = _data.MepCurveTypes.Where(v => v.FamilyName==selectedFamilyName).ToList();
            TypeComboBox.DataSource = mepCurveTypes;
            TypeComboBox.DisplayMember = "Name";
        }

        private void FamilyComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Wired to TypeComboBox despite its name: draws the selected type's preview at the
            // picture box's size.
            FamilyPictureBox.Image = SelectedMepCurveType.GetPreviewImage(FamilyPictureBox.Size);
        }

        /// <summary>
        /// Clean up any resources being used.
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
        /// Designer layout; the two combo box handlers are cross wired, and Cancel skips
        /// validation.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FitCableHolderForm));
            SettingsGroupBox = new GroupBox();
            TypeComboBox = new ComboBox();
            SelectTypeLabel = new Label();
            FamilyPictureBox = new PictureBox();
            SelectLevelComboBox = new ComboBox();
            MaximumRmsErrorTextBox = new TextBox();
            MaximumRmsErrorLabel = new Label();
            FamilyComboBox = new ComboBox();
            SelectFamilyLabel = new Label();
            SelectLevelLabel = new Label();
            ButtonCancel = new Button();
            ButtonOk = new Button();
            errorProvider1 = new ErrorProvider(components);
            AlignCableHolderCheckBox = new CheckBox();
            SettingsGroupBox.SuspendLayout();
            ((ISupportInitialize)FamilyPictureBox).BeginInit();
            ((ISupportInitialize)errorProvider1).BeginInit();
            SuspendLayout();
            // 
            // SettingsGroupBox
            // 
            SettingsGroupBox.Controls.Add(AlignCableHolderCheckBox);
            SettingsGroupBox.Controls.Add(TypeComboBox);
            SettingsGroupBox.Controls.Add(SelectTypeLabel);
            SettingsGroupBox.Controls.Add(FamilyPictureBox);
            SettingsGroupBox.Controls.Add(SelectLevelComboBox);
            SettingsGroupBox.Controls.Add(MaximumRmsErrorTextBox);
            SettingsGroupBox.Controls.Add(MaximumRmsErrorLabel);
            SettingsGroupBox.Controls.Add(FamilyComboBox);
            SettingsGroupBox.Controls.Add(SelectFamilyLabel);
            SettingsGroupBox.Controls.Add(SelectLevelLabel);
            SettingsGroupBox.Location = new Point(16, 15);
            SettingsGroupBox.Margin = new Padding(4, 4, 4, 4);
            SettingsGroupBox.Name = "SettingsGroupBox";
            SettingsGroupBox.Padding = new Padding(4, 4, 4, 4);
            SettingsGroupBox.Size = new Size(796, 209);
            SettingsGroupBox.TabIndex = 1;
            SettingsGroupBox.TabStop = false;
            SettingsGroupBox.Text = "Settings";
            // 
            // TypeComboBox
            // 
            TypeComboBox.BackColor = SystemColors.Window;
            TypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            TypeComboBox.FormattingEnabled = true;
            TypeComboBox.Location = new Point(224, 144);
            TypeComboBox.Margin = new Padding(4, 4, 4, 4);
            TypeComboBox.Name = "TypeComboBox";
            TypeComboBox.Size = new Size(360, 24);
            TypeComboBox.TabIndex = 5;
            TypeComboBox.SelectedIndexChanged += FamilyComboBox_SelectedIndexChanged;
            // 
            // SelectTypeLabel
            // 
            SelectTypeLabel.AutoSize = true;
            SelectTypeLabel.Location = new Point(8, 148);
            SelectTypeLabel.Margin = new Padding(4, 0, 4, 0);
            SelectTypeLabel.Name = "SelectTypeLabel";
            SelectTypeLabel.Size = new Size(78, 17);
            SelectTypeLabel.TabIndex = 16;
            SelectTypeLabel.Text = "Select type";
            // 
            // FamilyPictureBox
            // 
            FamilyPictureBox.Location = new Point(623, 34);
            FamilyPictureBox.Margin = new Padding(4, 4, 4, 4);
            FamilyPictureBox.Name = "FamilyPictureBox";
            FamilyPictureBox.Size = new Size(165, 146);
            FamilyPictureBox.TabIndex = 3;
            FamilyPictureBox.TabStop = false;
            // 
            // SelectLevelComboBox
            // 
            SelectLevelComboBox.BackColor = SystemColors.Window;
            SelectLevelComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            SelectLevelComboBox.FormattingEnabled = true;
            SelectLevelComboBox.Location = new Point(224, 78);
            SelectLevelComboBox.Margin = new Padding(4, 4, 4, 4);
            SelectLevelComboBox.Name = "SelectLevelComboBox";
            SelectLevelComboBox.Size = new Size(360, 24);
            SelectLevelComboBox.TabIndex = 3;
            // 
            // MaximumRmsErrorTextBox
            // 
            MaximumRmsErrorTextBox.Location = new Point(224, 46);
            MaximumRmsErrorTextBox.Margin = new Padding(4, 4, 4, 4);
            MaximumRmsErrorTextBox.Name = "MaximumRmsErrorTextBox";
            MaximumRmsErrorTextBox.Size = new Size(360, 22);
            MaximumRmsErrorTextBox.TabIndex = 2;
            // 
            // MaximumRmsErrorLabel
            // 
            MaximumRmsErrorLabel.AutoSize = true;
            MaximumRmsErrorLabel.Location = new Point(8, 49);
            MaximumRmsErrorLabel.Margin = new Padding(4, 0, 4, 0);
            MaximumRmsErrorLabel.Name = "MaximumRmsErrorLabel";
            MaximumRmsErrorLabel.Size = new Size(135, 17);
            MaximumRmsErrorLabel.TabIndex = 4;
            MaximumRmsErrorLabel.Text = "Maximum RMS error";
            // 
            // FamilyComboBox
            // 
            FamilyComboBox.BackColor = SystemColors.Window;
            FamilyComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            FamilyComboBox.FormattingEnabled = true;
            FamilyComboBox.Location = new Point(224, 111);
            FamilyComboBox.Margin = new Padding(4, 4, 4, 4);
            FamilyComboBox.Name = "FamilyComboBox";
            FamilyComboBox.Size = new Size(360, 24);
            FamilyComboBox.TabIndex = 4;
            FamilyComboBox.SelectedIndexChanged += ProfileTypeComboBox_SelectedIndexChanged;
            // 
            // SelectFamilyLabel
            // 
            SelectFamilyLabel.AutoSize = true;
            SelectFamilyLabel.Location = new Point(8, 114);
            SelectFamilyLabel.Margin = new Padding(4, 0, 4, 0);
            SelectFamilyLabel.Name = "SelectFamilyLabel";
            SelectFamilyLabel.Size = new Size(87, 17);
            SelectFamilyLabel.TabIndex = 2;
            SelectFamilyLabel.Text = "Select family";
            // 
            // SelectLevelLabel
            // 
            SelectLevelLabel.AutoSize = true;
            SelectLevelLabel.Location = new Point(8, 81);
            SelectLevelLabel.Margin = new Padding(4, 0, 4, 0);
            SelectLevelLabel.Name = "SelectLevelLabel";
            SelectLevelLabel.Size = new Size(80, 17);
            SelectLevelLabel.TabIndex = 0;
            SelectLevelLabel.Text = "Select level";
            // 
            // ButtonCancel
            // 
            ButtonCancel.CausesValidation = false;
            ButtonCancel.DialogResult = DialogResult.Cancel;
            ButtonCancel.Location = new Point(712, 232);
            ButtonCancel.Margin = new Padding(4, 4, 4, 4);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Size = new Size(100, 28);
            ButtonCancel.TabIndex = 7;
            ButtonCancel.Text = "Cancel";
            ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // ButtonOk
            // 
            ButtonOk.DialogResult = DialogResult.OK;
            ButtonOk.Location = new Point(604, 232);
            ButtonOk.Margin = new Padding(4, 4, 4, 4);
            ButtonOk.Name = "ButtonOk";
            ButtonOk.Size = new Size(100, 28);
            ButtonOk.TabIndex = 6;
            ButtonOk.Text = "Ok";
            ButtonOk.UseVisualStyleBackColor = true;
            // 
            // errorProvider1
            // 
            errorProvider1.ContainerControl = this;
            // 
            // AlignCableHolderCheckBox
            // 
            AlignCableHolderCheckBox.AutoSize = true;
            AlignCableHolderCheckBox.Location = new Point(224, 181);
            AlignCableHolderCheckBox.Name = "AlignCableHolderCheckBox";
            AlignCableHolderCheckBox.Size = new Size(143, 21);
            AlignCableHolderCheckBox.TabIndex = 8;
            AlignCableHolderCheckBox.Text = "Align cable holder";
            AlignCableHolderCheckBox.UseVisualStyleBackColor = true;
            // 
            // FitCableHolderForm
            // 
            AcceptButton = ButtonOk;
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = ButtonCancel;
            ClientSize = new Size(828, 273);
            Controls.Add(SettingsGroupBox);
            Controls.Add(ButtonCancel);
            Controls.Add(ButtonOk);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(4, 4, 4, 4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FitCableHolderForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Fit cable holder";
            SettingsGroupBox.ResumeLayout(false);
            SettingsGroupBox.PerformLayout();
            ((ISupportInitialize)FamilyPictureBox).EndInit();
            ((ISupportInitialize)errorProvider1).EndInit();
            ResumeLayout(false);
        }
    }
}
