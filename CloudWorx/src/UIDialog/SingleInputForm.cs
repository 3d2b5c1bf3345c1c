/*
 * Dialog that asks for one length, accepted only between minus and plus one million and parsed in
 * the document's units. Callers set Prompt and Title, may call ChangeValue to prefill the box,
 * show the form, and then read DistanceValue. The validator updates DistanceValue only when the
 * text parses and lies in range. Cancel does not trigger validation.
 */
using Autodesk.Revit.DB;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.UIDialog.Colors;
using System;
using System.ComponentModel;
using System.Drawing;
using Point = System.Drawing.Point;
using System.Windows.Forms;

namespace CloudWorx.UIDialog
{
    public class SingleInputForm : Form
    {
        /// <summary>
        /// Symmetric bound used both for the range check and for the error-message text.
        /// </summary>
        private const Double boundaryValue = 1000000.0;
        private Document _document;

        private IContainer components;
        private TextBox SingleInputText;
        private Label SingleInputPrompt;
        private Button SingleInputBtnOK;
        private Button SingleInputBtnCancel;
        private ErrorProvider errorProvider1;

        //  gets the entered distance value
        public Double DistanceValue { get; private set; }

        //  sets dialog prompt
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public String Prompt { set => SingleInputPrompt.Text = value; }

        //  sets dialog title
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public String Title { set => Text = value; }

        public SingleInputForm(Document document)
        {
            _document = document;
            InitializeComponent();
            Localize();
            Init();
            //  Set default theme
            ColorsManager.ChangeTheme(this);
        }

        /// <summary>
        /// Only reformats the text box; DistanceValue changes when the validator accepts the new
        /// text, not here.
        /// </summary>
        public void ChangeValue(Double value)
        {
            SingleInputText.Text = RevitVerUtil.FormatLength(_document.GetUnits(), value, null);
        }

        private void Init()
        {
            // The units are captured once for the parse lambda and the range message.
            // DistanceValue still holds its default of 0 here, so the box starts with a formatted
            // zero.
            var units = _document.GetUnits();
            //  update dialog content
            ChangeValue(DistanceValue);
            new ValidationHelper<Double>(
                SingleInputText,
                errorProvider1,
                (string text, out double value) => WinFormUtil.TrySetInRange(text, units, -boundaryValue, boundaryValue, out value, false),
                (double value) => DistanceValue = value,
                WinFormUtil.GetValidLengthRangeString(-boundaryValue, boundaryValue, units));
        }

        private void Localize()
        {
            Icon = Resources.CloudWorx;
            SingleInputBtnOK.Text = ResManager.GetString(Resources.BtnOK);
            SingleInputBtnCancel.Text = ResManager.GetString(Resources.BtnCancel);
        }

        /// <summary>
        /// errorProvider1 was created with components, so disposing the container also disposes the
        /// error provider.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Cancel has CausesValidation set to false, so pressing it does not run the text box
        /// validator. OK and Cancel act as the Accept and Cancel buttons for Enter and Esc.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SingleInputForm));
            SingleInputText = new TextBox();
            SingleInputPrompt = new Label();
            SingleInputBtnOK = new Button();
            SingleInputBtnCancel = new Button();
            errorProvider1 = new ErrorProvider(components);
            ((ISupportInitialize)errorProvider1).BeginInit();
            SuspendLayout();
            // 
            // SingleInputText
            // 
            SingleInputText.Location = new Point(10, 31);
            SingleInputText.Name = "SingleInputText";
            SingleInputText.Size = new Size(91, 20);
            SingleInputText.TabIndex = 1;
            // 
            // SingleInputPrompt
            // 
            SingleInputPrompt.Location = new Point(10, 7);
            SingleInputPrompt.Name = "SingleInputPrompt";
            SingleInputPrompt.Size = new Size(188, 13);
            SingleInputPrompt.TabIndex = 0;
            SingleInputPrompt.Text = "Input text:";
            // 
            // SingleInputBtnOK
            // 
            SingleInputBtnOK.Location = new Point(10, 66);
            SingleInputBtnOK.DialogResult = DialogResult.OK;
            SingleInputBtnOK.Name = "SingleInputBtnOK";
            SingleInputBtnOK.Size = new Size(90, 23);
            SingleInputBtnOK.TabIndex = 2;
            SingleInputBtnOK.Text = "OK";
            SingleInputBtnOK.UseVisualStyleBackColor = true;
            // 
            // SingleInputBtnCancel
            // 
            SingleInputBtnCancel.CausesValidation = false;
            SingleInputBtnCancel.DialogResult = DialogResult.Cancel;
            SingleInputBtnCancel.Location = new Point(106, 66);
            SingleInputBtnCancel.Name = "SingleInputBtnCancel";
            SingleInputBtnCancel.Size = new Size(90, 23);
            SingleInputBtnCancel.TabIndex = 3;
            SingleInputBtnCancel.Text = "Cancel";
            SingleInputBtnCancel.UseVisualStyleBackColor = true;
            // 
            // errorProvider1
            // 
            errorProvider1.ContainerControl = this;
            // 
            // SingleInputForm
            // 
            AcceptButton = SingleInputBtnOK;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = SingleInputBtnCancel;
            ClientSize = new Size(208, 99);
            Controls.Add(SingleInputBtnCancel);
            Controls.Add(SingleInputBtnOK);
            Controls.Add(SingleInputPrompt);
            Controls.Add(SingleInputText);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Icon = (Icon)resources.GetObject("$this.Icon");
            KeyPreview = true;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SingleInputForm";
            StartPosition = FormStartPosition.CenterParent;
            Text = "CloudWorx Input";
            ((ISupportInitialize)errorProvider1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
