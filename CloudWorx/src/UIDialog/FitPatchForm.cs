using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;

using CloudWorx.UI;
using CloudWorx.UIDialog.BaseForms;

namespace CloudWorx.UIDialog;

/// <summary>
/// Settings of the workplane fit: the maximum RMS error and how the patch is picked.
/// </summary>
public class FitPatchForm : BaseFittingForm
{
	private Label MaxRmsErrorLabel;

	private TextBox MaximumRMSErrorTextBox;

	private Label SelectPickTypeLabel;

	private ComboBox PickTypeComboBox;

	private Button OkButton;

	private Button ButtonCancel;

	private ErrorProvider errorProvider1;

	/// <summary>
	/// The chosen pick type as its localized display text; FitPatch compares it with the same
	/// resource strings.
	/// </summary>
	public string PicktypecomboBox => PickTypeComboBox.Text;

	public FitPatchForm(Document document)
		: base(document)
	{
		InitializeComponent();
		// Called after InitializeComponent, because it receives errorProvider1 and the RMS text
		// box, which are null until then.
		InitForm(errorProvider1, MaximumRMSErrorTextBox);
	}

	protected override void Localize()
	{
		base.Icon = Properties.Resources.CloudWorx;
		base.Text = ResManager.GetString(Properties.Resources.FitWorkplane);
		MaxRmsErrorLabel.Text = ResManager.GetString(Properties.Resources.MaximumRMSError);
		SelectPickTypeLabel.Text = ResManager.GetString(Properties.Resources.SelectPickType);
		OkButton.Text = ResManager.GetString(Properties.Resources.BtnOK);
		ButtonCancel.Text = ResManager.GetString(Properties.Resources.BtnCancel);
	}

	protected override void SetLocalizedToolTips()
	{
		HintToolTip.SetToolTip(MaxRmsErrorLabel, ResManager.GetString(Properties.Resources.HelpRMSError));
		HintToolTip.SetToolTip(MaximumRMSErrorTextBox, ResManager.GetString(Properties.Resources.HelpRMSError));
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
		// With the DropDownList style, setting Text selects the item whose text matches, so this
		// must be the same resource string as one added above.
		PickTypeComboBox.Text = ResManager.GetString(Properties.Resources.PickTypePickPoint);
		MaximumRMSErrorTextBox.Text = RevitVerUtil.FormatLength(_units, MaximumRMSError, null);
	}

	protected override IEnumerable<Control> GetControls()
	{
		return new List<Control> { MaximumRMSErrorTextBox, PickTypeComboBox };
	}

	/// <summary>
	/// Cancel has CausesValidation off, so clicking it does not validate the RMS text box first,
	/// and the dialog can close while that box holds invalid text.
	/// </summary>
	private void InitializeComponent()
	{
		MaxRmsErrorLabel = new Label();
		MaximumRMSErrorTextBox = new TextBox();
		SelectPickTypeLabel = new Label();
		PickTypeComboBox = new ComboBox();
		OkButton = new Button();
		ButtonCancel = new Button();
		errorProvider1 = new ErrorProvider();
		SuspendLayout();
		MaxRmsErrorLabel.AutoSize = true;
		MaxRmsErrorLabel.Location = new System.Drawing.Point(12, 15);
		MaxRmsErrorLabel.Name = "MaxRmsErrorLabel";
		MaximumRMSErrorTextBox.Location = new System.Drawing.Point(150, 12);
		MaximumRMSErrorTextBox.Name = "MaximumRMSErrorTextBox";
		MaximumRMSErrorTextBox.Size = new System.Drawing.Size(150, 20);
		MaximumRMSErrorTextBox.TabIndex = 0;
		SelectPickTypeLabel.AutoSize = true;
		SelectPickTypeLabel.Location = new System.Drawing.Point(12, 42);
		SelectPickTypeLabel.Name = "SelectPickTypeLabel";
		PickTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
		PickTypeComboBox.Location = new System.Drawing.Point(150, 39);
		PickTypeComboBox.Name = "PickTypeComboBox";
		PickTypeComboBox.Size = new System.Drawing.Size(150, 21);
		PickTypeComboBox.TabIndex = 1;
		OkButton.DialogResult = DialogResult.OK;
		OkButton.Location = new System.Drawing.Point(144, 72);
		OkButton.Name = "OkButton";
		OkButton.Size = new System.Drawing.Size(75, 23);
		OkButton.TabIndex = 2;
		ButtonCancel.CausesValidation = false;
		ButtonCancel.DialogResult = DialogResult.Cancel;
		ButtonCancel.Location = new System.Drawing.Point(225, 72);
		ButtonCancel.Name = "ButtonCancel";
		ButtonCancel.Size = new System.Drawing.Size(75, 23);
		ButtonCancel.TabIndex = 3;
		errorProvider1.ContainerControl = this;
		AcceptButton = OkButton;
		CancelButton = ButtonCancel;
		ClientSize = new System.Drawing.Size(312, 107);
		Controls.Add(MaxRmsErrorLabel);
		Controls.Add(MaximumRMSErrorTextBox);
		Controls.Add(SelectPickTypeLabel);
		Controls.Add(PickTypeComboBox);
		Controls.Add(OkButton);
		Controls.Add(ButtonCancel);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "FitPatchForm";
		StartPosition = FormStartPosition.CenterScreen;
		ResumeLayout(false);
		PerformLayout();
	}
}
