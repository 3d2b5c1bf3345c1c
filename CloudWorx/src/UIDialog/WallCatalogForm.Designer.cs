namespace CloudWorx.UIDialog
{
    partial class WallCatalogForm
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
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WallCatalogForm));
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.ButtonOk = new System.Windows.Forms.Button();
            this.CreateNewTypeCheckBox = new System.Windows.Forms.CheckBox();
            this.ThicknessLabel = new System.Windows.Forms.Label();
            this.ThicknessValueTextBox = new System.Windows.Forms.TextBox();
            this.TypesDataGridView = new System.Windows.Forms.DataGridView();
            this.NewTypeNameLabel = new System.Windows.Forms.Label();
            this.NewTypeNameTextBox = new System.Windows.Forms.TextBox();
            this.WallThicknessGroupBox = new System.Windows.Forms.GroupBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.SelectedTypePictureBox = new System.Windows.Forms.PictureBox();
            this.RememberParametersCheckBox = new System.Windows.Forms.CheckBox();
            this.SettingsGroupBox = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)(this.TypesDataGridView)).BeginInit();
            this.WallThicknessGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SelectedTypePictureBox)).BeginInit();
            this.SettingsGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.CausesValidation = false;
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Location = new System.Drawing.Point(588, 972);
            this.ButtonCancel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(112, 35);
            this.ButtonCancel.TabIndex = 12;
            this.ButtonCancel.Text = "Cancel";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            // 
            // ButtonOk
            // 
            this.ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ButtonOk.Location = new System.Drawing.Point(466, 972);
            this.ButtonOk.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.ButtonOk.Name = "ButtonOk";
            this.ButtonOk.Size = new System.Drawing.Size(112, 35);
            this.ButtonOk.TabIndex = 11;
            this.ButtonOk.Text = "OK";
            this.ButtonOk.UseVisualStyleBackColor = true;
            // 
            // CreateNewTypeCheckBox
            // 
            this.CreateNewTypeCheckBox.AutoSize = true;
            this.CreateNewTypeCheckBox.Location = new System.Drawing.Point(10, 84);
            this.CreateNewTypeCheckBox.Margin = new System.Windows.Forms.Padding(2);
            this.CreateNewTypeCheckBox.Name = "CreateNewTypeCheckBox";
            this.CreateNewTypeCheckBox.Size = new System.Drawing.Size(150, 24);
            this.CreateNewTypeCheckBox.TabIndex = 4;
            this.CreateNewTypeCheckBox.Text = "Create new type";
            this.CreateNewTypeCheckBox.UseVisualStyleBackColor = true;
            this.CreateNewTypeCheckBox.CheckedChanged += new System.EventHandler(this.CreateNewTypeCheckBox_CheckedChanged);
            // 
            // ThicknessLabel
            // 
            this.ThicknessLabel.AutoSize = true;
            this.ThicknessLabel.Location = new System.Drawing.Point(6, 37);
            this.ThicknessLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.ThicknessLabel.Name = "ThicknessLabel";
            this.ThicknessLabel.Size = new System.Drawing.Size(80, 20);
            this.ThicknessLabel.TabIndex = 6;
            this.ThicknessLabel.Text = "Thickness";
            // 
            // ThicknessValueTextBox
            // 
            this.ThicknessValueTextBox.Location = new System.Drawing.Point(10, 69);
            this.ThicknessValueTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.ThicknessValueTextBox.Name = "ThicknessValueTextBox";
            this.ThicknessValueTextBox.Size = new System.Drawing.Size(200, 26);
            this.ThicknessValueTextBox.TabIndex = 7;
            // 
            // TypesDataGridView
            // 
            this.TypesDataGridView.AllowUserToAddRows = false;
            this.TypesDataGridView.AllowUserToDeleteRows = false;
            this.TypesDataGridView.AllowUserToResizeRows = false;
            this.TypesDataGridView.BackgroundColor = System.Drawing.Color.White;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.TypesDataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.TypesDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.TypesDataGridView.Location = new System.Drawing.Point(15, 371);
            this.TypesDataGridView.Margin = new System.Windows.Forms.Padding(2);
            this.TypesDataGridView.MultiSelect = false;
            this.TypesDataGridView.Name = "TypesDataGridView";
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.TypesDataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
            this.TypesDataGridView.RowHeadersWidth = 51;
            this.TypesDataGridView.RowTemplate.DefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.TypesDataGridView.RowTemplate.DefaultCellStyle.SelectionBackColor = System.Drawing.Color.Gray;
            this.TypesDataGridView.RowTemplate.Height = 24;
            this.TypesDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.TypesDataGridView.Size = new System.Drawing.Size(686, 595);
            this.TypesDataGridView.TabIndex = 10;
            this.TypesDataGridView.SelectionChanged += new System.EventHandler(this.TypesDataGridView_SelectionChanged);
            // 
            // NewTypeNameLabel
            // 
            this.NewTypeNameLabel.AutoSize = true;
            this.NewTypeNameLabel.Location = new System.Drawing.Point(250, 37);
            this.NewTypeNameLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.NewTypeNameLabel.Name = "NewTypeNameLabel";
            this.NewTypeNameLabel.Size = new System.Drawing.Size(118, 20);
            this.NewTypeNameLabel.TabIndex = 8;
            this.NewTypeNameLabel.Text = "New type name";
            // 
            // NewTypeNameTextBox
            // 
            this.NewTypeNameTextBox.Location = new System.Drawing.Point(255, 69);
            this.NewTypeNameTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.NewTypeNameTextBox.Name = "NewTypeNameTextBox";
            this.NewTypeNameTextBox.Size = new System.Drawing.Size(337, 26);
            this.NewTypeNameTextBox.TabIndex = 9;
            this.NewTypeNameTextBox.TextChanged += new System.EventHandler(this.NewTypeNameTextBox_TextChanged);
            // 
            // WallThicknessGroupBox
            // 
            this.WallThicknessGroupBox.Controls.Add(this.NewTypeNameLabel);
            this.WallThicknessGroupBox.Controls.Add(this.ThicknessValueTextBox);
            this.WallThicknessGroupBox.Controls.Add(this.NewTypeNameTextBox);
            this.WallThicknessGroupBox.Controls.Add(this.ThicknessLabel);
            this.WallThicknessGroupBox.Location = new System.Drawing.Point(18, 249);
            this.WallThicknessGroupBox.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.WallThicknessGroupBox.Name = "WallThicknessGroupBox";
            this.WallThicknessGroupBox.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.WallThicknessGroupBox.Size = new System.Drawing.Size(680, 115);
            this.WallThicknessGroupBox.TabIndex = 5;
            this.WallThicknessGroupBox.TabStop = false;
            this.WallThicknessGroupBox.Text = "Detected wall thickness";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // SelectedTypePictureBox
            // 
            this.SelectedTypePictureBox.Location = new System.Drawing.Point(488, 25);
            this.SelectedTypePictureBox.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.SelectedTypePictureBox.Name = "SelectedTypePictureBox";
            this.SelectedTypePictureBox.Size = new System.Drawing.Size(210, 215);
            this.SelectedTypePictureBox.TabIndex = 30;
            this.SelectedTypePictureBox.TabStop = false;
            // 
            // RememberParametersCheckBox
            // 
            this.RememberParametersCheckBox.AutoSize = true;
            this.RememberParametersCheckBox.Checked = true;
            this.RememberParametersCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.RememberParametersCheckBox.Location = new System.Drawing.Point(10, 38);
            this.RememberParametersCheckBox.Margin = new System.Windows.Forms.Padding(2);
            this.RememberParametersCheckBox.Name = "RememberParametersCheckBox";
            this.RememberParametersCheckBox.Size = new System.Drawing.Size(216, 24);
            this.RememberParametersCheckBox.TabIndex = 3;
            this.RememberParametersCheckBox.Text = "Remeber wall parameters";
            this.RememberParametersCheckBox.UseVisualStyleBackColor = true;
            // 
            // SettingsGroupBox
            // 
            this.SettingsGroupBox.Controls.Add(this.RememberParametersCheckBox);
            this.SettingsGroupBox.Controls.Add(this.CreateNewTypeCheckBox);
            this.SettingsGroupBox.Location = new System.Drawing.Point(18, 18);
            this.SettingsGroupBox.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.SettingsGroupBox.Name = "SettingsGroupBox";
            this.SettingsGroupBox.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.SettingsGroupBox.Size = new System.Drawing.Size(448, 221);
            this.SettingsGroupBox.TabIndex = 0;
            this.SettingsGroupBox.TabStop = false;
            this.SettingsGroupBox.Text = "Settings";
            // 
            // WallCatalogForm
            // 
            this.AcceptButton = this.ButtonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(716, 1023);
            this.Controls.Add(this.SettingsGroupBox);
            this.Controls.Add(this.SelectedTypePictureBox);
            this.Controls.Add(this.WallThicknessGroupBox);
            this.Controls.Add(this.TypesDataGridView);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.ButtonOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WallCatalogForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Select wall type";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnWindowClosingCallback);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.WallCatalogForm_FormClosed);
            this.Load += new System.EventHandler(this.WallCatalogForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.TypesDataGridView)).EndInit();
            this.WallThicknessGroupBox.ResumeLayout(false);
            this.WallThicknessGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SelectedTypePictureBox)).EndInit();
            this.SettingsGroupBox.ResumeLayout(false);
            this.SettingsGroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
