/*
 * Dialog that collects an elevation, a name and a plan-view choice for a new Revit level. The
 * constructor builds the controls, fills the localized texts and the three combo entries, and then
 * Init attaches validators and default values; the theme is applied last. The elevation text is
 * parsed in the document's length units and stored in Elevation. The name box gets three
 * validators: non-empty text, a name no existing level uses, and no prohibited characters. Callers
 * read Elevation, LevelName and CreateViewplane after the dialog closes.
 */
using Autodesk.Revit.DB;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.UIDialog.Colors;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using Point = System.Drawing.Point;
using System.Linq;
using System.Windows.Forms;

namespace CloudWorx.UIDialog
{
    /// <summary>
    /// Form which allows to user to set new level data.
    /// </summary>
    public class SetLevel : Form
    {
        Document _document;
        /// <summary>
        /// Every Level element in the document, read once in Init; it supplies the existing names
        /// for the default name and for the duplicate-name check.
        /// </summary>
        List<Level> _levels;

        private IContainer components;
        private Label LevelNameLabel;
        private TextBox LevelNameTextBox;
        private Label ElevationLabel;
        private TextBox ElevationTextBox;
        private Button ButtonOk;
        private Button ButtonCancel;
        private Label CreatePlaneViewLabel;
        private ComboBox CreateViewplaneComboBox;
        private ErrorProvider errorProvider1;

        /// <summary>
        /// The inserted elevation
        /// </summary>
        public double Elevation { get; private set; }
        /// <summary>
        /// The inserted level name
        /// </summary>
        public string LevelName
        {
            get
            {
                // Read live from the text box and not cached, so it returns whatever the box holds
                // at the moment of the call.
                return LevelNameTextBox.Text;
            }
        }
        /// <summary>
        /// The type of new view plane
        /// </summary>
        public string CreateViewplane
        {
            get
            {
                // Returns the localized display text of the selected entry, so callers must
                // compare it with the same ResManager strings. Localize selects index 0, and the
                // DropDownList style blocks free typing, so an item is selected.
                return CreateViewplaneComboBox.SelectedItem.ToString();
            }
        }

        public SetLevel(Document document)
        {
            _document = document;
            // The controls must exist before Localize and Init set their texts, items and values.
            InitializeComponent();
            Localize();
            Init();
            ColorsManager.ChangeTheme(this);
        }
        private void Init()
        {
            // Each ValidationHelper is constructed but not stored. Its last two arguments are the
            // setter run with the parsed value and the error text; here a parsed length goes into
            // Elevation.
            new ValidationHelper<double>(
                ElevationTextBox,
                errorProvider1,
                TryParseLength,
                (double elevation) => Elevation = elevation,
                "Invalid input");
            // Sets a default elevation of 1 and shows it formatted with the document units.
            SetElevation(1);
            new ValidationHelper<string>(
                LevelNameTextBox,
                errorProvider1,
                (string text, out string value) => WinFormUtil.TrySetNonEmptyString(text, out value),
                null,
                "Invalid input");
            // LevelNameAlreadyExists reads _levels when it runs, and _levels is only filled
            // further down in Init.
            new ValidationHelper<string>(
                LevelNameTextBox,
                errorProvider1,
                LevelNameAlreadyExists,
                null,
                ResManager.GetString(Resources.LevelNameExists));
            new ValidationHelper<string>(
                LevelNameTextBox,
                errorProvider1,
                WinFormUtil.HasProhibitedCharacters,
                null,
                ResManager.GetString(Resources.NameContainsProhibitedCharacters));
            _levels = Util.GetElements<Level>(_document);
            string name = Util.CreateUniqueName(_levels.Select(v => v.Name).AsEnumerable(), "New Level");
            LevelNameTextBox.Text = name;
        }
        private void Localize()
        {
            Icon = Resources.CloudWorx;
            Text = ResManager.GetString(Resources.SetLevel);
            LevelNameLabel.Text = ResManager.GetString(Resources.LevelName);
            ElevationLabel.Text = ResManager.GetString(Resources.Elevation);
            ButtonOk.Text = ResManager.GetString(Resources.BtnOK);
            ButtonCancel.Text = ResManager.GetString(Resources.BtnCancel);
            CreatePlaneViewLabel.Text = ResManager.GetString(Resources.CreatePlanView);
            // The entries are added in the order None, CeilingPlan, FloorPlan, so the default
            // index 0 means None.
            CreateViewplaneComboBox.Items.AddRange(new object[] {
                ResManager.GetString(Resources.None),
                ResManager.GetString(Resources.CeilingPlan),
                ResManager.GetString(Resources.FloorPlan)});
            CreateViewplaneComboBox.SelectedIndex = 0;
        }
        /// <summary>
        /// Sets the elevation
        /// </summary>
        /// <param name="value"></param>
        public void SetElevation(double value)
        {
            // Stores the value and rewrites the box, so Elevation and the displayed text agree
            // even though the validator has not run.
            Elevation = value;
            ElevationTextBox.Text = RevitVerUtil.FormatLength(_document.GetUnits(), value, null);
        }

        private bool TryParseLength(string text, out double value)
        {
            return WinFormUtil.TrySetLength(text, _document.GetUnits(), out value);
        }

        /// <summary>
        /// Passes the text through unchanged as value. It returns true only when no existing level
        /// has exactly this name, using ordinal string inequality; with no levels it returns true.
        /// </summary>
        private bool LevelNameAlreadyExists(string text, out string value)
        {
            value = text;
            return _levels.All(v => v.Name != text);
        }

        protected override void Dispose(bool disposing)
        {
            // errorProvider1 was created with components, so disposing the container also releases
            // the error provider.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Cancel has CausesValidation set to false, so clicking it does not run validation of the
        /// focused box. OK and Cancel are the Accept and Cancel buttons, so Enter and Esc close the
        /// dialog with those results.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SetLevel));
            LevelNameLabel = new Label();
            LevelNameTextBox = new TextBox();
            ElevationLabel = new Label();
            ElevationTextBox = new TextBox();
            ButtonOk = new Button();
            ButtonCancel = new Button();
            CreatePlaneViewLabel = new Label();
            CreateViewplaneComboBox = new ComboBox();
            errorProvider1 = new ErrorProvider(components);
            ((ISupportInitialize)errorProvider1).BeginInit();
            SuspendLayout();
            // 
            // LevelNameLabel
            // 
            LevelNameLabel.AutoSize = true;
            LevelNameLabel.Location = new Point(12, 41);
            LevelNameLabel.Name = "LevelNameLabel";
            LevelNameLabel.Size = new Size(64, 13);
            LevelNameLabel.TabIndex = 0;
            LevelNameLabel.Text = "Level Name";
            // 
            // LevelNameTextBox
            // 
            LevelNameTextBox.Location = new Point(159, 38);
            LevelNameTextBox.Name = "LevelNameTextBox";
            LevelNameTextBox.Size = new Size(100, 20);
            LevelNameTextBox.TabIndex = 2;
            // 
            // ElevationLabel
            // 
            ElevationLabel.AutoSize = true;
            ElevationLabel.Location = new Point(12, 15);
            ElevationLabel.Name = "ElevationLabel";
            ElevationLabel.Size = new Size(51, 13);
            ElevationLabel.TabIndex = 0;
            ElevationLabel.Text = "Elevation";
            // 
            // ElevationTextBox
            // 
            ElevationTextBox.Location = new Point(159, 12);
            ElevationTextBox.Name = "ElevationTextBox";
            ElevationTextBox.Size = new Size(100, 20);
            ElevationTextBox.TabIndex = 1;
            // 
            // ButtonOk
            // 
            ButtonOk.DialogResult = DialogResult.OK;
            ButtonOk.Location = new Point(103, 91);
            ButtonOk.Name = "ButtonOk";
            ButtonOk.Size = new Size(75, 23);
            ButtonOk.TabIndex = 4;
            ButtonOk.Text = "OK";
            ButtonOk.UseVisualStyleBackColor = true;
            // 
            // ButtonCancel
            // 
            ButtonCancel.CausesValidation = false;
            ButtonCancel.DialogResult = DialogResult.Cancel;
            ButtonCancel.Location = new Point(184, 91);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Size = new Size(75, 23);
            ButtonCancel.TabIndex = 5;
            ButtonCancel.Text = "Cancel";
            ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // CreatePlaneViewLabel
            // 
            CreatePlaneViewLabel.AutoSize = true;
            CreatePlaneViewLabel.Location = new Point(12, 67);
            CreatePlaneViewLabel.Name = "CreatePlaneViewLabel";
            CreatePlaneViewLabel.Size = new Size(88, 13);
            CreatePlaneViewLabel.TabIndex = 0;
            CreatePlaneViewLabel.Text = "Create Plan View";
            // 
            // CreateViewplaneComboBox
            // 
            CreateViewplaneComboBox.AllowDrop = true;
            CreateViewplaneComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            CreateViewplaneComboBox.FormattingEnabled = true;
            CreateViewplaneComboBox.Location = new Point(159, 64);
            CreateViewplaneComboBox.Name = "CreateViewplaneComboBox";
            CreateViewplaneComboBox.Size = new Size(100, 21);
            CreateViewplaneComboBox.TabIndex = 3;
            // 
            // errorProvider1
            // 
            errorProvider1.ContainerControl = this;
            // 
            // SetLevel
            // 
            AcceptButton = ButtonOk;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = ButtonCancel;
            ClientSize = new Size(286, 122);
            Controls.Add(CreateViewplaneComboBox);
            Controls.Add(ButtonCancel);
            Controls.Add(ButtonOk);
            Controls.Add(ElevationTextBox);
            Controls.Add(LevelNameTextBox);
            Controls.Add(ElevationLabel);
            Controls.Add(CreatePlaneViewLabel);
            Controls.Add(LevelNameLabel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (Icon)resources.GetObject("$this.Icon");
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SetLevel";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Set Level";
            ((ISupportInitialize)errorProvider1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
