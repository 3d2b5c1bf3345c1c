/*
 * Shows a dialog that collects the settings for fitting pipes in a Revit document and returns them
 * as a single FitPipeOutput. The constructor builds the controls, hands the error provider and RMS
 * text box to the base form's InitForm, and then matches the catalog group's enabled state to its
 * checkbox. The overridden Localize, InitControls, InitValidators, InitDefaultValues and
 * SaveParameters methods are hooks for the base class. The combo boxes are bound to lists from the
 * FitPipeInput. Insulation thickness is the only setting this form keeps in its own field, which
 * it reads from and writes to FitParameters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;

using Autodesk.Revit.DB.Plumbing;
using CloudWorx.UI;
using CloudWorx.UIDialog.BaseForms;
using CloudWorx.Utils.CatalogUtils;

namespace CloudWorx.UIDialog;

public class FitPipeForm : BaseFittingForm
{
	/// <summary>
	/// Supplies the document passed to the base constructor and the Revit lists that InitControls
	/// binds to the combo boxes.
	/// </summary>
	private readonly FitPipeInput _data;

	/// <summary>
	/// Loaded from FitParameters in InitDefaultValues, changed from the text box only through the
	/// validator callback, and saved back in SaveParameters.
	/// </summary>
	private double insulationThickness;

	private System.ComponentModel.IContainer components;

	private Label MaxRmsErrorLabel;

	private TextBox MaximumRMSErrorTextBox;

	private Label SelectPickTypeLabel;

	private ComboBox PickTypeComboBox;

	private Button OkButton;

	private Button ButtonCancel;

	private ErrorProvider errorProvider1;

	private Label SelectPipeSystemType;

	private ComboBox SystemTypeComboBox;

	private ComboBox LevelComboBox;

	private Label SelectLevelLabel;

	private CheckBox CreateInsulationCheckBox;

	private GroupBox InsulationGroupBox;

	private Label InsulationThicknessLabel;

	private TextBox InsulationTextBox;

	private ComboBox FamilyComboBox;

	private Label SelectPipeTypeLabel;

	private GroupBox SettingsGroupBox;

	private PictureBox FamilyPictureBox;

	private ComboBox PipeSegmentComboBox;

	private Label SelectPipeSegmentLabel;

	private CheckBox AlignPipeCheckBox;

	private GroupBox CatalogSettingsGroupBox;

	private Label StandartsLabel;

	private ComboBox StandartsCombobox;

	private CheckBox UseCatalogCheckBox;

	/// <summary>
	/// Built fresh from the controls' current state on every read. FamilyComboBox has no
	/// ValueMember, so its SelectedValue is the selected PipeType object itself.
	/// InsulationThickness comes from the validated field, not from the text box, so text that
	/// failed validation is not read here.
	/// </summary>
	public FitPipeOutput FitPipeOutput
	{
		get
		{
			return new FitPipeOutput
			{
				PickType = PickTypeComboBox.Text,
				PipeType = (PipeType)FamilyComboBox.SelectedValue,
				Level = (Level)LevelComboBox.SelectedItem,
				PipeSegment = (PipeSegment)PipeSegmentComboBox.SelectedItem,
				CreateInsulation = CreateInsulationCheckBox.Checked,
				PipingSystemType = (PipingSystemType)SystemTypeComboBox.SelectedItem,
				InsulationThickness = insulationThickness,
				AlignPipe = AlignPipeCheckBox.Checked,
				UseCatalog = UseCatalogCheckBox.Checked,
				Catalog = StandartsCombobox.SelectedItem.ToString()
			};
		}
	}

	public FitPipeForm(FitPipeInput data)
		: base(data.Document)
	{
		_data = data;
		InitializeComponent();
		InitForm(errorProvider1, MaximumRMSErrorTextBox);
		// Called by hand because CheckedChanged fires only on a change, so without this call the
		// catalog group would not match the checkbox's initial state.
		UseCatalogCheckBox_CheckedChanged(this, EventArgs.Empty);
	}

	protected override void Localize()
	{
		base.Icon = Properties.Resources.CloudWorx;
		base.Text = ResManager.GetString(Properties.Resources.FitPipe);
		SettingsGroupBox.Text = ResManager.GetString(Properties.Resources.Settings);
		MaxRmsErrorLabel.Text = ResManager.GetString(Properties.Resources.MaximumRMSError);
		SelectPipeTypeLabel.Text = ResManager.GetString(Properties.Resources.SelectPipeType);
		SelectPipeSegmentLabel.Text = ResManager.GetString(Properties.Resources.SelectPipeSegment);
		SelectPickTypeLabel.Text = ResManager.GetString(Properties.Resources.SelectPickType);
		SelectLevelLabel.Text = ResManager.GetString(Properties.Resources.SelectLevel);
		SelectPipeSystemType.Text = ResManager.GetString(Properties.Resources.SelectPipeSystemType);
		CreateInsulationCheckBox.Text = ResManager.GetString(Properties.Resources.CreateInsulation);
		InsulationGroupBox.Text = ResManager.GetString(Properties.Resources.InsulationSettings);
		InsulationThicknessLabel.Text = ResManager.GetString(Properties.Resources.InsulationThickness);
		OkButton.Text = ResManager.GetString(Properties.Resources.BtnOK);
		ButtonCancel.Text = ResManager.GetString(Properties.Resources.BtnCancel);
		AlignPipeCheckBox.Text = ResManager.GetString(Properties.Resources.AlignPipeCheckboxText);
		CatalogSettingsGroupBox.Text = ResManager.GetString(Properties.Resources.UI_CatalogSettingsText);
		StandartsLabel.Text = ResManager.GetString(Properties.Resources.Standard);
		UseCatalogCheckBox.Text = ResManager.GetString(Properties.Resources.UseCatalog);
	}

	protected override void SetLocalizedToolTips()
	{
		HintToolTip.SetToolTip(AlignPipeCheckBox, ResManager.GetString(Properties.Resources.HelpAlignPipe));
		HintToolTip.SetToolTip(MaxRmsErrorLabel, ResManager.GetString(Properties.Resources.HelpRMSError));
		HintToolTip.SetToolTip(MaximumRMSErrorTextBox, ResManager.GetString(Properties.Resources.HelpRMSError));
	}

	protected override void InitValidators()
	{
		base.InitValidators();
		// This callback is the only place where text typed into the insulation box reaches
		// insulationThickness; text that TryParseInsulationThickness rejects leaves the field at
		// its previous value.
		new ValidationHelper<double>(InsulationTextBox, errorProvider1, TryParseInsulationThickness, delegate(double insulation)
		{
			insulationThickness = insulation;
		}, ResManager.GetString(Properties.Resources.Validation_PositiveValueMessage));
	}

	protected override void InitControls()
	{
		PickTypeComboBox.Items.AddRange(new object[4]
		{
			ResManager.GetString(Properties.Resources.PickTypePickPoint),
			ResManager.GetString(Properties.Resources.PickTypeBox),
			ResManager.GetString(Properties.Resources.PickTypePolygon),
			ResManager.GetString(Properties.Resources.PickTypeCircle)
		});
		// Assigning Text to a DropDownList combo selects the item with matching text, which makes
		// pick-point the default choice.
		PickTypeComboBox.Text = ResManager.GetString(Properties.Resources.PickTypePickPoint);
		LevelComboBox.DataSource = _data.Levels;
		LevelComboBox.DisplayMember = "Name";
		SystemTypeComboBox.DataSource = _data.PipeSystemTypes;
		SystemTypeComboBox.DisplayMember = "Name";
		PipeSegmentComboBox.DataSource = _data.PipeSegments;
		PipeSegmentComboBox.DisplayMember = "Name";
		FamilyComboBox.DataSource = _data.PipeTypes;
		FamilyComboBox.DisplayMember = "Name";
		MaximumRMSErrorTextBox.Text = RevitVerUtil.FormatLength(_units, MaximumRMSError, null);
		// Shows whatever insulationThickness holds at this point, formatted as a length in the
		// form's units.
		InsulationTextBox.Text = RevitVerUtil.FormatLength(_units, insulationThickness, null);
		// Matches the insulation group's enabled state to the checkbox; the handler ignores its
		// arguments, so nulls are accepted.
		CreateInsulationCheckBox_CheckedChanged(null, null);
		StandartsCombobox.DataSource = CloudWorx.Utils.CatalogUtils.CatalogUtility.GetPipeStandards();
	}

	protected override IEnumerable<Control> GetControls()
	{
		return new List<Control>
		{
			MaximumRMSErrorTextBox, FamilyComboBox, PipeSegmentComboBox, PickTypeComboBox, LevelComboBox, SystemTypeComboBox, CreateInsulationCheckBox, InsulationTextBox, AlignPipeCheckBox, UseCatalogCheckBox,
			StandartsCombobox
		};
	}

	protected override void InitDefaultValues()
	{
		base.InitDefaultValues();
		// Runs after the base defaults and restores the last saved thickness.
		insulationThickness = FitParameters.InsulationThickness;
	}

	protected override void SaveParameters()
	{
		// Written before the base call, so the value is already in FitParameters when the base
		// save runs.
		FitParameters.InsulationThickness = insulationThickness;
		base.SaveParameters();
	}

	private void CreateInsulationCheckBox_CheckedChanged(object sender, EventArgs e)
	{
		InsulationGroupBox.Enabled = CreateInsulationCheckBox.Checked;
	}

	private void FamilyComboBox_SelectedIndexChanged(object sender, EventArgs e)
	{
		// Casts SelectedValue to PipeType and draws that type's preview at the picture box's
		// current size each time the selection changes.
		FamilyPictureBox.Image = ((PipeType)FamilyComboBox.SelectedValue).GetPreviewImage(FamilyPictureBox.Size);
	}

	private void UseCatalogCheckBox_CheckedChanged(object sender, EventArgs e)
	{
		CatalogSettingsGroupBox.Enabled = UseCatalogCheckBox.Checked;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Designer layout. ButtonCancel has CausesValidation off, so the dialog can be cancelled while
	/// a field holds invalid text. AcceptButton and CancelButton connect Enter and Escape to OK and
	/// Cancel.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(CloudWorx.UIDialog.FitPipeForm));
		this.MaxRmsErrorLabel = new System.Windows.Forms.Label();
		this.MaximumRMSErrorTextBox = new System.Windows.Forms.TextBox();
		this.SelectPickTypeLabel = new System.Windows.Forms.Label();
		this.PickTypeComboBox = new System.Windows.Forms.ComboBox();
		this.OkButton = new System.Windows.Forms.Button();
		this.ButtonCancel = new System.Windows.Forms.Button();
		this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
		this.SelectPipeSystemType = new System.Windows.Forms.Label();
		this.SystemTypeComboBox = new System.Windows.Forms.ComboBox();
		this.LevelComboBox = new System.Windows.Forms.ComboBox();
		this.SelectLevelLabel = new System.Windows.Forms.Label();
		this.CreateInsulationCheckBox = new System.Windows.Forms.CheckBox();
		this.InsulationTextBox = new System.Windows.Forms.TextBox();
		this.InsulationThicknessLabel = new System.Windows.Forms.Label();
		this.InsulationGroupBox = new System.Windows.Forms.GroupBox();
		this.FamilyComboBox = new System.Windows.Forms.ComboBox();
		this.SelectPipeTypeLabel = new System.Windows.Forms.Label();
		this.SettingsGroupBox = new System.Windows.Forms.GroupBox();
		this.PipeSegmentComboBox = new System.Windows.Forms.ComboBox();
		this.SelectPipeSegmentLabel = new System.Windows.Forms.Label();
		this.FamilyPictureBox = new System.Windows.Forms.PictureBox();
		this.AlignPipeCheckBox = new System.Windows.Forms.CheckBox();
		this.CatalogSettingsGroupBox = new System.Windows.Forms.GroupBox();
		this.UseCatalogCheckBox = new System.Windows.Forms.CheckBox();
		this.StandartsLabel = new System.Windows.Forms.Label();
		this.StandartsCombobox = new System.Windows.Forms.ComboBox();
		((System.ComponentModel.ISupportInitialize)this.errorProvider1).BeginInit();
		this.InsulationGroupBox.SuspendLayout();
		this.SettingsGroupBox.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)this.FamilyPictureBox).BeginInit();
		this.CatalogSettingsGroupBox.SuspendLayout();
		base.SuspendLayout();
		this.MaxRmsErrorLabel.AutoSize = true;
		this.MaxRmsErrorLabel.Location = new System.Drawing.Point(8, 32);
		this.MaxRmsErrorLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this.MaxRmsErrorLabel.Name = "MaxRmsErrorLabel";
		this.MaxRmsErrorLabel.Size = new System.Drawing.Size(136, 17);
		this.MaxRmsErrorLabel.TabIndex = 1;
		this.MaxRmsErrorLabel.Text = "Maximum RMS Error";
		this.MaximumRMSErrorTextBox.Location = new System.Drawing.Point(206, 28);
		this.MaximumRMSErrorTextBox.Margin = new System.Windows.Forms.Padding(4);
		this.MaximumRMSErrorTextBox.Name = "MaximumRMSErrorTextBox";
		this.MaximumRMSErrorTextBox.Size = new System.Drawing.Size(316, 22);
		this.MaximumRMSErrorTextBox.TabIndex = 2;
		this.SelectPickTypeLabel.AutoSize = true;
		this.SelectPickTypeLabel.Location = new System.Drawing.Point(8, 130);
		this.SelectPickTypeLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this.SelectPickTypeLabel.Name = "SelectPickTypeLabel";
		this.SelectPickTypeLabel.Size = new System.Drawing.Size(109, 17);
		this.SelectPickTypeLabel.TabIndex = 7;
		this.SelectPickTypeLabel.Text = "Select PickType";
		this.PickTypeComboBox.AllowDrop = true;
		this.PickTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.PickTypeComboBox.FormattingEnabled = true;
		this.PickTypeComboBox.Location = new System.Drawing.Point(206, 126);
		this.PickTypeComboBox.Margin = new System.Windows.Forms.Padding(4);
		this.PickTypeComboBox.Name = "PickTypeComboBox";
		this.PickTypeComboBox.Size = new System.Drawing.Size(316, 24);
		this.PickTypeComboBox.TabIndex = 8;
		this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.OkButton.Location = new System.Drawing.Point(592, 450);
		this.OkButton.Margin = new System.Windows.Forms.Padding(4);
		this.OkButton.Name = "OkButton";
		this.OkButton.Size = new System.Drawing.Size(100, 28);
		this.OkButton.TabIndex = 18;
		this.OkButton.Text = "OK";
		this.OkButton.UseVisualStyleBackColor = true;
		this.ButtonCancel.CausesValidation = false;
		this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.ButtonCancel.Location = new System.Drawing.Point(700, 450);
		this.ButtonCancel.Margin = new System.Windows.Forms.Padding(4);
		this.ButtonCancel.Name = "ButtonCancel";
		this.ButtonCancel.Size = new System.Drawing.Size(100, 28);
		this.ButtonCancel.TabIndex = 19;
		this.ButtonCancel.Text = "Cancel";
		this.ButtonCancel.UseVisualStyleBackColor = true;
		this.errorProvider1.ContainerControl = this;
		this.SelectPipeSystemType.AutoSize = true;
		this.SelectPipeSystemType.Location = new System.Drawing.Point(8, 197);
		this.SelectPipeSystemType.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this.SelectPipeSystemType.Name = "SelectPipeSystemType";
		this.SelectPipeSystemType.Size = new System.Drawing.Size(157, 17);
		this.SelectPipeSystemType.TabIndex = 11;
		this.SelectPipeSystemType.Text = "Select pipe system type";
		this.SystemTypeComboBox.AllowDrop = true;
		this.SystemTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.SystemTypeComboBox.FormattingEnabled = true;
		this.SystemTypeComboBox.Location = new System.Drawing.Point(206, 194);
		this.SystemTypeComboBox.Margin = new System.Windows.Forms.Padding(4);
		this.SystemTypeComboBox.Name = "SystemTypeComboBox";
		this.SystemTypeComboBox.Size = new System.Drawing.Size(316, 24);
		this.SystemTypeComboBox.TabIndex = 12;
		this.LevelComboBox.AllowDrop = true;
		this.LevelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.LevelComboBox.FormattingEnabled = true;
		this.LevelComboBox.Location = new System.Drawing.Point(206, 160);
		this.LevelComboBox.Margin = new System.Windows.Forms.Padding(4);
		this.LevelComboBox.Name = "LevelComboBox";
		this.LevelComboBox.Size = new System.Drawing.Size(316, 24);
		this.LevelComboBox.TabIndex = 10;
		this.SelectLevelLabel.AutoSize = true;
		this.SelectLevelLabel.Location = new System.Drawing.Point(8, 164);
		this.SelectLevelLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this.SelectLevelLabel.Name = "SelectLevelLabel";
		this.SelectLevelLabel.Size = new System.Drawing.Size(85, 17);
		this.SelectLevelLabel.TabIndex = 9;
		this.SelectLevelLabel.Text = "Select Level";
		this.CreateInsulationCheckBox.AutoSize = true;
		this.CreateInsulationCheckBox.Location = new System.Drawing.Point(28, 261);
		this.CreateInsulationCheckBox.Margin = new System.Windows.Forms.Padding(4);
		this.CreateInsulationCheckBox.Name = "CreateInsulationCheckBox";
		this.CreateInsulationCheckBox.Size = new System.Drawing.Size(136, 21);
		this.CreateInsulationCheckBox.TabIndex = 13;
		this.CreateInsulationCheckBox.Text = "Create Insulation";
		this.CreateInsulationCheckBox.UseVisualStyleBackColor = true;
		this.CreateInsulationCheckBox.CheckedChanged += new System.EventHandler(CreateInsulationCheckBox_CheckedChanged);
		this.InsulationTextBox.Location = new System.Drawing.Point(206, 23);
		this.InsulationTextBox.Margin = new System.Windows.Forms.Padding(4);
		this.InsulationTextBox.Name = "InsulationTextBox";
		this.InsulationTextBox.Size = new System.Drawing.Size(316, 22);
		this.InsulationTextBox.TabIndex = 17;
		this.InsulationThicknessLabel.AutoSize = true;
		this.InsulationThicknessLabel.Location = new System.Drawing.Point(8, 27);
		this.InsulationThicknessLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this.InsulationThicknessLabel.Name = "InsulationThicknessLabel";
		this.InsulationThicknessLabel.Size = new System.Drawing.Size(136, 17);
		this.InsulationThicknessLabel.TabIndex = 16;
		this.InsulationThicknessLabel.Text = "Insulation Thickness";
		this.InsulationGroupBox.Controls.Add(this.InsulationThicknessLabel);
		this.InsulationGroupBox.Controls.Add(this.InsulationTextBox);
		this.InsulationGroupBox.Location = new System.Drawing.Point(16, 290);
		this.InsulationGroupBox.Margin = new System.Windows.Forms.Padding(4);
		this.InsulationGroupBox.Name = "InsulationGroupBox";
		this.InsulationGroupBox.Padding = new System.Windows.Forms.Padding(4);
		this.InsulationGroupBox.Size = new System.Drawing.Size(568, 68);
		this.InsulationGroupBox.TabIndex = 15;
		this.InsulationGroupBox.TabStop = false;
		this.InsulationGroupBox.Text = "Insulation settings";
		this.FamilyComboBox.AllowDrop = true;
		this.FamilyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.FamilyComboBox.FormattingEnabled = true;
		this.FamilyComboBox.Location = new System.Drawing.Point(206, 60);
		this.FamilyComboBox.Margin = new System.Windows.Forms.Padding(4);
		this.FamilyComboBox.Name = "FamilyComboBox";
		this.FamilyComboBox.Size = new System.Drawing.Size(316, 24);
		this.FamilyComboBox.TabIndex = 4;
		this.FamilyComboBox.SelectedIndexChanged += new System.EventHandler(FamilyComboBox_SelectedIndexChanged);
		this.SelectPipeTypeLabel.AutoSize = true;
		this.SelectPipeTypeLabel.Location = new System.Drawing.Point(8, 64);
		this.SelectPipeTypeLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this.SelectPipeTypeLabel.Name = "SelectPipeTypeLabel";
		this.SelectPipeTypeLabel.Size = new System.Drawing.Size(109, 17);
		this.SelectPipeTypeLabel.TabIndex = 3;
		this.SelectPipeTypeLabel.Text = "Select pipe type";
		this.SettingsGroupBox.Controls.Add(this.PipeSegmentComboBox);
		this.SettingsGroupBox.Controls.Add(this.SelectPipeSegmentLabel);
		this.SettingsGroupBox.Controls.Add(this.FamilyPictureBox);
		this.SettingsGroupBox.Controls.Add(this.MaxRmsErrorLabel);
		this.SettingsGroupBox.Controls.Add(this.FamilyComboBox);
		this.SettingsGroupBox.Controls.Add(this.SelectPipeTypeLabel);
		this.SettingsGroupBox.Controls.Add(this.SelectPipeSystemType);
		this.SettingsGroupBox.Controls.Add(this.MaximumRMSErrorTextBox);
		this.SettingsGroupBox.Controls.Add(this.SystemTypeComboBox);
		this.SettingsGroupBox.Controls.Add(this.PickTypeComboBox);
		this.SettingsGroupBox.Controls.Add(this.LevelComboBox);
		this.SettingsGroupBox.Controls.Add(this.SelectPickTypeLabel);
		this.SettingsGroupBox.Controls.Add(this.SelectLevelLabel);
		this.SettingsGroupBox.Location = new System.Drawing.Point(16, 14);
		this.SettingsGroupBox.Margin = new System.Windows.Forms.Padding(4);
		this.SettingsGroupBox.Name = "SettingsGroupBox";
		this.SettingsGroupBox.Padding = new System.Windows.Forms.Padding(4);
		this.SettingsGroupBox.Size = new System.Drawing.Size(784, 234);
		this.SettingsGroupBox.TabIndex = 0;
		this.SettingsGroupBox.TabStop = false;
		this.SettingsGroupBox.Text = "Settings";
		this.PipeSegmentComboBox.AllowDrop = true;
		this.PipeSegmentComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.PipeSegmentComboBox.FormattingEnabled = true;
		this.PipeSegmentComboBox.Location = new System.Drawing.Point(206, 94);
		this.PipeSegmentComboBox.Margin = new System.Windows.Forms.Padding(4);
		this.PipeSegmentComboBox.Name = "PipeSegmentComboBox";
		this.PipeSegmentComboBox.Size = new System.Drawing.Size(316, 24);
		this.PipeSegmentComboBox.TabIndex = 6;
		this.SelectPipeSegmentLabel.AutoSize = true;
		this.SelectPipeSegmentLabel.Location = new System.Drawing.Point(8, 98);
		this.SelectPipeSegmentLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this.SelectPipeSegmentLabel.Name = "SelectPipeSegmentLabel";
		this.SelectPipeSegmentLabel.Size = new System.Drawing.Size(136, 17);
		this.SelectPipeSegmentLabel.TabIndex = 5;
		this.SelectPipeSegmentLabel.Text = "Select pipe segment";
		this.FamilyPictureBox.Location = new System.Drawing.Point(563, 28);
		this.FamilyPictureBox.Margin = new System.Windows.Forms.Padding(4);
		this.FamilyPictureBox.Name = "FamilyPictureBox";
		this.FamilyPictureBox.Size = new System.Drawing.Size(192, 151);
		this.FamilyPictureBox.TabIndex = 19;
		this.FamilyPictureBox.TabStop = false;
		this.AlignPipeCheckBox.AutoSize = true;
		this.AlignPipeCheckBox.Location = new System.Drawing.Point(222, 261);
		this.AlignPipeCheckBox.Margin = new System.Windows.Forms.Padding(4);
		this.AlignPipeCheckBox.Name = "AlignPipeCheckBox";
		this.AlignPipeCheckBox.Size = new System.Drawing.Size(93, 21);
		this.AlignPipeCheckBox.TabIndex = 14;
		this.AlignPipeCheckBox.Text = "Align Pipe";
		this.AlignPipeCheckBox.UseVisualStyleBackColor = true;
		this.CatalogSettingsGroupBox.Controls.Add(this.StandartsLabel);
		this.CatalogSettingsGroupBox.Controls.Add(this.StandartsCombobox);
		this.CatalogSettingsGroupBox.Location = new System.Drawing.Point(16, 396);
		this.CatalogSettingsGroupBox.Margin = new System.Windows.Forms.Padding(4);
		this.CatalogSettingsGroupBox.Name = "catalogSettingsGroupBox";
		this.CatalogSettingsGroupBox.Padding = new System.Windows.Forms.Padding(4);
		this.CatalogSettingsGroupBox.Size = new System.Drawing.Size(568, 61);
		this.CatalogSettingsGroupBox.TabIndex = 20;
		this.CatalogSettingsGroupBox.TabStop = false;
		this.CatalogSettingsGroupBox.Text = "Catalog settings";
		this.UseCatalogCheckBox.AutoSize = true;
		this.UseCatalogCheckBox.Location = new System.Drawing.Point(28, 367);
		this.UseCatalogCheckBox.Margin = new System.Windows.Forms.Padding(4);
		this.UseCatalogCheckBox.Name = "useCatalogCheckBox";
		this.UseCatalogCheckBox.Size = new System.Drawing.Size(107, 21);
		this.UseCatalogCheckBox.TabIndex = 14;
		this.UseCatalogCheckBox.Text = "Use Catalog";
		this.UseCatalogCheckBox.UseVisualStyleBackColor = true;
		this.UseCatalogCheckBox.CheckedChanged += new System.EventHandler(UseCatalogCheckBox_CheckedChanged);
		this.StandartsLabel.AutoSize = true;
		this.StandartsLabel.Location = new System.Drawing.Point(8, 26);
		this.StandartsLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
		this.StandartsLabel.Name = "label1";
		this.StandartsLabel.Size = new System.Drawing.Size(105, 17);
		this.StandartsLabel.TabIndex = 15;
		this.StandartsLabel.Text = "Select Standart";
		this.StandartsCombobox.AllowDrop = true;
		this.StandartsCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.StandartsCombobox.FormattingEnabled = true;
		this.StandartsCombobox.Location = new System.Drawing.Point(206, 23);
		this.StandartsCombobox.Margin = new System.Windows.Forms.Padding(4);
		this.StandartsCombobox.Name = "catalogsCombobox";
		this.StandartsCombobox.Size = new System.Drawing.Size(316, 24);
		this.StandartsCombobox.TabIndex = 16;
		base.AcceptButton = this.OkButton;
		base.AutoScaleDimensions = new System.Drawing.SizeF(8f, 16f);
		base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		base.CancelButton = this.ButtonCancel;
		base.ClientSize = new System.Drawing.Size(816, 491);
		base.Controls.Add(this.CatalogSettingsGroupBox);
		base.Controls.Add(this.AlignPipeCheckBox);
		base.Controls.Add(this.UseCatalogCheckBox);
		base.Controls.Add(this.SettingsGroupBox);
		base.Controls.Add(this.CreateInsulationCheckBox);
		base.Controls.Add(this.InsulationGroupBox);
		base.Controls.Add(this.ButtonCancel);
		base.Controls.Add(this.OkButton);
		base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		base.Icon = (System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon");
		base.KeyPreview = true;
		base.Margin = new System.Windows.Forms.Padding(4);
		base.MaximizeBox = false;
		base.MinimizeBox = false;
		base.Name = "FitPipeForm";
		base.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		this.Text = "Fit Pipe";
		((System.ComponentModel.ISupportInitialize)this.errorProvider1).EndInit();
		this.InsulationGroupBox.ResumeLayout(false);
		this.InsulationGroupBox.PerformLayout();
		this.SettingsGroupBox.ResumeLayout(false);
		this.SettingsGroupBox.PerformLayout();
		((System.ComponentModel.ISupportInitialize)this.FamilyPictureBox).EndInit();
		this.CatalogSettingsGroupBox.ResumeLayout(false);
		this.CatalogSettingsGroupBox.PerformLayout();
		base.ResumeLayout(false);
		base.PerformLayout();
	}

	/// <summary>
	/// Accepts the text only when WinFormUtil.TrySetPositive reads it as a positive value under the
	/// form's _units.
	/// </summary>
	private bool TryParseInsulationThickness(string text, out double value)
	{
		return WinFormUtil.TrySetPositive(text, _units, out value);
	}
}
