/*
 * A Revit dialog that collects the settings for fitting a duct: a maximum RMS error, a level, an
 * MEP system type, and a duct type chosen in two steps, first by family name and then by a type
 * within that family. The constructor keeps the FitDuctInput, builds the controls, and then passes
 * the error provider and the RMS text box to the base form. The overrides fill the lists from the
 * input, localize texts and tooltips, and list the input controls for the base form. Changing the
 * family refills the type list, and changing the type redraws the preview picture. FitDuctOutput
 * reads the current selections into a new result object each time it is read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

using CloudWorx.UIDialog.BaseForms;

namespace CloudWorx.UIDialog
{
    /// <summary>
    /// Supplies the duct-specific controls and lists to BaseFittingForm, which is built on the same
    /// Revit document that the input carries.
    /// </summary>
    public class FitDuctForm : BaseFittingForm
    {
        public FitDuctForm(FitDuctInput data)
            : base(data.Document)
        {
            // The input is stored before any control is built or filled, so every later step that
            // reads _data finds it set.
            _data = data;

            // Creates every designer control; InitForm below needs the error provider and text box
            // it makes, and would get null references if called first.
            InitializeComponent();
            InitForm(this.errorProvider1, MaximumRmsErrorTextBox);
        }

        public DuctType SelectedDuctType
        {
            get
            {
                // Both combo boxes are DropDownList, so the selected item is always one of the
                // DuctType objects from the filtered data source and the cast holds; with no
                // selection SelectedItem is null, and so is this property.
                return (DuctType)TypeComboBox.SelectedItem;
            }
        }

        public FitDuctOutput FitDuctOutput
        {
            get
            {
                // A new object is built on every read from the live selections, so two reads taken
                // around a user change give different results. Level uses "as" and becomes null
                // for a non-Level item, while the system type uses a direct cast.
                return new FitDuctOutput
                    {
                        Level = SelectLevelComboBox.SelectedItem as Level,
                        FitDuctType = FitDuctUtil.GetShape(_data.Document, SelectedDuctType),
                        MepSystemType = (MEPSystemType)MepSystemTypeComboBox.SelectedItem,
                        DuctType = SelectedDuctType
                    };
            }
        }

        protected override void Localize()
        {
            Icon = CloudWorx.Properties.Resources.CloudWorx;
            // These resource strings replace the icon and the designer texts such as "Fit Duct"
            // and "Ok", so any text edited in InitializeComponent is overwritten whenever Localize
            // runs.
            Text = CloudWorx.UI.ResManager.GetString(CloudWorx.Properties.Resources.FitDuct);

            SettingsGroupBox.Text = CloudWorx.UI.ResManager.GetString(CloudWorx.Properties.Resources.Settings);
            MaximumRmsErrorLabel.Text = CloudWorx.UI.ResManager.GetString(CloudWorx.Properties.Resources.MaximumRMSError);
            SelectLevelLabel.Text = CloudWorx.UI.ResManager.GetString(CloudWorx.Properties.Resources.SelectLevel);
            SelectDuctSystemType.Text = CloudWorx.UI.ResManager.GetString(CloudWorx.Properties.Resources.SelectDuctSystemType);
            SelectFamilyLabel.Text = CloudWorx.UI.ResManager.GetString(CloudWorx.Properties.Resources.SelectFamily);
            SelectTypeLabel.Text = CloudWorx.UI.ResManager.GetString(CloudWorx.Properties.Resources.SelectDuctType);

            ButtonOk.Text = CloudWorx.UI.ResManager.GetString(CloudWorx.Properties.Resources.BtnOK);
            ButtonCancel.Text = CloudWorx.UI.ResManager.GetString(CloudWorx.Properties.Resources.BtnCancel);
        }

        protected override void SetLocalizedToolTips()
        {
            // The same help text is put on the text box and its label, so hovering over either one
            // shows it.
            HintToolTip.SetToolTip(MaximumRmsErrorTextBox, CloudWorx.UI.ResManager.GetString(CloudWorx.Properties.Resources.HelpRMSError));
            HintToolTip.SetToolTip(MaximumRmsErrorLabel, CloudWorx.UI.ResManager.GetString(CloudWorx.Properties.Resources.HelpRMSError));
        }
        
        protected override void InitControls()
        {
            // The combo box holds the Level objects themselves and only shows their Name, which is
            // why FitDuctOutput can cast SelectedItem back to Level.
            SelectLevelComboBox.DataSource = _data.Levels;
            SelectLevelComboBox.DisplayMember = "Name";
            
            // Likewise holds MEPSystemType objects, shown by Name and cast back in FitDuctOutput.
            MepSystemTypeComboBox.DataSource = _data.MepSystemTypes;
            MepSystemTypeComboBox.DisplayMember = "Name";

            // The set collapses repeated family names, so types in families A, A and B give two
            // entries, A and B. The family list holds plain strings, and the types are matched to
            // them later by name.
            var familyNames = new HashSet<string>();
            _data.DuctTypes.ForEach(v => familyNames.Add(v.FamilyName));
            FamilyComboBox.DataSource = familyNames.ToList();

            // The starting RMS text comes from the base form's MaximumRMSError value, formatted as
            // a length in the base form's units.
            MaximumRmsErrorTextBox.Text = RevitVerUtil.FormatLength(_units, MaximumRMSError, null);
        }

        protected override IEnumerable<Control> GetControls()
        {
            // The five input controls, in the same order as their TabIndex values 2 to 6 set in
            // InitializeComponent.
            return new List<Control>
                {
                    MaximumRmsErrorTextBox,
                    SelectLevelComboBox,
                    MepSystemTypeComboBox,
                    FamilyComboBox,
                    TypeComboBox
                };
        }

        protected override void LoadParameters()
        {
            // The base load runs first, then the type list is refilled for the current family, and
            // only then is the preview drawn.
            base.LoadParameters();

            // This call must stay before the preview call: the preview reads SelectedDuctType from
            // TypeComboBox, which holds nothing or another family's types until this refill runs.
            // The handlers are called directly, so the result does not depend on selection events
            // having fired.
            DuctTypeComboBox_SelectedIndexChanged(this, EventArgs.Empty);
            DuctFamilyComboBox_SelectedIndexChanged(this, EventArgs.Empty);
        }

        private void DuctTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Needs a selected family; when the family list is empty SelectedItem is null and
            // ToString cannot be called on it.
            var familyName = FamilyComboBox.SelectedItem.ToString();
            // Types are matched by exact, case-sensitive string equality on FamilyName, so only
            // the types whose family string equals the chosen entry appear.
            TypeComboBox.DataSource = this._data.DuctTypes.Where(v => v.FamilyName == familyName).ToList();
            TypeComboBox.DisplayMember = "Name";
        }

        private void DuctFamilyComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This handler is wired to TypeComboBox in InitializeComponent, so the picture follows
            // the chosen type. The image is rendered at the picture box's size, 124 by 120 in the
            // designer, and a null SelectedDuctType leaves nothing to call GetPreviewImage on.
            DuctFamilyPictureBox.Image = SelectedDuctType.GetPreviewImage(DuctFamilyPictureBox.Size);
        }

        #region Windows Form Designer generated code     

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// A Windows.Forms.Button that confirms the selected settings
        /// </summary>
        private System.Windows.Forms.Button ButtonOk;

        /// <summary>
        /// A Windows.Forms.Button that sends the Form return or cancel functionality
        /// </summary>
        private System.Windows.Forms.Button ButtonCancel;

        /// <summary>
        /// A Windows.Forms.GroupBox that contains a group of Settings
        /// </summary>
        private System.Windows.Forms.GroupBox SettingsGroupBox;

        /// <summary>
        /// A Windows.Forms.Label that displays a Select Level message
        /// </summary>
        private System.Windows.Forms.Label SelectLevelLabel;

        /// <summary>
        /// A Windows.Forms.Label that displays a Select Family message
        /// </summary>
        private System.Windows.Forms.Label SelectFamilyLabel;

        /// <summary>
        /// A Windows.Forms.ComboBox that contains the duct family names
        /// </summary>
        private System.Windows.Forms.ComboBox FamilyComboBox;

        /// <summary>
        /// A Windows.Forms.TextBox that shows and allows for the selection of the Maximum Rms error
        /// </summary>
        private System.Windows.Forms.TextBox MaximumRmsErrorTextBox;

        /// <summary>
        /// A Windows.Forms.Label that displays a Maximum Rms Error message
        /// </summary>
        private System.Windows.Forms.Label MaximumRmsErrorLabel;

        /// <summary>
        /// A Windows.Forms.ComboBox that contains the Displayable Levels
        /// </summary>
        private System.Windows.Forms.ComboBox SelectLevelComboBox;

        /// <summary>
        /// A Windows.Forms.Label that displays a Select Duct System Type message
        /// </summary>
        private System.Windows.Forms.Label SelectDuctSystemType;

        /// <summary>
        /// A Windows.Forms.ComboBox that contains the List of Mep System Types
        /// </summary>
        private System.Windows.Forms.ComboBox MepSystemTypeComboBox;

        /// <summary>
        /// A Windows.Forms.ErrorProvider
        /// </summary>
        private System.Windows.Forms.ErrorProvider errorProvider1;

        /// <summary>
        /// A Windows.Forms.PictureBox that will actually hold the displayed picture
        /// </summary>
        private System.Windows.Forms.PictureBox DuctFamilyPictureBox;

        /// <summary>
        /// A Windows.Forms.ComboBox that contains the List of Duct Types
        /// </summary>
        private System.Windows.Forms.ComboBox TypeComboBox;

        /// <summary>
        /// A Windows.Forms.Label that displays a Select Type message
        /// </summary>
        private System.Windows.Forms.Label SelectTypeLabel;

        /// <summary>
        /// The private data member that houses the input selections
        /// </summary>
        private readonly FitDuctInput _data;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
            // The container owns errorProvider1, which was created with it, so disposing the
            // container disposes the error provider too.
            if(disposing && components != null)
            {
                components.Dispose ();
            }

            // The base class then releases the form and its child controls.
            base.Dispose (disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent ()
        {
            // The container is created first because errorProvider1 is constructed with it further
            // down.
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FitDuctForm));
            this.ButtonOk = new System.Windows.Forms.Button();
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.SettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.TypeComboBox = new System.Windows.Forms.ComboBox();
            this.SelectTypeLabel = new System.Windows.Forms.Label();
            this.DuctFamilyPictureBox = new System.Windows.Forms.PictureBox();
            this.SelectDuctSystemType = new System.Windows.Forms.Label();
            this.MepSystemTypeComboBox = new System.Windows.Forms.ComboBox();
            this.SelectLevelComboBox = new System.Windows.Forms.ComboBox();
            this.MaximumRmsErrorTextBox = new System.Windows.Forms.TextBox();
            this.MaximumRmsErrorLabel = new System.Windows.Forms.Label();
            this.FamilyComboBox = new System.Windows.Forms.ComboBox();
            this.SelectFamilyLabel = new System.Windows.Forms.Label();
            this.SelectLevelLabel = new System.Windows.Forms.Label();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            // Layout is suspended, and the picture box and error provider stay in BeginInit, until
            // every property is set; the matching EndInit and ResumeLayout calls are at the end of
            // the method.
            this.SettingsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DuctFamilyPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // ButtonOk
            // 
            this.ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            // With DialogResult OK set on this button, a click closes the form shown as a modal
            // dialog with OK, and AcceptButton below makes the Enter key do the same.
            this.ButtonOk.Location = new System.Drawing.Point(391, 185);
            this.ButtonOk.Name = "ButtonOk";
            this.ButtonOk.Size = new System.Drawing.Size(75, 23);
            // Tab stops 7 and 8 put the buttons after the five inputs.
            this.ButtonOk.TabIndex = 7;
            this.ButtonOk.Text = "Ok";
            this.ButtonOk.UseVisualStyleBackColor = true;
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.CausesValidation = false;
            // With CausesValidation false, pressing Cancel does not validate the focused control,
            // so a bad RMS entry cannot stop the dialog from closing. CancelButton below maps Esc
            // to this button.
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Location = new System.Drawing.Point(472, 185);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(75, 23);
            this.ButtonCancel.TabIndex = 8;
            this.ButtonCancel.Text = "Cancel";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // SettingsGroupBox
            // 
            this.SettingsGroupBox.Controls.Add(this.TypeComboBox);
            this.SettingsGroupBox.Controls.Add(this.SelectTypeLabel);
            this.SettingsGroupBox.Controls.Add(this.DuctFamilyPictureBox);
            this.SettingsGroupBox.Controls.Add(this.SelectDuctSystemType);
            this.SettingsGroupBox.Controls.Add(this.MepSystemTypeComboBox);
            this.SettingsGroupBox.Controls.Add(this.SelectLevelComboBox);
            this.SettingsGroupBox.Controls.Add(this.MaximumRmsErrorTextBox);
            this.SettingsGroupBox.Controls.Add(this.MaximumRmsErrorLabel);
            this.SettingsGroupBox.Controls.Add(this.FamilyComboBox);
            this.SettingsGroupBox.Controls.Add(this.SelectFamilyLabel);
            this.SettingsGroupBox.Controls.Add(this.SelectLevelLabel);
            this.SettingsGroupBox.Location = new System.Drawing.Point(12, 12);
            this.SettingsGroupBox.Name = "SettingsGroupBox";
            this.SettingsGroupBox.Size = new System.Drawing.Size(535, 167);
            this.SettingsGroupBox.TabIndex = 1;
            this.SettingsGroupBox.TabStop = false;
            this.SettingsGroupBox.Text = "Settings";
            // 
            // TypeComboBox
            // 
            this.TypeComboBox.BackColor = System.Drawing.SystemColors.Window;
            // DropDownList blocks typed text, so SelectedItem can only be an item from the data
            // source.
            this.TypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.TypeComboBox.FormattingEnabled = true;
            this.TypeComboBox.Location = new System.Drawing.Point(171, 130);
            this.TypeComboBox.Name = "TypeComboBox";
            this.TypeComboBox.Size = new System.Drawing.Size(196, 21);
            this.TypeComboBox.TabIndex = 6;
            // Changing the duct type only redraws the preview picture; it does not touch the other
            // lists.
            this.TypeComboBox.SelectedIndexChanged += new System.EventHandler(this.DuctFamilyComboBox_SelectedIndexChanged);
            // 
            // SelectTypeLabel
            // 
            this.SelectTypeLabel.AutoSize = true;
            this.SelectTypeLabel.Location = new System.Drawing.Point(9, 133);
            this.SelectTypeLabel.Name = "SelectTypeLabel";
            this.SelectTypeLabel.Size = new System.Drawing.Size(60, 13);
            this.SelectTypeLabel.TabIndex = 16;
            this.SelectTypeLabel.Text = "Select type";
            // 
            // DuctFamilyPictureBox
            // 
            this.DuctFamilyPictureBox.Location = new System.Drawing.Point(393, 26);
            this.DuctFamilyPictureBox.Name = "DuctFamilyPictureBox";
            this.DuctFamilyPictureBox.Size = new System.Drawing.Size(124, 120);
            this.DuctFamilyPictureBox.TabIndex = 3;
            this.DuctFamilyPictureBox.TabStop = false;
            // 
            // SelectDuctSystemType
            // 
            this.SelectDuctSystemType.AutoSize = true;
            this.SelectDuctSystemType.Location = new System.Drawing.Point(9, 79);
            this.SelectDuctSystemType.Name = "SelectDuctSystemType";
            this.SelectDuctSystemType.Size = new System.Drawing.Size(119, 13);
            this.SelectDuctSystemType.TabIndex = 15;
            this.SelectDuctSystemType.Text = "Select duct system type";
            // 
            // MepSystemTypeComboBox
            // 
            this.MepSystemTypeComboBox.AllowDrop = true;
            // DropDownList again, so FitDuctOutput's direct cast to MEPSystemType only ever sees
            // items from the system type list.
            this.MepSystemTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MepSystemTypeComboBox.FormattingEnabled = true;
            this.MepSystemTypeComboBox.Location = new System.Drawing.Point(171, 76);
            this.MepSystemTypeComboBox.Name = "MepSystemTypeComboBox";
            this.MepSystemTypeComboBox.Size = new System.Drawing.Size(196, 21);
            this.MepSystemTypeComboBox.TabIndex = 4;
            // 
            // SelectLevelComboBox
            // 
            this.SelectLevelComboBox.BackColor = System.Drawing.SystemColors.Window;
            this.SelectLevelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.SelectLevelComboBox.FormattingEnabled = true;
            this.SelectLevelComboBox.Location = new System.Drawing.Point(171, 49);
            this.SelectLevelComboBox.Name = "SelectLevelComboBox";
            this.SelectLevelComboBox.Size = new System.Drawing.Size(196, 21);
            this.SelectLevelComboBox.TabIndex = 3;
            // 
            // MaximumRmsErrorTextBox
            // 
            this.MaximumRmsErrorTextBox.Location = new System.Drawing.Point(171, 23);
            this.MaximumRmsErrorTextBox.Name = "MaximumRmsErrorTextBox";
            this.MaximumRmsErrorTextBox.Size = new System.Drawing.Size(196, 20);
            this.MaximumRmsErrorTextBox.TabIndex = 2;
            // 
            // MaximumRmsErrorLabel
            // 
            this.MaximumRmsErrorLabel.AutoSize = true;
            this.MaximumRmsErrorLabel.Location = new System.Drawing.Point(9, 26);
            this.MaximumRmsErrorLabel.Name = "MaximumRmsErrorLabel";
            this.MaximumRmsErrorLabel.Size = new System.Drawing.Size(102, 13);
            this.MaximumRmsErrorLabel.TabIndex = 4;
            this.MaximumRmsErrorLabel.Text = "Maximum RMS error";
            // 
            // FamilyComboBox
            // 
            this.FamilyComboBox.BackColor = System.Drawing.SystemColors.Window;
            // DropDownList keeps the family choice to one of the collected names, so the filter in
            // the type list handler always compares against a real FamilyName.
            this.FamilyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.FamilyComboBox.FormattingEnabled = true;
            this.FamilyComboBox.Location = new System.Drawing.Point(171, 103);
            this.FamilyComboBox.Name = "FamilyComboBox";
            this.FamilyComboBox.Size = new System.Drawing.Size(196, 21);
            this.FamilyComboBox.TabIndex = 5;
            // Changing the family runs the handler that rebuilds the type list from
            // _data.DuctTypes.
            this.FamilyComboBox.SelectedIndexChanged += new System.EventHandler(this.DuctTypeComboBox_SelectedIndexChanged);
            // 
            // SelectFamilyLabel
            // 
            this.SelectFamilyLabel.AutoSize = true;
            this.SelectFamilyLabel.Location = new System.Drawing.Point(9, 106);
            this.SelectFamilyLabel.Name = "SelectFamilyLabel";
            this.SelectFamilyLabel.Size = new System.Drawing.Size(66, 13);
            this.SelectFamilyLabel.TabIndex = 2;
            this.SelectFamilyLabel.Text = "Select family";
            // 
            // SelectLevelLabel
            // 
            this.SelectLevelLabel.AutoSize = true;
            this.SelectLevelLabel.Location = new System.Drawing.Point(9, 52);
            this.SelectLevelLabel.Name = "SelectLevelLabel";
            this.SelectLevelLabel.Size = new System.Drawing.Size(62, 13);
            this.SelectLevelLabel.TabIndex = 0;
            this.SelectLevelLabel.Text = "Select level";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // FitDuctForm
            // 
            this.AcceptButton = this.ButtonOk;
            // Font-based autoscaling is measured against a 6 by 13 font, so the layout grows with
            // larger system fonts.
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(559, 217);
            this.Controls.Add(this.SettingsGroupBox);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.ButtonOk);
            // The fixed border and the hidden maximize and minimize boxes keep the dialog at its
            // designed size.
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            // The designer icon is loaded from the form's resources, then replaced when Localize
            // sets the CloudWorx icon.
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FitDuctForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Fit Duct";
            this.SettingsGroupBox.ResumeLayout(false);
            this.SettingsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DuctFamilyPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            // ResumeLayout(false) ends the suspension without forcing a layout pass right away;
            // the group box got its own PerformLayout above.
            this.ResumeLayout(false);

        }
        #endregion    
    }
}
