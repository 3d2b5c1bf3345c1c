/*
 * A Revit dialog that collects door-fitting settings and exposes them through
 * IRectangleFitSettings: recess depth, manual sill height, the auto-detection flag and the chosen
 * family. It fills in the base form's hooks for localization, tooltips, validators, initial
 * control values and the list of input controls. Validators parse text in the document's units and
 * store accepted values in RecessDepth and ManualSillHeight. Checkbox handlers switch which inputs
 * are enabled or visible, and choosing a family shows a preview of its first symbol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CloudWorx.UI;
using CloudWorx.UIDialog.BaseForms;
using CloudWorx.Utils;
using DialogResult = System.Windows.Forms.DialogResult;
using Label = System.Windows.Forms.Label;

namespace CloudWorx.UIDialog;

public class FitDoorForm : BaseFittingForm, IRectangleFitSettings, IDisposable
{
    /// <summary>
    /// Supplies the Revit document, the length units used for parsing and formatting, and the
    /// families offered in the combo box.
    /// </summary>
    private readonly RectangleFitterContainer _data;
    private System.ComponentModel.IContainer? components;
    private System.Windows.Forms.Button? ButtonCancel;
    private System.Windows.Forms.Button? ButtonOk;
    private System.Windows.Forms.TextBox? MaxRecessDepthTextBox;
    private Label? MaxRecessDepthLabel;
    private Label? SelectFamilyLabel;
    private System.Windows.Forms.ComboBox? FamilyTypeComboBox;
    private System.Windows.Forms.ErrorProvider? errorProvider1;
    private System.Windows.Forms.PictureBox? SelectedTypePictureBox;
    private System.Windows.Forms.CheckBox? AutolSillHeightCheckBox;
    private System.Windows.Forms.TextBox? SillHeightTextBox;
    private Label? SillHeightLabel;
    private System.Windows.Forms.CheckBox? UseAutoDetectionCheckBox;
    private System.Windows.Forms.TextBox? MaximumRMSErrorTextBox;
    private Label? MaxRmsErrorLabel;

    /// <summary>
    /// InitializeComponent must run before InitForm, because InitForm receives errorProvider1 and
    /// MaximumRMSErrorTextBox, which stay null until the designer code creates them.
    /// </summary>
    public FitDoorForm(RectangleFitterContainer data) : base(data.Document)
    {
        _data = data;
        InitializeComponent();
        InitForm(errorProvider1!, MaximumRMSErrorTextBox!);
    }

    /// <summary>
    /// RecessDepth and ManualSillHeight are written only by the validators in InitValidators, so
    /// each stays 0 until its text box passes validation.
    /// </summary>
    public double RecessDepth { get; private set; }
    public bool UseAutoDetect => UseAutoDetectionCheckBox!.Checked;
    /// <summary>
    /// The cast works because InitControls binds the combo box to Tuple&lt;Family, string&gt;
    /// items. With no selection the cast yields null and reading Item1 throws.
    /// </summary>
    public Family SelectedFamily => ((Tuple<Family, string>)FamilyTypeComboBox!.SelectedItem).Item1;

    /// <summary>
    /// The checkbox means automatic sill height, so a manual height applies only when it is
    /// unchecked. The designer checks it by default.
    /// </summary>
    public bool DoManualSillHeight => !AutolSillHeightCheckBox!.Checked;
    public double ManualSillHeight { get; private set; }
    public ElemType Type => ElemType.Door;

    protected override void Localize()
    {
        Icon = Properties.Resources.CloudWorx;
        Text = ResManager.GetString(Properties.Resources.FitDoor);
        MaxRmsErrorLabel!.Text = ResManager.GetString(Properties.Resources.MaximumRMSError);
        MaxRecessDepthLabel!.Text = ResManager.GetString(Properties.Resources.MaxRecessDepth);
        SelectFamilyLabel!.Text = ResManager.GetString(Properties.Resources.SelectFamily);
        UseAutoDetectionCheckBox!.Text = ResManager.GetString(Properties.Resources.DoorDetection);
        AutolSillHeightCheckBox!.Text = ResManager.GetString(Properties.Resources.AutoSillHeight);
        SillHeightLabel!.Text = ResManager.GetString(Properties.Resources.SillHeight);
        ButtonOk!.Text = ResManager.GetString(Properties.Resources.BtnOK);
        ButtonCancel!.Text = ResManager.GetString(Properties.Resources.BtnCancel);
    }

    protected override void SetLocalizedToolTips()
    {
        HintToolTip!.SetToolTip(MaxRecessDepthLabel!, ResManager.GetString(Properties.Resources.HelpRecessDepthDoor));
        HintToolTip.SetToolTip(MaxRecessDepthTextBox!, ResManager.GetString(Properties.Resources.HelpRecessDepthDoor));
        HintToolTip.SetToolTip(AutolSillHeightCheckBox!, ResManager.GetString(Properties.Resources.HelpSillHeight));
        HintToolTip.SetToolTip(MaxRmsErrorLabel!, ResManager.GetString(Properties.Resources.HelpRMSError));
        HintToolTip.SetToolTip(MaximumRMSErrorTextBox!, ResManager.GetString(Properties.Resources.HelpRMSError));
    }

    protected override void InitValidators()
    {
        base.InitValidators();

        // ReSharper disable SuspiciousLambdaSignature
        new ValidationHelper<double>(
            SillHeightTextBox!,
            errorProvider1!,
            (string text, out double value) => WinFormUtil.TrySetLength(text, _data.Units, out value),
            (sillHeight) => { ManualSillHeight = sillHeight; },
            "Invalid input");

        // Recess depth must parse as a length from 0 up to double.MaxValue. Sill height above is
        // only parsed as a length, with no range given here.
        new ValidationHelper<double>(
            MaxRecessDepthTextBox!,
            errorProvider1!,
            (string text, out double value) => WinFormUtil.TrySetInRange(text, _data.Units, 0, double.MaxValue, out value, true),
            recessDepth => RecessDepth = recessDepth,
            "Invalid input");
        // ReSharper restore SuspiciousLambdaSignature
    }

    protected override void InitControls()
    {
        // Starting values are a sill height of 0, the base form's MaximumRMSError and
        // _defaultRecessDepth, each formatted in the document's units.
        SillHeightTextBox!.Text = RevitVerUtil.FormatLength(_data.Units, 0);
        MaximumRMSErrorTextBox!.Text = RevitVerUtil.FormatLength(_data.Units, MaximumRMSError);
        MaxRecessDepthTextBox!.Text = RevitVerUtil.FormatLength(_data.Units, _defaultRecessDepth);
        // Each family is wrapped with its name, so the list shows Item2, the name, while Item1
        // carries the Family that SelectedFamily reads back.
        FamilyTypeComboBox!.DataSource = _data.Families.Select(v => Tuple.Create(v, v.Name)).ToList();
        FamilyTypeComboBox.ValueMember = "Item1";
        FamilyTypeComboBox.DisplayMember = "Item2";

        // The handler is called directly so the sill height controls start enabled or disabled to
        // match the checkbox. It ignores its arguments, so passing nulls is fine.
        ManualSillHeightCheckBox_CheckedChanged(null, null);
    }

    protected override IEnumerable<System.Windows.Forms.Control> GetControls()
    {
        return new List<System.Windows.Forms.Control>
        {
            MaximumRMSErrorTextBox!,
            MaxRecessDepthTextBox!, 
            FamilyTypeComboBox!,
            UseAutoDetectionCheckBox!,
            AutolSillHeightCheckBox!, 
            SillHeightTextBox!
        };
    }

    private void FamilyTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Only the family's first symbol is previewed. First() throws if the family has no
        // symbols.
        var elemTypeId = SelectedFamily.GetFamilySymbolIds().First();
        var elemType = (FamilySymbol)_data.Document.GetElement(elemTypeId);
        SelectedTypePictureBox!.Image = elemType.GetPreviewImage(SelectedTypePictureBox.Size);
    }

    private void ManualSillHeightCheckBox_CheckedChanged(object? sender, EventArgs? e)
    {
        SillHeightLabel!.Enabled = DoManualSillHeight;
        SillHeightTextBox!.Enabled = DoManualSillHeight;
    }

    /// <summary>
    /// The recess depth and RMS error controls sit at the same position, so exactly one pair shows
    /// at a time. With detection on, recess depth is visible; with it off, the RMS error is
    /// visible.
    /// </summary>
    private void UseAutoDetectionCheckBox_CheckedChanged(object? sender, EventArgs? e)
    {
        var doDetect = UseAutoDetectionCheckBox!.Checked;
        MaxRecessDepthTextBox!.Visible = doDetect;
        MaxRecessDepthLabel!.Visible = doDetect;
        MaximumRMSErrorTextBox!.Visible = !doDetect;
        MaxRmsErrorLabel!.Visible = !doDetect;
    }

    protected override void Dispose(bool disposing)
    {
        // components owns errorProvider1, so disposing it here also releases the error provider.
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    ///     Required method for Designer support - do not modify
    ///     the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(FitDoorForm));
        ButtonCancel = new System.Windows.Forms.Button();
        ButtonOk = new System.Windows.Forms.Button();
        MaxRecessDepthTextBox = new System.Windows.Forms.TextBox();
        MaxRecessDepthLabel = new Label();
        SelectFamilyLabel = new Label();
        FamilyTypeComboBox = new System.Windows.Forms.ComboBox();
        errorProvider1 = new System.Windows.Forms.ErrorProvider(components);
        MaximumRMSErrorTextBox = new System.Windows.Forms.TextBox();
        MaxRmsErrorLabel = new Label();
        UseAutoDetectionCheckBox = new System.Windows.Forms.CheckBox();
        SillHeightTextBox = new System.Windows.Forms.TextBox();
        SillHeightLabel = new Label();
        AutolSillHeightCheckBox = new System.Windows.Forms.CheckBox();
        SelectedTypePictureBox = new System.Windows.Forms.PictureBox();
        ((System.ComponentModel.ISupportInitialize)(errorProvider1)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(SelectedTypePictureBox)).BeginInit();
        SuspendLayout();
        // 
        // ButtonCancel
        // 
        ButtonCancel.CausesValidation = false;
        ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        ButtonCancel.Location = new System.Drawing.Point(696, 308);
        ButtonCancel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        ButtonCancel.Name = "ButtonCancel";
        ButtonCancel.Size = new System.Drawing.Size(98, 27);
        ButtonCancel.TabIndex = 12;
        ButtonCancel.Text = "Cancel";
        ButtonCancel.UseVisualStyleBackColor = true;
        // 
        // ButtonOk
        // 
        ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
        ButtonOk.Location = new System.Drawing.Point(598, 308);
        ButtonOk.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        ButtonOk.Name = "ButtonOk";
        ButtonOk.Size = new System.Drawing.Size(88, 27);
        ButtonOk.TabIndex = 11;
        ButtonOk.Text = "OK";
        ButtonOk.UseVisualStyleBackColor = true;
        // 
        // MaxRecessDepthTextBox
        // 
        MaxRecessDepthTextBox.Location = new System.Drawing.Point(224, 20);
        MaxRecessDepthTextBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        MaxRecessDepthTextBox.Name = "MaxRecessDepthTextBox";
        MaxRecessDepthTextBox.Size = new System.Drawing.Size(303, 23);
        MaxRecessDepthTextBox.TabIndex = 2;
        // 
        // MaxRecessDepthLabel
        // 
        MaxRecessDepthLabel.AutoSize = true;
        MaxRecessDepthLabel.Location = new System.Drawing.Point(37, 23);
        MaxRecessDepthLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        MaxRecessDepthLabel.Name = "MaxRecessDepthLabel";
        MaxRecessDepthLabel.Size = new System.Drawing.Size(98, 15);
        MaxRecessDepthLabel.TabIndex = 18;
        MaxRecessDepthLabel.Text = "Max recess depth";
        // 
        // SelectFamilyLabel
        // 
        SelectFamilyLabel.AutoSize = true;
        SelectFamilyLabel.Location = new System.Drawing.Point(37, 53);
        SelectFamilyLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        SelectFamilyLabel.Name = "SelectFamilyLabel";
        SelectFamilyLabel.Size = new System.Drawing.Size(76, 15);
        SelectFamilyLabel.TabIndex = 17;
        SelectFamilyLabel.Text = "Select Family";
        // 
        // FamilyTypeComboBox
        // 
        FamilyTypeComboBox.AllowDrop = true;
        FamilyTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        FamilyTypeComboBox.FormattingEnabled = true;
        FamilyTypeComboBox.Location = new System.Drawing.Point(224, 50);
        FamilyTypeComboBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        FamilyTypeComboBox.Name = "FamilyTypeComboBox";
        FamilyTypeComboBox.Size = new System.Drawing.Size(303, 23);
        FamilyTypeComboBox.TabIndex = 4;
        FamilyTypeComboBox.SelectedIndexChanged += FamilyTypeComboBox_SelectedIndexChanged;
        // 
        // errorProvider1
        // 
        errorProvider1.ContainerControl = this;
        // 
        // MaximumRMSErrorTextBox
        // 
        MaximumRMSErrorTextBox.Location = new System.Drawing.Point(224, 20);
        MaximumRMSErrorTextBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        MaximumRMSErrorTextBox.Name = "MaximumRMSErrorTextBox";
        MaximumRMSErrorTextBox.Size = new System.Drawing.Size(303, 23);
        MaximumRMSErrorTextBox.TabIndex = 3;
        MaximumRMSErrorTextBox.Visible = false;
        // 
        // MaxRmsErrorLabel
        // 
        MaxRmsErrorLabel.AutoSize = true;
        MaxRmsErrorLabel.Location = new System.Drawing.Point(37, 23);
        MaxRmsErrorLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        MaxRmsErrorLabel.Name = "MaxRmsErrorLabel";
        MaxRmsErrorLabel.Size = new System.Drawing.Size(116, 15);
        MaxRmsErrorLabel.TabIndex = 28;
        MaxRmsErrorLabel.Text = "Maximum RMS Error";
        MaxRmsErrorLabel.Visible = false;
        // 
        // UseAutoDetectionCheckBox
        // 
        UseAutoDetectionCheckBox.AutoSize = true;
        UseAutoDetectionCheckBox.Checked = true;
        UseAutoDetectionCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
        UseAutoDetectionCheckBox.Location = new System.Drawing.Point(40, 78);
        UseAutoDetectionCheckBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        UseAutoDetectionCheckBox.Name = "UseAutoDetectionCheckBox";
        UseAutoDetectionCheckBox.Size = new System.Drawing.Size(183, 19);
        UseAutoDetectionCheckBox.TabIndex = 5;
        UseAutoDetectionCheckBox.Text = "Use automatic door detection";
        UseAutoDetectionCheckBox.UseVisualStyleBackColor = true;
        UseAutoDetectionCheckBox.CheckedChanged += UseAutoDetectionCheckBox_CheckedChanged;
        // 
        // SillHeightTextBox
        // 
        SillHeightTextBox.Location = new System.Drawing.Point(224, 129);
        SillHeightTextBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        SillHeightTextBox.Name = "SillHeightTextBox";
        SillHeightTextBox.Size = new System.Drawing.Size(303, 23);
        SillHeightTextBox.TabIndex = 25;
        // 
        // SillHeightLabel
        // 
        SillHeightLabel.AutoSize = true;
        SillHeightLabel.Location = new System.Drawing.Point(36, 133);
        SillHeightLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
        SillHeightLabel.Name = "SillHeightLabel";
        SillHeightLabel.Size = new System.Drawing.Size(59, 15);
        SillHeightLabel.TabIndex = 26;
        SillHeightLabel.Text = "Sill height";
        // 
        // AutolSillHeightCheckBox
        // 
        AutolSillHeightCheckBox.AutoSize = true;
        AutolSillHeightCheckBox.Checked = true;
        AutolSillHeightCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
        AutolSillHeightCheckBox.Location = new System.Drawing.Point(40, 103);
        AutolSillHeightCheckBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        AutolSillHeightCheckBox.Name = "AutolSillHeightCheckBox";
        AutolSillHeightCheckBox.Size = new System.Drawing.Size(106, 19);
        AutolSillHeightCheckBox.TabIndex = 24;
        AutolSillHeightCheckBox.Text = "Auto sill height";
        AutolSillHeightCheckBox.UseVisualStyleBackColor = true;
        AutolSillHeightCheckBox.CheckedChanged += ManualSillHeightCheckBox_CheckedChanged;
        // 
        // SelectedTypePictureBox
        // 
        SelectedTypePictureBox.Location = new System.Drawing.Point(567, 20);
        SelectedTypePictureBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        SelectedTypePictureBox.Name = "SelectedTypePictureBox";
        SelectedTypePictureBox.Size = new System.Drawing.Size(227, 230);
        SelectedTypePictureBox.TabIndex = 28;
        SelectedTypePictureBox.TabStop = false;
        // 
        // FitDoorForm
        // 
        AcceptButton = ButtonOk;
        AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        CancelButton = ButtonCancel;
        ClientSize = new System.Drawing.Size(807, 345);
        Controls.Add(MaxRecessDepthTextBox);
        Controls.Add(MaximumRMSErrorTextBox);
        Controls.Add(MaxRecessDepthLabel);
        Controls.Add(SelectedTypePictureBox);
        Controls.Add(MaxRmsErrorLabel);
        Controls.Add(UseAutoDetectionCheckBox);
        Controls.Add(SillHeightTextBox);
        Controls.Add(ButtonCancel);
        Controls.Add(SillHeightLabel);
        Controls.Add(ButtonOk);
        Controls.Add(AutolSillHeightCheckBox);
        Controls.Add(SelectFamilyLabel);
        Controls.Add(FamilyTypeComboBox);
        FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
        KeyPreview = true;
        Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FitDoorForm";
        StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        Text = "Fit Door";
        ((System.ComponentModel.ISupportInitialize)(errorProvider1)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(SelectedTypePictureBox)).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion

    /// <summary>
    /// An explicit interface member that forwards to Form.ShowDialog with the given owner, so
    /// callers that hold only the interface still get a modal dialog and its result.
    /// </summary>
    DialogResult IRectangleFitSettings.ShowDialog(System.Windows.Forms.IWin32Window parentWindowHandler)
    {
        return ShowDialog(parentWindowHandler);
    }
}
