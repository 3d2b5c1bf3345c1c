/*
 * Dialog that lists steel connector types in a combo box sorted by name, with a preview image and
 * tooltip for the current choice. The caller reads SteelConnectorType after the dialog returns OK.
 * Localize, InitControls and GetControls override hooks of the base form.
 */
using Autodesk.Revit.DB;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.UIDialog.BaseForms;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace CloudWorx.Tools.ConnectSteels
{
	internal class ConnectSteelsWindow : BaseFittingForm
	{
		private readonly List<SteelConnectorType> _connectors;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox ConnectorsComboBox;
		private System.Windows.Forms.PictureBox PreviewImage;
		private System.Windows.Forms.GroupBox ConnectorTypeGroupBox;
		private System.Windows.Forms.Button ButtonCancel;
		private System.Windows.Forms.Button ButtonOk;
		private System.Windows.Forms.ToolTip ToolTip;

		public ConnectSteelsWindow(IEnumerable<SteelConnectorType> connectors, Document document)
			: base(document)
		{
			// Sorted before binding so the combo box shows names alphabetically.
			_connectors = connectors.OrderBy(c => c.Name).ToList();
			InitializeComponent();
			InitForm();
		}

		/// <summary>
		/// With no ValueMember set, SelectedValue is the bound SteelConnectorType itself, and the
		/// shown text comes from its ToString.
		/// </summary>
		public SteelConnectorType SteelConnectorType => (SteelConnectorType)ConnectorsComboBox.SelectedValue;

		protected override void Localize()
		{
			Icon = Resources.CloudWorx;
			Text = ResManager.GetString(Resources.ConnectSteelsWindow);
			ConnectorTypeGroupBox.Text = ResManager.GetString(Resources.SteelConnectorType);
			ButtonOk.Text = ResManager.GetString(Resources.BtnOK);
			ButtonCancel.Text = ResManager.GetString(Resources.BtnCancel);
		}

		protected override void InitControls()
		{
			ConnectorsComboBox.DataSource = _connectors;
			// With no connector types OK stays disabled, so it can't be pressed with nothing
			// selected.
			ButtonOk.Enabled = _connectors.Any();
		}

		protected override IEnumerable<Control> GetControls()
		{
			return new List<Control> { ConnectorsComboBox };
		}

		/// <summary>
		/// Refreshes the preview, rendered at the picture box size, and its tooltip for the
		/// selected type.
		/// </summary>
		private void ConnectorsComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			PreviewImage.Image = SteelConnectorType.StructuralConnectionHandlerType.GetPreviewImage(PreviewImage.Size);
			ToolTip.SetToolTip(PreviewImage, SteelConnectorType.ToolTip);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            components = new System.ComponentModel.Container();
            ConnectorsComboBox = new System.Windows.Forms.ComboBox();
            PreviewImage = new System.Windows.Forms.PictureBox();
            ConnectorTypeGroupBox = new System.Windows.Forms.GroupBox();
            ButtonCancel = new System.Windows.Forms.Button();
            ButtonOk = new System.Windows.Forms.Button();
            ToolTip = new System.Windows.Forms.ToolTip(components);
            ((System.ComponentModel.ISupportInitialize)PreviewImage).BeginInit();
            ConnectorTypeGroupBox.SuspendLayout();
            SuspendLayout();
            // 
            // ConnectorsComboBox
            // 
            ConnectorsComboBox.FormattingEnabled = true;
            ConnectorsComboBox.Location = new System.Drawing.Point(6, 49);
            ConnectorsComboBox.Name = "ConnectorsComboBox";
            ConnectorsComboBox.Size = new System.Drawing.Size(456, 24);
            ConnectorsComboBox.TabIndex = 0;
            ConnectorsComboBox.SelectedIndexChanged += ConnectorsComboBox_SelectedIndexChanged;
            // 
            // PreviewImage
            // 
            PreviewImage.Location = new System.Drawing.Point(85, 93);
            PreviewImage.Name = "PreviewImage";
            PreviewImage.Size = new System.Drawing.Size(300, 300);
            PreviewImage.TabIndex = 1;
            PreviewImage.TabStop = false;
            // 
            // ConnectorTypeGroupBox
            // 
            ConnectorTypeGroupBox.Controls.Add(ConnectorsComboBox);
            ConnectorTypeGroupBox.Controls.Add(PreviewImage);
            ConnectorTypeGroupBox.Location = new System.Drawing.Point(8, 8);
            ConnectorTypeGroupBox.Name = "ConnectorTypeGroupBox";
            ConnectorTypeGroupBox.Size = new System.Drawing.Size(468, 416);
            ConnectorTypeGroupBox.TabIndex = 2;
            ConnectorTypeGroupBox.TabStop = false;
            ConnectorTypeGroupBox.Text = "Connector type";
            // 
            // ButtonCancel
            // 
            ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            ButtonCancel.Location = new System.Drawing.Point(356, 447);
            ButtonCancel.Name = "ButtonCancel";
            ButtonCancel.Size = new System.Drawing.Size(120, 28);
            ButtonCancel.TabIndex = 3;
            ButtonCancel.Text = "Cancel";
            ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // ButtonOk
            // 
            ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            ButtonOk.Location = new System.Drawing.Point(218, 447);
            ButtonOk.Name = "ButtonOk";
            ButtonOk.Size = new System.Drawing.Size(120, 28);
            ButtonOk.TabIndex = 4;
            ButtonOk.Text = "OK";
            ButtonOk.UseVisualStyleBackColor = true;
            // 
            // ConnectSteelsWindow
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(489, 487);
            Controls.Add(ButtonOk);
            Controls.Add(ButtonCancel);
            Controls.Add(ConnectorTypeGroupBox);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ConnectSteelsWindow";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Connect steels";
            ((System.ComponentModel.ISupportInitialize)PreviewImage).EndInit();
            ConnectorTypeGroupBox.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        #endregion
    }
}
