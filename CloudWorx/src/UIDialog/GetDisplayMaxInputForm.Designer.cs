using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CloudWorx.UIDialog;

partial class GetDisplayMaxInputForm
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
        this.components = new System.ComponentModel.Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(GetDisplayMaxInputForm));
        this.ButtonOk = new Button();
        this.ButtonCancel = new Button();
        this.MaxPointsNumberLabel = new Label();
        this.DisplayMaxTextBox = new TextBox();
        this.errorProvider1 = new ErrorProvider(this.components);
        ((ISupportInitialize)(this.errorProvider1)).BeginInit();
        this.SuspendLayout();
        // 
        // ButtonOk
        // 
        this.ButtonOk.DialogResult = DialogResult.OK;
        this.ButtonOk.Location = new System.Drawing.Point(305, 47);
        this.ButtonOk.Margin = new Padding(4);
        this.ButtonOk.Name = "ButtonOk";
        this.ButtonOk.Size = new System.Drawing.Size(100, 28);
        this.ButtonOk.TabIndex = 0;
        this.ButtonOk.Text = "OK";
        this.ButtonOk.UseVisualStyleBackColor = true;
        // 
        // ButtonCancel
        // 
        this.ButtonCancel.CausesValidation = false;
        this.ButtonCancel.DialogResult = DialogResult.Cancel;
        this.ButtonCancel.Location = new System.Drawing.Point(413, 47);
        this.ButtonCancel.Margin = new Padding(4);
        this.ButtonCancel.Name = "ButtonCancel";
        this.ButtonCancel.Size = new System.Drawing.Size(100, 28);
        this.ButtonCancel.TabIndex = 1;
        this.ButtonCancel.Text = "Cancel";
        this.ButtonCancel.UseVisualStyleBackColor = true;
        // 
        // MaxPointsNumberLabel
        // 
        this.MaxPointsNumberLabel.AutoSize = true;
        this.MaxPointsNumberLabel.Location = new System.Drawing.Point(16, 18);
        this.MaxPointsNumberLabel.Margin = new Padding(4, 0, 4, 0);
        this.MaxPointsNumberLabel.Name = "MaxPointsNumberLabel";
        this.MaxPointsNumberLabel.Size = new System.Drawing.Size(298, 17);
        this.MaxPointsNumberLabel.TabIndex = 2;
        this.MaxPointsNumberLabel.Text = "Maximum number of points to view (in millions)";
        // 
        // DisplayMaxTextBox
        // 
        this.DisplayMaxTextBox.Location = new System.Drawing.Point(391, 15);
        this.DisplayMaxTextBox.Margin = new Padding(4);
        this.DisplayMaxTextBox.Name = "DisplayMaxTextBox";
        this.DisplayMaxTextBox.Size = new System.Drawing.Size(121, 22);
        this.DisplayMaxTextBox.TabIndex = 3;
        // 
        // errorProvider1
        // 
        this.errorProvider1.ContainerControl = this;
        // 
        // GetDisplayMaxInputForm
        // 
        this.AcceptButton = this.ButtonOk;
        this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this.ButtonCancel;
        this.ClientSize = new System.Drawing.Size(559, 89);
        this.Controls.Add(this.DisplayMaxTextBox);
        this.Controls.Add(this.MaxPointsNumberLabel);
        this.Controls.Add(this.ButtonCancel);
        this.Controls.Add(this.ButtonOk);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
        this.KeyPreview = true;
        this.Margin = new Padding(4);
        this.Name = "GetDisplayMaxInputForm";
        this.Text = "Load Limit Set";
        this.FormClosed += GetDisplayMaxInputForm_FormClosed;
        ((ISupportInitialize)(this.errorProvider1)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion

    private int _maxRevitDisplay;

    private const int MegaNum = 1048576;
    private Button ButtonOk;
    private Button ButtonCancel;
    private Label MaxPointsNumberLabel;
    private TextBox DisplayMaxTextBox;
    private ErrorProvider errorProvider1;
}
