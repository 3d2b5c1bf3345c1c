#nullable disable

namespace CloudWorx
{
    partial class AutoTransformationsForm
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutoTransformationsForm));
            this.ButtonAlignBy2Lines = new System.Windows.Forms.Button();
            this.ButtonAlignBy2Axes = new System.Windows.Forms.Button();
            this.ButtonAlignBy3Planes = new System.Windows.Forms.Button();
            this.ButtonAlignBy3Points = new System.Windows.Forms.Button();
            this.ButtonAlignToPlane = new System.Windows.Forms.Button();
            this.FreezeZCheckBox = new System.Windows.Forms.CheckBox();
            this.FreezeYCheckBox = new System.Windows.Forms.CheckBox();
            this.FreezeXCheckBox = new System.Windows.Forms.CheckBox();
            this.ButtonRotatePointCloud = new System.Windows.Forms.Button();
            this.ButtonMovePointCloud = new System.Windows.Forms.Button();
            this.ButtonCancel = new System.Windows.Forms.Button();
            this.ButtonOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // ButtonAlignBy2Lines
            // 
            this.ButtonAlignBy2Lines.Location = new System.Drawing.Point(11, 209);
            this.ButtonAlignBy2Lines.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ButtonAlignBy2Lines.Name = "ButtonAlignBy2Lines";
            this.ButtonAlignBy2Lines.Size = new System.Drawing.Size(249, 28);
            this.ButtonAlignBy2Lines.TabIndex = 10;
            this.ButtonAlignBy2Lines.Text = "Align by 2 lines";
            this.ButtonAlignBy2Lines.UseVisualStyleBackColor = true;
            this.ButtonAlignBy2Lines.Click += new System.EventHandler(this.ButtonAlignBy2Lines_Click);
            // 
            // ButtonAlignBy2Axes
            // 
            this.ButtonAlignBy2Axes.Location = new System.Drawing.Point(11, 175);
            this.ButtonAlignBy2Axes.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ButtonAlignBy2Axes.Name = "ButtonAlignBy2Axes";
            this.ButtonAlignBy2Axes.Size = new System.Drawing.Size(249, 28);
            this.ButtonAlignBy2Axes.TabIndex = 9;
            this.ButtonAlignBy2Axes.Text = "Align by 2 axes";
            this.ButtonAlignBy2Axes.UseVisualStyleBackColor = true;
            this.ButtonAlignBy2Axes.Click += new System.EventHandler(this.ButtonAlignBy2Axes_Click);
            // 
            // ButtonAlignBy3Planes
            // 
            this.ButtonAlignBy3Planes.Location = new System.Drawing.Point(11, 142);
            this.ButtonAlignBy3Planes.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ButtonAlignBy3Planes.Name = "ButtonAlignBy3Planes";
            this.ButtonAlignBy3Planes.Size = new System.Drawing.Size(249, 28);
            this.ButtonAlignBy3Planes.TabIndex = 8;
            this.ButtonAlignBy3Planes.Text = "Align by 3 planes";
            this.ButtonAlignBy3Planes.UseVisualStyleBackColor = true;
            this.ButtonAlignBy3Planes.Click += new System.EventHandler(this.ButtonAlignBy3Planes_Click);
            // 
            // ButtonAlignBy3Points
            // 
            this.ButtonAlignBy3Points.Location = new System.Drawing.Point(11, 109);
            this.ButtonAlignBy3Points.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ButtonAlignBy3Points.Name = "ButtonAlignBy3Points";
            this.ButtonAlignBy3Points.Size = new System.Drawing.Size(249, 28);
            this.ButtonAlignBy3Points.TabIndex = 7;
            this.ButtonAlignBy3Points.Text = "Align by 3 points";
            this.ButtonAlignBy3Points.UseVisualStyleBackColor = true;
            this.ButtonAlignBy3Points.Click += new System.EventHandler(this.ButtonAlignBy3Points_Click);
            // 
            // ButtonAlignToPlane
            // 
            this.ButtonAlignToPlane.Location = new System.Drawing.Point(11, 76);
            this.ButtonAlignToPlane.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ButtonAlignToPlane.Name = "ButtonAlignToPlane";
            this.ButtonAlignToPlane.Size = new System.Drawing.Size(249, 28);
            this.ButtonAlignToPlane.TabIndex = 6;
            this.ButtonAlignToPlane.Text = "Align to plane";
            this.ButtonAlignToPlane.UseVisualStyleBackColor = true;
            this.ButtonAlignToPlane.Click += new System.EventHandler(this.ButtonAlignToPlane_Click);
            // 
            // FreezeZCheckBox
            // 
            this.FreezeZCheckBox.AutoSize = true;
            this.FreezeZCheckBox.Location = new System.Drawing.Point(280, 81);
            this.FreezeZCheckBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.FreezeZCheckBox.Name = "FreezeZCheckBox";
            this.FreezeZCheckBox.Size = new System.Drawing.Size(126, 21);
            this.FreezeZCheckBox.TabIndex = 4;
            this.FreezeZCheckBox.Text = "Freeze Z (Top)";
            this.FreezeZCheckBox.UseVisualStyleBackColor = true;
            // 
            // FreezeYCheckBox
            // 
            this.FreezeYCheckBox.AutoSize = true;
            this.FreezeYCheckBox.Location = new System.Drawing.Point(280, 47);
            this.FreezeYCheckBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.FreezeYCheckBox.Name = "FreezeYCheckBox";
            this.FreezeYCheckBox.Size = new System.Drawing.Size(136, 21);
            this.FreezeYCheckBox.TabIndex = 3;
            this.FreezeYCheckBox.Text = "Freeze Y (North)";
            this.FreezeYCheckBox.UseVisualStyleBackColor = true;
            // 
            // FreezeXCheckBox
            // 
            this.FreezeXCheckBox.AutoSize = true;
            this.FreezeXCheckBox.Location = new System.Drawing.Point(280, 14);
            this.FreezeXCheckBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.FreezeXCheckBox.Name = "FreezeXCheckBox";
            this.FreezeXCheckBox.Size = new System.Drawing.Size(129, 21);
            this.FreezeXCheckBox.TabIndex = 2;
            this.FreezeXCheckBox.Text = "Freeze X (East)";
            this.FreezeXCheckBox.UseVisualStyleBackColor = true;
            // 
            // ButtonRotatePointCloud
            // 
            this.ButtonRotatePointCloud.Location = new System.Drawing.Point(11, 42);
            this.ButtonRotatePointCloud.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ButtonRotatePointCloud.Name = "ButtonRotatePointCloud";
            this.ButtonRotatePointCloud.Size = new System.Drawing.Size(249, 28);
            this.ButtonRotatePointCloud.TabIndex = 5;
            this.ButtonRotatePointCloud.Text = "Rotate point cloud";
            this.ButtonRotatePointCloud.UseVisualStyleBackColor = true;
            this.ButtonRotatePointCloud.Click += new System.EventHandler(this.ButtonRotatePointCloud_Click);
            // 
            // ButtonMovePointCloud
            // 
            this.ButtonMovePointCloud.Location = new System.Drawing.Point(11, 10);
            this.ButtonMovePointCloud.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ButtonMovePointCloud.Name = "ButtonMovePointCloud";
            this.ButtonMovePointCloud.Size = new System.Drawing.Size(249, 28);
            this.ButtonMovePointCloud.TabIndex = 0;
            this.ButtonMovePointCloud.Text = "Move point cloud";
            this.ButtonMovePointCloud.UseVisualStyleBackColor = true;
            this.ButtonMovePointCloud.Click += new System.EventHandler(this.ButtonMovePointCloud_Click);
            // 
            // ButtonCancel
            // 
            this.ButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.ButtonCancel.Location = new System.Drawing.Point(266, 245);
            this.ButtonCancel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ButtonCancel.Name = "ButtonCancel";
            this.ButtonCancel.Size = new System.Drawing.Size(100, 28);
            this.ButtonCancel.TabIndex = 12;
            this.ButtonCancel.Text = "Cancel";
            this.ButtonCancel.UseVisualStyleBackColor = true;
            this.ButtonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            // 
            // ButtonOk
            // 
            this.ButtonOk.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.ButtonOk.Location = new System.Drawing.Point(160, 245);
            this.ButtonOk.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ButtonOk.Name = "ButtonOk";
            this.ButtonOk.Size = new System.Drawing.Size(100, 28);
            this.ButtonOk.TabIndex = 11;
            this.ButtonOk.Text = "OK";
            this.ButtonOk.UseVisualStyleBackColor = true;
            this.ButtonOk.Click += new System.EventHandler(this.ButtonOk_Click);
            // 
            // AutoTransformationsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.ButtonCancel;
            this.ClientSize = new System.Drawing.Size(503, 281);
            this.Controls.Add(this.ButtonAlignBy2Lines);
            this.Controls.Add(this.ButtonOk);
            this.Controls.Add(this.ButtonAlignBy2Axes);
            this.Controls.Add(this.ButtonCancel);
            this.Controls.Add(this.ButtonAlignBy3Planes);
            this.Controls.Add(this.ButtonAlignBy3Points);
            this.Controls.Add(this.FreezeZCheckBox);
            this.Controls.Add(this.ButtonAlignToPlane);
            this.Controls.Add(this.ButtonMovePointCloud);
            this.Controls.Add(this.ButtonRotatePointCloud);
            this.Controls.Add(this.FreezeYCheckBox);
            this.Controls.Add(this.FreezeXCheckBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AutoTransformationsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Align to model";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AutoTransformationsForm_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.AutoTransformationsForm_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button ButtonRotatePointCloud;
        private System.Windows.Forms.Button ButtonMovePointCloud;
        private System.Windows.Forms.CheckBox FreezeZCheckBox;
        private System.Windows.Forms.CheckBox FreezeYCheckBox;
        private System.Windows.Forms.CheckBox FreezeXCheckBox;
        private System.Windows.Forms.Button ButtonAlignToPlane;
        private System.Windows.Forms.Button ButtonAlignBy3Planes;
        private System.Windows.Forms.Button ButtonAlignBy3Points;
        private System.Windows.Forms.Button ButtonCancel;
        private System.Windows.Forms.Button ButtonAlignBy2Lines;
        private System.Windows.Forms.Button ButtonAlignBy2Axes;
        private System.Windows.Forms.Button ButtonOk;
    }
}
