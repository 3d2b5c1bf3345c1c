namespace CloudWorx.UIDialog
{
    partial class FitWindowForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button ButtonCancel;
        private System.Windows.Forms.Button ButtonOk;
        private System.Windows.Forms.TextBox MaxRecessDepthTextBox;
        private System.Windows.Forms.Label MaxRecessDepthLabel;
        private System.Windows.Forms.Label SelectFamilyLabel;
        private System.Windows.Forms.ComboBox FamilyTypeComboBox;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.PictureBox SelectedTypePictureBox;
        private System.Windows.Forms.CheckBox UseAutoDetectionCheckBox;
        private System.Windows.Forms.TextBox MaximumRMSErrorTextBox;
        private System.Windows.Forms.Label MaxRmsErrorLabel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FitWindowForm));
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.ButtonOk = new System.Windows.Forms.Button();
            this.MaxRecessDepthTextBox = new System.Windows.Forms.TextBox();
            this.MaxRecessDepthLabel = new System.Windows.Forms.Label();
            this.SelectFamilyLabel = new System.Windows.Forms.Label();
            this.FamilyTypeComboBox = new System.Windows.Forms.ComboBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.UseAutoDetectionCheckBox = new System.Windows.Forms.CheckBox();
            this.SelectedTypePictureBox = new System.Windows.Forms.PictureBox();
            this.MaxRmsErrorLabel = new System.Windows.Forms.Label();
            this.MaximumRMSErrorTextBox = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SelectedTypePictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.CausesValidation = false;
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Location = new System.Drawing.Point(716, 253);
            this.ButtonCancel.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(98, 27);
            this.ButtonCancel.TabIndex = 11;
            this.ButtonCancel.Text = "Cancel";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // ButtonOk
            // 
            this.ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ButtonOk.Location = new System.Drawing.Point(618, 253);
            this.ButtonOk.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.ButtonOk.Name = "ButtonOk";
            this.ButtonOk.Size = new System.Drawing.Size(88, 27);
            this.ButtonOk.TabIndex = 10;
            this.ButtonOk.Text = "OK";
            this.ButtonOk.UseVisualStyleBackColor = true;
            // 
            // MaxRecessDepthTextBox
            // 
            this.MaxRecessDepthTextBox.Location = new System.Drawing.Point(215, 17);
            this.MaxRecessDepthTextBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaxRecessDepthTextBox.Name = "MaxRecessDepthTextBox";
            this.MaxRecessDepthTextBox.Size = new System.Drawing.Size(303, 23);
            this.MaxRecessDepthTextBox.TabIndex = 2;
            // 
            // MaxRecessDepthLabel
            // 
            this.MaxRecessDepthLabel.AutoSize = true;
            this.MaxRecessDepthLabel.Location = new System.Drawing.Point(28, 21);
            this.MaxRecessDepthLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.MaxRecessDepthLabel.Name = "MaxRecessDepthLabel";
            this.MaxRecessDepthLabel.Size = new System.Drawing.Size(102, 15);
            this.MaxRecessDepthLabel.TabIndex = 18;
            this.MaxRecessDepthLabel.Text = "Max Recess Depth";
            // 
            // SelectFamilyLabel
            // 
            this.SelectFamilyLabel.AutoSize = true;
            this.SelectFamilyLabel.Location = new System.Drawing.Point(28, 47);
            this.SelectFamilyLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.SelectFamilyLabel.Name = "SelectFamilyLabel";
            this.SelectFamilyLabel.Size = new System.Drawing.Size(76, 15);
            this.SelectFamilyLabel.TabIndex = 17;
            this.SelectFamilyLabel.Text = "Select Family";
            // 
            // FamilyTypeComboBox
            // 
            this.FamilyTypeComboBox.AllowDrop = true;
            this.FamilyTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.FamilyTypeComboBox.FormattingEnabled = true;
            this.FamilyTypeComboBox.Location = new System.Drawing.Point(215, 44);
            this.FamilyTypeComboBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.FamilyTypeComboBox.Name = "FamilyTypeComboBox";
            this.FamilyTypeComboBox.Size = new System.Drawing.Size(303, 23);
            this.FamilyTypeComboBox.TabIndex = 3;
            this.FamilyTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.FamilyTypeComboBox_SelectedIndexChanged);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // UseAutoDetectionCheckBox
            // 
            this.UseAutoDetectionCheckBox.AutoSize = true;
            this.UseAutoDetectionCheckBox.Checked = true;
            this.UseAutoDetectionCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.UseAutoDetectionCheckBox.Location = new System.Drawing.Point(31, 75);
            this.UseAutoDetectionCheckBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.UseAutoDetectionCheckBox.Name = "UseAutoDetectionCheckBox";
            this.UseAutoDetectionCheckBox.Size = new System.Drawing.Size(200, 19);
            this.UseAutoDetectionCheckBox.TabIndex = 4;
            this.UseAutoDetectionCheckBox.Text = "Use automatic window detection";
            this.UseAutoDetectionCheckBox.UseVisualStyleBackColor = true;
            this.UseAutoDetectionCheckBox.CheckedChanged += new System.EventHandler(this.UseAutoDetectionCheckBox_CheckedChanged);
            // 
            // SelectedTypePictureBox
            // 
            this.SelectedTypePictureBox.Location = new System.Drawing.Point(583, 13);
            this.SelectedTypePictureBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.SelectedTypePictureBox.Name = "SelectedTypePictureBox";
            this.SelectedTypePictureBox.Size = new System.Drawing.Size(227, 230);
            this.SelectedTypePictureBox.TabIndex = 28;
            this.SelectedTypePictureBox.TabStop = false;
            // 
            // MaxRmsErrorLabel
            // 
            this.MaxRmsErrorLabel.AutoSize = true;
            this.MaxRmsErrorLabel.Location = new System.Drawing.Point(28, 21);
            this.MaxRmsErrorLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.MaxRmsErrorLabel.Name = "MaxRmsErrorLabel";
            this.MaxRmsErrorLabel.Size = new System.Drawing.Size(116, 15);
            this.MaxRmsErrorLabel.TabIndex = 23;
            this.MaxRmsErrorLabel.Text = "Maximum RMS Error";
            this.MaxRmsErrorLabel.Visible = false;
            // 
            // MaximumRMSErrorTextBox
            // 
            this.MaximumRMSErrorTextBox.Location = new System.Drawing.Point(215, 17);
            this.MaximumRMSErrorTextBox.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximumRMSErrorTextBox.Name = "MaximumRMSErrorTextBox";
            this.MaximumRMSErrorTextBox.Size = new System.Drawing.Size(303, 23);
            this.MaximumRMSErrorTextBox.TabIndex = 24;
            this.MaximumRMSErrorTextBox.Visible = false;
            // 
            // FitWindowForm
            // 
            this.AcceptButton = this.ButtonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(828, 288);
            this.Controls.Add(this.MaxRecessDepthTextBox);
            this.Controls.Add(this.MaxRecessDepthLabel);
            this.Controls.Add(this.MaximumRMSErrorTextBox);
            this.Controls.Add(this.SelectedTypePictureBox);
            this.Controls.Add(this.MaxRmsErrorLabel);
            this.Controls.Add(this.UseAutoDetectionCheckBox);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.ButtonOk);
            this.Controls.Add(this.SelectFamilyLabel);
            this.Controls.Add(this.FamilyTypeComboBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FitWindowForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Fit Rect";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SelectedTypePictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
