/*
 * Dialog that collects the grid tool's settings: the plan view, the mode, and whether to switch to
 * that view afterwards. Defaults come from a static copy of the last accepted settings, so they
 * carry over between runs. Settings is filled in FormClosing only on an OK close, before
 * ShowDialog returns.
 */
using Autodesk.Revit.DB;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.UIDialog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using View = Autodesk.Revit.DB.View;

namespace CloudWorx
{
	public class GridLineToolForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Because it is static, it outlives each form instance; it is replaced only when the
		/// dialog closes with OK.
		/// </summary>
		private static GridLineToolSettings _lastSettings = new GridLineToolSettings();

		private readonly GridLineFormInput _data;

		private IContainer components;
		private Button ButtonOk;
		private Button ButtonCancel;
		private GroupBox SettingsGroupBox;
		private ComboBox ViewsComboBox;
		private Label SelectViewLabel;
		private ErrorProvider errorProvider1;
		private ComboBox GridToolModeComboBox;
		private Label GridLineTooModeLabel;
		private CheckBox SwitchToViewCheckBox;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public GridLineToolSettings Settings { get; set; } = new GridLineToolSettings();

		public GridLineToolForm(GridLineFormInput gridFormInput)
		{
			_data = gridFormInput;
			// The controls must exist before Localize overwrites the designer text and Init binds
			// data to them.
			InitializeComponent();
			Localize();
			Init();
			UIDialog.Colors.ColorsManager.ChangeTheme(this);
		}

		public View View
		{
			get => (View)ViewsComboBox.SelectedItem;
		}

		public int GridSegmentsCount
		{
			get; private set;
		}

		public double GridSegmentSize
		{
			get; private set;
		}

		/// <summary>
		/// Pairs each mode with its localized label; baseline projection is the only entry.
		/// </summary>
		private readonly IReadOnlyList<Tuple<GridLineToolMode, string>> GridToolModes = new List<Tuple<GridLineToolMode, string>>()
		{
			Tuple.Create(GridLineToolMode.WallBaseLineProjection, ResManager.GetString(Resources.GridModeBaselineProjectOnPlane)),
		};

		public GridLineToolMode Mode => (GridLineToolMode)GridToolModeComboBox.SelectedValue;

		public bool SwitchToViewAfterFitting => SwitchToViewCheckBox.Checked;

		private void Localize()
		{
			Text = ResManager.GetString(Resources.CreateGridLineLine);
			SettingsGroupBox.Text = ResManager.GetString(Resources.Settings);
			GridLineTooModeLabel.Text = ResManager.GetString(Resources.GridLineToolMode);
			SwitchToViewCheckBox.Text = ResManager.GetString(Resources.SwitchToThe2dViewAfterFitting);
			SelectViewLabel.Text = ResManager.GetString(Resources.SelectView);
			ButtonOk.Text = ResManager.GetString(Resources.BtnOK);
			ButtonCancel.Text = ResManager.GetString(Resources.BtnCancel);
		}

		private void Init()
		{
			ViewsComboBox.DataSource = _data.Views;
			ViewsComboBox.DisplayMember = nameof(View.Name);
			// Preference order is the document's active view if it is in the list, then the last
			// accepted view, then the first view. First throws on an empty list, which the command
			// rules out before opening the form.
			ViewsComboBox.SelectedItem
				= _data.Views.SingleOrDefault(v => v.Id == _data.Document.ActiveView.Id)
				?? _data.Views.SingleOrDefault(v => v.Id == _lastSettings?.View?.Id)
				?? _data.Views.First();

			GridToolModeComboBox.DataSource = GridToolModes;
			// Only the member names Item1 and Item2 are used here, so the Tuple's type arguments
			// have no effect.
			GridToolModeComboBox.ValueMember = nameof(Tuple<int, string>.Item1);
			GridToolModeComboBox.DisplayMember = nameof(Tuple<int, string>.Item2);
			// Before any OK close the stored mode has no value, so the enum's default value is
			// selected.
			GridToolModeComboBox.SelectedValue = _lastSettings.Mode.GetValueOrDefault();

			SwitchToViewCheckBox.Checked = _lastSettings.SwitchToViewAfterFitting;

			// Called directly because CheckedChanged fires only when the value changes; a restored
			// false would otherwise leave the view controls in their initial enabled state.
			SwitchToViewCheckBox_CheckedChanged(null, null);
		}

		private void GridToolForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if(DialogResult != DialogResult.OK)
			{
				return;
			}

			Settings.View = View;
			Settings.Mode = Mode;
			Settings.SwitchToViewAfterFitting = SwitchToViewAfterFitting;

			// A copy is remembered so that later assignments to Settings' properties do not change
			// the next dialog's defaults.
			_lastSettings = Settings.GetShallowCopy();
		}

		private void SwitchToViewCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			var enabled = SwitchToViewCheckBox.Checked;
			SelectViewLabel.Enabled = enabled;
			ViewsComboBox.Enabled = enabled;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			var resources = new ComponentResourceManager(typeof(GridLineToolForm));
			ButtonOk = new Button();
			ButtonCancel = new Button();
			SettingsGroupBox = new GroupBox();
			SwitchToViewCheckBox = new CheckBox();
			GridToolModeComboBox = new ComboBox();
			GridLineTooModeLabel = new Label();
			ViewsComboBox = new ComboBox();
			SelectViewLabel = new Label();
			errorProvider1 = new ErrorProvider(components);
			SettingsGroupBox.SuspendLayout();
			((ISupportInitialize)errorProvider1).BeginInit();
			SuspendLayout();
			// 
			// ButtonOk
			// 
			ButtonOk.DialogResult = DialogResult.OK;
			ButtonOk.Location = new System.Drawing.Point(310, 190);
			ButtonOk.Margin = new Padding(4, 5, 4, 5);
			ButtonOk.Name = "ButtonOk";
			ButtonOk.Size = new System.Drawing.Size(112, 35);
			ButtonOk.TabIndex = 6;
			ButtonOk.Text = "OK";
			ButtonOk.UseVisualStyleBackColor = true;
			// 
			// ButtonCancel
			// 
			ButtonCancel.CausesValidation = false;
			ButtonCancel.DialogResult = DialogResult.Cancel;
			ButtonCancel.Location = new System.Drawing.Point(432, 190);
			ButtonCancel.Margin = new Padding(4, 5, 4, 5);
			ButtonCancel.Name = "ButtonCancel";
			ButtonCancel.Size = new System.Drawing.Size(112, 35);
			ButtonCancel.TabIndex = 7;
			ButtonCancel.Text = "Cancel";
			ButtonCancel.UseVisualStyleBackColor = true;
			// 
			// SettingsGroupBox
			// 
			SettingsGroupBox.Controls.Add(SwitchToViewCheckBox);
			SettingsGroupBox.Controls.Add(GridToolModeComboBox);
			SettingsGroupBox.Controls.Add(GridLineTooModeLabel);
			SettingsGroupBox.Controls.Add(ViewsComboBox);
			SettingsGroupBox.Controls.Add(SelectViewLabel);
			SettingsGroupBox.Location = new System.Drawing.Point(15, 16);
			SettingsGroupBox.Margin = new Padding(4, 5, 4, 5);
			SettingsGroupBox.Name = "SettingsGroupBox";
			SettingsGroupBox.Padding = new Padding(4, 5, 4, 5);
			SettingsGroupBox.Size = new System.Drawing.Size(530, 164);
			SettingsGroupBox.TabIndex = 0;
			SettingsGroupBox.TabStop = false;
			SettingsGroupBox.Text = "Settings";
			// 
			// SwitchToViewCheckBox
			// 
			SwitchToViewCheckBox.AutoSize = true;
			SwitchToViewCheckBox.Location = new System.Drawing.Point(8, 74);
			SwitchToViewCheckBox.Margin = new Padding(3, 4, 3, 4);
			SwitchToViewCheckBox.Name = "SwitchToViewCheckBox";
			SwitchToViewCheckBox.Size = new System.Drawing.Size(266, 24);
			SwitchToViewCheckBox.TabIndex = 3;
			SwitchToViewCheckBox.Text = "Switch to the 2D view after fitting";
			SwitchToViewCheckBox.UseVisualStyleBackColor = true;
			SwitchToViewCheckBox.CheckedChanged += SwitchToViewCheckBox_CheckedChanged;
			// 
			// GridToolModeComboBox
			// 
			GridToolModeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			GridToolModeComboBox.DropDownWidth = 300;
			GridToolModeComboBox.FormattingEnabled = true;
			GridToolModeComboBox.Location = new System.Drawing.Point(248, 28);
			GridToolModeComboBox.Margin = new Padding(4, 5, 4, 5);
			GridToolModeComboBox.Name = "GridToolModeComboBox";
			GridToolModeComboBox.Size = new System.Drawing.Size(237, 28);
			GridToolModeComboBox.TabIndex = 2;
			// 
			// GridLineTooModeLabel
			// 
			GridLineTooModeLabel.AutoSize = true;
			GridLineTooModeLabel.Location = new System.Drawing.Point(8, 31);
			GridLineTooModeLabel.Margin = new Padding(4, 0, 4, 0);
			GridLineTooModeLabel.Name = "GridLineTooModeLabel";
			GridLineTooModeLabel.Size = new System.Drawing.Size(137, 20);
			GridLineTooModeLabel.TabIndex = 1;
			GridLineTooModeLabel.Text = "Gridline tool mode";
			// 
			// ViewsComboBox
			// 
			ViewsComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			ViewsComboBox.FormattingEnabled = true;
			ViewsComboBox.Location = new System.Drawing.Point(248, 109);
			ViewsComboBox.Margin = new Padding(4, 5, 4, 5);
			ViewsComboBox.Name = "ViewsComboBox";
			ViewsComboBox.Size = new System.Drawing.Size(237, 28);
			ViewsComboBox.TabIndex = 5;
			// 
			// SelectViewLabel
			// 
			SelectViewLabel.AutoSize = true;
			SelectViewLabel.Location = new System.Drawing.Point(4, 112);
			SelectViewLabel.Margin = new Padding(4, 0, 4, 0);
			SelectViewLabel.Name = "SelectViewLabel";
			SelectViewLabel.Size = new System.Drawing.Size(88, 20);
			SelectViewLabel.TabIndex = 4;
			SelectViewLabel.Text = "Select view";
			// 
			// errorProvider1
			// 
			errorProvider1.ContainerControl = this;
			// 
			// GridLineToolForm
			// 
			AcceptButton = ButtonOk;
			AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
			AutoScaleMode = AutoScaleMode.Font;
			CancelButton = ButtonCancel;
			ClientSize = new System.Drawing.Size(559, 240);
			Controls.Add(SettingsGroupBox);
			Controls.Add(ButtonCancel);
			Controls.Add(ButtonOk);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			Margin = new Padding(3, 2, 3, 2);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "GridLineToolForm";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "Create Grid";
			FormClosing += GridToolForm_FormClosing;
			SettingsGroupBox.ResumeLayout(false);
			SettingsGroupBox.PerformLayout();
			((ISupportInitialize)errorProvider1).EndInit();
			ResumeLayout(false);
		}
	}
}
