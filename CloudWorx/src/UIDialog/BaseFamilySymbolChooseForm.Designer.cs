namespace CloudWorx.UIDialog;

partial class BaseFamilySymbolChooseForm
{
  /// <summary> 
  /// Required designer variable.
  /// </summary>
  private System.ComponentModel.IContainer components = null;

  /// <summary> 
  /// Clean up any resources being used.
  /// </summary>
  protected override void Dispose(bool disposing)
  {
    if (disposing && (components != null))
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
    components = new System.ComponentModel.Container();
    System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
    System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseFamilySymbolChooseForm));
    TypesDataGridView = new System.Windows.Forms.DataGridView();
    NewTypeNameLabel = new System.Windows.Forms.Label();
    NewTypeNameTextBox = new System.Windows.Forms.TextBox();
    CreateNewTypeCheckBox = new System.Windows.Forms.CheckBox();
    WidthLabel = new System.Windows.Forms.Label();
    WidthValueTextBox = new System.Windows.Forms.TextBox();
    HeightValueTextBox = new System.Windows.Forms.TextBox();
    HeightLabel = new System.Windows.Forms.Label();
    NewTypeGroupBox = new System.Windows.Forms.GroupBox();
    errorProvider1 = new System.Windows.Forms.ErrorProvider(components);
    ButtonOk = new System.Windows.Forms.Button();
    ButtonCancel = new System.Windows.Forms.Button();
    ((System.ComponentModel.ISupportInitialize)TypesDataGridView).BeginInit();
    NewTypeGroupBox.SuspendLayout();
    ((System.ComponentModel.ISupportInitialize)errorProvider1).BeginInit();
    SuspendLayout();
    // 
    // TypesDataGridView
    // 
    TypesDataGridView.AllowUserToAddRows = false;
    TypesDataGridView.AllowUserToDeleteRows = false;
    TypesDataGridView.AllowUserToResizeRows = false;
    TypesDataGridView.BackgroundColor = System.Drawing.Color.White;
    dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
    dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
    dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
    dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
    dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
    dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
    dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
    TypesDataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
    TypesDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
    TypesDataGridView.Location = new System.Drawing.Point(15, 105);
    TypesDataGridView.Margin = new System.Windows.Forms.Padding(2);
    TypesDataGridView.MultiSelect = false;
    TypesDataGridView.Name = "TypesDataGridView";
    dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
    dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
    dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
    dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
    dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
    dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
    dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
    TypesDataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
    TypesDataGridView.RowHeadersWidth = 51;
    TypesDataGridView.RowTemplate.DefaultCellStyle.BackColor = System.Drawing.Color.FromArgb(255, 255, 192);
    TypesDataGridView.RowTemplate.DefaultCellStyle.SelectionBackColor = System.Drawing.Color.Gray;
    TypesDataGridView.RowTemplate.Height = 24;
    TypesDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
    TypesDataGridView.Size = new System.Drawing.Size(515, 282);
    TypesDataGridView.TabIndex = 6;
    // 
    // NewTypeNameLabel
    // 
    NewTypeNameLabel.AutoSize = true;
    NewTypeNameLabel.Location = new System.Drawing.Point(263, 15);
    NewTypeNameLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
    NewTypeNameLabel.Name = "NewTypeNameLabel";
    NewTypeNameLabel.Size = new System.Drawing.Size(84, 13);
    NewTypeNameLabel.TabIndex = 10;
    NewTypeNameLabel.Text = "New type name:";
    // 
    // NewTypeNameTextBox
    // 
    NewTypeNameTextBox.Location = new System.Drawing.Point(266, 38);
    NewTypeNameTextBox.Margin = new System.Windows.Forms.Padding(2);
    NewTypeNameTextBox.Name = "NewTypeNameTextBox";
    NewTypeNameTextBox.Size = new System.Drawing.Size(141, 20);
    NewTypeNameTextBox.TabIndex = 5;
    // 
    // CreateNewTypeCheckBox
    // 
    CreateNewTypeCheckBox.AutoSize = true;
    CreateNewTypeCheckBox.Location = new System.Drawing.Point(11, 11);
    CreateNewTypeCheckBox.Margin = new System.Windows.Forms.Padding(2);
    CreateNewTypeCheckBox.Name = "CreateNewTypeCheckBox";
    CreateNewTypeCheckBox.Size = new System.Drawing.Size(103, 17);
    CreateNewTypeCheckBox.TabIndex = 1;
    CreateNewTypeCheckBox.Text = "Create new type";
    CreateNewTypeCheckBox.UseVisualStyleBackColor = true;
    CreateNewTypeCheckBox.CheckedChanged += CreateNewTypeCheckBox_CheckedChanged;
    // 
    // WidthLabel
    // 
    WidthLabel.AutoSize = true;
    WidthLabel.Location = new System.Drawing.Point(4, 15);
    WidthLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
    WidthLabel.Name = "WidthLabel";
    WidthLabel.Size = new System.Drawing.Size(35, 13);
    WidthLabel.TabIndex = 13;
    WidthLabel.Text = "Width";
    // 
    // WidthValueTextBox
    // 
    WidthValueTextBox.Location = new System.Drawing.Point(4, 38);
    WidthValueTextBox.Margin = new System.Windows.Forms.Padding(2);
    WidthValueTextBox.Name = "WidthValueTextBox";
    WidthValueTextBox.Size = new System.Drawing.Size(105, 20);
    WidthValueTextBox.TabIndex = 3;
    // 
    // HeightValueTextBox
    // 
    HeightValueTextBox.Location = new System.Drawing.Point(136, 38);
    HeightValueTextBox.Margin = new System.Windows.Forms.Padding(2);
    HeightValueTextBox.Name = "HeightValueTextBox";
    HeightValueTextBox.Size = new System.Drawing.Size(105, 20);
    HeightValueTextBox.TabIndex = 4;
    // 
    // HeightLabel
    // 
    HeightLabel.AutoSize = true;
    HeightLabel.Location = new System.Drawing.Point(133, 15);
    HeightLabel.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
    HeightLabel.Name = "HeightLabel";
    HeightLabel.Size = new System.Drawing.Size(38, 13);
    HeightLabel.TabIndex = 15;
    HeightLabel.Text = "Height";
    // 
    // NewTypeGroupBox
    // 
    NewTypeGroupBox.Controls.Add(NewTypeNameLabel);
    NewTypeGroupBox.Controls.Add(HeightValueTextBox);
    NewTypeGroupBox.Controls.Add(NewTypeNameTextBox);
    NewTypeGroupBox.Controls.Add(HeightLabel);
    NewTypeGroupBox.Controls.Add(WidthLabel);
    NewTypeGroupBox.Controls.Add(WidthValueTextBox);
    NewTypeGroupBox.Location = new System.Drawing.Point(11, 32);
    NewTypeGroupBox.Margin = new System.Windows.Forms.Padding(2);
    NewTypeGroupBox.Name = "NewTypeGroupBox";
    NewTypeGroupBox.Padding = new System.Windows.Forms.Padding(2);
    NewTypeGroupBox.Size = new System.Drawing.Size(519, 69);
    NewTypeGroupBox.TabIndex = 2;
    NewTypeGroupBox.TabStop = false;
    // 
    // errorProvider1
    // 
    errorProvider1.ContainerControl = this;
    // 
    // ButtonOk
    // 
    ButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
    ButtonOk.Location = new System.Drawing.Point(346, 392);
    ButtonOk.Name = "ButtonOk";
    ButtonOk.Size = new System.Drawing.Size(75, 23);
    ButtonOk.TabIndex = 7;
    ButtonOk.Text = "OK";
    ButtonOk.UseVisualStyleBackColor = true;
    // 
    // ButtonCancel
    // 
    ButtonCancel.CausesValidation = false;
    ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    ButtonCancel.Location = new System.Drawing.Point(427, 392);
    ButtonCancel.Name = "ButtonCancel";
    ButtonCancel.Size = new System.Drawing.Size(75, 23);
    ButtonCancel.TabIndex = 8;
    ButtonCancel.Text = "Cancel";
    ButtonCancel.UseVisualStyleBackColor = true;
    // 
    // BaseFamilySymbolChooseForm
    // 
    AcceptButton = ButtonOk;
    AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
    AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    CancelButton = ButtonCancel;
    ClientSize = new System.Drawing.Size(541, 425);
    Controls.Add(ButtonCancel);
    Controls.Add(ButtonOk);
    Controls.Add(NewTypeGroupBox);
    Controls.Add(CreateNewTypeCheckBox);
    Controls.Add(TypesDataGridView);
    FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
    Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
    Margin = new System.Windows.Forms.Padding(2);
    MaximizeBox = false;
    MinimizeBox = false;
    Name = "BaseFamilySymbolChooseForm";
    StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
    Text = "Select object family symbol";
    FormClosed += BaseFamilySymbolChooseForm_FormClosed;
    Load += BaseFamilySymbolChooseForm_Load;
    ((System.ComponentModel.ISupportInitialize)TypesDataGridView).EndInit();
    NewTypeGroupBox.ResumeLayout(false);
    NewTypeGroupBox.PerformLayout();
    ((System.ComponentModel.ISupportInitialize)errorProvider1).EndInit();
    ResumeLayout(false);
    PerformLayout();
  }

  #endregion

  private System.Windows.Forms.DataGridView TypesDataGridView;
  private System.Windows.Forms.Label NewTypeNameLabel;
  private System.Windows.Forms.TextBox NewTypeNameTextBox;
  private System.Windows.Forms.CheckBox CreateNewTypeCheckBox;
  private System.Windows.Forms.Label WidthLabel;
  private System.Windows.Forms.TextBox WidthValueTextBox;
  private System.Windows.Forms.TextBox HeightValueTextBox;
  private System.Windows.Forms.Label HeightLabel;
  private System.Windows.Forms.GroupBox NewTypeGroupBox;
  private System.Windows.Forms.ErrorProvider errorProvider1;
  private System.Windows.Forms.Button ButtonCancel;
  private System.Windows.Forms.Button ButtonOk;
}
