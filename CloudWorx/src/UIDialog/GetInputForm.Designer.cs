#nullable disable
using System.ComponentModel;

namespace CloudWorx.UIDialog
{
    partial class GetInputForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new(typeof(GetInputForm));
            this.components = new System.ComponentModel.Container();
            this.HeightFromLabel = new System.Windows.Forms.Label();
            this.textBox_Height1 = new System.Windows.Forms.TextBox();
            this.ButtonOk = new System.Windows.Forms.Button();
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.textBox_Height2 = new System.Windows.Forms.TextBox();
            this.HeightToLabel = new System.Windows.Forms.Label();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // HeightFromLabel
            // 
            this.HeightFromLabel.AutoSize = true;
            this.HeightFromLabel.Location = new System.Drawing.Point(12, 15);
            this.HeightFromLabel.Name = "HeightFromLabel";
            this.HeightFromLabel.Size = new System.Drawing.Size(59, 13);
            this.HeightFromLabel.TabIndex = 0;
            this.HeightFromLabel.Text = "From Level";
            // 
            // textBox_Height1
            // 
            this.textBox_Height1.Location = new System.Drawing.Point(127, 12);
            this.textBox_Height1.Name = "textBox_Height1";
            this.textBox_Height1.Size = new System.Drawing.Size(94, 20);
            this.textBox_Height1.TabIndex = 1;
            // 
            // ButtonOk
            // 
            this.ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ButtonOk.Location = new System.Drawing.Point(65, 64);
            this.ButtonOk.Name = "ButtonOk";
            this.ButtonOk.Size = new System.Drawing.Size(75, 23);
            this.ButtonOk.TabIndex = 4;
            this.ButtonOk.Text = "OK";
            this.ButtonOk.UseVisualStyleBackColor = true;
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.CausesValidation = false;
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Location = new System.Drawing.Point(146, 64);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(75, 23);
            this.ButtonCancel.TabIndex = 5;
            this.ButtonCancel.Text = "Cancel";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // textBox_Height2
            // 
            this.textBox_Height2.Location = new System.Drawing.Point(127, 38);
            this.textBox_Height2.Name = "textBox_Height2";
            this.textBox_Height2.Size = new System.Drawing.Size(94, 20);
            this.textBox_Height2.TabIndex = 3;
            // 
            // HeightToLabel
            // 
            this.HeightToLabel.AutoSize = true;
            this.HeightToLabel.Location = new System.Drawing.Point(12, 41);
            this.HeightToLabel.Name = "HeightToLabel";
            this.HeightToLabel.Size = new System.Drawing.Size(49, 13);
            this.HeightToLabel.TabIndex = 2;
            this.HeightToLabel.Text = "To Level";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // GetInputForm
            // 
            this.AcceptButton = this.ButtonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(252, 97);
            this.Controls.Add(this.textBox_Height2);
            this.Controls.Add(this.HeightToLabel);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.ButtonOk);
            this.Controls.Add(this.textBox_Height1);
            this.Controls.Add(this.HeightFromLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GetInputForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Limit Box Height";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.Label HeightFromLabel;
        private System.Windows.Forms.TextBox textBox_Height1;
        private System.Windows.Forms.Button ButtonOk;
        private System.Windows.Forms.Button ButtonCancel;
        private System.Windows.Forms.TextBox textBox_Height2;
        private System.Windows.Forms.Label HeightToLabel;
        private System.Windows.Forms.ErrorProvider errorProvider1;
    }
}
