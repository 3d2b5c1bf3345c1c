/*
 * Presents a modal chooser of automatic point-cloud transformation modes plus three axis-freeze
 * options, and reports the user's choice back to the caller. The caller constructs the form with
 * the transform in effect at the start, then calls ShowDialog(data). That call restores the freeze
 * flags from a static record of the previous session and shows the form over the Revit main
 * window. Each mode button stores its mode and sets DialogResult.OK, which closes the modal form.
 * The FormClosing handler then turns the final DialogResult into the returned flag, asks for
 * confirmation when cancelling after the transform has changed, and records the settings both in
 * Settings and for the next session.
 */
#nullable enable

using System;
using System.Windows.Forms;
using CloudWorx.UI;
using CloudWorx.UIDialog.Colors;
using CloudWorx.UIDialog.Helpers;
using SelviZa.CloudWorx;

namespace CloudWorx
{
    /// <summary>
    /// The form holds different buttons, each of which launches one of 
    /// the AutoTransformation modes. 
    /// Result of the form execution could be one of the following: cancel, 
    /// OK, one of the transformation processes start.
    /// </summary>
    public partial class AutoTransformationsForm : Form
    {
        #region Properties

        /// <summary>
        /// Unassigned until the FormClosing handler runs, which it does on every closing attempt;
        /// it then carries the chosen mode, the freeze flags and the start transform.
        /// </summary>
        public AutoTransformationsSettings Settings { get; private set; }

        /// <summary>
        /// Transformation mode.
        /// </summary>
        public AutoTransformationMode TransformationMode { get; private set; }

        /// <summary>
        /// Freeze X coordinate when moving.
        /// </summary>
        public bool MoveFreezeX => FreezeXCheckBox.Checked;

        /// <summary>
        /// Freeze Y coordinate when moving.
        /// </summary>
        public bool MoveFreezeY => FreezeYCheckBox.Checked;

        /// <summary>
        /// Freeze Z coordinate when moving.
        /// </summary>
        public bool MoveFreezeZ => FreezeZCheckBox.Checked;
        #endregion

        /// <summary>
        /// Static, so the freeze flags chosen in one form instance are restored by the next one in
        /// the same process; it starts from Default, with every axis unfrozen.
        /// </summary>
        static AutoTransformationsSettings _lastSettings = AutoTransformationsSettings.Default;

        /// <summary>
        /// Class constructor.
        /// </summary>
        public AutoTransformationsForm(SCyRgdBdyTxf startTransform)
        {
            // Kept so that a cancel can detect whether the transformation changed while the tool
            // was open; it is also copied into every settings object.
            _startTransform = startTransform;

            InitializeComponent();
            // Runs after InitializeComponent so the localized texts replace the designer captions
            // instead of being overwritten by them.
            Localize();
            ColorsManager.ChangeTheme(this);
        }

        /// <summary>
        /// Returns true when the dialog ended with no mode to launch (the OK button, Enter, or a
        /// confirmed cancel) and false when a mode button closed it; Settings and
        /// TransformationMode then hold the result.
        /// </summary>
        public bool ShowDialog(TransformationsFormInput data)
        {
            _data = data;
            Initialize();
            // Blocks until the form closes; passing the Revit window handle makes Revit the owner
            // of the dialog. The DialogResult returned here is ignored and only _closed is passed
            // back.
            this.ShowDialog(UITool.GetRevitWindowHandle(_data.UiDocument));
            return _closed;
        }

        /// <summary>
        /// Set the initial settings
        /// </summary>
        void Initialize()
        {
            FreezeXCheckBox.Checked = _lastSettings.FreezeX;
            FreezeYCheckBox.Checked = _lastSettings.FreezeY;
            FreezeZCheckBox.Checked = _lastSettings.FreezeZ;
            // The mode is reset to None on each showing, so only a button press or a confirmed
            // cancel sets it; the mode stored in _lastSettings is not restored.
            TransformationMode = AutoTransformationMode.None;
        }

        void Localize()
        {
            Text = ResManager.GetString(Properties.Resources.AlignToModelAutomatically);
            ButtonMovePointCloud.Text = ResManager.GetString(Properties.Resources.MovePointCloud);
            ButtonRotatePointCloud.Text = ResManager.GetString(Properties.Resources.RotatePointCloud);
            ButtonAlignToPlane.Text = ResManager.GetString(Properties.Resources.AlignToPlane);
            ButtonAlignBy3Points.Text = ResManager.GetString(Properties.Resources.AlignBy3Points);
            ButtonAlignBy3Planes.Text = ResManager.GetString(Properties.Resources.AlignBy3Planes);
            ButtonAlignBy2Axes.Text = ResManager.GetString(Properties.Resources.AlignBy2Axes);
            ButtonAlignBy2Lines.Text = ResManager.GetString(Properties.Resources.AlignBy2Lines);
            FreezeXCheckBox.Text = ResManager.GetString(Properties.Resources.FreezeX);
            FreezeYCheckBox.Text = ResManager.GetString(Properties.Resources.FreezeY);
            FreezeZCheckBox.Text = ResManager.GetString(Properties.Resources.FreezeZ);
            ButtonOk.Text = ResManager.GetString(Properties.Resources.BtnOK);
            ButtonCancel.Text = ResManager.GetString(Properties.Resources.BtnCancel);
        }

        /// <summary>
        /// Event handler for the ButtonMovePointCloud.Click event.
        /// </summary>
        private void ButtonMovePointCloud_Click(object sender, EventArgs e)
        {
            ActivateTransformation(AutoTransformationMode.Move);
        }

        /// <summary>
        /// Event handler for the ButtonRotatePointCloud.Click event.
        /// </summary>
        private void ButtonRotatePointCloud_Click(object sender, EventArgs e)
        {
            ActivateTransformation(AutoTransformationMode.Rotate);
        }

        /// <summary>
        /// Event handler for the ButtonAlignToPlane.Click event.
        /// </summary>
        private void ButtonAlignToPlane_Click(object sender, EventArgs e)
        {
            ActivateTransformation(AutoTransformationMode.AlignToPlane);
        }

        /// <summary>
        /// Event handler for the ButtonAlignBy3Points.Click event.
        /// </summary>
        private void ButtonAlignBy3Points_Click(object sender, EventArgs e)
        {
            ActivateTransformation(AutoTransformationMode.Align3Points);
        }

        /// <summary>
        /// Event handler for the ButtonAlignBy3Planes.Click event.
        /// </summary>
        private void ButtonAlignBy3Planes_Click(object sender, EventArgs e)
        {
            ActivateTransformation(AutoTransformationMode.Align3Planes);
        }

        /// <summary>
        /// Event handler for the ButtonAlignBy2Axes.Click event.
        /// </summary>
        private void ButtonAlignBy2Axes_Click(object sender, EventArgs e)
        {
            ActivateTransformation(AutoTransformationMode.Align2Axes);
        }

        /// <summary>
        /// Event handler for the ButtonAlignBy2Lines.Click event.
        /// </summary>
        private void ButtonAlignBy2Lines_Click(object sender, EventArgs e)
        {
            ActivateTransformation(AutoTransformationMode.Align2Lines);
        }

        /// <summary>
        ///  Set dialog result and set mode.
        /// </summary>
        void ActivateTransformation(AutoTransformationMode mode)
        {
            TransformationMode = mode;
            // Assigning DialogResult on a modal form closes it, which routes through FormClosing
            // with OK, so _closed becomes false and the caller starts this mode.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Event handler for the AutoTransformationsForm.FormClosing event.
        /// </summary>
        void AutoTransformationsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // DialogResult tells how the form is closing: OK from a mode button, Yes from the OK
            // button or Enter, Cancel from the Cancel button, Escape or the window's close box.
            if (DialogResult == DialogResult.OK)
            {
                _closed = false;
            }
            else if (DialogResult == DialogResult.Yes)
            {
                _closed = true;
            }
            else if (DialogResult == DialogResult.Cancel)
            {
                _closed = true;
                // Compares the live transformation with the one captured at construction; only a
                // difference triggers the confirmation prompt.
                var transformation = TransformUtils.GetTransformation();
                if (!_startTransform.Equals(transformation))
                {
                    TransformationMode = AutoTransformationMode.None;
                    if (MessageBox.Show(ResManager.GetString(Properties.Resources.AreYouSureToExitTransformTool),
                        ResManager.GetString(Properties.Resources.BtnCancel),
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        // Confirming the exit reports the Transform mode, so the caller can act on
                        // the changed transformation.
                        TransformationMode = AutoTransformationMode.Transform;
                    }
                    else
                    {
                        _closed = false;
                        // Declining cancels the close, so the form stays open and waits for
                        // another choice.
                        e.Cancel = true;
                    }
                }
            }

            // Runs on every closing attempt, including one cancelled above. Two separate
            // GetSettings calls keep the static record and the public Settings from sharing one
            // object.
            _lastSettings = GetSettings();
            Settings = GetSettings();
        }

        AutoTransformationsSettings GetSettings()
        {
            return new AutoTransformationsSettings
            {
                TransformationMode = TransformationMode,
                FreezeX = MoveFreezeX,
                FreezeY = MoveFreezeY,
                FreezeZ = MoveFreezeZ,
                Transform = _startTransform
            };
        }

        /// <summary>
        /// Event handler for the AutoTransformationsForm.KeyDown event.
        /// </summary>
        void AutoTransformationsForm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is on, so these keys reach the form before the focused control; Enter
            // acts like the OK button (Yes) and Escape like Cancel.
            if (e.KeyCode == Keys.Enter)
            {
                DialogResult=DialogResult.Yes;
                Close();
            }
            if (e.KeyCode == Keys.Escape)
            {
                DialogResult=DialogResult.Cancel;
                Close();
            }
        }

        /// <summary>
        /// DialogResult is already Yes from the button's designer setting, and that is the value
        /// FormClosing sees.
        /// </summary>
        void ButtonOk_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// DialogResult is Cancel from the button's designer setting, so this close takes the
        /// confirmation path in FormClosing.
        /// </summary>
        void ButtonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// True when the dialog ended with nothing to launch; this is the value ShowDialog returns.
        /// </summary>
        private bool _closed;
        /// <summary>
        /// Used only to find the Revit window that owns the dialog.
        /// </summary>
        private TransformationsFormInput? _data;
        private SCyRgdBdyTxf _startTransform;
    }
    /// <summary>
    /// Snapshot of one dialog session, holding the chosen mode, the freeze flags and the start
    /// transform; GetSettings builds it when the form closes.
    /// </summary>
    public class AutoTransformationsSettings
    {
        public AutoTransformationMode TransformationMode { get; set; }
        public bool FreezeX { get; set; }
        public bool FreezeY { get; set; }
        public bool FreezeZ { get; set; }

        /// <summary>
        /// Returns a new instance on each access, so changing one does not affect later defaults;
        /// Transform is left unset.
        /// </summary>
        public static AutoTransformationsSettings Default => new AutoTransformationsSettings
        {
            TransformationMode = AutoTransformationMode.Move,
            FreezeX = false,
            FreezeY = false,
            FreezeZ = false,
        };

        public SCyRgdBdyTxf Transform { get; set; }
    }
}
