using CloudWorx.Tools.ConnectMepCurves.DataStructures;

namespace CloudWorx.UIDialog
{
    partial class ConnectPipesForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectPipesForm));
            this.BendRatioGroupBox = new System.Windows.Forms.GroupBox();
            this.CenterRadiusRatioTextBox = new System.Windows.Forms.TextBox();
            this.CenterRadiusRatioLabel = new System.Windows.Forms.Label();
            this.CenterRadiusRatioCheckBox = new System.Windows.Forms.CheckBox();
            this.InsertConnectorCheckBox = new System.Windows.Forms.CheckBox();
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.ButtonOk = new System.Windows.Forms.Button();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.FamilyGroupBox = new System.Windows.Forms.GroupBox();
            this.FamilyPictureBox = new System.Windows.Forms.PictureBox();
            this.FamilyComboBox = new System.Windows.Forms.ComboBox();
            this.BendRatioGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.FamilyGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.FamilyPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // BendRatioGroupBox
            // 
            this.BendRatioGroupBox.Controls.Add(this.CenterRadiusRatioTextBox);
            this.BendRatioGroupBox.Controls.Add(this.CenterRadiusRatioLabel);
            this.BendRatioGroupBox.Location = new System.Drawing.Point(12, 277);
            this.BendRatioGroupBox.Name = "BendRatioGroupBox";
            this.BendRatioGroupBox.Size = new System.Drawing.Size(271, 81);
            this.BendRatioGroupBox.TabIndex = 4;
            this.BendRatioGroupBox.TabStop = false;
            this.BendRatioGroupBox.Text = "Elbow Parameters";
            // 
            // CenterRadiusRatioTextBox
            // 
            this.CenterRadiusRatioTextBox.Location = new System.Drawing.Point(6, 41);
            this.CenterRadiusRatioTextBox.Name = "CenterRadiusRatioTextBox";
            this.CenterRadiusRatioTextBox.Size = new System.Drawing.Size(155, 20);
            this.CenterRadiusRatioTextBox.TabIndex = 6;
            this.CenterRadiusRatioTextBox.Text = "1";
            // 
            // CenterRadiusRatioLabel
            // 
            this.CenterRadiusRatioLabel.AutoSize = true;
            this.CenterRadiusRatioLabel.Location = new System.Drawing.Point(6, 25);
            this.CenterRadiusRatioLabel.Name = "CenterRadiusRatioLabel";
            this.CenterRadiusRatioLabel.Size = new System.Drawing.Size(92, 13);
            this.CenterRadiusRatioLabel.TabIndex = 5;
            this.CenterRadiusRatioLabel.Text = "Center radius ratio";
            // 
            // CenterRadiusRatioCheckBox
            // 
            this.CenterRadiusRatioCheckBox.AutoSize = true;
            this.CenterRadiusRatioCheckBox.CausesValidation = false;
            this.CenterRadiusRatioCheckBox.Location = new System.Drawing.Point(12, 35);
            this.CenterRadiusRatioCheckBox.Name = "CenterRadiusRatioCheckBox";
            this.CenterRadiusRatioCheckBox.Size = new System.Drawing.Size(150, 17);
            this.CenterRadiusRatioCheckBox.TabIndex = 1;
            this.CenterRadiusRatioCheckBox.Text = "Change center radius ratio";
            this.CenterRadiusRatioCheckBox.UseVisualStyleBackColor = true;
            this.CenterRadiusRatioCheckBox.CheckedChanged += new System.EventHandler(this.ChangeCenterRadiusRatioCheckBox_CheckedChanged);
            // 
            // InsertConnectorCheckBox
            // 
            this.InsertConnectorCheckBox.AutoSize = true;
            this.InsertConnectorCheckBox.Location = new System.Drawing.Point(12, 12);
            this.InsertConnectorCheckBox.Name = "InsertConnectorCheckBox";
            this.InsertConnectorCheckBox.Size = new System.Drawing.Size(84, 17);
            this.InsertConnectorCheckBox.TabIndex = 0;
            this.InsertConnectorCheckBox.Text = "Insert Elbow";
            this.InsertConnectorCheckBox.UseVisualStyleBackColor = true;
            this.InsertConnectorCheckBox.CheckedChanged += new System.EventHandler(this.InsertElbowCheckBox_CheckedChanged);
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.CausesValidation = false;
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Location = new System.Drawing.Point(199, 364);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(84, 23);
            this.ButtonCancel.TabIndex = 8;
            this.ButtonCancel.Text = "Cancel";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // ButtonOk
            // 
            this.ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ButtonOk.Location = new System.Drawing.Point(118, 364);
            this.ButtonOk.Name = "ButtonOk";
            this.ButtonOk.Size = new System.Drawing.Size(75, 23);
            this.ButtonOk.TabIndex = 7;
            this.ButtonOk.Text = "OK";
            this.ButtonOk.UseVisualStyleBackColor = true;
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // FamilyGroupBox
            // 
            this.FamilyGroupBox.Controls.Add(this.FamilyPictureBox);
            this.FamilyGroupBox.Controls.Add(this.FamilyComboBox);
            this.FamilyGroupBox.Location = new System.Drawing.Point(12, 58);
            this.FamilyGroupBox.Name = "FamilyGroupBox";
            this.FamilyGroupBox.Size = new System.Drawing.Size(271, 213);
            this.FamilyGroupBox.TabIndex = 2;
            this.FamilyGroupBox.TabStop = false;
            this.FamilyGroupBox.Text = "Family";
            // 
            // FamilyPictureBox
            // 
            this.FamilyPictureBox.Location = new System.Drawing.Point(54, 46);
            this.FamilyPictureBox.Name = "FamilyPictureBox";
            this.FamilyPictureBox.Size = new System.Drawing.Size(171, 161);
            this.FamilyPictureBox.TabIndex = 1;
            this.FamilyPictureBox.TabStop = false;
            // 
            // FamilyComboBox
            // 
            this.FamilyComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.FamilyComboBox.DropDownWidth = 370;
            this.FamilyComboBox.FormattingEnabled = true;
            this.FamilyComboBox.Location = new System.Drawing.Point(6, 19);
            this.FamilyComboBox.Name = "FamilyComboBox";
            this.FamilyComboBox.Size = new System.Drawing.Size(256, 21);
            this.FamilyComboBox.TabIndex = 3;
            this.FamilyComboBox.SelectedIndexChanged += new System.EventHandler(this.FamilyComboBox_SelectedIndexChanged);
            // 
            // ConnectPipesForm
            // 
            this.AcceptButton = this.ButtonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ButtonCancel;
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(291, 395);
            this.Controls.Add(this.FamilyGroupBox);
            this.Controls.Add(this.CenterRadiusRatioCheckBox);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.ButtonOk);
            this.Controls.Add(this.InsertConnectorCheckBox);
            this.Controls.Add(this.BendRatioGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConnectPipesForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Connect systems";
            this.BendRatioGroupBox.ResumeLayout(false);
            this.BendRatioGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.FamilyGroupBox.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.FamilyPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        private System.Windows.Forms.GroupBox BendRatioGroupBox;
        private System.Windows.Forms.CheckBox InsertConnectorCheckBox;
        private System.Windows.Forms.TextBox CenterRadiusRatioTextBox;
        private System.Windows.Forms.Label CenterRadiusRatioLabel;
        private System.Windows.Forms.Button ButtonCancel;
        private System.Windows.Forms.Button ButtonOk;
        private System.Windows.Forms.CheckBox CenterRadiusRatioCheckBox;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.GroupBox FamilyGroupBox;
        private System.Windows.Forms.ComboBox FamilyComboBox;
        private System.Windows.Forms.PictureBox FamilyPictureBox;
    }
}
