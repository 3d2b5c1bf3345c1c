/*
 * A dialog that collects settings for fitting a window family to a rectangle. The caller passes
 * the document, the candidate families and the units, and the form exposes the choices through
 * IRectangleFitSettings. The auto-detection checkbox decides which numeric field is shown: maximum
 * recess depth when it is ticked, maximum RMS error when it is not. The two fields sit at the same
 * position, so only one is ever visible. Choosing a family refreshes a preview of its first type.
 * The base form's hooks fill the controls, localize them and attach the validators.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Autodesk.Revit.DB;
using CloudWorx.Properties;
using CloudWorx.UI;
using CloudWorx.UIDialog.BaseForms;
using CloudWorx.Utils;
using Coe.Revit.Api.SnapToRevit;
using System.Windows.Forms;
using Coe.Revit.Api.SnapToRevit.Settings;

namespace CloudWorx.UIDialog
{
    public partial class FitWindowForm : BaseFittingForm, IRectangleFitSettings
    {
        #region Properties

        /// <summary>
        /// The list is built once, when the type is first initialized, so the labels come from the
        /// resource strings current at that moment.
        /// </summary>
        public static List<Tuple<PickType,string>> PickTypes { get; private set; } = 
        [
            Tuple.Create(PickType.Fence, ResManager.GetString(Resources.PickTypeFence)),
            Tuple.Create(PickType.Point, ResManager.GetString(Resources.SelectPoint)),
            Tuple.Create(PickType.TwoPoints, ResManager.GetString(Resources.Select2Points))
        ];

        #endregion

        #region Fields

        private readonly RectangleFitterContainer _data;
        /// <summary>
        /// Keeps 0.0 until the recess-depth validator hands over an accepted value.
        /// </summary>
        public double RecessDepth { get; private set; } = 0.0;

        #endregion

        #region Constructors

        public FitWindowForm(RectangleFitterContainer data)
            : base(data.Document)
        {
            _data = data;

            InitializeComponent();
            // The error provider and the RMS text box only exist after InitializeComponent has
            // run, so this call must come after it.
            InitForm(errorProvider1, MaximumRMSErrorTextBox);
        }
        
        #endregion

        #region Events

        private void FamilyTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var fType = SelectedFamily;
            // First() throws on a family that has no types; the preview always shows the family's
            // first type.
            var fSymb = (FamilySymbol)_data.Document.GetElement(fType.GetFamilySymbolIds().First());
            SelectedTypePictureBox.Image = fSymb.GetPreviewImage(SelectedTypePictureBox.Size);
        }

        private void UseAutoDetectionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            var isAutoDetect = UseAutoDetectionCheckBox.Checked;

            // Ticked shows the recess depth and hides the RMS error; unticked is the reverse. This
            // matches the designer's start state, where the box is checked and the RMS controls
            // are hidden.
            MaxRecessDepthTextBox.Visible = isAutoDetect;
            MaxRecessDepthLabel.Visible = isAutoDetect;
            MaximumRMSErrorTextBox.Visible = !isAutoDetect;
            MaxRmsErrorLabel.Visible = !isAutoDetect;
        }        

        #endregion

        #region UI Methods

        protected override void Localize()
        {
            Icon = Resources.CloudWorx;
            Text = ResManager.GetString(Resources.FitWindow);
            MaxRmsErrorLabel.Text = ResManager.GetString(Resources.MaximumRMSError);
            MaxRecessDepthLabel.Text = ResManager.GetString(Resources.MaxRecessDepth);
            SelectFamilyLabel.Text = ResManager.GetString(Resources.SelectFamily);
            UseAutoDetectionCheckBox.Text = ResManager.GetString(Resources.WindowDetection);
            ButtonOk.Text = ResManager.GetString(Resources.BtnOK);
            ButtonCancel.Text = ResManager.GetString(Resources.BtnCancel);
        }

        protected override void SetLocalizedToolTips()
        {
            HintToolTip.SetToolTip(MaxRecessDepthLabel, ResManager.GetString(Resources.HelpRecessDepthWindow));
            HintToolTip.SetToolTip(MaxRecessDepthTextBox, ResManager.GetString(Resources.HelpRecessDepthWindow));
            HintToolTip.SetToolTip(MaxRmsErrorLabel, ResManager.GetString(Resources.HelpRMSError));
            HintToolTip.SetToolTip(MaximumRMSErrorTextBox, ResManager.GetString(Resources.HelpRMSError));
        }

        protected override void InitValidators()
        {
            base.InitValidators();

            // The helper parses the text with TryGetValidDouble and writes each accepted value to
            // RecessDepth.
            new ValidationHelper<double>(MaxRecessDepthTextBox, errorProvider1, TryGetValidDouble,
                d => RecessDepth = d, "Invalid input");
        }

        protected override void InitControls()
        {
            // Base-class defaults are formatted in the document's length units.
            MaximumRMSErrorTextBox.Text = (RevitVerUtil.FormatLength(_units, MaximumRMSError));
            MaxRecessDepthTextBox.Text = (RevitVerUtil.FormatLength(_units, _defaultRecessDepth));

            // Each family is paired with its name, so the combo box shows Item2 and SelectedItem
            // still carries the Family.
            FamilyTypeComboBox.DataSource = _data.Families.Select(v => Tuple.Create(v, v.Name)).ToList();
            FamilyTypeComboBox.ValueMember = "Item1";
            FamilyTypeComboBox.DisplayMember = "Item2";
            // Setting the index raises SelectedIndexChanged, which draws the first preview. An
            // empty Families list makes this assignment throw.
            FamilyTypeComboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Accepts any length from 0 upward, read in the container's units.
        /// </summary>
        private bool TryGetValidDouble(string text, out double value) =>
            WinFormUtil.TrySetInRange(text, _data.Units, 0.0, double.MaxValue, out value, true);

        protected override IEnumerable<Control> GetControls()
        {
            return new List<Control>()
            {
                MaximumRMSErrorTextBox, MaxRecessDepthTextBox,
                FamilyTypeComboBox, UseAutoDetectionCheckBox,
            };
        }
        #endregion

        #region Implementation of IRectangleFitSettings
        /// <summary>
        /// The value is read live from the checkbox, so it reflects the state when the dialog
        /// closed.
        /// </summary>
        public bool UseAutoDetect => UseAutoDetectionCheckBox.Checked;

        DialogResult IRectangleFitSettings.ShowDialog(IWin32Window parentWindowHandler)
        {
            return base.ShowDialog(parentWindowHandler);
        }

        public Family SelectedFamily => ((Tuple<Family, string>) FamilyTypeComboBox.SelectedItem).Item1;
        /// <summary>
        /// Window fitting never uses a manual sill height; NaN stands for the absent value.
        /// </summary>
        public bool DoManualSillHeight => false;
        public double ManualSillHeight => double.NaN;
        public ElemType Type => ElemType.Window;
        #endregion
    }


}
