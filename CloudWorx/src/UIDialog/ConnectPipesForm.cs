/*
 * A dialog that chooses how MEP curves are joined: whether to insert an elbow, tee or cross, and
 * which family symbol to use. For elbows on pipe systems, it can also take a custom center radius
 * ratio. ConnectTubesInput supplies the document, the candidate symbols, the connector and system
 * kinds, and the ratio's upper bound. The callers read the choices back through CreateElbow,
 * ChangeCenterRadiusRatio, CenterRadiusRatio and ElbowSymbol. UpdateGroupBoxes runs on every
 * checkbox change, and also after parameters load, to keep the enabled group boxes and the
 * text-box validation in step with the checkboxes.
 */
using Autodesk.Revit.DB;
using CloudWorx.Tools.ConnectMepCurves.DataStructures;
using CloudWorx.UI;
using CloudWorx.UIDialog.BaseForms;
using Sse.Utils.MvUtils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace CloudWorx.UIDialog
{
    internal partial class ConnectPipesForm : BaseFittingForm
    {
        /// <summary>
        /// The lower bound of the range validator and its error message.
        /// </summary>
        private const double MinRadiusRatio = 0.5001;
        private readonly ConnectTubesInput _data;
        /// <summary>
        /// Kept as the combo box's data source. Each item pairs a symbol with its "Family [Type]"
        /// label.
        /// </summary>
        private List<Tuple<FamilySymbol, string>> tuples;

        public ConnectPipesForm(ConnectTubesInput data)
            : base(data.Document)
        {
            _data = data;
            InitializeComponent();
            InitForm();
            // Runs after InitializeComponent has created the controls it enables and checks.
            SetVisibleValues();
        }

        public bool CreateElbow { get { return InsertConnectorCheckBox.Checked; } }

        public bool ChangeCenterRadiusRatio { get { return CenterRadiusRatioCheckBox.Checked; } }

        /// <summary>
        /// Written by SetCenterRadiusRatioValue and by both validators when the text parses.
        /// </summary>
        public double CenterRadiusRatio { get; private set; }

        /// <summary>
        /// Works because ValueMember is Item1, so SelectedValue is the FamilySymbol half of the
        /// tuple.
        /// </summary>
        public FamilySymbol ElbowSymbol { get { return (FamilySymbol)FamilyComboBox.SelectedValue; } }

        protected override void Localize() {
            Icon = Properties.Resources.CloudWorx;
            Text = ResManager.GetString(Properties.Resources.ConnectSystems);
            // Any connector type other than Elbow or Tee gets the cross text.
            InsertConnectorCheckBox.Text = _data.ConnectorType == MepConnectorType.Elbow
                    ? ResManager.GetString(Properties.Resources.InsertElbow)
                    : _data.ConnectorType == MepConnectorType.Tee
                        ? ResManager.GetString(Properties.Resources.InsertTee)
                        : ResManager.GetString(Properties.Resources.InsertCross);
            CenterRadiusRatioCheckBox.Text = ResManager.GetString(Properties.Resources.ChangeCenterRadiusRatio);
            FamilyGroupBox.Text = ResManager.GetString(Properties.Resources.Family);
            BendRatioGroupBox.Text = ResManager.GetString(Properties.Resources.ElbowParameters);
            CenterRadiusRatioLabel.Text = ResManager.GetString(Properties.Resources.CenterRadiusRatio);
            ButtonOk.Text = ResManager.GetString(Properties.Resources.BtnOK);
            ButtonCancel.Text = ResManager.GetString(Properties.Resources.BtnCancel);
        }

        protected override void SetLocalizedToolTips() {
            HintToolTip.SetToolTip(CenterRadiusRatioCheckBox, ResManager.GetString(Properties.Resources.HelpRadiusRatio));
        }

        /// <summary>
        /// Both validators watch the same text box. The first requires a positive number. The
        /// second requires a value from MinRadiusRatio to MaxCenterRadiusRatio, and its message
        /// shows that range.
        /// </summary>
        protected override void InitValidators()
        {
            base.InitValidators();
            //CenterRadiusRatio.
            new ValidationHelper<double>(CenterRadiusRatioTextBox, errorProvider1,
                    (string text, out double value) => WinFormUtil.TrySetPositive(text, out value),
                    centerRaiusRatio => { CenterRadiusRatio = centerRaiusRatio; },
                    ResManager.GetString(Properties.Resources.Validation_PositiveValueMessage));
            // [0.5 .. max]
            new ValidationHelper<double>(CenterRadiusRatioTextBox, errorProvider1,
                (string text, out double value) =>
                    WinFormUtil.TrySetInRange(text, MinRadiusRatio, _data.MaxCenterRadiusRatio, out value, true, true),
                centerRaiusRatio => { CenterRadiusRatio = centerRaiusRatio; },
                MinRadiusRatio + " ... " + _data.MaxCenterRadiusRatio);
        }

        protected override void InitControls()
        {
            FamilyComboBox.ValueMember = "Item1";
            FamilyComboBox.DisplayMember = "Item2";

            tuples = _data.FamilySymbols.Select(v => Tuple.Create(v, v.FamilyName + " [" + v.Name + "]")).ToList();
            FamilyComboBox.DataSource = tuples;

            // Defaults: insert a connector, pick from the family list, and use a ratio of 1.0.
            InsertConnectorCheckBox.Checked = true;

            CenterRadiusRatioCheckBox.Checked = false;
            SetCenterRadiusRatioValue(1.0);
        }

        protected override IEnumerable<Control> GetControls()
        {
            return new List<Control> { InsertConnectorCheckBox, CenterRadiusRatioCheckBox, CenterRadiusRatioTextBox, FamilyComboBox };
        }

        protected override void LoadParameters()
        {
            base.LoadParameters();

            // A ratio above the maximum is replaced by half the maximum. For example, a maximum of
            // 3 and a loaded 4 gives 1.5. This step checks no lower bound.
            SetCenterRadiusRatioValue(CenterRadiusRatio <= _data.MaxCenterRadiusRatio ? CenterRadiusRatio : _data.MaxCenterRadiusRatio / 2);
            UpdateGroupBoxes();
        }

        private void SetCenterRadiusRatioValue(double value)
        {
            CenterRadiusRatio = value;
            CenterRadiusRatioTextBox.Text = value.ToString();
        }

        private void SetVisibleValues()
        {
            // A custom radius ratio is offered only for elbows on pipe systems; otherwise the
            // option is switched off and its group is disabled.
            if (_data.ConnectorType != MepConnectorType.Elbow
                || _data.MepSystemType != MepSystemType.Pipe)
            {
                CenterRadiusRatioCheckBox.Enabled = false;
                CenterRadiusRatioCheckBox.Checked = false;
                BendRatioGroupBox.Enabled = false;
            }

            // When no connector can be created, the insert box is both unchecked and locked.
            InsertConnectorCheckBox.Enabled = _data.CanCreateConnector;
            InsertConnectorCheckBox.Checked = _data.CanCreateConnector;
        }
    
        private void InsertElbowCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateGroupBoxes();
        }

        private void ChangeCenterRadiusRatioCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            UpdateGroupBoxes();
        }

        private void UpdateGroupBoxes()
        {
            // The ratio option stays available only while a connector is being inserted and that
            // connector is an elbow.
            CenterRadiusRatioCheckBox.Enabled = CreateElbow && _data.ConnectorType == MepConnectorType.Elbow;
            // create radius ratio of fitting
            if (_data.FamilySymbols.Count == 0)
            {
                // With no family symbols to pick, a custom ratio becomes the only choice. Checking
                // the box here can raise CheckedChanged and re-enter this method once. The second
                // pass finds the box already checked, so it does not loop.
                CenterRadiusRatioCheckBox.Checked = true;
                CenterRadiusRatioCheckBox.Enabled = false;
            }

            var changeCenterRadiusRatio = CenterRadiusRatioCheckBox.Checked;
            // The ratio text is validated only while a custom ratio is chosen, so an invalid
            // leftover value does not block OK when a family is used.
            CenterRadiusRatioTextBox.CausesValidation = changeCenterRadiusRatio;

            //Family.
            FamilyGroupBox.Enabled = !changeCenterRadiusRatio && CreateElbow;

            //Elbow Parameters.
            BendRatioGroupBox.Enabled = changeCenterRadiusRatio && CreateElbow &&
                _data.ConnectorType == MepConnectorType.Elbow;

            // Moves the cursor to the ratio and selects it, so typing replaces the old value.
            if (changeCenterRadiusRatio && _data.ConnectorType == MepConnectorType.Elbow)
            {
                CenterRadiusRatioTextBox.Focus();
                CenterRadiusRatioTextBox.SelectAll();
            }

            // Runs after the CausesValidation and enabled states are set, so validation uses the
            // current choices.
            ValidateControls();
        }

        private void FamilyComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The preview is rendered at the picture box's size.
            FamilyPictureBox.Image = ElbowSymbol.GetPreviewImage(FamilyPictureBox.Size);
        }
    }
}
