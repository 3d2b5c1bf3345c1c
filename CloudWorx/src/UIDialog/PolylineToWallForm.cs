/*
 * Shows a Revit dialog that gathers settings for turning a polyline into walls: base and top
 * levels, wall type, location line, height, base offset and, optionally, a thickness for a new
 * type. The constructor builds the controls and hands the level, height and offset controls, OK
 * button and error provider to WallSettings. It then loads the text from resources, fills and
 * presets the choices, and applies the colour theme. Callers read the public properties after the
 * dialog closes. The thickness box can be edited only while the create-new-type box is ticked.
 */
using Autodesk.Revit.DB;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.UIDialog.Colors;
using CloudWorx.UIDialog.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace CloudWorx.UIDialog
{
    public class PolylineToWallForm : System.Windows.Forms.Form
    {
        private readonly Units _units;
        private readonly List<WallType> _wtypes;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox _WallThickness;
        private System.Windows.Forms.Label labelWallThickness;
        private System.Windows.Forms.Label labelWallType;
        private System.Windows.Forms.ComboBox _WallTypeCombo;
        private System.Windows.Forms.Button okbutton;
        private System.Windows.Forms.Button cancelbutton;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.ComboBox _LevelComBox;
        private System.Windows.Forms.ComboBox _WallLocationCombo;
        private System.Windows.Forms.Label labelWallLocation;
        private System.Windows.Forms.Label labelBaseOffset;
        private System.Windows.Forms.TextBox _WallOffset;
        private System.Windows.Forms.Label labelWallHeight;
        private System.Windows.Forms.TextBox _WallHeight;
        private System.Windows.Forms.ComboBox _TopConstraintLevelCombox;
        private System.Windows.Forms.Label labelTopConstraint;
        private System.Windows.Forms.Label labelSelectLevel;
        private System.Windows.Forms.CheckBox CreateNewTypeCheckBox;

        /// <summary>
        /// Set only by the thickness validator on accepted input or by SetWallThickness, so it
        /// stays 0 if neither runs.
        /// </summary>
        public double WallThickness { get; private set; }

        public bool CreateNewType => CreateNewTypeCheckBox.Checked;

        public WallSettings WallSettings { get; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int WallLocation
        {
            // The index follows the order Localize adds the items in: 0 centerline, 1 left, 2
            // right.
            get => _WallLocationCombo.SelectedIndex;
            set => _WallLocationCombo.SelectedIndex = value;
        }

        public PolylineToWallForm(Units units, List<Level> levels, List<WallType> wtypes)
        {
            _units = units;
            _wtypes = wtypes;

            // Must run before WallSettings is built, because it creates the controls passed to it,
            // which are null until then.
            InitializeComponent();
            WallSettings = new WallSettings(units, levels, _LevelComBox, _TopConstraintLevelCombox, _WallHeight, _WallOffset, okbutton, errorProvider1);

            // Localize has to come before Init, since Init selects index 1 of the location combo,
            // which would be out of range before Localize adds its three items.
            Localize();
            Init();
            ColorsManager.ChangeTheme(this);
        }

        private void Init()
        {
            // Thickness must parse as positive and be at least FitWall.MinWallThickness, which is 1/12
            // of a foot, i.e. one inch when the parsed value is in feet. For example, 0.05 (about
            // 0.6 in) is rejected with the minimum-thickness message.
            new ValidationHelper<double>(
                _WallThickness,
                errorProvider1,
                (string text, out double value) => WinFormUtil.TrySetPositive(text, _units, out value) && value >= FitWall.MinWallThickness,
                (double thickness) => { WallThickness = thickness; },
                ResManager.GetString(Resources.UI_MinWallThicknessMessage));

            foreach (var wtype in _wtypes)
            {
                _WallTypeCombo.Items.Add(wtype.Name);
            }
            // Throws ArgumentOutOfRangeException when the wall type list is empty.
            _WallTypeCombo.SelectedIndex = 0;
            _WallLocationCombo.SelectedIndex = 1;

            // Disabled explicitly because setting Checked to false when it is already false raises
            // no CheckedChanged event, so the handler would not run.
            _WallThickness.Enabled = false;
            CreateNewTypeCheckBox.Checked = false;
        }

        private void Localize()
        {
            Icon = Resources.CloudWorx;
            Text = ResManager.GetString(Resources.PolylineToWall);
            labelWallThickness.Text = ResManager.GetString(Resources.WallThickness);
            labelWallType.Text = ResManager.GetString(Resources.WallType);
            okbutton.Text = ResManager.GetString(Resources.BtnOK);
            cancelbutton.Text = ResManager.GetString(Resources.BtnCancel);

            labelSelectLevel.Text = ResManager.GetString(Resources.SelectLevel);
            labelTopConstraint.Text = ResManager.GetString(Resources.TopConstraint);

            labelWallLocation.Text = ResManager.GetString(Resources.WallLocation);
            _WallLocationCombo.Items.AddRange(new object[] { ResManager.GetString(Resources.Centerline), ResManager.GetString(Resources.Left), ResManager.GetString(Resources.Right) });

            labelWallHeight.Text = ResManager.GetString(Resources.WallHeight);
            labelBaseOffset.Text = ResManager.GetString(Resources.BaseOffset);
            CreateNewTypeCheckBox.Text = ResManager.GetString(Resources.CreateNewType);
        }

        public void SetWallThickness(double wallThickness)
        {
            WallThickness = wallThickness;
            // Fills the box in the document's units, so a preset value shows even while the box is
            // disabled.
            _WallThickness.Text = RevitVerUtil.FormatLength(_units, WallThickness, null);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public WallType SelectedWallType
        {
            get
            {
                // Compares each name with the selected item, which is the name string Init added,
                // so if two types share a name the first one wins; with no selection it returns
                // null.
                return _wtypes.FirstOrDefault(x => x.Name.Equals(_WallTypeCombo.SelectedItem));
            }
            set
            {
                if (value != null)
                {
                    // Combo indices line up with list indices because Init added the names in list
                    // order; the loop does not break, so the last match is selected, and null or
                    // an unknown name leaves the selection unchanged.
                    for (int i = 0; i < _wtypes.Count; i++)
                    {
                        if (_wtypes[i].Name == value.Name)
                            _WallTypeCombo.SelectedIndex = i;
                    }
                }
            }
        }

        private void CreateNewTypeCheckBoxCheckedChanged(object sender, EventArgs e)
        {
            _WallThickness.Enabled = CreateNewTypeCheckBox.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            // components owns errorProvider1, so disposing it releases the error provider too.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Cancel has CausesValidation off, so it can close the dialog while a field is invalid.
        /// AcceptButton and CancelButton map Enter and Esc to OK and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            _WallThickness = new System.Windows.Forms.TextBox();
            labelWallThickness = new System.Windows.Forms.Label();
            labelWallType = new System.Windows.Forms.Label();
            _WallTypeCombo = new System.Windows.Forms.ComboBox();
            okbutton = new System.Windows.Forms.Button();
            cancelbutton = new System.Windows.Forms.Button();
            errorProvider1 = new System.Windows.Forms.ErrorProvider(components);
            _LevelComBox = new System.Windows.Forms.ComboBox();
            labelWallLocation = new System.Windows.Forms.Label();
            _WallLocationCombo = new System.Windows.Forms.ComboBox();
            _WallHeight = new System.Windows.Forms.TextBox();
            labelWallHeight = new System.Windows.Forms.Label();
            _WallOffset = new System.Windows.Forms.TextBox();
            labelBaseOffset = new System.Windows.Forms.Label();
            labelTopConstraint = new System.Windows.Forms.Label();
            labelSelectLevel = new System.Windows.Forms.Label();
            _TopConstraintLevelCombox = new System.Windows.Forms.ComboBox();
            CreateNewTypeCheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)errorProvider1).BeginInit();
            SuspendLayout();

            _WallThickness.Location = new System.Drawing.Point(223, 163);
            _WallThickness.Margin = new System.Windows.Forms.Padding(4);
            _WallThickness.Name = "_WallThickness";
            _WallThickness.Size = new System.Drawing.Size(159, 22);
            _WallThickness.TabIndex = 1;

            labelWallThickness.AutoSize = true;
            labelWallThickness.Location = new System.Drawing.Point(16, 166);
            labelWallThickness.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            labelWallThickness.Name = "labelWallThickness";
            labelWallThickness.Size = new System.Drawing.Size(103, 17);
            labelWallThickness.TabIndex = 3;
            labelWallThickness.Text = "Wall Thickness";

            labelWallType.AutoSize = true;
            labelWallType.Location = new System.Drawing.Point(16, 90);
            labelWallType.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            labelWallType.Name = "labelWallType";
            labelWallType.Size = new System.Drawing.Size(71, 17);
            labelWallType.TabIndex = 3;
            labelWallType.Text = "Wall Type";

            _WallTypeCombo.AllowDrop = true;
            _WallTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            _WallTypeCombo.FormattingEnabled = true;
            _WallTypeCombo.Location = new System.Drawing.Point(223, 86);
            _WallTypeCombo.Margin = new System.Windows.Forms.Padding(4);
            _WallTypeCombo.Name = "_WallTypeCombo";
            _WallTypeCombo.Size = new System.Drawing.Size(159, 24);
            _WallTypeCombo.TabIndex = 2;

            okbutton.DialogResult = System.Windows.Forms.DialogResult.OK;
            okbutton.Location = new System.Drawing.Point(150, 291);
            okbutton.Margin = new System.Windows.Forms.Padding(4);
            okbutton.Name = "okbutton";
            okbutton.Size = new System.Drawing.Size(112, 28);
            okbutton.TabIndex = 4;
            okbutton.Text = "OK";
            okbutton.UseVisualStyleBackColor = true;

            cancelbutton.CausesValidation = false;
            cancelbutton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelbutton.Location = new System.Drawing.Point(270, 291);
            cancelbutton.Margin = new System.Windows.Forms.Padding(4);
            cancelbutton.Name = "cancelbutton";
            cancelbutton.Size = new System.Drawing.Size(112, 28);
            cancelbutton.TabIndex = 5;
            cancelbutton.Text = "Cancel";
            cancelbutton.UseVisualStyleBackColor = true;

            errorProvider1.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            errorProvider1.ContainerControl = this;

            _LevelComBox.AllowDrop = true;
            _LevelComBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            _LevelComBox.FormattingEnabled = true;
            _LevelComBox.Location = new System.Drawing.Point(223, 14);
            _LevelComBox.Margin = new System.Windows.Forms.Padding(4);
            _LevelComBox.Name = "_LevelComBox";
            _LevelComBox.Size = new System.Drawing.Size(159, 24);
            _LevelComBox.TabIndex = 3;

            labelWallLocation.AutoSize = true;
            labelWallLocation.Location = new System.Drawing.Point(16, 128);
            labelWallLocation.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            labelWallLocation.Name = "labelWallLocation";
            labelWallLocation.Size = new System.Drawing.Size(93, 17);
            labelWallLocation.TabIndex = 3;
            labelWallLocation.Text = "Wall Location";

            _WallLocationCombo.AllowDrop = true;
            _WallLocationCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            _WallLocationCombo.FormattingEnabled = true;
            _WallLocationCombo.Location = new System.Drawing.Point(223, 125);
            _WallLocationCombo.Margin = new System.Windows.Forms.Padding(4);
            _WallLocationCombo.Name = "_WallLocationCombo";
            _WallLocationCombo.Size = new System.Drawing.Size(159, 24);
            _WallLocationCombo.TabIndex = 2;

            _WallHeight.Location = new System.Drawing.Point(223, 198);
            _WallHeight.Margin = new System.Windows.Forms.Padding(4);
            _WallHeight.Name = "_WallHeight";
            _WallHeight.Size = new System.Drawing.Size(159, 22);
            _WallHeight.TabIndex = 1;

            labelWallHeight.AutoSize = true;
            labelWallHeight.Location = new System.Drawing.Point(16, 202);
            labelWallHeight.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            labelWallHeight.Name = "labelWallHeight";
            labelWallHeight.Size = new System.Drawing.Size(80, 17);
            labelWallHeight.TabIndex = 3;
            labelWallHeight.Text = "Wall Height";

            _WallOffset.Location = new System.Drawing.Point(223, 234);
            _WallOffset.Margin = new System.Windows.Forms.Padding(4);
            _WallOffset.Name = "_WallOffset";
            _WallOffset.Size = new System.Drawing.Size(159, 22);
            _WallOffset.TabIndex = 1;

            labelBaseOffset.AutoSize = true;
            labelBaseOffset.Location = new System.Drawing.Point(16, 238);
            labelBaseOffset.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            labelBaseOffset.Name = "labelBaseOffset";
            labelBaseOffset.Size = new System.Drawing.Size(82, 17);
            labelBaseOffset.TabIndex = 3;
            labelBaseOffset.Text = "Base Offset";

            labelTopConstraint.AutoSize = true;
            labelTopConstraint.Location = new System.Drawing.Point(16, 54);
            labelTopConstraint.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            labelTopConstraint.Name = "labelTopConstraint";
            labelTopConstraint.Size = new System.Drawing.Size(99, 17);
            labelTopConstraint.TabIndex = 9;
            labelTopConstraint.Text = "Top constraint";

            labelSelectLevel.AutoSize = true;
            labelSelectLevel.Location = new System.Drawing.Point(16, 17);
            labelSelectLevel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            labelSelectLevel.Name = "labelSelectLevel";
            labelSelectLevel.Size = new System.Drawing.Size(85, 17);
            labelSelectLevel.TabIndex = 6;
            labelSelectLevel.Text = "Select Level";

            _TopConstraintLevelCombox.AllowDrop = true;
            _TopConstraintLevelCombox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            _TopConstraintLevelCombox.FormattingEnabled = true;
            _TopConstraintLevelCombox.Location = new System.Drawing.Point(223, 50);
            _TopConstraintLevelCombox.Margin = new System.Windows.Forms.Padding(4);
            _TopConstraintLevelCombox.Name = "_TopConstraintLevelCombox";
            _TopConstraintLevelCombox.Size = new System.Drawing.Size(159, 24);
            _TopConstraintLevelCombox.TabIndex = 7;

            CreateNewTypeCheckBox.AutoSize = true;
            CreateNewTypeCheckBox.Location = new System.Drawing.Point(223, 263);
            CreateNewTypeCheckBox.Name = "CreateNewTypeCheckBox";
            CreateNewTypeCheckBox.Size = new System.Drawing.Size(132, 21);
            CreateNewTypeCheckBox.TabIndex = 12;
            CreateNewTypeCheckBox.Text = "Create new type";
            CreateNewTypeCheckBox.UseVisualStyleBackColor = true;
            CreateNewTypeCheckBox.CheckedChanged += new System.EventHandler(CreateNewTypeCheckBoxCheckedChanged);

            AcceptButton = okbutton;
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            CancelButton = cancelbutton;
            ClientSize = new System.Drawing.Size(425, 334);
            Controls.Add(CreateNewTypeCheckBox);
            Controls.Add(_TopConstraintLevelCombox);
            Controls.Add(labelTopConstraint);
            Controls.Add(_LevelComBox);
            Controls.Add(labelSelectLevel);
            Controls.Add(cancelbutton);
            Controls.Add(okbutton);
            Controls.Add(_WallLocationCombo);
            Controls.Add(_WallTypeCombo);
            Controls.Add(labelWallLocation);
            Controls.Add(labelWallType);
            Controls.Add(labelBaseOffset);
            Controls.Add(_WallOffset);
            Controls.Add(labelWallHeight);
            Controls.Add(_WallHeight);
            Controls.Add(labelWallThickness);
            Controls.Add(_WallThickness);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            KeyPreview = true;
            Margin = new System.Windows.Forms.Padding(4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PolylineToWallForm";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Polyline to Wall";
            ((System.ComponentModel.ISupportInitialize)errorProvider1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
