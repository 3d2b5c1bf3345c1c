namespace CloudWorx
{
    public partial class ManualTransformationForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button ButtonOk;
        private System.Windows.Forms.TextBox MoveZTextBox;
        private System.Windows.Forms.Label LabelTop3;
        private System.Windows.Forms.TextBox MoveYTextBox;
        private System.Windows.Forms.Label LabelNorth3;
        private System.Windows.Forms.TextBox MoveXTextBox;
        private System.Windows.Forms.Label LabelEast3;
        private System.Windows.Forms.Button MoveInUnitsButton;
        private System.Windows.Forms.Button RotateButton;
        private System.Windows.Forms.TextBox RotateZTextBox;
        private System.Windows.Forms.Label LabelTop4;
        private System.Windows.Forms.TextBox RotateYTextBox;
        private System.Windows.Forms.Label LabelNorth4;
        private System.Windows.Forms.TextBox RotateXTextBox;
        private System.Windows.Forms.Label LabelEast4;
        private System.Windows.Forms.Label LabelRotationDegrees;
        private System.Windows.Forms.Label LabelTranslation;
        private System.Windows.Forms.Button MoveInPixelsButton;
        private System.Windows.Forms.TextBox PixelYTextBox;
        private System.Windows.Forms.Label LabelXRight;
        private System.Windows.Forms.Label LabelYUp;
        private System.Windows.Forms.TextBox PixelXTextBox;
        private System.Windows.Forms.Label LabelMoveInPixels;
        private System.Windows.Forms.ErrorProvider errorProvider1;
        private System.Windows.Forms.TextBox RotationZTextBox;
        private System.Windows.Forms.Label LabelTop2;
        private System.Windows.Forms.Label LabelRotation;
        private System.Windows.Forms.TextBox RotationYTextBox;
        private System.Windows.Forms.Label LabelTop1;
        private System.Windows.Forms.Label LabelEast2;
        private System.Windows.Forms.TextBox PositionYTextBox;
        private System.Windows.Forms.Label LabelNorth2;
        private System.Windows.Forms.Label LabelPosition;
        private System.Windows.Forms.TextBox RotationXTextBox;
        private System.Windows.Forms.TextBox PositionZTextBox;
        private System.Windows.Forms.Label LabelEast1;
        private System.Windows.Forms.Label LabelNorth1;
        private System.Windows.Forms.TextBox PositionXTextBox;
        private System.Windows.Forms.Button ButtonResetTransformation;
        private System.Windows.Forms.Button ButtonSetTransformation;
        private System.Windows.Forms.TabControl TransformationsTabControl;
        private System.Windows.Forms.TabPage TabPageAbsoluteTransformation;
        private System.Windows.Forms.TabPage TabPageRelativeTranslation;
        private System.Windows.Forms.TabPage TabPageRelativeRotation;
        private System.Windows.Forms.Button ButtonCancel;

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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ManualTransformationForm));
            this.ButtonOk = new System.Windows.Forms.Button();
            this.LabelEast3 = new System.Windows.Forms.Label();
            this.MoveXTextBox = new System.Windows.Forms.TextBox();
            this.MoveYTextBox = new System.Windows.Forms.TextBox();
            this.LabelNorth3 = new System.Windows.Forms.Label();
            this.MoveZTextBox = new System.Windows.Forms.TextBox();
            this.LabelTop3 = new System.Windows.Forms.Label();
            this.MoveInUnitsButton = new System.Windows.Forms.Button();
            this.RotateButton = new System.Windows.Forms.Button();
            this.RotateZTextBox = new System.Windows.Forms.TextBox();
            this.LabelTop4 = new System.Windows.Forms.Label();
            this.RotateYTextBox = new System.Windows.Forms.TextBox();
            this.LabelNorth4 = new System.Windows.Forms.Label();
            this.RotateXTextBox = new System.Windows.Forms.TextBox();
            this.LabelEast4 = new System.Windows.Forms.Label();
            this.MoveInPixelsButton = new System.Windows.Forms.Button();
            this.PixelYTextBox = new System.Windows.Forms.TextBox();
            this.LabelXRight = new System.Windows.Forms.Label();
            this.LabelYUp = new System.Windows.Forms.Label();
            this.PixelXTextBox = new System.Windows.Forms.TextBox();
            this.LabelMoveInPixels = new System.Windows.Forms.Label();
            this.LabelRotationDegrees = new System.Windows.Forms.Label();
            this.LabelTranslation = new System.Windows.Forms.Label();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.ButtonResetTransformation = new System.Windows.Forms.Button();
            this.ButtonSetTransformation = new System.Windows.Forms.Button();
            this.RotationZTextBox = new System.Windows.Forms.TextBox();
            this.LabelTop2 = new System.Windows.Forms.Label();
            this.LabelRotation = new System.Windows.Forms.Label();
            this.RotationYTextBox = new System.Windows.Forms.TextBox();
            this.LabelTop1 = new System.Windows.Forms.Label();
            this.LabelEast2 = new System.Windows.Forms.Label();
            this.PositionYTextBox = new System.Windows.Forms.TextBox();
            this.LabelNorth2 = new System.Windows.Forms.Label();
            this.LabelPosition = new System.Windows.Forms.Label();
            this.RotationXTextBox = new System.Windows.Forms.TextBox();
            this.PositionZTextBox = new System.Windows.Forms.TextBox();
            this.LabelEast1 = new System.Windows.Forms.Label();
            this.LabelNorth1 = new System.Windows.Forms.Label();
            this.PositionXTextBox = new System.Windows.Forms.TextBox();
            this.TransformationsTabControl = new System.Windows.Forms.TabControl();
            this.TabPageAbsoluteTransformation = new System.Windows.Forms.TabPage();
            this.TabPageRelativeTranslation = new System.Windows.Forms.TabPage();
            this.TabPageRelativeRotation = new System.Windows.Forms.TabPage();
            this.ButtonCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.TransformationsTabControl.SuspendLayout();
            this.TabPageAbsoluteTransformation.SuspendLayout();
            this.TabPageRelativeTranslation.SuspendLayout();
            this.TabPageRelativeRotation.SuspendLayout();
            this.SuspendLayout();
            // 
            // ButtonOk
            // 
            this.ButtonOk.CausesValidation = false;
            this.ButtonOk.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.ButtonOk.Location = new System.Drawing.Point(369, 189);
            this.ButtonOk.Name = "ButtonOk";
            this.ButtonOk.Size = new System.Drawing.Size(75, 23);
            this.ButtonOk.TabIndex = 20;
            this.ButtonOk.Text = "OK";
            this.ButtonOk.UseVisualStyleBackColor = true;
            this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
            // 
            // LabelEast3
            // 
            this.LabelEast3.AutoSize = true;
            this.LabelEast3.Location = new System.Drawing.Point(133, 11);
            this.LabelEast3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelEast3.Name = "LabelEast3";
            this.LabelEast3.Size = new System.Drawing.Size(44, 13);
            this.LabelEast3.TabIndex = 2;
            this.LabelEast3.Text = "East (X)";
            // 
            // MoveXTextBox
            // 
            this.MoveXTextBox.Location = new System.Drawing.Point(135, 32);
            this.MoveXTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.MoveXTextBox.Name = "MoveXTextBox";
            this.MoveXTextBox.Size = new System.Drawing.Size(68, 20);
            this.MoveXTextBox.TabIndex = 9;
            // 
            // MoveYTextBox
            // 
            this.MoveYTextBox.Location = new System.Drawing.Point(235, 32);
            this.MoveYTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.MoveYTextBox.Name = "MoveYTextBox";
            this.MoveYTextBox.Size = new System.Drawing.Size(68, 20);
            this.MoveYTextBox.TabIndex = 10;
            // 
            // LabelNorth3
            // 
            this.LabelNorth3.AutoSize = true;
            this.LabelNorth3.Location = new System.Drawing.Point(233, 11);
            this.LabelNorth3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelNorth3.Name = "LabelNorth3";
            this.LabelNorth3.Size = new System.Drawing.Size(49, 13);
            this.LabelNorth3.TabIndex = 4;
            this.LabelNorth3.Text = "North (Y)";
            // 
            // MoveZTextBox
            // 
            this.MoveZTextBox.Location = new System.Drawing.Point(335, 32);
            this.MoveZTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.MoveZTextBox.Name = "MoveZTextBox";
            this.MoveZTextBox.Size = new System.Drawing.Size(68, 20);
            this.MoveZTextBox.TabIndex = 11;
            // 
            // LabelTop3
            // 
            this.LabelTop3.AutoSize = true;
            this.LabelTop3.Location = new System.Drawing.Point(333, 11);
            this.LabelTop3.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelTop3.Name = "LabelTop3";
            this.LabelTop3.Size = new System.Drawing.Size(42, 13);
            this.LabelTop3.TabIndex = 6;
            this.LabelTop3.Text = "Top (Z)";
            // 
            // MoveInUnitsButton
            // 
            this.MoveInUnitsButton.Location = new System.Drawing.Point(433, 30);
            this.MoveInUnitsButton.Margin = new System.Windows.Forms.Padding(2);
            this.MoveInUnitsButton.Name = "MoveInUnitsButton";
            this.MoveInUnitsButton.Size = new System.Drawing.Size(75, 23);
            this.MoveInUnitsButton.TabIndex = 12;
            this.MoveInUnitsButton.Text = "Move";
            this.MoveInUnitsButton.UseVisualStyleBackColor = true;
            this.MoveInUnitsButton.Click += new System.EventHandler(this.MoveInUnitsButton_Click);
            // 
            // RotateButton
            // 
            this.RotateButton.Location = new System.Drawing.Point(433, 30);
            this.RotateButton.Margin = new System.Windows.Forms.Padding(2);
            this.RotateButton.Name = "RotateButton";
            this.RotateButton.Size = new System.Drawing.Size(75, 23);
            this.RotateButton.TabIndex = 19;
            this.RotateButton.Text = "Rotate";
            this.RotateButton.UseVisualStyleBackColor = true;
            this.RotateButton.Click += new System.EventHandler(this.RotateButton_Click);
            // 
            // RotateZTextBox
            // 
            this.RotateZTextBox.Location = new System.Drawing.Point(335, 32);
            this.RotateZTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.RotateZTextBox.Name = "RotateZTextBox";
            this.RotateZTextBox.Size = new System.Drawing.Size(68, 20);
            this.RotateZTextBox.TabIndex = 18;
            // 
            // LabelTop4
            // 
            this.LabelTop4.AutoSize = true;
            this.LabelTop4.Location = new System.Drawing.Point(333, 11);
            this.LabelTop4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelTop4.Name = "LabelTop4";
            this.LabelTop4.Size = new System.Drawing.Size(42, 13);
            this.LabelTop4.TabIndex = 13;
            this.LabelTop4.Text = "Top (Z)";
            // 
            // RotateYTextBox
            // 
            this.RotateYTextBox.Location = new System.Drawing.Point(235, 32);
            this.RotateYTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.RotateYTextBox.Name = "RotateYTextBox";
            this.RotateYTextBox.Size = new System.Drawing.Size(68, 20);
            this.RotateYTextBox.TabIndex = 17;
            // 
            // LabelNorth4
            // 
            this.LabelNorth4.AutoSize = true;
            this.LabelNorth4.Location = new System.Drawing.Point(233, 11);
            this.LabelNorth4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelNorth4.Name = "LabelNorth4";
            this.LabelNorth4.Size = new System.Drawing.Size(49, 13);
            this.LabelNorth4.TabIndex = 11;
            this.LabelNorth4.Text = "North (Y)";
            // 
            // RotateXTextBox
            // 
            this.RotateXTextBox.Location = new System.Drawing.Point(135, 32);
            this.RotateXTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.RotateXTextBox.Name = "RotateXTextBox";
            this.RotateXTextBox.Size = new System.Drawing.Size(68, 20);
            this.RotateXTextBox.TabIndex = 16;
            // 
            // LabelEast4
            // 
            this.LabelEast4.AutoSize = true;
            this.LabelEast4.Location = new System.Drawing.Point(133, 11);
            this.LabelEast4.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelEast4.Name = "LabelEast4";
            this.LabelEast4.Size = new System.Drawing.Size(44, 13);
            this.LabelEast4.TabIndex = 8;
            this.LabelEast4.Text = "East (X)";
            // 
            // MoveInPixelsButton
            // 
            this.MoveInPixelsButton.Location = new System.Drawing.Point(433, 74);
            this.MoveInPixelsButton.Margin = new System.Windows.Forms.Padding(2);
            this.MoveInPixelsButton.Name = "MoveInPixelsButton";
            this.MoveInPixelsButton.Size = new System.Drawing.Size(75, 23);
            this.MoveInPixelsButton.TabIndex = 15;
            this.MoveInPixelsButton.Text = "Move";
            this.MoveInPixelsButton.UseVisualStyleBackColor = true;
            this.MoveInPixelsButton.Click += new System.EventHandler(this.MoveInPixelsButton_Click);
            // 
            // PixelYTextBox
            // 
            this.PixelYTextBox.Location = new System.Drawing.Point(235, 77);
            this.PixelYTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.PixelYTextBox.Name = "PixelYTextBox";
            this.PixelYTextBox.Size = new System.Drawing.Size(68, 20);
            this.PixelYTextBox.TabIndex = 14;
            // 
            // LabelXRight
            // 
            this.LabelXRight.AutoSize = true;
            this.LabelXRight.Location = new System.Drawing.Point(133, 55);
            this.LabelXRight.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelXRight.Name = "LabelXRight";
            this.LabelXRight.Size = new System.Drawing.Size(48, 13);
            this.LabelXRight.TabIndex = 18;
            this.LabelXRight.Text = "X (Right)";
            // 
            // LabelYUp
            // 
            this.LabelYUp.AutoSize = true;
            this.LabelYUp.Location = new System.Drawing.Point(233, 55);
            this.LabelYUp.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelYUp.Name = "LabelYUp";
            this.LabelYUp.Size = new System.Drawing.Size(37, 13);
            this.LabelYUp.TabIndex = 20;
            this.LabelYUp.Text = "Y (Up)";
            // 
            // PixelXTextBox
            // 
            this.PixelXTextBox.Location = new System.Drawing.Point(135, 77);
            this.PixelXTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.PixelXTextBox.Name = "PixelXTextBox";
            this.PixelXTextBox.Size = new System.Drawing.Size(68, 20);
            this.PixelXTextBox.TabIndex = 13;
            // 
            // LabelMoveInPixels
            // 
            this.LabelMoveInPixels.AutoSize = true;
            this.LabelMoveInPixels.Location = new System.Drawing.Point(10, 79);
            this.LabelMoveInPixels.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelMoveInPixels.Name = "LabelMoveInPixels";
            this.LabelMoveInPixels.Size = new System.Drawing.Size(77, 13);
            this.LabelMoveInPixels.TabIndex = 17;
            this.LabelMoveInPixels.Text = "Move in pixels:";
            // 
            // LabelRotationDegrees
            // 
            this.LabelRotationDegrees.AutoSize = true;
            this.LabelRotationDegrees.Location = new System.Drawing.Point(10, 34);
            this.LabelRotationDegrees.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelRotationDegrees.Name = "LabelRotationDegrees";
            this.LabelRotationDegrees.Size = new System.Drawing.Size(97, 13);
            this.LabelRotationDegrees.TabIndex = 16;
            this.LabelRotationDegrees.Text = "Rotation (degrees):";
            // 
            // LabelTranslation
            // 
            this.LabelTranslation.AutoSize = true;
            this.LabelTranslation.Location = new System.Drawing.Point(10, 34);
            this.LabelTranslation.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelTranslation.Name = "LabelTranslation";
            this.LabelTranslation.Size = new System.Drawing.Size(62, 13);
            this.LabelTranslation.TabIndex = 15;
            this.LabelTranslation.Text = "Translation:";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // ButtonResetTransformation
            // 
            this.ButtonResetTransformation.Location = new System.Drawing.Point(433, 74);
            this.ButtonResetTransformation.Margin = new System.Windows.Forms.Padding(2);
            this.ButtonResetTransformation.Name = "ButtonResetTransformation";
            this.ButtonResetTransformation.Size = new System.Drawing.Size(75, 23);
            this.ButtonResetTransformation.TabIndex = 8;
            this.ButtonResetTransformation.Text = "Reset";
            this.ButtonResetTransformation.UseVisualStyleBackColor = true;
            this.ButtonResetTransformation.Click += new System.EventHandler(this.ButtonReset_Click);
            // 
            // ButtonSetTransformation
            // 
            this.ButtonSetTransformation.Location = new System.Drawing.Point(433, 30);
            this.ButtonSetTransformation.Margin = new System.Windows.Forms.Padding(2);
            this.ButtonSetTransformation.Name = "ButtonSetTransformation";
            this.ButtonSetTransformation.Size = new System.Drawing.Size(75, 23);
            this.ButtonSetTransformation.TabIndex = 4;
            this.ButtonSetTransformation.Text = "Set";
            this.ButtonSetTransformation.UseVisualStyleBackColor = true;
            this.ButtonSetTransformation.Click += new System.EventHandler(this.ButtonSetTransformation_Click);
            // 
            // RotationZTextBox
            // 
            this.RotationZTextBox.Location = new System.Drawing.Point(335, 77);
            this.RotationZTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.RotationZTextBox.Name = "RotationZTextBox";
            this.RotationZTextBox.Size = new System.Drawing.Size(68, 20);
            this.RotationZTextBox.TabIndex = 7;
            // 
            // LabelTop2
            // 
            this.LabelTop2.AutoSize = true;
            this.LabelTop2.Location = new System.Drawing.Point(333, 55);
            this.LabelTop2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelTop2.Name = "LabelTop2";
            this.LabelTop2.Size = new System.Drawing.Size(42, 13);
            this.LabelTop2.TabIndex = 27;
            this.LabelTop2.Text = "Top (Z)";
            // 
            // LabelRotation
            // 
            this.LabelRotation.AutoSize = true;
            this.LabelRotation.Location = new System.Drawing.Point(10, 79);
            this.LabelRotation.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelRotation.Name = "LabelRotation";
            this.LabelRotation.Size = new System.Drawing.Size(50, 13);
            this.LabelRotation.TabIndex = 29;
            this.LabelRotation.Text = "Rotation:";
            // 
            // RotationYTextBox
            // 
            this.RotationYTextBox.Location = new System.Drawing.Point(235, 77);
            this.RotationYTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.RotationYTextBox.Name = "RotationYTextBox";
            this.RotationYTextBox.Size = new System.Drawing.Size(68, 20);
            this.RotationYTextBox.TabIndex = 6;
            // 
            // LabelTop1
            // 
            this.LabelTop1.AutoSize = true;
            this.LabelTop1.Location = new System.Drawing.Point(333, 11);
            this.LabelTop1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelTop1.Name = "LabelTop1";
            this.LabelTop1.Size = new System.Drawing.Size(42, 13);
            this.LabelTop1.TabIndex = 27;
            this.LabelTop1.Text = "Top (Z)";
            // 
            // LabelEast2
            // 
            this.LabelEast2.AutoSize = true;
            this.LabelEast2.Location = new System.Drawing.Point(133, 55);
            this.LabelEast2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelEast2.Name = "LabelEast2";
            this.LabelEast2.Size = new System.Drawing.Size(44, 13);
            this.LabelEast2.TabIndex = 23;
            this.LabelEast2.Text = "East (X)";
            // 
            // PositionYTextBox
            // 
            this.PositionYTextBox.Location = new System.Drawing.Point(235, 32);
            this.PositionYTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.PositionYTextBox.Name = "PositionYTextBox";
            this.PositionYTextBox.Size = new System.Drawing.Size(68, 20);
            this.PositionYTextBox.TabIndex = 2;
            // 
            // LabelNorth2
            // 
            this.LabelNorth2.AutoSize = true;
            this.LabelNorth2.Location = new System.Drawing.Point(233, 55);
            this.LabelNorth2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelNorth2.Name = "LabelNorth2";
            this.LabelNorth2.Size = new System.Drawing.Size(49, 13);
            this.LabelNorth2.TabIndex = 25;
            this.LabelNorth2.Text = "North (Y)";
            // 
            // LabelPosition
            // 
            this.LabelPosition.AutoSize = true;
            this.LabelPosition.Location = new System.Drawing.Point(10, 34);
            this.LabelPosition.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelPosition.Name = "LabelPosition";
            this.LabelPosition.Size = new System.Drawing.Size(47, 13);
            this.LabelPosition.TabIndex = 23;
            this.LabelPosition.Text = "Position:";
            // 
            // RotationXTextBox
            // 
            this.RotationXTextBox.Location = new System.Drawing.Point(135, 77);
            this.RotationXTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.RotationXTextBox.Name = "RotationXTextBox";
            this.RotationXTextBox.Size = new System.Drawing.Size(68, 20);
            this.RotationXTextBox.TabIndex = 5;
            // 
            // PositionZTextBox
            // 
            this.PositionZTextBox.Location = new System.Drawing.Point(335, 32);
            this.PositionZTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.PositionZTextBox.Name = "PositionZTextBox";
            this.PositionZTextBox.Size = new System.Drawing.Size(68, 20);
            this.PositionZTextBox.TabIndex = 3;
            // 
            // LabelEast1
            // 
            this.LabelEast1.AutoSize = true;
            this.LabelEast1.Location = new System.Drawing.Point(133, 11);
            this.LabelEast1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelEast1.Name = "LabelEast1";
            this.LabelEast1.Size = new System.Drawing.Size(44, 13);
            this.LabelEast1.TabIndex = 23;
            this.LabelEast1.Text = "East (X)";
            // 
            // LabelNorth1
            // 
            this.LabelNorth1.AutoSize = true;
            this.LabelNorth1.Location = new System.Drawing.Point(233, 11);
            this.LabelNorth1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.LabelNorth1.Name = "LabelNorth1";
            this.LabelNorth1.Size = new System.Drawing.Size(49, 13);
            this.LabelNorth1.TabIndex = 25;
            this.LabelNorth1.Text = "North (Y)";
            // 
            // PositionXTextBox
            // 
            this.PositionXTextBox.Location = new System.Drawing.Point(135, 32);
            this.PositionXTextBox.Margin = new System.Windows.Forms.Padding(2);
            this.PositionXTextBox.Name = "PositionXTextBox";
            this.PositionXTextBox.Size = new System.Drawing.Size(68, 20);
            this.PositionXTextBox.TabIndex = 1;
            // 
            // TransformationsTabControl
            // 
            this.TransformationsTabControl.Controls.Add(this.TabPageAbsoluteTransformation);
            this.TransformationsTabControl.Controls.Add(this.TabPageRelativeTranslation);
            this.TransformationsTabControl.Controls.Add(this.TabPageRelativeRotation);
            this.TransformationsTabControl.ItemSize = new System.Drawing.Size(175, 30);
            this.TransformationsTabControl.Location = new System.Drawing.Point(8, 8);
            this.TransformationsTabControl.Margin = new System.Windows.Forms.Padding(2);
            this.TransformationsTabControl.Name = "TransformationsTabControl";
            this.TransformationsTabControl.SelectedIndex = 0;
            this.TransformationsTabControl.Size = new System.Drawing.Size(529, 142);
            this.TransformationsTabControl.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.TransformationsTabControl.TabIndex = 0;
            // 
            // TabPageAbsoluteTransformation
            // 
            this.TabPageAbsoluteTransformation.BackColor = System.Drawing.SystemColors.Control;
            this.TabPageAbsoluteTransformation.Controls.Add(this.ButtonResetTransformation);
            this.TabPageAbsoluteTransformation.Controls.Add(this.LabelPosition);
            this.TabPageAbsoluteTransformation.Controls.Add(this.ButtonSetTransformation);
            this.TabPageAbsoluteTransformation.Controls.Add(this.LabelNorth2);
            this.TabPageAbsoluteTransformation.Controls.Add(this.RotationZTextBox);
            this.TabPageAbsoluteTransformation.Controls.Add(this.RotationXTextBox);
            this.TabPageAbsoluteTransformation.Controls.Add(this.PositionYTextBox);
            this.TabPageAbsoluteTransformation.Controls.Add(this.LabelTop2);
            this.TabPageAbsoluteTransformation.Controls.Add(this.PositionZTextBox);
            this.TabPageAbsoluteTransformation.Controls.Add(this.LabelEast2);
            this.TabPageAbsoluteTransformation.Controls.Add(this.LabelRotation);
            this.TabPageAbsoluteTransformation.Controls.Add(this.LabelEast1);
            this.TabPageAbsoluteTransformation.Controls.Add(this.PositionXTextBox);
            this.TabPageAbsoluteTransformation.Controls.Add(this.LabelTop1);
            this.TabPageAbsoluteTransformation.Controls.Add(this.RotationYTextBox);
            this.TabPageAbsoluteTransformation.Controls.Add(this.LabelNorth1);
            this.TabPageAbsoluteTransformation.Location = new System.Drawing.Point(4, 34);
            this.TabPageAbsoluteTransformation.Margin = new System.Windows.Forms.Padding(2);
            this.TabPageAbsoluteTransformation.Name = "TabPageAbsoluteTransformation";
            this.TabPageAbsoluteTransformation.Padding = new System.Windows.Forms.Padding(2);
            this.TabPageAbsoluteTransformation.Size = new System.Drawing.Size(521, 104);
            this.TabPageAbsoluteTransformation.TabIndex = 0;
            this.TabPageAbsoluteTransformation.Text = "Absolute transformation";
            // 
            // TabPageRelativeTranslation
            // 
            this.TabPageRelativeTranslation.BackColor = System.Drawing.SystemColors.Control;
            this.TabPageRelativeTranslation.Controls.Add(this.MoveInPixelsButton);
            this.TabPageRelativeTranslation.Controls.Add(this.MoveInUnitsButton);
            this.TabPageRelativeTranslation.Controls.Add(this.MoveYTextBox);
            this.TabPageRelativeTranslation.Controls.Add(this.PixelYTextBox);
            this.TabPageRelativeTranslation.Controls.Add(this.LabelTop3);
            this.TabPageRelativeTranslation.Controls.Add(this.MoveZTextBox);
            this.TabPageRelativeTranslation.Controls.Add(this.LabelXRight);
            this.TabPageRelativeTranslation.Controls.Add(this.LabelNorth3);
            this.TabPageRelativeTranslation.Controls.Add(this.LabelTranslation);
            this.TabPageRelativeTranslation.Controls.Add(this.LabelYUp);
            this.TabPageRelativeTranslation.Controls.Add(this.MoveXTextBox);
            this.TabPageRelativeTranslation.Controls.Add(this.LabelMoveInPixels);
            this.TabPageRelativeTranslation.Controls.Add(this.PixelXTextBox);
            this.TabPageRelativeTranslation.Controls.Add(this.LabelEast3);
            this.TabPageRelativeTranslation.Location = new System.Drawing.Point(4, 34);
            this.TabPageRelativeTranslation.Margin = new System.Windows.Forms.Padding(2);
            this.TabPageRelativeTranslation.Name = "TabPageRelativeTranslation";
            this.TabPageRelativeTranslation.Padding = new System.Windows.Forms.Padding(2);
            this.TabPageRelativeTranslation.Size = new System.Drawing.Size(521, 104);
            this.TabPageRelativeTranslation.TabIndex = 1;
            this.TabPageRelativeTranslation.Text = "Relative translation";
            // 
            // TabPageRelativeRotation
            // 
            this.TabPageRelativeRotation.BackColor = System.Drawing.SystemColors.Control;
            this.TabPageRelativeRotation.Controls.Add(this.RotateButton);
            this.TabPageRelativeRotation.Controls.Add(this.RotateZTextBox);
            this.TabPageRelativeRotation.Controls.Add(this.LabelTop4);
            this.TabPageRelativeRotation.Controls.Add(this.RotateYTextBox);
            this.TabPageRelativeRotation.Controls.Add(this.RotateXTextBox);
            this.TabPageRelativeRotation.Controls.Add(this.LabelEast4);
            this.TabPageRelativeRotation.Controls.Add(this.LabelRotationDegrees);
            this.TabPageRelativeRotation.Controls.Add(this.LabelNorth4);
            this.TabPageRelativeRotation.Location = new System.Drawing.Point(4, 34);
            this.TabPageRelativeRotation.Margin = new System.Windows.Forms.Padding(2);
            this.TabPageRelativeRotation.Name = "TabPageRelativeRotation";
            this.TabPageRelativeRotation.Size = new System.Drawing.Size(521, 104);
            this.TabPageRelativeRotation.TabIndex = 2;
            this.TabPageRelativeRotation.Text = "Relative rotation";
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.CausesValidation = false;
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Location = new System.Drawing.Point(462, 189);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(75, 23);
            this.ButtonCancel.TabIndex = 21;
            this.ButtonCancel.Text = "Cancel";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            // 
            // ManualTransformationForm
            // 
            this.AcceptButton = this.ButtonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(545, 222);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.TransformationsTabControl);
            this.Controls.Add(this.ButtonOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ManualTransformationForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Align to model";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ManualTransformationForm_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ManualTransformationForm_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.TransformationsTabControl.ResumeLayout(false);
            this.TabPageAbsoluteTransformation.ResumeLayout(false);
            this.TabPageAbsoluteTransformation.PerformLayout();
            this.TabPageRelativeTranslation.ResumeLayout(false);
            this.TabPageRelativeTranslation.PerformLayout();
            this.TabPageRelativeRotation.ResumeLayout(false);
            this.TabPageRelativeRotation.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
