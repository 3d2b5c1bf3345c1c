using System;
using System.Drawing;
using System.Windows.Forms;
using Garrolor.Coe.API;
using Garrolor.Coe.UI;

namespace Garrolor.Coe.Tools
{
    /// <summary>
    /// Export options: the detail level of the exported geometry and whether piping, structural
    /// and architectural elements are written as native COE objects. OK stores them in the
    /// controller's model and saves the settings.
    /// </summary>
    public class ExportCoeForm : Form
    {
        private ExportCoeController _controller;

        internal readonly ComboBox DetailLevelCombo;
        internal readonly CheckBox NativePipingCheck;
        internal readonly CheckBox NativeStructuralCheck;
        internal readonly CheckBox NativeArchitecturalCheck;
        internal readonly Button OkButton;
        internal readonly Button CancelButtonControl;

        /// <summary>
        /// Set this before the form is shown. The setter fills the combo box from DetailLevels and
        /// copies the stored options into the controls.
        /// </summary>
        public ExportCoeController Controller
        {
            get => _controller;
            set
            {
                _controller = value;
                DetailLevelCombo.Items.Clear();
                foreach (var level in _controller.DetailLevels)
                {
                    DetailLevelCombo.Items.Add(level);
                }
                var index = _controller.UiModel.DetailLevelIndex;
                // A stored index outside the list selects the first level. For example, index 5
                // with three levels selects index 0.
                DetailLevelCombo.SelectedIndex = index >= 0 && index < DetailLevelCombo.Items.Count ? index : 0;
                NativePipingCheck.Checked = _controller.UiModel.ExportNativePiping;
                NativeStructuralCheck.Checked = _controller.UiModel.ExportNativeStructural;
                NativeArchitecturalCheck.Checked = _controller.UiModel.ExportNativeArchitectural;
            }
        }

        public ExportCoeForm()
        {
            Text = "Export COE";
            Tag = "Export COE";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(300, 170);

            var label = new Label { Text = "Detail level", Tag = "Detail level", Location = new Point(10, 14), AutoSize = true };
            DetailLevelCombo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(110, 10), Width = 180 };
            NativePipingCheck = new CheckBox { Text = "Export native piping", Tag = "Export native piping", Location = new Point(10, 44), Width = 280 };
            NativeStructuralCheck = new CheckBox { Text = "Export native structural", Tag = "Export native structural", Location = new Point(10, 70), Width = 280 };
            NativeArchitecturalCheck = new CheckBox { Text = "Export native architectural", Tag = "Export native architectural", Location = new Point(10, 96), Width = 280 };
            // The button's DialogResult closes the form with OK after OnOk has run.
            OkButton = new Button { Text = "OK", Tag = "OK", Location = new Point(134, 134), Size = new Size(75, 25), DialogResult = DialogResult.OK };
            CancelButtonControl = new Button { Text = "Cancel", Tag = "Cancel", Location = new Point(215, 134), Size = new Size(75, 25), DialogResult = DialogResult.Cancel };
            OkButton.Click += OnOk;
            Controls.AddRange(new Control[] { label, DetailLevelCombo, NativePipingCheck, NativeStructuralCheck, NativeArchitecturalCheck, OkButton, CancelButtonControl });
            AcceptButton = OkButton;
            CancelButton = CancelButtonControl;

            WindowHandle.FixDisplayScaling(this);
            // Called after Controls.AddRange, so every control is already on the form when it is
            // localised and themed.
            ControlLocalizator.Localize(this);
            ColorsManager.ChangeTheme(this);
        }

        private void OnOk(object sender, EventArgs e)
        {
            // Without a controller nothing is stored or saved, but the form still closes with OK.
            if (_controller == null)
            {
                return;
            }
            // An index of -1, meaning no selection, is stored as it is, and GetDetailLevel turns
            // it into Coarse.
            _controller.UiModel.DetailLevelIndex = DetailLevelCombo.SelectedIndex;
            _controller.UiModel.ExportNativePiping = NativePipingCheck.Checked;
            _controller.UiModel.ExportNativeStructural = NativeStructuralCheck.Checked;
            _controller.UiModel.ExportNativeArchitectural = NativeArchitecturalCheck.Checked;
            _controller.SaveSettings();
        }
    }
}
