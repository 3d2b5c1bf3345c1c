/*
 * A modal dialog that gathers settings for fitting a flange: a maximum RMS error, a flange method,
 * a level and, if the catalog is used, a flange type and a standard. The constructor stores the
 * input, builds the controls and then hands the error provider and the RMS text box to the base
 * form. Choosing a flange type looks up that type's family in the input, shows a preview of the
 * family's first symbol and reloads the standards from the catalog. Callers read the choices
 * through the public properties once the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.UIDialog.BaseForms;
using Image = System.Drawing.Image;
using Point = System.Drawing.Point;

namespace CloudWorx.UIDialog
{
    /// <summary>
    /// Represents the form UI for fitting a flange
    /// </summary>
    public class FitFlangeForm : BaseFittingForm
    {
        /// <summary>
        /// Input that supplies the document, its units, the levels and the families keyed by flange
        /// type; InitControls and RefreshSelectedData read it.
        /// </summary>
        private readonly FitFlangeFormInput _data;
        private IContainer components;
        private Label MaximumRmsErrorLabel;
        private TextBox MaximumRMSErrorTextBox;
        private Button ButtonOk;
        private Button ButtonCancel;
        private Label FlangeMethodLabel;
        private ComboBox FlangeMethodComboBox;
        private ErrorProvider errorProvider1;
        private Label FlangeTypeLabel;
        private ComboBox FlangeTypeComboBox;
        private ComboBox StandardsComboBox;
        private Label StandardLabel;
        private CheckBox UseCatalogCheckBox;
        private GroupBox FitFlangeGroupBox;
        private GroupBox CatalogGroupBox;
        private ComboBox LevelComboBox;
        private Label SelectLevelLabel;
        private PictureBox FamilyPictureBox;

        /// <summary>
        /// Pairs each flange type with its localized text, so the combo box shows Item2 and uses
        /// Item1 as the value; the FlangeType property casts SelectedItem back to this exact tuple
        /// type.
        /// </summary>
        private static readonly List<Tuple<FlangeType, string>> FlangeTypes = new()
        {
            Tuple.Create(UIDialog.FlangeType.FlangeBlind, ResManager.GetString(Resources.FlangeBlind)),
            Tuple.Create(UIDialog.FlangeType.FlangeNecked, ResManager.GetString(Resources.FlangeNecked))
        };

        /// <summary>
        /// Constructor of the FitFlangeForm
        /// </summary>
        /// <param name="data">form input</param>
        public FitFlangeForm(FitFlangeFormInput data) : base(data.Document)
        {
            // Stored first because the overrides and handlers below read _data.
            _data = data;

            // Creates the controls before InitForm is given errorProvider1 and the text box;
            // otherwise both would still be null.
            InitializeComponent();

            InitForm(errorProvider1, MaximumRMSErrorTextBox);
        }

        /// <inheritdoc />
        protected override void Localize()
        {
            Icon = Resources.CloudWorx;

            Text = ResManager.GetString(Resources.FitFlangeForm);

            FitFlangeGroupBox.Text = ResManager.GetString(Resources.Settings);
            MaximumRmsErrorLabel.Text = ResManager.GetString(Resources.MaximumRMSError);
            FlangeMethodLabel.Text = ResManager.GetString(Resources.FlangeMethod);

            SelectLevelLabel.Text = ResManager.GetString(Resources.SelectLevel);

            UseCatalogCheckBox.Text = ResManager.GetString(Resources.UseCatalog);
            CatalogGroupBox.Text = ResManager.GetString(Resources.Settings);

            FlangeTypeLabel.Text = ResManager.GetString(Resources.FlangeType);
            StandardLabel.Text = ResManager.GetString(Resources.Standard);

            ButtonOk.Text = ResManager.GetString(Resources.BtnOK);
            ButtonCancel.Text = ResManager.GetString(Resources.BtnCancel);
        }

        /// <inheritdoc />
        protected override void InitControls()
        {
            // Replaces the designer's placeholder "0.006" with the inherited MaximumRMSError,
            // formatted in the document's units.
            MaximumRMSErrorTextBox.Text = RevitVerUtil.FormatLength(_data.Units, MaximumRMSError, null);

            // Drops the designer's English items so the list holds only localized strings; setting
            // FlangeMethod below then selects the matching localized item by its text.
            FlangeMethodComboBox.Items.Clear();
            FlangeMethodComboBox.Items.AddRange(new[]
            {
                ResManager.GetString(Resources.FlangeMethodNeighbor),
                ResManager.GetString(Resources.FlangeMethodEast),
                ResManager.GetString(Resources.FlangeMethodNorth),
                ResManager.GetString(Resources.FlangeMethodUp),
                ResManager.GetString(Resources.FlangeMethodViewX),
                ResManager.GetString(Resources.FlangeMethodViewY),
                ResManager.GetString(Resources.FlangeMethod2point),
                ResManager.GetString(Resources.FlangeMethod3point)
            });

            // default
            FlangeMethod = ResManager.GetString(Resources.FlangeMethodNeighbor);

            // Levels are shown by their Name; the Level property returns the selected Level
            // object.
            LevelComboBox.DataSource = _data.Levels;
            LevelComboBox.DisplayMember = nameof(Level.Name);
            // Replaces the designer's placeholder items with FlangeTypes; each selection change
            // runs RefreshSelectedData.
            FlangeTypeComboBox.DataSource = FlangeTypes;
            FlangeTypeComboBox.DisplayMember = nameof(Tuple<FlangeType, string>.Item2);
            FlangeTypeComboBox.ValueMember = nameof(Tuple<FlangeType, string>.Item1);
        }

        /// <inheritdoc />
        protected override IEnumerable<Control> GetControls()
        {
            return new List<Control>
            {
                MaximumRMSErrorTextBox,
                UseCatalogCheckBox,
                FlangeMethodComboBox,
                LevelComboBox,
                FlangeTypeComboBox,
                StandardsComboBox
            };
        }

        /// <summary>
        /// Gets the <see cref="Level"/>
        /// </summary>
        public Level Level => LevelComboBox.SelectedItem as Level;

        /// <summary>
        /// Gets the <see cref="FlangeType"/>
        /// </summary>
        public FlangeType FlangeType => ((Tuple<FlangeType, string>) FlangeTypeComboBox.SelectedItem).Item1;

        /// <summary>
        /// Gets the standard
        /// </summary>
        public string Standard => (string) StandardsComboBox.SelectedItem;

        /// <summary>
        /// Flange method
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string FlangeMethod
        {
            // Returns the displayed, localized text, so callers must compare it with the localized
            // resource strings rather than the designer's English ones.
            get => FlangeMethodComboBox.Text;
            set => FlangeMethodComboBox.Text = value;
        }

        /// <summary>
        /// Gets whether to use from catalog
        /// </summary>
        public bool UseCatalog => UseCatalogCheckBox.Checked;

        /// <summary>
        /// Single throws unless exactly one family in the input has the selected flange type, and
        /// First throws if that family has no symbols.
        /// </summary>
        private void RefreshSelectedData()
        {
            // Get family
            var family = _data.Families.Single(v => v.Item2 == FlangeType).Item1;
            var familySymbol = Util.GetFamilySymbols(_data.Document, family).First();

            // Get image from family
            FamilyPictureBox.Image = familySymbol.GetPreviewImage(FamilyPictureBox.Size) as Image;

            // Get standards
            SelviZa.CloudWorx.CwApi.CatalogGetStandards((int) FlangeType, out var standards);
            // Rebinding replaces the previous type's standards; the Standard property casts
            // SelectedItem to string.
            StandardsComboBox.DataSource = standards;
        }

        private void FlangeTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            RefreshSelectedData();
        }

        private void UseCatalogCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The designer starts this group disabled, which matches the check box's initial
            // unchecked state.
            CatalogGroupBox.Enabled = UseCatalogCheckBox.Checked;
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // components owns errorProvider1, so disposing it releases the error provider.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout set up by the designer: Enter presses OK and Escape presses Cancel, and Cancel
        /// skips validation so the dialog can close while the RMS field is invalid.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FitFlangeForm));
            MaximumRmsErrorLabel = new Label();
            MaximumRMSErrorTextBox = new TextBox();
            ButtonOk = new Button();
            ButtonCancel = new Button();
            FlangeMethodLabel = new Label();
            FlangeMethodComboBox = new ComboBox();
            errorProvider1 = new ErrorProvider(components);
            FlangeTypeLabel = new Label();
            FlangeTypeComboBox = new ComboBox();
            StandardsComboBox = new ComboBox();
            StandardLabel = new Label();
            UseCatalogCheckBox = new CheckBox();
            CatalogGroupBox = new GroupBox();
            FitFlangeGroupBox = new GroupBox();
            FamilyPictureBox = new PictureBox();
            LevelComboBox = new ComboBox();
            SelectLevelLabel = new Label();
            ((ISupportInitialize) errorProvider1).BeginInit();
            CatalogGroupBox.SuspendLayout();
            FitFlangeGroupBox.SuspendLayout();
            ((ISupportInitialize) FamilyPictureBox).BeginInit();
            SuspendLayout();
            // 
            // MaximumRmsErrorLabel
            // 
            MaximumRmsErrorLabel.AutoSize = true;
            MaximumRmsErrorLabel.Location = new Point(9, 34);
            MaximumRmsErrorLabel.Margin = new Padding(4, 0, 4, 0);
            MaximumRmsErrorLabel.Name = "MaximumRmsErrorLabel";
            MaximumRmsErrorLabel.Size = new Size(155, 20);
            MaximumRmsErrorLabel.TabIndex = 1;
            MaximumRmsErrorLabel.Text = "Maximum RMS Error";
            // 
            // MaximumRMSErrorTextBox
            // 
            MaximumRMSErrorTextBox.Location = new Point(210, 29);
            MaximumRMSErrorTextBox.Margin = new Padding(4, 5, 4, 5);
            MaximumRMSErrorTextBox.Name = "MaximumRMSErrorTextBox";
            MaximumRMSErrorTextBox.Size = new Size(178, 26);
            MaximumRMSErrorTextBox.TabIndex = 2;
            MaximumRMSErrorTextBox.Text = "0.006";
            // 
            // ButtonOk
            // 
            ButtonOk.DialogResult = DialogResult.OK;
            ButtonOk.Location = new Point(208, 540);
            ButtonOk.Margin = new Padding(4, 5, 4, 5);
            ButtonOk.Name = "ButtonOk";
            ButtonOk.Size = new Size(112, 35);
            ButtonOk.TabIndex = 13;
            ButtonOk.Text = "OK";
            ButtonOk.UseVisualStyleBackColor = true;
            // 
            // ButtonCancel
            // 
            ButtonCancel.CausesValidation = false;
            ButtonCancel.DialogResult = DialogResult.Cancel;
            ButtonCancel.Location = new Point(330, 540);
            ButtonCancel.Margin = new Padding(4, 5, 4, 5);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Size = new Size(112, 35);
            ButtonCancel.TabIndex = 14;
            ButtonCancel.Text = "Cancel";
            ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // FlangeMethodLabel
            // 
            FlangeMethodLabel.AutoSize = true;
            FlangeMethodLabel.Location = new Point(9, 74);
            FlangeMethodLabel.Margin = new Padding(4, 0, 4, 0);
            FlangeMethodLabel.Name = "FlangeMethodLabel";
            FlangeMethodLabel.Size = new Size(116, 20);
            FlangeMethodLabel.TabIndex = 3;
            FlangeMethodLabel.Text = "Flange Method";
            // 
            // FlangeMethodComboBox
            // 
            FlangeMethodComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            FlangeMethodComboBox.FormattingEnabled = true;
            FlangeMethodComboBox.Items.AddRange(new object[] { "Neighboring", "East", "North", "Up", "ViewX", "ViewY", "2point", "3point" });
            FlangeMethodComboBox.Location = new Point(210, 69);
            FlangeMethodComboBox.Margin = new Padding(4, 5, 4, 5);
            FlangeMethodComboBox.Name = "FlangeMethodComboBox";
            FlangeMethodComboBox.Size = new Size(178, 28);
            FlangeMethodComboBox.TabIndex = 4;
            // 
            // errorProvider1
            // 
            errorProvider1.ContainerControl = this;
            // 
            // FlangeTypeLabel
            // 
            FlangeTypeLabel.AutoSize = true;
            FlangeTypeLabel.Location = new Point(9, 34);
            FlangeTypeLabel.Margin = new Padding(4, 0, 4, 0);
            FlangeTypeLabel.Name = "FlangeTypeLabel";
            FlangeTypeLabel.Size = new Size(96, 20);
            FlangeTypeLabel.TabIndex = 7;
            FlangeTypeLabel.Text = "Flange Type";
            // 
            // FlangeTypeComboBox
            // 
            FlangeTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            FlangeTypeComboBox.FormattingEnabled = true;
            FlangeTypeComboBox.Items.AddRange(new object[] { "Neighboring", "East", "North", "Up", "ViewX", "ViewY", "2point", "3point" });
            FlangeTypeComboBox.Location = new Point(210, 29);
            FlangeTypeComboBox.Margin = new Padding(4, 5, 4, 5);
            FlangeTypeComboBox.Name = "FlangeTypeComboBox";
            FlangeTypeComboBox.Size = new Size(178, 28);
            FlangeTypeComboBox.TabIndex = 8;
            FlangeTypeComboBox.SelectedIndexChanged += FlangeTypeComboBox_SelectedIndexChanged;
            // 
            // StandardsComboBox
            // 
            StandardsComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            StandardsComboBox.FormattingEnabled = true;
            StandardsComboBox.Location = new Point(111, 71);
            StandardsComboBox.Margin = new Padding(4, 5, 4, 5);
            StandardsComboBox.Name = "StandardsComboBox";
            StandardsComboBox.Size = new Size(277, 28);
            StandardsComboBox.TabIndex = 12;
            // 
            // StandardLabel
            // 
            StandardLabel.AutoSize = true;
            StandardLabel.Location = new Point(9, 75);
            StandardLabel.Margin = new Padding(4, 0, 4, 0);
            StandardLabel.Name = "StandardLabel";
            StandardLabel.Size = new Size(75, 20);
            StandardLabel.TabIndex = 11;
            StandardLabel.Text = "Standard";
            // 
            // UseCatalogCheckBox
            // 
            UseCatalogCheckBox.AutoSize = true;
            UseCatalogCheckBox.Location = new Point(18, 383);
            UseCatalogCheckBox.Margin = new Padding(4, 5, 4, 5);
            UseCatalogCheckBox.Name = "UseCatalogCheckBox";
            UseCatalogCheckBox.Size = new Size(120, 24);
            UseCatalogCheckBox.TabIndex = 9;
            UseCatalogCheckBox.Text = "Use catalog";
            UseCatalogCheckBox.UseVisualStyleBackColor = true;
            UseCatalogCheckBox.CheckedChanged += UseCatalogCheckBox_CheckedChanged;
            // 
            // CatalogGroupBox
            // 
            CatalogGroupBox.Controls.Add(StandardsComboBox);
            CatalogGroupBox.Controls.Add(StandardLabel);
            CatalogGroupBox.Controls.Add(FlangeTypeComboBox);
            CatalogGroupBox.Controls.Add(FlangeTypeLabel);
            CatalogGroupBox.Enabled = false;
            CatalogGroupBox.Location = new Point(18, 418);
            CatalogGroupBox.Margin = new Padding(4, 5, 4, 5);
            CatalogGroupBox.Name = "CatalogGroupBox";
            CatalogGroupBox.Padding = new Padding(4, 5, 4, 5);
            CatalogGroupBox.Size = new Size(424, 112);
            CatalogGroupBox.TabIndex = 10;
            CatalogGroupBox.TabStop = false;
            CatalogGroupBox.Text = "Settings";
            // 
            // FitFlangeGroupBox
            // 
            FitFlangeGroupBox.Controls.Add(FamilyPictureBox);
            FitFlangeGroupBox.Controls.Add(LevelComboBox);
            FitFlangeGroupBox.Controls.Add(SelectLevelLabel);
            FitFlangeGroupBox.Controls.Add(MaximumRmsErrorLabel);
            FitFlangeGroupBox.Controls.Add(FlangeMethodLabel);
            FitFlangeGroupBox.Controls.Add(MaximumRMSErrorTextBox);
            FitFlangeGroupBox.Controls.Add(FlangeMethodComboBox);
            FitFlangeGroupBox.Location = new Point(18, 18);
            FitFlangeGroupBox.Margin = new Padding(4, 5, 4, 5);
            FitFlangeGroupBox.Name = "FitFlangeGroupBox";
            FitFlangeGroupBox.Padding = new Padding(4, 5, 4, 5);
            FitFlangeGroupBox.Size = new Size(424, 355);
            FitFlangeGroupBox.TabIndex = 0;
            FitFlangeGroupBox.TabStop = false;
            FitFlangeGroupBox.Text = "Settings";
            // 
            // FamilyPictureBox
            // 
            FamilyPictureBox.Location = new Point(111, 152);
            FamilyPictureBox.Margin = new Padding(4, 5, 4, 5);
            FamilyPictureBox.Name = "FamilyPictureBox";
            FamilyPictureBox.Size = new Size(180, 185);
            FamilyPictureBox.TabIndex = 8;
            FamilyPictureBox.TabStop = false;
            // 
            // LevelComboBox
            // 
            LevelComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            LevelComboBox.FormattingEnabled = true;
            LevelComboBox.Location = new Point(210, 111);
            LevelComboBox.Margin = new Padding(4, 5, 4, 5);
            LevelComboBox.Name = "LevelComboBox";
            LevelComboBox.Size = new Size(178, 28);
            LevelComboBox.TabIndex = 6;
            // 
            // SelectLevelLabel
            // 
            SelectLevelLabel.AutoSize = true;
            SelectLevelLabel.Location = new Point(9, 115);
            SelectLevelLabel.Margin = new Padding(4, 0, 4, 0);
            SelectLevelLabel.Name = "SelectLevelLabel";
            SelectLevelLabel.Size = new Size(89, 20);
            SelectLevelLabel.TabIndex = 5;
            SelectLevelLabel.Text = "Select level";
            // 
            // FitFlangeForm
            // 
            AcceptButton = ButtonOk;
            AutoScaleDimensions = new SizeF(9F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = ButtonCancel;
            ClientSize = new Size(464, 597);
            Controls.Add(FitFlangeGroupBox);
            Controls.Add(CatalogGroupBox);
            Controls.Add(UseCatalogCheckBox);
            Controls.Add(ButtonCancel);
            Controls.Add(ButtonOk);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Icon = (Icon) resources.GetObject("$this.Icon");
            KeyPreview = true;
            Margin = new Padding(4, 5, 4, 5);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FitFlangeForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Fit Flange";
            ((ISupportInitialize) errorProvider1).EndInit();
            CatalogGroupBox.ResumeLayout(false);
            CatalogGroupBox.PerformLayout();
            FitFlangeGroupBox.ResumeLayout(false);
            FitFlangeGroupBox.PerformLayout();
            ((ISupportInitialize) FamilyPictureBox).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
	}
}
